namespace Seldalio.Campus.Protocol.Http.Seldalio.Request
{
    /// <summary>
    /// 请求报文基类
    /// </summary>
    public abstract class Request
    {
        /// <summary>
        /// Two-digit type code, e.g. "45" for the heartbeat request.
        /// </summary>
        public abstract string TypeCode { get; }

        /// <summary>
        /// The heartbeat request accepts null content; login content is '@'-separated.
        /// </summary>
        public abstract void SetProperties(string messageContent);
    }
}
