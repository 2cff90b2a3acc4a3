/*
 * Message body holding a single Integer Property; Package.LsString writes the DeleteAll value
 * zero-padded, and ConBody fills it from the received bytes.
 */
namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    /// <summary>
    /// 删除所有卡片报文体
    /// </summary>
    public class BCardDelAll : IBase
    {
        private Property _DeleteAll;
        /// <summary>
        /// 删除所有标志
        /// </summary>
        public string DeleteAll
        {
            get { return _DeleteAll.Value; }
            set { _DeleteAll.Value = value; }
        }

        public BCardDelAll()
        {
            _DeleteAll = new Property(1, eType.Integer, 1);

        }
    }
}
