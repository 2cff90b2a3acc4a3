namespace Seldalio.Campus.Protocol.UDP.Dalmezo
{
    /// <summary>
    /// UHead 类是组成报文的头部类
    /// </summary>
    public class UHead
    {
        /// <summary>
        /// 报文长度
        /// </summary>
        internal Property Length;
        /// <summary>
        /// 功能号
        /// </summary>
        internal Property Func_no;
        /// <summary>
        /// 流水号
        /// </summary>
        internal Property Seq_no;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UHead()
        {
            // The header is 4 + 2 + 4 = 10 characters, read by ConBody in this order: length,
            // function number, sequence number.
            Length = new Property(1, eType.Integer, 4);
            Func_no = new Property(2, eType.String, 2);//目前都为双字母
            Seq_no = new Property(3, eType.Integer, 4);
        }

        /// <summary>
        /// 功能号
        /// </summary>
        public string Fno
        {
            get
            {
                return Func_no.Value;
            }
        }

        /// <summary>
        /// 流水号
        /// </summary>
        public string Seqno
        {
            get
            {
                return Seq_no.Value;
            }
        }
    }
}
