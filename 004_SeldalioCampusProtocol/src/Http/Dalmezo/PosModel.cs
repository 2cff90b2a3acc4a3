/*
 * PosModel is a plain holder for four strings tied to one device reading: DeviceID, CardID,
 * CardTime and PhotoImg. Every property reads and writes its backing field directly with no
 * parsing or checks, so CardTime and PhotoImg keep whatever text format the caller supplies, and
 * each stays null until set.
 */
namespace Seldalio.Campus.Protocol.Http.Dalmezo
{
    public class PosModel
    {
        // Fields
        private string _DeviceID;
        private string _CardID;
        private string _CardTime;
        private string _PhotoImg;

        // Properties
        public string DeviceID
        {
            get
            {
                return this._DeviceID;
            }
            set
            {
                this._DeviceID = value;
            }
        }

        public string CardID
        {
            get
            {
                return this._CardID;
            }
            set
            {
                this._CardID = value;
            }
        }

        public string CardTime
        {
            get
            {
                return this._CardTime;
            }
            set
            {
                this._CardTime = value;
            }
        }

        public string PhotoImg
        {
            get
            {
                return this._PhotoImg;
            }
            set
            {
                this._PhotoImg = value;
            }
        }
    }
}
