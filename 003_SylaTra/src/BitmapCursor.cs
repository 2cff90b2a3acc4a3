using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace SylaTra
{
    using System.Drawing;

    /// <summary>
    /// SafeHandle over the HICON made by Bitmap.GetHicon. -1 marks an invalid handle, and the icon
    /// is freed with DestroyIcon.
    /// </summary>
    internal class BitmapCursor : SafeHandle
    {

        public System.Windows.Input.Cursor GetCursor(System.Drawing.Bitmap cursor, Point hotPoint)
        {
            int hotX = hotPoint.X;
            int hotY = hotPoint.Y;
            Bitmap cursorBitmap = new Bitmap(cursor.Width * 2 - hotX, cursor.Height * 2 - hotY);
            Graphics g = Graphics.FromImage(cursorBitmap);
            g.Clear(Color.FromArgb(0, 0, 0, 0));
            g.DrawImage(cursor, cursor.Width - hotX, cursor.Height - hotY, cursor.Width, cursor.Height);

            System.Windows.Input.Cursor ret = null;
            g.Dispose();
            cursorBitmap.Dispose();
            return ret;
        }


        public static System.Windows.Input.Cursor CreateAdjustCursor(float angle)
        {
            // Brings any angle into [0, 360). For example, -450 becomes -90, then 270 after the
            // loop; 725 becomes 5 through the modulo.
            for (; angle < 0; angle += 360) ;
            angle %= 360;
            Bitmap adjustBmp = new Bitmap(24, 24);
            Graphics g = Graphics.FromImage(adjustBmp);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;//使绘图质量最高，即消除锯齿
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            Pen p = new Pen(Brushes.White, 1F);
            Brush b = Brushes.Black;

            // The origin moves to (12, 0), and rotation turns about that point. Unrotated, the
            // arrow spans x 12..23 and the circle x 0..12.
            g.TranslateTransform(12F, 0F);
            g.RotateTransform(angle);

            Point[] arrows = new Point[3];
            arrows[0] = new Point(0, 0);
            arrows[1] = new Point(11, 11);
            arrows[2] = new Point(0, 23);
            Point[] arrows2 = new Point[3];
            arrows2[0] = new Point(1, 1);
            arrows2[1] = new Point(10, 11);
            arrows2[2] = new Point(1, 22);

            // The white outline is drawn first. The black fill is inset by one pixel so a white
            // border stays visible on dark backgrounds.
            g.DrawPolygon(p, arrows);
            g.FillPolygon(b, arrows2);
            g.DrawEllipse(p, -12, 6, 12, 12);
            g.FillEllipse(b, -11, 7, 10, 10);
            g.Flush();
            g.Dispose();
            p.Dispose();
            System.Windows.Input.Cursor cursor = CreateBmpCursor(adjustBmp);
            adjustBmp.Dispose();
            return cursor;
        }

        // Create a custom cursor from a bitmap
        public static System.Windows.Input.Cursor CreateBmpCursor(System.Drawing.Bitmap cursorBitmap)
        {
            // GetHicon makes a separate icon handle; this wrapper owns it and frees it in
            // ReleaseHandle. The bitmap stays with the caller.
            BitmapCursor safeCursor = new BitmapCursor(cursorBitmap);
            // Create the cursor from a new instance of the class and return it. Cursor object references the cursor
            // handle (which references the bitmap) directly to avoid the overhand of copying the actual bitmap.
            return CursorInteropHelper.Create(safeCursor);
        }

        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        protected BitmapCursor(System.Drawing.Bitmap cursorBitmap)
            : base(new IntPtr(-1), true)
        {
            this.handle = cursorBitmap.GetHicon();
        }

        /// <summary>
        /// Matches the -1 passed to the base constructor, so a handle that was never set is not
        /// released.
        /// </summary>
        public override bool IsInvalid
        {
            get { return (this.handle == new IntPtr(-1)); }
        }

        // Once the Cursor object is completely though with our custom cursor, it calls this method to free unmanaged resources.
        protected override bool ReleaseHandle()
        {
            bool destroyed = DestroyIcon(this.handle);

            // Set the handle to -1 (indicating invalid) so Cursor object dispose does not try to destroy it again. This is harmless and may not be necessary.
            this.handle = new IntPtr(-1);

            // Return whether the icon was destroyed
            return destroyed;
        }

    }
}
