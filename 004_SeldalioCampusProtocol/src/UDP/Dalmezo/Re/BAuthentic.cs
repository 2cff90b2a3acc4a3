/*
 * BAuthentic lays out an authentication body of a DeviceID and a Reserved Property, both built in
 * the constructor. The fields are internal, so code in the same assembly can reach the Property
 * objects directly.
 */
using Seldalio.Campus.Protocol.UDP.Dalmezo.Body;

namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Re
{
    public class BAuthentic : IBase
    {
        #region Properties 属性

        internal Property _DeviceID;
        internal Property _Reserved;

        public string DeviceID { get { return _DeviceID.Value; } set { _DeviceID.Value = value; } }
        public string Reserved { get { return _Reserved.Value; } set { _Reserved.Value = value; } }

        #endregion

        public BAuthentic()
        {
            _DeviceID = new Property(1, eType.String, 18);
            _Reserved = new Property(2, eType.String, 8);
        }
    }
}
