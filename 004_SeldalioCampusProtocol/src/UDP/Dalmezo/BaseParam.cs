using System.Collections.Generic;

namespace Seldalio.Campus.Protocol.UDP.Dalmezo
{
    /// <summary>
    /// 流水号与功能号
    /// </summary>
    public static class BaseParam
    {
        /// <summary>
        /// Starts at 0, so the first serial issued is 0001.
        /// </summary>
        private static int _Seq;

        // 功能号表：报文体类名 -> 双字母功能号
        private static readonly Dictionary<string, string> _Fnos = new Dictionary<string, string>
        {
            { typeof(Body.BCardDelAll).FullName, "CA" },
            { typeof(Body.BCardDel).FullName, "CD" },
            { typeof(Body.BCardChange).FullName, "CC" },
            { typeof(Body.BClassDel).FullName, "LD" },
            { typeof(Body.BClassChange).FullName, "LC" },
            { typeof(Body.BResult).FullName, "RS" },
            { typeof(Re.BAuthentic).FullName, "AU" },
            { typeof(Re.BStudentAttend).FullName, "SA" },
            { typeof(Re.RDeviceStatus).FullName, "DS" }
        };

        /// <summary>
        /// 下一个流水号，4位，0001-9999循环
        /// </summary>
        public static string G_Fno
        {
            get
            {
                // Worked: 9998 -> 9999, then 9999 % 9999 + 1 = 1, so 0000 is never produced and
                // the width stays four digits.
                _Seq = _Seq % 9999 + 1;
                return _Seq.ToString("0000");
            }
        }

        /// <summary>
        /// 报文体类名取功能号
        /// </summary>
        public static string FNo(string bodyTypeFullName)
        {
            // Throws KeyNotFoundException for a body type that is not in the table.
            return _Fnos[bodyTypeFullName];
        }

        /// <summary>
        /// 功能号取报文体类名；未知功能号返回不存在的类名
        /// </summary>
        public static string ClassName(string fno)
        {
            // Linear search by value; the first key with that code is returned.
            foreach (KeyValuePair<string, string> kv in _Fnos)
                if (kv.Value == fno)
                    return kv.Key;
            // For "ZZ" this gives this namespace plus ".ZZ", which matches no table entry; the
            // tests show ConBody then returns false.
            return typeof(BaseParam).Namespace + "." + fno;
        }
    }
}
