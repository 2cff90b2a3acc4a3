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
                // A Location of 10 characters or fewer gives "0"; a null Location throws here.
                if (this.Location.Length > 10)
                {
                    int indexEE = this.Location.IndexOf("E");
                    if (indexEE < 0)
                        indexEE = this.Location.IndexOf("W");     //西经是W

                    int indexNN = this.Location.IndexOf("S");
                    if (indexNN <= 0)
                        indexNN = this.Location.IndexOf("N");     //北纬是N

                    // Text is returned only when the latitude letter comes after the longitude
                    // letter; otherwise the result is "0".
                    if (indexNN > indexEE)
                        return this.Location.Substring(indexEE + 1, indexNN - indexEE - 1);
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
                    int indexEE = this.Location.IndexOf("S");    //南纬是S
                    if (indexEE <= 0)
                        indexEE = this.Location.IndexOf("N");    //北纬是N

                    int indexNN = this.Location.IndexOf("T");
                    // For "E116.3N40.2T2008-05-22 09:59:59" this gives "40.2", the text between N
                    // (or S) and T.
                    if (indexNN > indexEE)
                        return this.Location.Substring(indexEE + 1, indexNN - indexEE - 1);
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
            // Content is "location@type". With fewer than two '@' parts, mes[1] throws; extra
            // parts are ignored.
            string[] mes = messageContent.Split('@');
            this.Location = mes[0];
            this.ReportType = mes[1];
        }
    }
}
