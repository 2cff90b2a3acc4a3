namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    /// <summary>
    /// 报文体接口
    /// </summary>
    public interface IBase
    {
    }
}
