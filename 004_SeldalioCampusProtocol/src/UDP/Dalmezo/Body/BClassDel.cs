/*
 * Message body with an Integer DownNum and a String ClassName; Package writes DownNum zero-padded
 * and ClassName space-padded to its width, counted in Encoding.Default bytes.
 */
namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    /// <summary>
    /// 删除班级报文体
    /// </summary>
    public class BClassDel : IBase
    {
        private Property _DownNum;
        private Property _ClassName;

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
        public string ClassName
        {
            get { return _ClassName.Value; }
            set { _ClassName.Value = value; }
        }

        public BClassDel()
        {
            _DownNum = new Property(1, eType.Integer, 2);
            // A longer class name is cut to the width rather than rejected.
            _ClassName = new Property(2, eType.String, 31);
        }
    }
}
