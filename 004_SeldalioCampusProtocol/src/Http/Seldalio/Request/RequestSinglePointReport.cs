/*
 * RequestSinglePointReport reads a location report under type code "15". SetProperties stores the
 * raw location text and the report type, and the lat and lng getters cut number strings out of
 * that location by letter markers. Both getters return "0" when the text is too short or the
 * markers are out of order.
 */
namespace Seldalio.Campus.Protocol.Http.Seldalio.Request
{
    /// <summary>
    /// 定位终端进行位置上报
    /// </summary>
    public class RequestSinglePointReport : Request
    {
        private string _Location;
        private string _ReportType;

        /// <summary>
        /// 当前坐标  （格式为 E0000000N0000000S0000 0000W00000000T2008-05-22 09:59:59）
        /// </summary>
        public string Location
        {
            get { return this._Location; }
            set { this._Location = value; }
        }
        /// <summary>
        /// 上报类别   1紧急报警   2紧急情况解除
        /// </summary>
        public string ReportType
        {
            get { return this._ReportType; }
            set { this._ReportType = value; }
        }

        /// <summary>
        /// 精度    E059.221749
        /// </summary>
        public string lat
        {
            get
            {
                // Locations of 10 characters or fewer give "0", and a null Location throws here.
                // Example "E059.221749N40.240117T0": E is at 0, S is absent so N at 11 is used,
                // and Substring(1, 10) returns "059.221749".
                if (this.Location.Length > 10)
                {
                    int indexEW = this.Location.IndexOf("E");
                    if (indexEW < 0)
                        indexEW = this.Location.IndexOf("W");     //西经是W

                    int indexNS = this.Location.IndexOf("S");
                    // The check is <= 0, not < 0, so an S at the very start counts as missing and
                    // N is searched instead.
                    if (indexNS <= 0)
                        indexNS = this.Location.IndexOf("N");     //北纬是N

                    if (indexNS > indexEW)
                        return this.Location.Substring(indexEW + 1, indexNS - indexEW - 1);
                }
                return "0";
            }
        }
        /// <summary>
        /// 纬度     N40.240117
        /// </summary>
        public string lng
        {
            get
            {
                if (this.Location.Length > 10)
                {
                    int indexNS = this.Location.IndexOf("S");    //南纬是S
                    if (indexNS <= 0)
                        indexNS = this.Location.IndexOf("N");    //北纬是N

                    // For the example above, N at 11 and T at 21 give Substring(12, 9), which is
                    // "40.240117". If no T follows the marker, "0" is returned.
                    int indexT = this.Location.IndexOf("T");
                    if (indexT > indexNS)
                        return this.Location.Substring(indexNS + 1, indexT - indexNS - 1);
                }
                return "0";
            }
        }
        public override string TypeCode
        {
            get { return "15"; }
        }
        public override void SetProperties(string messageContent)
        {
            // Content is "location@type". With fewer than two '@' parts, parts[1] throws; extra
            // parts are ignored.
            string[] parts = messageContent.Split('@');
            this.Location = parts[0];
            this.ReportType = parts[1];
        }
    }
}
