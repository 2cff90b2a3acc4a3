using System;

namespace Seldalio.Campus.Protocol.UDP.Dalmezo
{
    /// <summary>
    /// 报文字段：序号、类型、长度和值
    /// </summary>
    public class Property : IComparable<Property>
    {
        private int _Ordinal;

        public string Value { get; set; }
        public int Len { get; private set; }
        public eType Type { get; private set; }

        /// <summary>
        /// Type and Len are set only here; afterwards only Value changes.
        /// </summary>
        public Property(int ordinal, eType type, int len)
        {
            _Ordinal = ordinal;
            Type = type;
            Len = len;
        }

        /// <summary>
        /// 按序号排序
        /// </summary>
        public int CompareTo(Property other)
        {
            // Compares ordinals only, so other must not be null.
            return _Ordinal.CompareTo(other._Ordinal);
        }
    }
}
