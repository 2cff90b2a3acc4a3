namespace Seldalio.Campus.Protocol.Wes.Chongq.Mod
{
    /// <summary>
    /// 刷卡记录同步结果
    /// </summary>
    public class CardRecordSyncResult
    {
        public int ResultCode { get; set; }
        /// <summary>
        /// In the tests, "1/2 accepted" comes with ResultCode 1.
        /// </summary>
        public string ResultMsg { get; set; }
        /// <summary>
        /// In the tests this ID is 32 characters long.
        /// </summary>
        public string TransactionID { get; set; }
        public string TimeStamp { get; set; }
    }
}
