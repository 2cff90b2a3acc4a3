using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace SylaTra
{
    /// <summary>
    /// 截屏与位图转换
    /// </summary>
    public static class BitmapHelper
    {
        /// <summary>
        /// GetHbitmap makes a GDI bitmap that the garbage collector does not free, so it has to be
        /// deleted through this call.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 主屏幕截图
        /// </summary>
        public static System.Drawing.Bitmap GetScreenSnapshot()
        {
            // Only the primary screen is captured. Its bounds are in pixels and need not start at
            // the origin.
            System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // The caller owns the returned bitmap and must dispose it.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                // The screen area is read from bounds.Location and written at 0,0, so the bitmap
                // holds just that screen.
                g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            }
            return bmp;
        }

        /// <summary>
        /// The bitmap stays with the caller; the GDI handle made for the copy is freed here.
        /// </summary>
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // This runs on success and on failure, so the handle is deleted even if the
                // conversion throws.
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// 裁剪出 rect 区域
        /// </summary>
        public static BitmapSource SplitImage(BitmapSource source, Int32Rect rect)
        {
            return new CroppedBitmap(source, rect);
        }
    }
}
