/*
 * Code-behind for the frame drawn around a selected object. It stores the object's rectangle and
 * sizes and places a square control large enough for that rectangle to rotate inside. It also maps
 * a point to the handle under it, after undoing the rotation. Menu and button events go to the
 * Delete, Clone, Lock and Unlock delegates set by the owner, and ResizeEnable and RotateEnable
 * show or hide the handles they control and gate their hit tests.
 */
using System.Windows;
using System.Windows.Controls;


namespace SylaTra
{
    /// <summary>
    /// LSPageEditRect.xaml 的交互逻辑
    /// </summary>
    public partial class LSPageEditRect : UserControl
    {
        private double RectW = 100;
        private double RectH = 100;
        private double RectX;
        private double RectY;

        private bool resizeEnable;
        private bool rotateEnable;
        // Set by SylaTraPage.SetEditRect when a selected object is locked.
        public bool Locked;

        public DeleteDelegate Delete;
        public CloneDelegate Clone;
        public LockDelegate Lock;
        public UnlockDelegate Unlock;

        public LSPageEditRect()
        {
            InitializeComponent();
            // Resize handles start hidden until the owner enables them.
            ResizeEnable = false;
        }

        public bool ResizeEnable
        {
            get
            {
                return resizeEnable;
            }

            set
            {
                resizeEnable = value;
                if (value)
                {                    
                    Control3.Visibility = Visibility.Visible;
                    Control4.Visibility = Visibility.Visible;
                }
                else
                {
                    Control3.Visibility = Visibility.Hidden;
                    Control4.Visibility = Visibility.Hidden;
                }       
            }
        }


        public bool RotateEnable
        {
            get
            {
                return rotateEnable;
            }

            set
            {
                rotateEnable = value;
                if (value)
                {
                    Control5.Visibility = Visibility.Visible;
                }
                else
                {
                    Control5.Visibility = Visibility.Hidden;
                }
            }
        }

        public double RotateAngle
        {
            get
            {
                return RotateTF.Angle;
            }
            set
            {
                RotateTF.Angle = value;
            }
        }

        /// <summary>
        /// Returns -1 when hidden or nothing is hit, 1 or 2 for the top-left or top-right circle, 3
        /// or 4 for the bottom corners when resizing is allowed, 0 inside, and 5 for the rotation
        /// knob 30 units above the top centre.
        /// </summary>
        public int HitTest(Point pt)
        {
            if (this.Visibility != Visibility.Visible)
                return -1;
            double left = X;
            double top = Y;
            double right = X + W;
            double bottom = Y + H;
            // Compared with squared distances, so the circular handles have radius 10.
            double r = 100;
            double cx = 0.5 * (left + right);
            double cy = 0.5 * (top + bottom);

            

            double d = System.Math.Sqrt((pt.X - cx) * (pt.X - cx) + (pt.Y - cy) * (pt.Y - cy));
            double a = System.Math.Atan2(pt.Y - cy, pt.X - cx);
            // Atan2 gives -π..π; adding 2π and taking the remainder maps it to 0..2π before the
            // rotation in radians is subtracted. With RotateAngle 90, a point right of the centre
            // maps to angle -π/2, directly above it in screen coordinates.
            a += System.Math.PI * 2;
            a = a % (System.Math.PI * 2);
            a -= RotateAngle * System.Math.PI / 180.0;
            pt.X = cx + d * System.Math.Cos(a);
            pt.Y = cy + d * System.Math.Sin(a);

            d = (pt.X - left) * (pt.X - left) + (pt.Y - top) * (pt.Y - top);
            if (d <= r)
                return 1;

            d = (pt.X - right) * (pt.X - right) + (pt.Y - top) * (pt.Y - top);
            if (d <= r)
                return 2;

            if (ResizeEnable && pt.X >= left - 10 && pt.X <= left + 10 && pt.Y >= bottom - 10 && pt.Y <= bottom + 10)
                return 3;

            if (ResizeEnable && pt.X >= right - 10 && pt.X <= right + 10 && pt.Y >= bottom - 10 && pt.Y <= bottom + 10)
                return 4;

            // Corner handles are tested before the interior, so a click near a corner selects the
            // handle rather than the body.
            if (pt.X > left && pt.X < right && pt.Y > top && pt.Y < bottom)
                return 0;

            if (rotateEnable)
            {
                d = System.Math.Pow(pt.X - 0.5 * (left + right), 2) + System.Math.Pow(pt.Y - (top - 30), 2);
                if (d <= r)
                    return 5;
            }                    

            return -1;
        }

        public double X
        {
            get
            {
                return RectX;
            }
        }

        public double Y
        {
            get
            {
                return RectY;
            }
        }

        public double W
        {
            get
            {
                return RectW;
            }
        }

        public double H
        {
            get
            {
                return RectH;
            }
        }
        /// <summary>
        /// x and y are the rectangle's top-left corner, while the control is a larger square
        /// centred on it. For a 100×100 rectangle, the diagonal is about 141.4, the frame about
        /// 241.4, and the margin left is x − 70.7.
        /// </summary>
        public void SetLocation(double x, double y)
        {
            if (double.IsNaN(x) || double.IsNaN(y))
                return;
            RectX = x;
            RectY = y;
            double diagonal = System.Math.Sqrt(RectW * RectW + RectH * RectH);

            double frameSize = diagonal + 100;

            double left = RectX - (frameSize - RectW) / 2;
            double top = RectY - (frameSize - RectH) / 2;
            this.Margin = new System.Windows.Thickness(left, top, 0, 0);
        }

        /// <summary>
        /// Makes the square side equal to the diagonal plus 100, so the rotated rectangle and its
        /// knob fit, and centres the inner grid with equal margins. Negative sizes are ignored.
        /// </summary>
        public void SetSize(double w, double h)//宽度高度，不包括旋转按钮部分
        {
            if (w < 0 || h < 0)
                return;
            RectW = w;
            RectH = h;
            double diagonal = System.Math.Sqrt(RectW * RectW + RectH * RectH);

            double frameSize = diagonal + 100;
            this.Width = frameSize;
            this.Height = frameSize;

            double left = (frameSize - RectW) / 2;
            double top = (frameSize - RectH) / 2;
            grid.Margin = new System.Windows.Thickness(left, top, left, top);
        }

        public void SetBounds(double x, double y, double w, double h)
        {
            // Size comes first because SetLocation uses RectW and RectH to centre the frame.
            SetSize(w, h);
            SetLocation(x, y);
        }

        private void OnDelete(object sender, RoutedEventArgs e)
        {
            if (Delete != null)
                Delete();
        }

        private void OnClone(object sender, RoutedEventArgs e)
        {
            if (Clone != null)
                Clone();
        }

        private void OnLock(object sender, RoutedEventArgs e)
        {
            if (Lock != null)
                Lock();
        }

        private void OnUnlock(object sender, RoutedEventArgs e)
        {
            if (Unlock != null)
                Unlock();
        }

        private void OnMenu(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = true;
        }

        /// <summary>
        /// These public overloads let other code trigger the same actions without a routed event.
        /// </summary>
        public void OnDelete()
        {
            OnDelete(null, null);
        }

        public void OnMenu()
        {
            OnMenu(null, null);
        }
    }

}
