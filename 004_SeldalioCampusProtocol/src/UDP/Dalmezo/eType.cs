namespace Seldalio.Campus.Protocol.UDP.Dalmezo
{
    /// <summary>
    /// 字段类型
    /// </summary>
    public enum eType
    {
        String,
        /// <summary>
        /// The tests show an Integer field is zero-padded on the left and keeps its rightmost
        /// digits.
        /// </summary>
        Integer,
        Datetime,
        LString,
        Gather_S,
        Gather_I
    }
}
