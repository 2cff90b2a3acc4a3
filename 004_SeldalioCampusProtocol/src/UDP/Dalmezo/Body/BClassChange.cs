/*
 * Message body with an Integer DownNum and two Gather_S class-name lists. Package writes DownNum
 * zero-padded, then, after all plain fields, alternates old and new names item by item from the
 * comma-separated lists.
 */
namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    /// <summary>
    /// 班级迁移报文体
    /// </summary>
    public class BClassChange : IBase
    {
        private Property _DownNum;
        private Property _OldClassName;
        private Property _NewClassName;

        /// <summary>
        /// 对应通知ID
        /// </summary>
        public string DownNum
        {
            get { return _DownNum.Value; }
            set { _DownNum.Value = value; }
        }

        /// <summary>
        /// 对应班级名称
        /// </summary>
        public string OldClassName
        {
            get { return _OldClassName.Value; }
            set { _OldClassName.Value = value; }
        }

        /// <summary>
        /// 对应班级名称
        /// </summary>
        public string NewClassName
        {
            get { return _NewClassName.Value; }
            set { _NewClassName.Value = value; }
        }

        public BClassChange()
        {
            _DownNum = new Property(1, eType.Integer, 2);
            // The old-name list sets the row count, so the new-name list needs at least as many
            // items.
            _OldClassName = new Property(2, eType.Gather_S, 31 );
            _NewClassName = new Property(3, eType.Gather_S, 31 );

        }
    }
}
