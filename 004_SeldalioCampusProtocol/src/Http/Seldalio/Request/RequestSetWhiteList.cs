namespace Seldalio.Campus.Protocol.Http.Seldalio.Request
{
    /// <summary>
    /// 设置是否开启白名单请求（平台发送给客户端）
    /// </summary>
    public class RequestSetWhiteList:Request
    {
        /// <summary>
        /// 开启状态（0：关闭 1：开启）
        /// </summary>
        private int m_state;
        /// <summary>
        /// 开启状态（0：关闭 1:开启）
        /// </summary>
        public int State
        {
            get { return m_state; }
            set { m_state = value; }
        }
        /// <summary>
        /// 请求报文类型
        /// </summary>
        public override string TypeCode
        {
            // Type code that identifies this request.
            get { return "07"; }
        }
        /// <summary>
        /// 解析报文内容
        /// </summary>
        /// <param name="messageContent">报文内容。不含报文头部分</param>
        public override void SetProperties(string messageContent)
        {
            // int.Parse throws on null, empty or non-numeric content. Values other than 0 and 1
            // are accepted unchanged.
            State = int.Parse(messageContent);
        }
    }
}
