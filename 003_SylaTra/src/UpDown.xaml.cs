/*
 * An integer spinner whose Value and Unit are dependency properties, so they can be bound. The
 * buttons read the number from the numberValue text, step it, and write it back through Value.
 * Decrementing stops at zero, while incrementing has no upper limit.
 */
using System.Windows;
using System.Windows.Controls;

namespace SylaTra
{
    public partial class UpDown : UserControl
    {

        #region DependencyProperty

        /// <summary>
        /// Value defaults to 0, and changes to it reach bindings through the dependency property
        /// system.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(int), typeof(UpDown),
                      new PropertyMetadata(0, new PropertyChangedCallback(UpDown.ValueChanged)));

        public int Value
        {
            get { return (int)this.GetValue(UpDown.ValueProperty); }
            set 
            { 
                this.SetValue(UpDown.ValueProperty, value);
            }
        }

        public static readonly DependencyProperty UnitProperty
            = DependencyProperty.Register("Unit", typeof(string), typeof(UpDown),
                      new PropertyMetadata("", new PropertyChangedCallback(UpDown.ValueChanged)));

        public string Unit
        {
            get { return (string)this.GetValue(UpDown.UnitProperty); }
            set 
            {
                this.SetValue(UpDown.UnitProperty, value);
            }
                
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        public UpDown()
        {
            InitializeComponent();
        }

        private void Increment(object sender, RoutedEventArgs e)
        {
            // The handler reads the displayed text rather than Value, so non-numeric text makes
            // int.Parse throw a FormatException.
            int number = int.Parse(numberValue.Text);
            number++;
            this.Value = number;
        }

        private void Decrement(object sender, RoutedEventArgs e)
        {
            int number = int.Parse(numberValue.Text);
            // Zero is the floor, so a click at 0 leaves Value unchanged.
            if (number > 0)
            {
                number--;
                this.Value = number;
            }
        }


    }
}
