namespace Seldalio.Campus.Protocol.Http.Seldalio.Response
{
    /// <summary>
    /// 应答报文基类
    /// </summary>
    public abstract class Response
    {
        public abstract string TypeCode { get; }

        public abstract string GetMessageString();
    }
}
