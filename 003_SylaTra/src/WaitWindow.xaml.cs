/*
 * A plain window whose only behavior is closing itself when its button is clicked.
 */
using System.Windows;

namespace SylaTra
{
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
