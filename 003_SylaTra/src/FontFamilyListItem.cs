using System;
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// 字体下拉框的列表项，按字体名排序
    /// </summary>
    public class FontFamilyListItem : IComparable
    {
        private FontFamily _fontFamily;

        public FontFamilyListItem(FontFamily fontFamily)
        {
            _fontFamily = fontFamily;
        }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
        }

        public override string ToString()
        {
            return _fontFamily.Source;
        }

        public int CompareTo(object obj)
        {
            // Items compare by display name in the current culture. obj must not be null, and any
            // object is compared by its ToString.
            return string.Compare(ToString(), obj.ToString(), StringComparison.CurrentCulture);
        }
    }
}
