/*
 * Attendance record body read by Package.ConBody. A new instance's internal Property fields are
 * filled in order with fixed-width slices of the received bytes, and the public properties return
 * those slices.
 */
namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Re
{
    /// <summary>
    /// 学生考勤报文体
    /// </summary>
    public class BStudentAttend : Body.IBase
    {
        /// <summary>
        /// 设备ID，考勤机唯一标识(18)
        /// </summary>
        internal Property _DeviceID;
        /// <summary>
        /// 卡号(18)
        /// </summary>
        internal Property _CardID;
        /// <summary>
        /// 学号(18)
        /// </summary>
        internal Property _StuID;
        /// <summary>
        /// 考勤时间(14)
        /// </summary>
        internal Property _Start_Time;
        /// <summary>
        /// 上下班标志(1),1表示上班0表示下班
        /// </summary>
        internal Property _Opt_type;

        /// <summary>
        /// 设备ID，考勤机唯一标识
        /// </summary>
        public string DeviceID
        {
            // Values are not trimmed, so an ID shorter than its width comes back with whatever
            // padding it was sent with.
            get { return _DeviceID.Value; }
            set { _DeviceID.Value = value; }
        }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID
        {
            get { return _CardID.Value; }
            set { _CardID.Value = value; }
        }

        /// <summary>
        /// 学号
        /// </summary>
        public string StuID
        {
            get { return _StuID.Value; }
            set { _StuID.Value = value; }
        }

        /// <summary>
        /// 考勤时间
        /// </summary>
        public string Start_Time
        {
            get { return _Start_Time.Value; }
            set { _Start_Time.Value = value; }
        }

        /// <summary>
        /// 上下班标志，1表示上班0表示下班
        /// </summary>
        public string Opt_type
        {
            get { return _Opt_type.Value; }
            set { _Opt_type.Value = value; }
        }


        public BStudentAttend()
        {
            // The third arguments match the widths in the field comments (18, 18, 18, 14 and 1),
            // so the body takes 69 bytes after the header.
            _DeviceID = new Property(1, eType.String, 18);
            _CardID = new Property(2, eType.String, 18);
            _StuID = new Property(3, eType.String, 18);
            // Start_Time is a String field, so it is kept as the raw 14 characters rather than
            // parsed or reformatted like a Datetime.
            _Start_Time = new Property(4, eType.String, 14 );
            _Opt_type = new Property(5, eType.String, 1);
        }
    }
}
