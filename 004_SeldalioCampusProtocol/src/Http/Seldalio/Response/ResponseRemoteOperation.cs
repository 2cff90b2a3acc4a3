/*
 * ResponseRemoteOperation builds the reply under type code "20" that tells a terminal whether to
 * restart and whether to restore defaults.
 */
namespace Seldalio.Campus.Protocol.Http.Seldalio.Response
{
    /// <summary>
    ///  重启终端 节点设备侦测请求
    /// </summary>
    public class ResponseRemoteOperation : Response
    {
        private int _Restart;
        private int _Restore;

        /// <summary>
        /// 是否重启终端  1重启  0不重启
        /// </summary>
        public int Restart
        {
            get { return this._Restart; }
            set { this._Restart = value; }
        }
        /// <summary>
        /// 是否恢复出厂默认设置  1是  0否
        /// </summary>
        public int Restore
        {
            get { return this._Restore; }
            set { this._Restore = value; }
        }
        public override string TypeCode
        {
            get { return "20"; }
        }
        public override string GetMessageString()
        {
            // The two numbers are joined with no separator, so Restart 1 and Restore 0 give "10".
            // The text splits cleanly by position only when each value is a single digit.
            return this.Restart.ToString() + this.Restore.ToString();
        }
    }
}
