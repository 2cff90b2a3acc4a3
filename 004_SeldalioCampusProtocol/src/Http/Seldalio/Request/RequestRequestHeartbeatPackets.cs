/*
 * A heartbeat request under type code "45" that has no body: SetProperties ignores the content it
 * is given.
 */
namespace Seldalio.Campus.Protocol.Http.Seldalio.Request
{
    /// <summary>
    ///  节点设备请求心跳包
    /// </summary>
    public class RequestRequestHeartbeatPackets : Request
    {
        public override string TypeCode
        {
            get { return "45"; }
        }
        public override void SetProperties(string messageContent)
        { }
    }
}
