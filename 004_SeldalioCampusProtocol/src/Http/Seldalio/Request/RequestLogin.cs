/*
 * RequestLogin turns a node device's login content, under type code "01", into typed fields.
 * SetProperties splits the text on '@' and maps seven positional fields in a fixed order: three
 * are parsed as integers, three become flags, and the last is kept as the model text.
 */
namespace Seldalio.Campus.Protocol.Http.Seldalio.Request
{
    /// <summary>
    /// 节点设备登录
    /// </summary>
    public class RequestLogin : Request
    {
        private int _ButtonNumber;

        /// <summary>
        ///按钮数目
        /// </summary>
        public int ButtonNumber
        {
            get { return this._ButtonNumber; }
            set { this._ButtonNumber = value; }
        }

        private bool _HasSOS;

        /// <summary>
        /// 有无SOS
        /// </summary>
        public bool HasSOS
        {
            get { return this._HasSOS; }
            set { this._HasSOS = value; }
        }

        private int _TerminalType;

        /// <summary>
        /// 终端类型
        ///1-1页按钮式
        ///2-按钮+彩屏
        ///3-不变屏按钮?
        /// </summary>
        public int TerminalType
        {
            get { return this._TerminalType; }
            set { this._TerminalType = value; }
        }

        private bool _HasAreaAlarm;

        /// <summary>
        /// 是否支持区域报警
        /// </summary>
        public bool HasAreaAlarm
        {
            get { return this._HasAreaAlarm; }
            set { this._HasAreaAlarm = value; }
        }

        private bool _HasSetCallNumber;

        /// <summary>
        /// 是否支持设置被叫白名单
        /// </summary>
        public bool HasSetCallNumber
        {
            get { return this._HasSetCallNumber; }
            set { this._HasSetCallNumber = value; }
        }

        private int _ProtocolVersion;

        /// <summary>
        /// 通讯协议版本号
        /// </summary>
        public int ProtocolVersion
        {
            get { return this._ProtocolVersion; }
            set { this._ProtocolVersion = value; }
        }

        private string _EquipmentModel;

        /// <summary>
        /// 设备型号
        /// </summary>
        public string EquipmentModel
        {
            get { return this._EquipmentModel; }
            set { this._EquipmentModel = value; }
        }

        public override string TypeCode
        {
            get { return "01"; }
        }
        public override void SetProperties(string messageContent)
        {
            // Needs at least seven '@' parts: fewer make an index throw, and extra parts are
            // ignored. For example, "3@1@2@0@1@5@M1" gives ButtonNumber 3, HasSOS true,
            // TerminalType 2, HasAreaAlarm false, HasSetCallNumber true, ProtocolVersion 5 and
            // EquipmentModel "M1".
            string[] fields = messageContent.Split('@');
            // int.Parse throws FormatException on non-numeric text here, in fields[2] or in
            // fields[5]. That stops parsing partway, leaving the properties assigned before it
            // changed.
            ButtonNumber = int.Parse(fields[0]);
            // Flags are true only for exactly "1", so "0", "2" or " 1" all give false.
            HasSOS = fields[1] == "1";
            TerminalType = int.Parse(fields[2]);
            HasAreaAlarm = fields[3] == "1";
            HasSetCallNumber = fields[4] == "1";
            ProtocolVersion = int.Parse(fields[5]);
            EquipmentModel = fields[6];
        }


    }
}
