using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class LSTool
    {
        /// <summary>
        /// 屏幕坐标（像素）
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ScreenPoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out ScreenPoint pt);

        /// <summary>
        /// "#AARRGGBB" 转为颜色
        /// </summary>
        public static Color StrToColor(string str)
        {
            return (Color)ColorConverter.ConvertFromString(str);
        }

        /// <summary>
        /// Copies an element (e.g. a FlowDocument Block) through XAML, so the copy belongs to no
        /// document.
        /// </summary>
        public static T DeepCopy<T>(T source)
        {
            return (T)XamlReader.Parse(XamlWriter.Save(source));
        }
    }
}
