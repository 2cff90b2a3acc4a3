/*
 * Code-behind for a small dialog that shows the application version, closes on a button click and
 * can be dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SylaTra
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.VersionText.Text = "V" + App.APP_VERSION + " 版";
        }

        //关闭按钮
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //鼠标移动
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is down, which is why the check comes
                // first; pressing anywhere that raises this handler starts dragging the window.
                this.DragMove();
            }
        }
    }
}
