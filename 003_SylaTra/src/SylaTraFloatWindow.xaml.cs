using System;
using System.Windows;
using System.Windows.Input;

namespace SylaTra
{
    /// <summary>
    /// The minimised toolbar: clicking it brings the toolbar back, dragging moves it.
    /// </summary>
    public partial class SylaTraFloatWindow : Window
    {
        private static SylaTraFloatWindow floatWindow = null;
        /// <summary>
        /// Single instance behind a private constructor, created on first call; call it on the UI
        /// thread only.
        /// </summary>
        public static SylaTraFloatWindow GetInstance()
        {
            if (floatWindow == null)
            {
                floatWindow = new SylaTraFloatWindow();
            }
            return floatWindow;
        }

        private SylaTraFloatWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Places the window at x, y but keeps it whole on the primary screen, so a toolbar dragged
        /// to a screen edge leaves it in sight.
        /// </summary>
        public void SetLocation(double x, double y)
        {
            this.Left = Math.Max(0, Math.Min(x, SystemParameters.PrimaryScreenWidth - Width));
            this.Top = Math.Max(0, Math.Min(y, SystemParameters.PrimaryScreenHeight - Height));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double left = Left;
            double top = Top;
            // DragMove returns when the button is released. A press that did not move the window
            // is a click.
            this.DragMove();
            if (left == Left && top == Top)
            {
                SylaTraMainWindow2.GetInstance().IsMinimize = false;
            }
        }
    }
}
