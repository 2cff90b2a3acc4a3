namespace Seldalio.Common.Tool
{
    public static class Str
    {
        /// <summary>
        /// 完整类名中最后一个'.'之后的类名
        /// </summary>
        public static string GetClassName(string fullTypeName)
        {
            // With no '.', LastIndexOf returns -1, so the whole name comes back.
            return fullTypeName.Substring(fullTypeName.LastIndexOf('.') + 1);
        }
    }
}
