/*
 * Hosts a rich text box whose FlowDocument callers read and replace through Document, and whose
 * rendered width and height they read once layout has run; on load, keyboard focus moves to MyDoc.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace SylaTra
{
	/// <summary>
	/// LSTextEditWindow.xaml 的交互逻辑
	/// </summary>
	public partial class LSTextEditWindow : Window
	{
		public LSTextEditWindow()
		{
			this.InitializeComponent();
		}


        /// <summary>
        /// 加载文本内容
        /// </summary>
        public FlowDocument Document
        {
            set { this.MyTextBox.Document = value; }
            get { return this.MyTextBox.Document; }

        }

        public double GetTextWidth()
        {
            return this.MyTextBox.ActualWidth;
        }

        public double GetTextHeight()
        {
            return this.MyTextBox.ActualHeight;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MyDoc.Focus();
            Keyboard.Focus(this.MyDoc);
        }
	}
}
