/*
 * RDeviceStatus lays out a device status body of three String-typed Property fields: DeviceID,
 * VersionInfo and MinitorInfo. The constructor creates them with the number pairs 1/18, 2/18 and
 * 3/72, and each is read or written as text through its matching property.
 */
using Seldalio.Campus.Protocol.UDP.Dalmezo.Body;

namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Re
{
    public class RDeviceStatus : IBase
    {
        #region Properties 属性

        private Property _DeviceID;
        private Property _VersionInfo;
        private Property _MinitorInfo;

        public string DeviceID { get { return _DeviceID.Value; } set { _DeviceID.Value = value; } }
        public string VersionInfo { get { return _VersionInfo.Value; } set { _VersionInfo.Value = value; } }
        public string MinitorInfo { get { return _MinitorInfo.Value; } set { _MinitorInfo.Value = value; } }

        #endregion
        
        public RDeviceStatus()
        {
            _DeviceID = new Property(1, eType.String, 18);
            _VersionInfo = new Property(2, eType.String, 18);
            _MinitorInfo = new Property(3, eType.String, 72);
        }

    }
}
