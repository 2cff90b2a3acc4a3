namespace SylaTra
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class LSControlMagnifier : UserControl
    {
        /// <summary>
        /// The lens shows a square of its own width divided by Zoom, so everything under it looks
        /// twice as large.
        /// </summary>
        private double Zoom = 2.0;

        /// <summary>
        /// Top-left corner of the lens in LayoutRoot coordinates.
        /// </summary>
        private double X;
        private double Y;

        bool isDrag;
        Point lastPoint;

        #region Event

        /// <summary>
        /// Closing bubbles to the host. The control never removes itself.
        /// </summary>
        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent(
                    "Closing", RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler), typeof(LSControlMagnifier));

        public event RoutedEventHandler Closing
        {
            add { AddHandler(ClosingEvent, value); }
            remove { RemoveHandler(ClosingEvent, value); }
        }
        private void RaiseClosingEvent()
        {
            RaiseEvent(new RoutedEventArgs(LSControlMagnifier.ClosingEvent));
        }
        #endregion

        public LSControlMagnifier()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The visual the lens enlarges. It must share a window with this control.
        /// </summary>
        public void SetVisual(Visual v)
        {
            PART_Brush.Visual = v;
        }

        /// <summary>
        /// Puts the lens in the middle of the control. SetVisual must have been called first.
        /// </summary>
        public void Reset()
        {
            X = 0.5 * (LayoutRoot.ActualWidth - PART_Grid.Width);
            Y = 0.5 * (LayoutRoot.ActualHeight - PART_Grid.Height);
            Update();
        }

        private void Update()
        {
            Canvas.SetLeft(PART_Grid, X);
            Canvas.SetTop(PART_Grid, Y);
            // The lens centre in the visual's own coordinates, which an absolute Viewbox uses.
            Point c = LayoutRoot.TransformToVisual(PART_Brush.Visual).Transform(new Point(X + 0.5 * PART_Grid.Width, Y + 0.5 * PART_Grid.Height));
            double w = PART_Grid.Width / Zoom;
            double h = PART_Grid.Height / Zoom;
            PART_Brush.Viewbox = new Rect(c.X - 0.5 * w, c.Y - 0.5 * h, w, h);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            RaiseClosingEvent();
        }

        private void PART_Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrag = true;
            lastPoint = e.GetPosition(LayoutRoot);
            // Capture keeps move events arriving after the pointer leaves the lens.
            Mouse.Capture(PART_Grid);
            e.Handled = true;
        }

        private void PART_Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDrag)
            {
                Point currentPt = e.GetPosition(LayoutRoot);
                X = X + currentPt.X - lastPoint.X;
                Y = Y + currentPt.Y - lastPoint.Y;
                lastPoint = currentPt;
                Update();
            }
        }

        private void PART_Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDrag = false;
            Mouse.Capture(null);
        }
    }
}
