/*
 * Shows a modal message dialog for an owner window, showing the owner's ForegroundRect overlay
 * while it is open when the owner is a SylaTraMainWindow.
 */
using System.Windows;
using System.Windows.Input;

namespace SylaTra
{
	/// <summary>
	/// MessageWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MessageWindow : Window
	{
		public static void Show(Window owner, string msg)
		{
			// Any other owner, or null, gets the dialog with no overlay change.
			var sylaTra = owner as SylaTraMainWindow;
			if (sylaTra != null)
			{
				sylaTra.ForegroundRect.Visibility = Visibility.Visible;
			}

			var window = new MessageWindow() { Owner = owner };
			window.MsgTB.Text = msg;
			// Blocks until the dialog closes, so the overlay collapses only after it is dismissed.
			window.ShowDialog();

			if (sylaTra != null)
			{
				sylaTra.ForegroundRect.Visibility = Visibility.Collapsed;
			}

		}

		public MessageWindow()
		{
			this.InitializeComponent();
		}

		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Lets the window be moved by pressing on its grid.
			DragMove();
		}
}
}
