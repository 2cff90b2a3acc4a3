/*
 * Lets the user pick a ruler's background and border colors through two exposed color pickers; one
 * button resets both pickers to the configured defaults and notifies listeners, the other closes
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SylaTra {
	/// <summary>
	/// Interaction logic for LSRulerSetterWindow.xaml
	/// </summary>
	public partial class LSRulerSetterWindow : Window {

		/// <summary>
		/// Raised with this window as sender only after both pickers hold the default colors.
		/// </summary>
		public event DefaultHandler OnDefault;

		public ColorPicker.ColorPicker BgPicker {
			get { return this.picker1; }
		}

		public ColorPicker.ColorPicker BorderPicker {
			get { return this.picker2; }
		}

		public LSRulerSetterWindow() {
			InitializeComponent();
		}

		private void picker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e) {

		}

		private void picker2_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e) {

		}

		private void Button1_Click(object sender, RoutedEventArgs e) {
			// Defaults come from the app configuration as strings and are converted by StrToColor.
			string bgcol = AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBgCol);
			string bordercol = AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBorderCol);
			Color bg = LSTool.StrToColor(bgcol);
			Color bor = LSTool.StrToColor(bordercol);
			this.picker1.SelectedColor = bg;
			this.picker2.SelectedColor = bor;
			// Skipped when nothing has subscribed.
			if (OnDefault != null)
				OnDefault(this);
		}

		private void Button2_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}
