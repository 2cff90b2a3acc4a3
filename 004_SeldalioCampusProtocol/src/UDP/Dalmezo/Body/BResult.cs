namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    /// <summary>
    /// Request result body; its only field is the result code, 0 for success and -1 for command
    /// error, held as a string.
    /// </summary>
    public class BResult : IBase
    {
        #region Properties 属性

        /// <summary>
        /// 请求结果（1个字节）
        ///0:成功;
        ///-1:命令错误.
        ///</summary>
        /// <remarks>
        /// 1字节
        /// 值范围 0,-1
        /// </remarks> 
        internal Property _ResultCode;
        public string ResultCode { get { return _ResultCode.Value; } set { _ResultCode.Value = value; } }

        #endregion

        /// <summary>
        /// 初始化属性
        /// </summary>
        public BResult()
        {
            //请求结果（1个字节）:0:成功; -1:命令错误
            _ResultCode = new Property(1, eType.Integer, 1);
        }

    }
}
