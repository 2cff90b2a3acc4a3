/*
 * RSetCommand carries a single Command string under message code "01". Nothing is read from
 * incoming content, and the outgoing message text is exactly Command.
 */
namespace Seldalio.Campus.Protocol.Http.Cdma.Request
{
    /// <summary>
    ///  设置请求页面跳转 节点设备请求页面跳转  
    /// </summary>
    public class RSetCommand : Request
    {
        private string _Command;

        public override string MessageCode
        {
            get { return "01"; }
        }
        /// <summary>
        /// 1跳转首页 2跳转状态说明 
        /// </summary>
        public string Command
        {
            get { return this._Command; }
            set { this._Command = value; }
        }

        public override void SetProperties(string messageContent)
        { }

        public override string GetMessageString()
        {
            // Returns null if Command was never set, since the backing field has no default.
            return this.Command;
        }
    }
}
