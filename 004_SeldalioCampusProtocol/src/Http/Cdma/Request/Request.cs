namespace Seldalio.Campus.Protocol.Http.Cdma.Request
{
    /// <summary>
    /// CDMA请求报文基类
    /// </summary>
    public abstract class Request
    {
        /// <summary>
        /// Two-digit code, e.g. "01" for RSetCommand in the tests.
        /// </summary>
        public abstract string MessageCode { get; }

        public abstract void SetProperties(string messageContent);

        public abstract string GetMessageString();
    }
}
