using System.Windows;

namespace SylaTra
{
    /// <summary>
    /// Interaction logic for RecordAreaWindow.xaml
    /// </summary>
    public partial class RecordAreaWindow : Window
    {
        /// <summary>
        /// The 1 px frame drawn just outside the recorded area; it holds no state of its own.
        /// </summary>
        public RecordAreaWindow()
        {
            InitializeComponent();
        }
    }
}
