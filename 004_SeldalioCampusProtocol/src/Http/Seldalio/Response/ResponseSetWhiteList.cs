/*
 * ResponseSetWhiteList builds the whitelist update reply under type code "06" by joining four
 * values with '@' in fixed order: the numbers to delete, the numbers to add, the receive limit and
 * the limit cycle.
 */
using System.Text;

namespace Seldalio.Campus.Protocol.Http.Seldalio.Response
{
    /// <summary>
    ///  设置白名单
    /// </summary>
    public class ResponseSetWhiteList : Response
    {
        private string _DeleteNumber;
        private string _AddNumber;
        private int _IncomingLimit;
        private string _Cycle;

        /// <summary>
        /// 删除白名单列表
        /// </summary>
        public string DeleteNumber
        {
            get { return this._DeleteNumber; }
            set { this._DeleteNumber = value; }
        }
        /// <summary>
        /// 增加白名单列表
        /// </summary>
        public string AddNumber
        {
            get { return this._AddNumber; }
            set { this._AddNumber = value; }
        }
        /// <summary>
        /// 日限制接收次数   范围0-999
        /// </summary>
        public int IncomingLimit
        {
            get { return this._IncomingLimit; }
            set { this._IncomingLimit = value; }
        }
        /// <summary>
        /// 更改限制的周期  1年  2月  3日  默认日周期
        /// </summary>
        public string Cycle
        {
            get { return this._Cycle; }
            set { this._Cycle = value; }
        }
        public override string TypeCode
        {
            get { return "06"; }
        }
        public override string GetMessageString()
        {
            StringBuilder message = new StringBuilder();
            // Concatenating a null string with "@" yields just "@", so unset fields leave empty
            // slots but the count stays at four. For example, DeleteNumber null, AddNumber "A",
            // IncomingLimit 5 and Cycle "3" produce "@A@5@3".
            message.Append(this.DeleteNumber + "@");
            message.Append(this.AddNumber + "@");
            // IncomingLimit is written as its decimal text with no range check, so values outside
            // 0-999 are sent as given.
            message.Append(this.IncomingLimit + "@");
            message.Append(this.Cycle);
            return message.ToString();
        }
    }
}
