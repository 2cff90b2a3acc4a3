namespace Seldalio.Campus.Protocol.Wes.Chongq.Mod
{
    /// <summary>
    /// 刷卡记录
    /// </summary>
    public class AccessRecord
    {
        public string DeviceID { get; set; }
        public string CardID { get; set; }
        /// <summary>
        /// Kept as text, written as "yyyy-MM-dd HH:mm:ss" in the tests.
        /// </summary>
        public string CardTime { get; set; }
        public string CardType { get; set; }
    }
}
