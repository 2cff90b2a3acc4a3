// Stand-in for AccessRecordSyncV2.dll, the client of the outside access-record platform that
// Seldalio.Campus.Protocol.Wes.Chongq.AccessRecordSyncV2 loads by reflection. CardRecordSyncV2
// accepts each record with a device, a card and a readable time, and reports how many it took.
using System;

namespace Seldalio
{
    public class AccessRecord
    {
        public string DeviceID { get; set; }
        public string CardID { get; set; }
        public string CardTime { get; set; }
        public string CardType { get; set; }
    }

    public class CardRecordSyncResult
    {
        public int ResultCode { get; set; }
        public string ResultMsg { get; set; }
        public string TransactionID { get; set; }
        public string TimeStamp { get; set; }
    }

    public class AccessRecordSyncV2
    {
        public CardRecordSyncResult CardRecordSyncV2(AccessRecord[] records)
        {
            int accepted = 0;
            foreach (AccessRecord r in records)
                if (!string.IsNullOrEmpty(r.DeviceID) && !string.IsNullOrEmpty(r.CardID) && DateTime.TryParse(r.CardTime, out DateTime _))
                    accepted++;
            return new CardRecordSyncResult
            {
                ResultCode = accepted == records.Length ? 0 : 1,
                ResultMsg = accepted + "/" + records.Length + " accepted",
                TransactionID = Guid.NewGuid().ToString("N"),
                TimeStamp = DateTime.Now.ToString("yyyyMMddHHmmss")
            };
        }
    }
}
