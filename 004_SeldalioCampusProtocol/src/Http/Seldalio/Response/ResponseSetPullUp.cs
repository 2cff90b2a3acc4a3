namespace Seldalio.Campus.Protocol.Http.Seldalio.Response
{
    /// <summary>
    /// 设置拉起反馈包（由产测APP反馈给平台）
    /// </summary>
    public class ResponseSetPullUp : Response
    {
        /// <summary>
        /// 解析结果
        /// </summary>
        private string m_Content;
        /// <summary>
        /// 解析结果
        /// </summary>
        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>
        /// 报文类型 
        /// </summary>
        public override string TypeCode
        {
            // Type code that identifies this response.
            get { return "18"; }
        }
        /// <summary>
        /// 获取报文内容字符串
        /// </summary>
        /// <returns></returns>
        public override string GetMessageString()
        {
            // Content is sent as is and is null if it was never set.
            return Content;
        }
    }
}
