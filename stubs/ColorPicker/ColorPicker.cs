// Stand-in for the outside ColorPicker control library (assembly ColorPicker), which no registry serves: a small
// picker whose red, green and blue sliders set SelectedColor (its alpha stays), with a swatch of the colour above.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorPicker
{
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        private readonly Border swatch = new Border { Height = 12, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private readonly Slider[] sliders = new Slider[3];
        // Set while the sliders are moved to show SelectedColor, so that does not set it again.
        private bool showing;

        public ColorPicker()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(swatch);
            Color[] tints = { Colors.Red, Colors.Green, Colors.Blue };
            for (int i = 0; i < sliders.Length; i++)
            {
                sliders[i] = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1,
                    Background = new SolidColorBrush(tints[i]) };
                sliders[i].ValueChanged += Slider_ValueChanged;
                panel.Children.Add(sliders[i]);
            }
            Content = panel;
            ShowColor(SelectedColor);
        }

        /// <summary>
        /// Raised whenever SelectedColor changes, by the user or in code, with the old and new colour.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!showing)
            {
                SelectedColor = Color.FromArgb(SelectedColor.A,
                    (byte)sliders[0].Value, (byte)sliders[1].Value, (byte)sliders[2].Value);
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.ShowColor((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue,
                SelectedColorChangedEvent));
        }

        private void ShowColor(Color color)
        {
            showing = true;
            sliders[0].Value = color.R;
            sliders[1].Value = color.G;
            sliders[2].Value = color.B;
            showing = false;
            swatch.Background = new SolidColorBrush(color);
        }
    }
}
