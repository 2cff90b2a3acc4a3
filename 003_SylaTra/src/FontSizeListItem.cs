namespace SylaTra
{
    /// <summary>
    /// 字号下拉框的列表项，字号相同即相等
    /// </summary>
    public class FontSizeListItem
    {
        private int _size;

        public FontSizeListItem(int size)
        {
            _size = size;
        }

        public int Value()
        {
            return _size;
        }

        public override bool Equals(object obj)
        {
            // null, or any object that is not a FontSizeListItem, is unequal.
            FontSizeListItem item = obj as FontSizeListItem;
            return item != null && item._size == _size;
        }

        public override int GetHashCode()
        {
            // The size itself is the hash. It agrees with Equals, which compares only the size.
            return _size;
        }

        public override string ToString()
        {
            return _size.ToString();
        }
    }
}
