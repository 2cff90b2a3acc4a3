/*
 * Hosts a draggable panel with clock, timer and countdown views, and shows one view at a time.
 * Pressing the left button on LayoutRoot starts a drag that the canvas tracks through mouse
 * capture, moving LayoutRoot by each pointer delta until release. The three toggle handlers choose
 * which grid is visible and keep the buttons' checked states matching. The reset buttons reach
 * TimerModel instances stored as resources. Clicking close only raises the bubbling Closing event,
 * and removing the control is left to whoever handles it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace SylaTra
{
    public partial class LSControlTimer : UserControl
    {
        /// <summary>
        /// lastPoint is the last mouse position in canvas coordinates. Each move shifts the border
        /// by the change since then.
        /// </summary>
        bool isDrag;
        Point lastPoint;

        #region Event

        /// <summary>
        /// Bubble routing lets any ancestor element handle Closing without a direct reference to
        /// this control.
        /// </summary>
        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent(
                    "Closing", RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler), typeof(LSControlTimer));

        public event RoutedEventHandler Closing
        {
            add { AddHandler(ClosingEvent, value); }
            remove { RemoveHandler(ClosingEvent, value); }
        }
        private void RaiseClosingEvent()
        {
            RaiseEvent(new RoutedEventArgs(LSControlTimer.ClosingEvent));
        }
        #endregion

        SolidColorBrush TransparentBg = new SolidColorBrush(Colors.Transparent);

        public LSControlTimer()
        {
            InitializeComponent();
            // The control starts in clock view, with GridB visible and only BtnClock checked, the
            // same state that BtnClock_Click sets.
            GridA.Visibility = System.Windows.Visibility.Collapsed;
            GridB.Visibility = System.Windows.Visibility.Visible;
            GridC.Visibility = System.Windows.Visibility.Collapsed;
            BtnClock.IsChecked = true;
            BtnTimer.IsChecked = false;
            BtnCountDown.IsChecked = false;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            RaiseClosingEvent();
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrag = true;
            lastPoint = e.GetPosition(canvas);
            // A transparent brush makes the whole canvas hit-testable, unlike a null background,
            // so moves over empty canvas areas still arrive during the drag.
            canvas.Background = this.TransparentBg;
            // Capture keeps move and button-up events going to the canvas even when the pointer
            // leaves it.
            Mouse.Capture(canvas);
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDrag)
            {
                Point currentPt = e.GetPosition(canvas);
                // The new position is the old Canvas.Left and Canvas.Top plus the pointer delta.
                // With lastPoint (100,50), the pointer at (110,45) and left 20, top 10, the result
                // is left 30, top 5.
                double left = currentPt.X - lastPoint.X + Canvas.GetLeft(LayoutRoot);
                double top = currentPt.Y - lastPoint.Y + Canvas.GetTop(LayoutRoot);
                Canvas.SetLeft(LayoutRoot, left);
                Canvas.SetTop(LayoutRoot, top);
                lastPoint = currentPt;
            }
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the background makes empty canvas areas transparent to the mouse again once
            // the drag ends.
            canvas.Background = null;
            isDrag = false;
            Mouse.Capture(null);
        }

        #region ToggleButton Click

        private void BtnClock_Click(object sender, RoutedEventArgs e)
        {
            GridA.Visibility = System.Windows.Visibility.Collapsed;
            GridB.Visibility = System.Windows.Visibility.Visible;
            GridC.Visibility = System.Windows.Visibility.Collapsed;
            BtnClock.IsChecked = true;
            BtnTimer.IsChecked = false;
            BtnCountDown.IsChecked = false;
        }

        private void BtnTimer_Click(object sender, RoutedEventArgs e)
        {
            GridA.Visibility = System.Windows.Visibility.Visible;
            GridB.Visibility = System.Windows.Visibility.Collapsed;
            GridC.Visibility = System.Windows.Visibility.Collapsed;
            BtnClock.IsChecked = false;
            BtnTimer.IsChecked = true;
            BtnCountDown.IsChecked = false;
        }

        private void BtnCountDown_Click(object sender, RoutedEventArgs e)
        {
            GridA.Visibility = System.Windows.Visibility.Collapsed;
            GridB.Visibility = System.Windows.Visibility.Collapsed;
            GridC.Visibility = System.Windows.Visibility.Visible;
            BtnClock.IsChecked = false;
            BtnTimer.IsChecked = false;
            BtnCountDown.IsChecked = true;
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            ((TimerModel)Resources["TimerModel"]).Reset();
        }

        private void BtnCountDownReset_Click(object sender, RoutedEventArgs e)
        {
            ((TimerModel)Resources["CountDownModel"]).Reset();
        }
        #endregion
    }
}
