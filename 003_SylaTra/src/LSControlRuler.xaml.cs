/*
 * Provides an on-screen set of drawing instruments: a straight ruler, two set squares, a
 * protractor and a compass, each held in a Border on the PART_BG canvas that can be moved,
 * resized, rotated and used to trace a stroke. A press on a part stores the running action in
 * Gesture as a two-digit code, where the tens digit picks the instrument and the units digit the
 * action. The same press snapshots the instrument's left, top, size and angle into the p-fields.
 * On every move, PART_BG_MouseMove recomputes position, size, angle or a preview geometry in path
 * from the press point and that snapshot. On release, a drawn stroke goes to ShapeCreated
 * listeners, the preview is cleared and Gesture returns to -1; scales and clip shapes are rebuilt
 * whenever an instrument's inner grid changes size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace SylaTra
{
    public partial class LSControlRuler : UserControl, INotifyPropertyChanged, INotifyShapeCreated
    {
        /// <summary>
        /// Raised by the visibility properties with the property's own name, and only when the
        /// visibility really changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event ShapeCreatedEventHandler ShapeCreated;

        /// <summary>
        /// Listeners get a clone of the geometry, so the object they keep is separate from the
        /// preview path's own one. A null geometry raises nothing; the draw gestures leave null
        /// when a stroke is shorter than 2 px.
        /// </summary>
        private void NotifyShapeCreated(Geometry p)
        {
            if (ShapeCreated != null && p != null)
            {
                ShapeCreated(this, p.Clone());
            }
        }

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int Index);

        /// <summary>
        /// Converts millimetres to pixels from the ratio of the display's reported horizontal
        /// resolution to its reported horizontal size, read through a temporary WinForms panel's
        /// device context. For example, a reported 1920 px over 480 mm gives 4 px per mm, so 2 mm
        /// becomes 8 px. The panel, Graphics and DC are created and released again on each call,
        /// and each straight-scale routine calls it once per redraw.
        /// </summary>
        private static double MillimetersToPixelsWidth(double length)
        {
            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(panel.Handle);
            IntPtr hdc = graphics.GetHdc();
            int widthMm = GetDeviceCaps(hdc, 4); // 4:HORZSIZE
            int widthPx = GetDeviceCaps(hdc, 8); // 8:HORZRES
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            panel.Dispose();
            return (double)widthPx / widthMm * length;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the border's layout slot. The setter returns early
        /// when nothing changes, so PropertyChanged fires only on a real change; the next four
        /// properties follow the same pattern for the other instruments.
        /// </summary>
        public bool Ruler180Visible
        {
            get { return Ruler180_Border.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                Visibility v = value ? Visibility.Visible : Visibility.Hidden;
                if (Ruler180_Border.Visibility == v) return;
                Ruler180_Border.Visibility = v;
                NotifyPropertyChanged("Ruler180Visible");
            }
        }

        public bool Ruler30Visible
        {
            get { return Ruler30_Border.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                Visibility v = value ? Visibility.Visible : Visibility.Hidden;
                if (Ruler30_Border.Visibility == v) return;
                Ruler30_Border.Visibility = v;
                NotifyPropertyChanged("Ruler30Visible");
            }
        }

        public bool Ruler45Visible
        {
            get { return Ruler45_Border.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                Visibility v = value ? Visibility.Visible : Visibility.Hidden;
                if (Ruler45_Border.Visibility == v) return;
                Ruler45_Border.Visibility = v;
                NotifyPropertyChanged("Ruler45Visible");
            }
        }

        public bool RulerAngleVisible
        {
            get { return RulerAngle_Border.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                Visibility v = value ? Visibility.Visible : Visibility.Hidden;
                if (RulerAngle_Border.Visibility == v) return;
                RulerAngle_Border.Visibility = v;
                NotifyPropertyChanged("RulerAngleVisible");
            }
        }

        public bool RulerCompassVisible
        {
            get { return RulerCompass_Border.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                Visibility v = value ? Visibility.Visible : Visibility.Hidden;
                if (RulerCompass_Border.Visibility == v) return;
                RulerCompass_Border.Visibility = v;
                NotifyPropertyChanged("RulerCompassVisible");
            }
        }

        /// <summary>
        /// The members follow the same order as the gesture codes' tens digit, 1 to 5: straight
        /// ruler, 30° square, 45° square, protractor, compass.
        /// </summary>
        public enum Ruler
        {
            Ruler180,
            Ruler30,
            Ruler45,
            RulerAngle,
            RulerCompass
        }

        /// <summary>
        /// path is the one preview shape shared by every drawing gesture; it gets a black 2 px
        /// stroke here and is shown or hidden per stroke.
        /// </summary>
        public LSControlRuler()
        {
            InitializeComponent();
            path.Stroke = Brushes.Black;
            path.StrokeThickness = 2;
        }

        /// <summary>
        /// Rebuilds the straight ruler's scale as one frozen StreamGeometry of open vertical
        /// strokes hanging from the top edge, plus one label per tenth tick. Ticks start at x = 5
        /// and step by len until 5 px before the right edge. Every 10th tick is 25 px long, every
        /// 5th is 15 px and the rest are 10 px. With len = 8 and width 405, x runs 5, 13, … 397,
        /// giving 50 ticks and labels at n = 0, 10, 20, 30, 40.
        /// </summary>
        private void DrawRuler180Ticks()
        {
            List<Label> list_label = new List<Label>();

            StreamGeometry g = new StreamGeometry();
            g.FillRule = FillRule.EvenOdd;

            using (StreamGeometryContext ctx = g.Open())
            {
                double len = 2 * MillimetersToPixelsWidth(1);
                double width = Ruler180.ActualWidth;
                int dy = 0;
                int n = 0;
                for (double x = 5.0; x < width - 5.0; x += len)
                {
                    if (n % 10 == 0)
                    {
                        dy = 25;
                        Label label = new Label();

                        // A label is as wide as ten tick steps, and Canvas.SetLeft(x − Width/2)
                        // below centres it on its tick, so the number sits under the long mark.
                        label.Width = len * 10;
                        label.Height = len * 5 - 12;
                        label.Padding = new Thickness(0);

                        label.FontFamily = new FontFamily("Segoe UI");

                        // Binding Foreground to the border's BorderBrush makes the numbers follow
                        // the dial colour chosen in the setter window without a redraw.
                        Binding binding = new Binding("BorderBrush");
                        binding.Source = Ruler180_Border;
                        binding.Mode = BindingMode.OneWay;

                        label.SetBinding(Label.ForegroundProperty, binding);
                        label.VerticalContentAlignment = VerticalAlignment.Center;

                        // The first label is left-aligned at x = 2 because centring it on x = 5
                        // would push half of it past the left edge. Other labels show n / 10 by
                        // integer division, so n = 30 shows 3.
                        if (n == 0)
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Left;
                            label.Content = "0cm";
                            Canvas.SetLeft(label, 2);
                        }
                        else
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Center;
                            label.Content = "" + (n / 10);
                            Canvas.SetLeft(label, x - label.Width * 0.5);
                        }
                        Canvas.SetTop(label, dy);


                        list_label.Add(label);
                    }
                    else if (n % 5 == 0)
                        dy = 15;
                    else
                        dy = 10;

                    // Each tick is its own unfilled, open figure, so only its stroke is drawn.
                    ctx.BeginFigure(new Point(x, 0.0), false, false);
                    ctx.LineTo(new Point(x, dy), /* stroke */ true, /* smooth */ true);

                    n++;
                }
                ctx.Close();
            }
            // Freezing makes the geometry read-only, which works here because it is replaced whole
            // on each redraw rather than edited.
            g.Freeze();

            Ruler180_Ticks.Data = g;

            // The dial is cleared, then the ticks path goes back first and the labels after it.
            // This stops old labels stacking up on each size change and keeps the labels above the
            // ticks.
            Ruler180_Dial.Children.Clear();
            Ruler180_Dial.Children.Add(Ruler180_Ticks);
            foreach (Label l in list_label)
            {
                Ruler180_Dial.Children.Add(l);            
            }
        }

        /// <summary>
        /// Same scale as the straight ruler, but the run stops 80 px before the right edge of
        /// Ruler30 instead of 5.
        /// </summary>
        private void DrawRuler30Ticks()
        {
            List<Label> list_label = new List<Label>();

            StreamGeometry g = new StreamGeometry();
            g.FillRule = FillRule.EvenOdd;

            using (StreamGeometryContext ctx = g.Open())
            {
                double len = 2 * MillimetersToPixelsWidth(1);
                double width = Ruler30.ActualWidth;
                int dy = 0;
                int n = 0;
                for (double x = 5.0; x < width - 80; x += len)
                {
                    if (n % 10 == 0)
                    {
                        dy = 25;
                        Label label = new Label();
                        label.Width = len * 10;
                        label.Height = len * 5 - 12;
                        label.Padding = new Thickness(0);

                        label.FontFamily = new FontFamily("Segoe UI");

                        Binding binding = new Binding("BorderBrush");
                        binding.Source = Ruler30_Border;
                        binding.Mode = BindingMode.OneWay;

                        label.SetBinding(Label.ForegroundProperty, binding);
                        label.VerticalContentAlignment = VerticalAlignment.Center;

                        if (n == 0)
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Left;
                            label.Content = "0cm";
                            Canvas.SetLeft(label, 2);
                        }
                        else
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Center;
                            label.Content = "" + (n / 10);
                            Canvas.SetLeft(label, x - label.Width * 0.5);
                        }
                        Canvas.SetTop(label, dy);


                        list_label.Add(label);
                    }
                    else if (n % 5 == 0)
                        dy = 15;
                    else
                        dy = 10;

                    ctx.BeginFigure(new Point(x, 0.0), false, false);
                    ctx.LineTo(new Point(x, dy), /* stroke */ true, /* smooth */ true);

                    n++;
                }
                ctx.Close();
            }
            g.Freeze();

            Ruler30_Ticks.Data = g;

            Ruler30_Dial.Children.Clear();
            Ruler30_Dial.Children.Add(Ruler30_Ticks);
            foreach (Label l in list_label)
            {
                Ruler30_Dial.Children.Add(l);
            }
        }

        /// <summary>
        /// Same scale, starting at x = 50 and stopping 50 px before the right edge. The first label
        /// sits at 48 to line up with that start, and the draw and rotate gestures for this square
        /// use the same 50 px offset.
        /// </summary>
        private void DrawRuler45Ticks()
        {
            List<Label> list_label = new List<Label>();

            StreamGeometry g = new StreamGeometry();
            g.FillRule = FillRule.EvenOdd;

            using (StreamGeometryContext ctx = g.Open())
            {
                double len = 2 * MillimetersToPixelsWidth(1);
                double width = Ruler45.ActualWidth;
                int dy = 0;
                int n = 0;
                for (double x = 50.0; x < width - 50; x += len)
                {
                    if (n % 10 == 0)
                    {
                        dy = 25;
                        Label label = new Label();
                        label.Width = len * 10;
                        label.Height = len * 5 - 12;
                        label.Padding = new Thickness(0);

                        label.FontFamily = new FontFamily("Segoe UI");

                        Binding binding = new Binding("BorderBrush");
                        binding.Source = Ruler45_Border;
                        binding.Mode = BindingMode.OneWay;

                        label.SetBinding(Label.ForegroundProperty, binding);
                        label.VerticalContentAlignment = VerticalAlignment.Center;

                        if (n == 0)
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Left;
                            label.Content = "0cm";
                            Canvas.SetLeft(label, 48);
                        }
                        else
                        {
                            label.HorizontalContentAlignment = HorizontalAlignment.Center;
                            label.Content = "" + (n / 10);
                            Canvas.SetLeft(label, x - label.Width * 0.5);
                        }
                        Canvas.SetTop(label, dy);


                        list_label.Add(label);
                    }
                    else if (n % 5 == 0)
                        dy = 15;
                    else
                        dy = 10;

                    ctx.BeginFigure(new Point(x, 0.0), false, false);
                    ctx.LineTo(new Point(x, dy), /* stroke */ true, /* smooth */ true);

                    n++;
                }
                ctx.Close();
            }
            g.Freeze();

            Ruler45_Ticks.Data = g;

            Ruler45_Dial.Children.Clear();
            Ruler45_Dial.Children.Add(Ruler45_Ticks);
            foreach (Label l in list_label)
            {
                Ruler45_Dial.Children.Add(l);
            }
        }

        /// <summary>
        /// Draws the protractor around centre (x0, y0), the middle of the base 10 px above the
        /// bottom, with r equal to half the width. Before the degree marks it draws a 50 px
        /// vertical line and a 100 px horizontal line crossing at the centre, plus a half circle of
        /// radius 50 over them.
        /// </summary>
        private void DrawRulerAngleTicks()
        {
            List<Label> list_label = new List<Label>();

            StreamGeometry g = new StreamGeometry();
            g.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = g.Open())
            {
                double x0 = RulerAngle.ActualWidth / 2;
                double y0 = RulerAngle.ActualHeight - 10;
                double r = RulerAngle.ActualWidth / 2;
                ctx.BeginFigure(new Point(x0, y0), false, false);
                ctx.LineTo(new Point(x0, y0 - 50), true, true);
                ctx.BeginFigure(new Point(x0 - 50, y0), false, false);
                ctx.LineTo(new Point(x0 + 50, y0), true, true);
                ctx.BeginFigure(new Point(x0 - 50, y0), false, false);
                ctx.ArcTo(new Point(x0 + 50, y0), new Size(50, 50), 180, true, SweepDirection.Clockwise, true, true);
                // One pass per whole degree from 0 to 180. The angle is negated because screen y
                // grows downward, so rising theta walks from the right end of the base over the
                // top to the left. At theta = 0 the mark runs inward from (x0 + r, y0); at theta =
                // 90 it runs straight down from (x0, y0 − r).
                for (double theta = 0, b = 180; theta <= b; ++theta)
                {
                    double angle = -theta / 180 * Math.PI;
                    double x = Math.Cos(angle);
                    double y = Math.Sin(angle);
                    // Every 10th degree gets a 25 px outer mark, a guide line from radius r − 50
                    // in to radius 50, and a label. Every 5th degree gets a 15 px mark and the
                    // rest get 10 px.
                    if (theta % 10 == 0)
                    {
                        double p1x = x0 + r * x;
                        double p1y = y0 + r * y;
                        double p2x = x0 + (r - 25) * x;
                        double p2y = y0 + (r - 25) * y;
                        ctx.BeginFigure(new Point(p1x, p1y), false, false);
                        ctx.LineTo(new Point(p2x, p2y), true, true);


                        double p3x = x0 + (r - 50) * x;
                        double p3y = y0 + (r - 50) * y;
                        double p4x = x0 + 50 * x;
                        double p4y = y0 + 50 * y;
                        ctx.BeginFigure(new Point(p3x, p3y), false, false);
                        ctx.LineTo(new Point(p4x, p4y), true, true);

                        // The label takes no hit tests, so presses on a number pass to whatever
                        // lies beneath it.
                        Label label = new Label();
                        label.IsHitTestVisible = false;
                        label.Width = 40;
                        label.Height = 20;
                        label.Padding = new Thickness(0);

                        label.FontFamily = new FontFamily("Segoe UI");

                        Binding binding = new Binding("BorderBrush");
                        binding.Source = RulerAngle_Border;
                        binding.Mode = BindingMode.OneWay;

                        label.SetBinding(Label.ForegroundProperty, binding);
                        label.VerticalContentAlignment = VerticalAlignment.Center;

                        label.HorizontalContentAlignment = HorizontalAlignment.Center;
                        label.Content = "" + theta;
                        // The label is first centred on the dial centre, then turned about its own
                        // middle by 90 − theta and moved out by r − 35 along that degree's
                        // direction, with dy negated for screen y. At theta = 0 it is turned 90°
                        // and shifted right by r − 35; at theta = 90 it stays upright and is
                        // shifted straight up.
                        Canvas.SetLeft(label, x0 - label.Width * 0.5);
                        Canvas.SetTop(label, y0 - label.Height * 0.5);

                        double t = 90 - theta;
                        double tl = theta / 180 * Math.PI;
                        double dx = (r - 35) * Math.Cos(tl);
                        double dy = (r - 35) * Math.Sin(tl);
                        label.RenderTransformOrigin = new Point(0.5, 0.5);
                        TransformGroup tg = new TransformGroup();
                        tg.Children.Add(new RotateTransform(t));
                        tg.Children.Add(new TranslateTransform(dx, -dy));
                        label.RenderTransform = tg;


                        list_label.Add(label);
                    }
                    else if (theta % 5 == 0)
                    {
                        double p1x = x0 + r * x;
                        double p1y = y0 + r * y;
                        double p2x = x0 + (r - 15) * x;
                        double p2y = y0 + (r - 15) * y;
                        ctx.BeginFigure(new Point(p1x, p1y), false, false);
                        ctx.LineTo(new Point(p2x, p2y), /* stroke */ true, /* smooth */ true);
                    }
                    else
                    {
                        double p1x = x0 + r * x;
                        double p1y = y0 + r * y;
                        double p2x = x0 + (r - 10) * x;
                        double p2y = y0 + (r - 10) * y;
                        ctx.BeginFigure(new Point(p1x, p1y), false, false);
                        ctx.LineTo(new Point(p2x, p2y), /* stroke */ true, /* smooth */ true);
                    }
                }
                ctx.Close();
            }

            g.Freeze();
            RulerAngle_Ticks.Data = g;

            RulerAngle_Dial.Children.Clear();
            RulerAngle_Dial.Children.Add(RulerAngle_Ticks);
            foreach (Label l in list_label)
            {
                RulerAngle_Dial.Children.Add(l);
            }
        }

        /// <summary>
        /// Hides the instrument whose close control sent the press, through its visibility property
        /// so PropertyChanged is raised.
        /// </summary>
        private void OnClose(object sender, MouseButtonEventArgs e)
        {
            if(sender == Ruler180_CloseCtrl)
                this.Ruler180Visible = false;
            else if (sender == Ruler30_CloseCtrl)
                this.Ruler30Visible = false;
            else if (sender == Ruler45_CloseCtrl)
                this.Ruler45Visible = false;
            else if (sender == RulerAngle_CloseCtrl)
                this.RulerAngleVisible = false;
        }

        /// <summary>
        /// -1 means no gesture. For the straight ruler, 30° square, 45° square and protractor,
        /// codes 10/20/30/40 move them, 11/21/31/41 resize, 12/22/32/42 rotate and 13/23/33/43 draw
        /// along them. For the compass, 50 moves it, 51 changes its spread, 52 rotates it, 53
        /// changes its height and 55 draws an arc.
        /// </summary>
        private int _gesture = -1;

        /// <summary>
        /// A code in the instrument ranges gives PART_BG a Transparent brush, which WPF hit-tests.
        /// Any other code sets a null background, which WPF does not hit-test. Setting the same
        /// value again is ignored.
        /// </summary>
        private int Gesture
        {
            get { return _gesture; }
            set
            {
                if (_gesture == value) return;
                _gesture = value;
                switch (_gesture)
                {
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        PART_BG.Background = bgTransparent;
                        break;
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                        PART_BG.Background = bgTransparent;
                        break;
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                        PART_BG.Background = bgTransparent;
                        break;
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                        PART_BG.Background = bgTransparent;
                        break;
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                        PART_BG.Background = bgTransparent;
                        break;
                    default:
                        PART_BG.Background = null;
                        break;
                }
            }
        }

        /// <summary>
        /// A snapshot taken at the press, in PART_BG coordinates. Every move recomputes from the
        /// press point and these values rather than from the last move, so rounding never carries
        /// from one move into the next.
        /// </summary>
        private double pPressX;
        private double pPressY;

        private double pLeft;
        private double pTop;
        private double pWidth;
        private double pHeight;
        private double pAngle;

        /// <summary>
        /// sweepAngle and markX/markY are used only by the compass arc gesture. lnStartX/lnStartY
        /// hold the foot of the press point on a ruler edge, where the line preview starts.
        /// </summary>
        private double sweepAngle;
        private double markX;
        private double markY;

        private double lnStartX;
        private double lnStartY;

        /// <summary>
        /// A press that reaches the background itself resets the gesture, so moves after it change
        /// nothing until a part is pressed again.
        /// </summary>
        private void PART_BG_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Gesture = -1;
        }

        /// <summary>
        /// For the draw codes 13, 23, 33, 43 and 55, the release hands the preview geometry to
        /// ShapeCreated listeners, then hides and empties the preview. The other codes need nothing
        /// here because their moves have already applied the change. In every case the gesture is
        /// reset and mouse capture released.
        /// </summary>
        private void PART_BG_MouseUp(object sender, MouseButtonEventArgs e)
        {
            switch (Gesture)
            {
                case 10:
                    break;
                case 11:
                    break;
                case 12:
                    break;
                case 13:
                    NotifyShapeCreated(path.Data);
                    path.Visibility = Visibility.Hidden;
                    path.Data = null;
                    break;
                case 20:
                    break;
                case 21:
                    break;
                case 22:
                    break;
                case 23:
                    NotifyShapeCreated(path.Data);
                    path.Visibility = Visibility.Hidden;
                    path.Data = null;
                    break;
                case 30:
                    break;
                case 31:
                    break;
                case 32:
                    break;
                case 33:
                    NotifyShapeCreated(path.Data);
                    path.Visibility = Visibility.Hidden;
                    path.Data = null;
                    break;
                case 40:
                    break;
                case 41:
                    break;
                case 42:
                    break;
                case 43:
                    NotifyShapeCreated(path.Data);
                    path.Visibility = Visibility.Hidden;
                    path.Data = null;
                    break;
                case 50:
                    break;
                case 51:
                    break;
                case 52:
                    break;
                case 53:
                    break;
                case 54:
                    break;
                case 55:
                    NotifyShapeCreated(path.Data);
                    path.Visibility = Visibility.Hidden;
                    path.Data = null;
                    break;
            }
            Gesture = -1;
            Mouse.Capture(null);
        }

        /// <summary>
        /// The one Transparent brush put on PART_BG while a gesture runs.
        /// </summary>
        SolidColorBrush bgTransparent = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Acts only while the left button is down. Positions are read against PART_BG, the same
        /// frame the snapshot fields were taken in.
        /// </summary>
        private void PART_BG_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(PART_BG);

                switch (Gesture)
                {
                    case 10:
                        {
                            // A move adds the mouse offset since the press to the snapshot
                            // position. A press at (100, 100) with left 40 and top 40, moved to
                            // (130, 90), gives left 70 and top 30.
                            double left = pLeft + point.X - pPressX;
                            double top = pTop + point.Y - pPressY;
                            Canvas.SetLeft(Ruler180_Border, left);
                            Canvas.SetTop(Ruler180_Border, top);
                        }
                        break;
                    case 11:
                        {
                            // The mouse offset becomes a length L and a direction, the ruler's
                            // angle is taken away, and the cosine part gives how far the mouse
                            // moved along the ruler's own length. With the ruler turned 90° and
                            // the mouse moved 30 px down, asrc becomes 0 and the width grows by
                            // 30. Widths below MinWidth are raised to it.
                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            double newdx = pPressX + Math.Cos(asrc) * L;
                            double dW = pWidth + newdx - pPressX;
                            if (dW < Ruler180_Border.MinWidth)
                                dW = Ruler180_Border.MinWidth;
                            Ruler180_Border.Width = dW;
                        }
                        break;
                    case 12:
                        {

                            // The pivot is (5, 0) in the border, where the ticks start, and the
                            // rotation centre is set to it, so its canvas point stays at pLeft +
                            // 5, pTop. The new angle is the snapshot angle plus the change in
                            // direction from pivot to mouse. With a pivot-relative press at (100,
                            // 0) and the mouse now at (0, 100), π/2 is added: 90°, clockwise on
                            // screen.
                            double x0 = 5;
                            double y0 = 0;
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double a = Math.Atan2(dzy, dzx) - asrc;
                            Ruler180_Rotate.CenterX = x0;
                            Ruler180_Rotate.CenterY = y0;
                            Ruler180_Rotate.Angle = pAngle + a * 180 / Math.PI;
                        }
                        break;
                    case 13:
                        {
                            // Builds the ruler edge from the pivot (pLeft + 5, pTop) along pAngle
                            // for pWidth px, then drops the mouse onto that line. With edge
                            // direction (A, B), h and k equal the pivot plus (A, B) times (A·(x −
                            // x0) + B·(y − y0)) / (A² + B²). For a level ruler B = 0, so h = x and
                            // k = y0, and the line end slides along the edge whatever the mouse
                            // height.
                            double ang = Math.PI * pAngle / 180;
                            double x0 = pLeft + 5;
                            double y0 = pTop + 0;
                            double x1 = x0 + pWidth * Math.Cos(ang);
                            double y1 = y0 + pWidth * Math.Sin(ang);
                            double x = point.X;
                            double y = point.Y;
                            //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                            //该直尺与鼠标落点所成的图形即为点 (x0,y0)，(x1,y1)，(a,b) 所成的图形
                            //求鼠标落点 (x,y) 在直尺所在直线上的垂足坐标

                            double A = x1 - x0;
                            double B = y1 - y0;
                            double ABxAB = A * B;
                            double A2 = A * A;
                            double B2 = B * B;
                            double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                            double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                            double dx = h - lnStartX;
                            double dy = k - lnStartY;
                            // A stroke shorter than 2 px clears the preview, so a plain click
                            // leaves null geometry and the release raises no event.
                            if (Math.Sqrt(dx * dx + dy * dy) < 2)
                            {
                                path.Data = null;
                            }
                            else
                            {
                                var p = new LineGeometry();
                                p.StartPoint = new Point(lnStartX, lnStartY);
                                p.EndPoint = new Point(h, k);
                                path.Data = p;
                            }
                        }
                        break;
                    case 20:
                        {
                            double left = pLeft + point.X - pPressX;
                            double top = pTop + point.Y - pPressY;
                            Canvas.SetLeft(Ruler30_Border, left);
                            Canvas.SetTop(Ruler30_Border, top);
                        }
                        break;
                    case 21:
                        {
                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            double newdx = pPressX + Math.Cos(asrc) * L;
                            // Same along-axis resize as the straight ruler, but held between
                            // MinWidth and MaxWidth. The height is set to width / √3 so the
                            // triangle keeps its 30° angle: width 300 gives height about 173.2.
                            double dw = pWidth + newdx - pPressX;
                            if (dw < Ruler30_Border.MinWidth)
                                dw = Ruler30_Border.MinWidth;
                            else if (dw > Ruler30_Border.MaxWidth)
                                dw = Ruler30_Border.MaxWidth;
                            Ruler30_Border.Width = dw;
                            Ruler30_Border.Height = dw / Math.Sqrt(3);
                        }
                        break;
                    case 22:
                        {
                            double x0 = 5;
                            double y0 = 0;
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double a = Math.Atan2(dzy, dzx) - asrc;
                            Ruler30_Rotate.CenterX = x0;
                            Ruler30_Rotate.CenterY = y0;
                            Ruler30_Rotate.Angle = pAngle + a * 180 / Math.PI;
                        }
                        break;
                    case 23:
                        {
                            double ang = Math.PI * pAngle / 180;
                            double x0 = pLeft + 5;
                            double y0 = pTop + 0;
                            double x1 = x0 + pWidth * Math.Cos(ang);
                            double y1 = y0 + pWidth * Math.Sin(ang);
                            double x = point.X;
                            double y = point.Y;
                            //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                            double A = x1 - x0;
                            double B = y1 - y0;
                            double ABxAB = A * B;
                            double A2 = A * A;
                            double B2 = B * B;
                            // Same foot-of-perpendicular step as code 13, along the 30° square's
                            // top edge from 5 px in.
                            double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                            double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                            double dx = h - lnStartX;
                            double dy = k - lnStartY;
                            if (Math.Sqrt(dx * dx + dy * dy) < 2)
                            {
                                path.Data = null;
                            }
                            else
                            {
                                var p = new LineGeometry();
                                p.StartPoint = new Point(lnStartX, lnStartY);
                                p.EndPoint = new Point(h, k);
                                path.Data = p;
                            }
                        }
                        break;
                    case 30:
                        {
                            double left = pLeft + point.X - pPressX;
                            double top = pTop + point.Y - pPressY;
                            Canvas.SetLeft(Ruler45_Border, left);
                            Canvas.SetTop(Ruler45_Border, top);
                        }
                        break;
                    case 31:
                        {
                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            double newdx = pPressX + Math.Cos(asrc) * L;
                            double dw = pWidth + newdx - pPressX;
                            if (dw < Ruler45_Border.MinWidth)
                                dw = Ruler45_Border.MinWidth;
                            else if (dw > Ruler45_Border.MaxWidth)
                                dw = Ruler45_Border.MaxWidth;
                            Ruler45_Border.Width = dw;
                            // The height is half the width. OnRulerSizeChanged puts the bottom
                            // corner at (h, h), so with h = L / 2 it lies under the middle of the
                            // top edge and both top corners are 45°: width 300 gives height 150
                            // and the corner at (150, 150).
                            Ruler45_Border.Height = dw * 0.5;
                        }
                        break;
                    case 32:
                        {
                            // The pivot sits at x = 50, where this square's scale begins, so it
                            // turns about the scale's zero mark.
                            double x0 = 50;
                            double y0 = 0;
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double a = Math.Atan2(dzy, dzx) - asrc;
                            Ruler45_Rotate.CenterX = x0;
                            Ruler45_Rotate.CenterY = y0;
                            Ruler45_Rotate.Angle = pAngle + a * 180 / Math.PI;
                        }
                        break;
                    case 33:
                        {
                            double ang = Math.PI * pAngle / 180;
                            // The edge line starts 50 px in, matching the scale's zero, and the
                            // mouse is projected onto it as in code 13.
                            double x0 = pLeft + 50;
                            double y0 = pTop + 0;
                            double x1 = x0 + pWidth * Math.Cos(ang);
                            double y1 = y0 + pWidth * Math.Sin(ang);
                            double x = point.X;
                            double y = point.Y;
                            //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                            double A = x1 - x0;
                            double B = y1 - y0;
                            double ABxAB = A * B;
                            double A2 = A * A;
                            double B2 = B * B;
                            double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                            double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                            double dx = h - lnStartX;
                            double dy = k - lnStartY;
                            if (Math.Sqrt(dx * dx + dy * dy) < 2)
                            {
                                path.Data = null;
                            }
                            else
                            {
                                var p = new LineGeometry();
                                p.StartPoint = new Point(lnStartX, lnStartY);
                                p.EndPoint = new Point(h, k);
                                path.Data = p;
                            }
                        }
                        break;
                    case 40:
                        {
                            double left = pLeft + point.X - pPressX;
                            double top = pTop + point.Y - pPressY;
                            Canvas.SetLeft(RulerAngle_Border, left);
                            Canvas.SetTop(RulerAngle_Border, top);
                        }
                        break;
                    case 41:
                        {
                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            // Here the sine part gives the mouse travel along the protractor's own
                            // vertical axis. The new height dh sets the width to (dh − 10) × 2, so
                            // the arc of radius h − 10 drawn in OnRulerSizeChanged spans the full
                            // width: dh = 110 gives width 200. The lower bound is the height whose
                            // width equals MinWidth.
                            double newdy = pPressY + Math.Sin(asrc) * L;
                            double dh = pHeight + newdy - pPressY;
                            if (dh < RulerAngle_Border.MinWidth * 0.5 + 10)
                                dh = RulerAngle_Border.MinWidth * 0.5 + 10;

                            RulerAngle_Border.Width = (dh - 10) * 2;
                            RulerAngle_Border.Height = dh;
                        }
                        break;
                    case 42:
                        {
                            // The pivot is the centre of the base line, the same centre the degree
                            // marks use, so the protractor turns about its origin.
                            double x0 = RulerAngle_Border.ActualWidth / 2;
                            double y0 = RulerAngle_Border.ActualHeight - 10;
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double a = Math.Atan2(dzy, dzx) - asrc;
                            RulerAngle_Rotate.Angle = pAngle + a * 180 / Math.PI;
                            RulerAngle_Rotate.CenterX = x0;
                            RulerAngle_Rotate.CenterY = y0;
                        }
                        break;
                    case 43:
                        {
                            // An arc along the curved edge: centre the base-line centre, radius
                            // height − 10, from the direction of the press point to that of the
                            // mouse. The turn is wrapped into (-π, π], as the dial is a semicircle.
                            double x1 = pLeft + RulerAngle_Border.ActualWidth / 2;
                            double y1 = pTop + RulerAngle_Border.ActualHeight - 10;
                            double r = RulerAngle_Border.ActualHeight - 10;
                            double asrc = Math.Atan2(pPressY - y1, pPressX - x1);
                            double delta = Math.Atan2(point.Y - y1, point.X - x1) - asrc;
                            while (delta <= -Math.PI) delta += 2 * Math.PI;
                            while (delta > Math.PI) delta -= 2 * Math.PI;
                            // An arc length |delta| × r under 2 px clears the preview: with r =
                            // 100, a turn of 0.01 rad (1 px) draws nothing. A positive delta is
                            // clockwise on screen because y grows downward.
                            if (Math.Abs(delta) * r < 2)
                            {
                                path.Data = null;
                            }
                            else
                            {
                                PathFigure f = new PathFigure();
                                f.StartPoint = new Point(x1 + r * Math.Cos(asrc), y1 + r * Math.Sin(asrc));
                                ArcSegment ar = new ArcSegment();
                                ar.Point = new Point(x1 + r * Math.Cos(asrc + delta), y1 + r * Math.Sin(asrc + delta));
                                ar.SweepDirection = delta > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                                ar.Size = new Size(r, r);
                                f.Segments.Add(ar);
                                PathGeometry p = new PathGeometry();
                                p.Figures.Add(f);
                                path.Data = p;
                            }
                        }
                        break;
                    case 50:
                        {
                            double left = pLeft + point.X - pPressX;
                            double top = pTop + point.Y - pPressY;
                            Canvas.SetLeft(RulerCompass_Border, left);
                            Canvas.SetTop(RulerCompass_Border, top);
                        }
                        break;
                    case 51:
                        {
                            // foot2R is the present leg length, from the half-spread dx1 and the
                            // height below the 120 px top. The new width uses the rulers'
                            // along-axis projection, held between 120 (legs closed, height foot2R
                            // + 120) and 2·foot2R + 120 (legs flat, height 120). In between,
                            // height keeps leg length: at 200×300, foot2R = √(40² + 180²) ≈ 184.4,
                            // and width 260 gives dx1 = 70, dy1 ≈ 170.6, height ≈ 290.6.
                            double dy1 = RulerCompass_Border.ActualHeight - 120;
                            double dx1 = RulerCompass_Border.ActualWidth * 0.5 - 60;
                            double foot2R = Math.Sqrt(dy1 * dy1 + dx1 * dx1);
                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            double newdx = pPressX + Math.Cos(asrc) * L;
                            double dw = pWidth + newdx - pPressX;
                            double dh;
                            if (dw < 2 * 60)
                            {
                                dw = 2 * 60;
                                dh = foot2R + 120;
                            }
                            else if (dw > 2 * foot2R + 2 * 60)
                            {
                                dw = 2 * foot2R + 2 * 60;
                                dh = 120;
                            }
                            else
                            {
                                dx1 = dw * 0.5 - 60;
                                dy1 = Math.Sqrt(foot2R * foot2R - dx1 * dx1);
                                dh = dy1 + 120;
                            }
                            RulerCompass_Border.Width = dw;
                            RulerCompass_Border.Height = dh;
                            // Moving the top by the change in height keeps pTop + pHeight, the
                            // bottom edge, in place. The rotation centre follows to 40 px above
                            // the new bottom.
                            Canvas.SetTop(RulerCompass_Border, pTop - dh + pHeight);
                            RulerCompass_Rotate.CenterY = dh - 40;
                        }
                        break;
                    case 52:
                        {
                            //计算旋转角度
                            double x0 = 60;
                            // The pivot, 60 px in and 40 px above the bottom, is also set as the
                            // rotation centre. The result is folded into [0, 360): a snapshot of
                            // 350° turned by +20° gives 10°.
                            double y0 = RulerCompass_Border.ActualHeight - 40;
                            ////从坐标落点指向坐标原点的向量(x0,y0),(dzxsrc,dzysrc)
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            ////移动后从(x,y)指向坐标原点(x0,y0)的向量
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double angle = Math.Atan2(dzy, dzx) - asrc;
                            angle = pAngle + angle * 180 / Math.PI;
                            while (angle < 0) angle += 360;
                            while (angle >= 360) angle -= 360;
                            RulerCompass_Rotate.Angle = angle;
                            RulerCompass_Rotate.CenterX = x0;
                            RulerCompass_Rotate.CenterY = y0;
                        }
                        break;
                    case 53:
                        {
                            //注意：这种处理方式并不完美。如果想保持此工具的上下平衡，同时尽量使整体长度最小，这种方式是不可行的
                            double dx1 = RulerCompass_Border.ActualWidth * 0.5 - 60;
                            // minH is the smallest height allowed for the present spread: 120 plus
                            // √(120² − dx1²) when dx1 < 120, otherwise 120. At width 200, dx1 =
                            // 40, so minH ≈ 120 + 113.1 = 233.1.
                            double minH;
                            if (dx1 < 120)
                                minH = Math.Sqrt(120 * 120 - dx1 * dx1);
                            else
                                minH = 0;
                            minH += 120;

                            double ex = point.X - pPressX;
                            double ey = point.Y - pPressY;
                            double L = Math.Sqrt(ex * ex + ey * ey);
                            double asrc = Math.Atan2(ey, ex);
                            asrc -= pAngle * Math.PI / 180;
                            // The sine part along the compass's own axis is subtracted, so moving
                            // the mouse up grows the height and moving it down shrinks it, down to
                            // minH.
                            double dh = pHeight - Math.Sin(asrc) * L;
                            if (dh < minH)  //限制最小高度避免变形
                                dh = minH;

                            RulerCompass_Border.Height = dh;
                            Canvas.SetTop(RulerCompass_Border, pTop - dh + pHeight);
                            RulerCompass_Rotate.CenterY = dh - 40;
                        }
                        break;
                    case 54:
                        break;
                    case 55:
                        {
                            //计算旋转角度
                            double x0 = 60;
                            // Same pivot and [0, 360) folding as code 52, so the drawing leg turns
                            // with the mouse while the arc is being measured.
                            double y0 = RulerCompass_Border.ActualHeight - 40;
                            ////从坐标落点指向坐标原点的向量(x0,y0),(dzxsrc,dzysrc)
                            double dzxsrc = pPressX - pLeft - x0;
                            double dzysrc = pPressY - pTop - y0;
                            double asrc = Math.Atan2(dzysrc, dzxsrc);
                            ////移动后从(x,y)指向坐标原点(x0,y0)的向量
                            double dzx = point.X - pLeft - x0;
                            double dzy = point.Y - pTop - y0;
                            double rotAngle = Math.Atan2(dzy, dzx) - asrc;
                            rotAngle = pAngle + rotAngle * 180 / Math.PI;
                            while (rotAngle < 0) rotAngle += 360;
                            while (rotAngle >= 360) rotAngle -= 360;
                            RulerCompass_Rotate.Angle = rotAngle;
                            RulerCompass_Rotate.CenterX = x0;
                            RulerCompass_Rotate.CenterY = y0;

                            // The pivot (x0, y0) is the rotation centre, so its canvas point
                            // pLeft + x0, pTop + y0 does not move while the compass turns,
                            // and it serves as the arc centre. r = pWidth - 120 is the gap
                            // between the two leg tips, which the size handler places at x = 60
                            // and x = width - 60.
                            double x1 = pLeft + x0;
                            double y1 = pTop + y0;
                            double r = pWidth - 120;

                            //圆心(x1,y1)

                            dzx = markX - x1;   //向量(dzx,dzy)
                            dzy = markY - y1;
                            asrc = Math.Atan2(dzy, dzx);    //起始方向向量的弧度

                            dzx = point.X - x1;   //向量(dzx,dzy)
                            dzy = point.Y - y1;
                            double dest = Math.Atan2(dzy, dzx); //目标方向向量的弧度
                            // Each move adds only the short turn between the last mouse direction
                            // and the current one, wrapped into (-π, π]. Crossing the ±π seam of
                            // Atan2 therefore never jumps by a full turn. Summed into
                            // sweepAngle, this gives the total sweep of the stroke, which can exceed
                            // one turn; three quarter-turn moves give 3π/2.
                            double delta = dest - asrc;
                            while (delta <= -Math.PI) delta += 2 * Math.PI;
                            while (delta > Math.PI) delta -= 2 * Math.PI;
                            sweepAngle += delta;
                            markX = point.X;
                            markY = point.Y;

                            // The start and end points lie on the circle at the snapshot angle and
                            // at the present angle, which is where the drawing leg stood at the
                            // press and stands now.
                            double angStart = pAngle * Math.PI / 180;
                            double angEnd = rotAngle * Math.PI / 180;
                            double ptStartX = x1 + r * Math.Cos(angStart);
                            double ptStartY = y1 + r * Math.Sin(angStart);
                            double ptEndX = x1 + r * Math.Cos(angEnd);
                            double ptEndY = y1 + r * Math.Sin(angEnd);

                            // sweepAngle picks the shape. At −2π or below, or 2π or above, the
                            // stroke has gone once round and a full circle is drawn. In between, a
                            // closed pie slice runs from the centre to the start point and arcs to
                            // the end, counterclockwise when negative and clockwise when positive.
                            // IsLargeArc is set past half a turn, so a sweep of 3π/2 takes the
                            // long way round rather than the short quarter.
                            if (sweepAngle < -2 * Math.PI)
                            {
                                path.Data = new EllipseGeometry(new Point(x1, y1), r, r);
                            }
                            else if (sweepAngle < 0)
                            {
                                PathFigure f = new PathFigure();
                                f.IsClosed = true;
                                f.StartPoint = new Point(x1, y1);
                                f.Segments.Add(new LineSegment(new Point(ptStartX, ptStartY), true));
                                ArcSegment ar = new ArcSegment();
                                ar.Point = new Point(ptEndX, ptEndY);
                                ar.RotationAngle = sweepAngle;
                                ar.SweepDirection = SweepDirection.Counterclockwise;
                                ar.IsLargeArc = sweepAngle < -Math.PI;
                                ar.Size = new Size(r, r);
                                f.Segments.Add(ar);
                                PathGeometry p = new PathGeometry();
                                p.Figures.Add(f);
                                path.Data = p;
                            }
                            else if (sweepAngle < 2 * Math.PI)
                            {
                                PathFigure f = new PathFigure();
                                f.IsClosed = true;
                                f.StartPoint = new Point(x1, y1);
                                f.Segments.Add(new LineSegment(new Point(ptStartX, ptStartY), true));
                                ArcSegment ar = new ArcSegment();
                                ar.Point = new Point(ptEndX, ptEndY);
                                ar.RotationAngle = sweepAngle;
                                ar.SweepDirection = SweepDirection.Clockwise;
                                ar.IsLargeArc = sweepAngle > Math.PI;
                                ar.Size = new Size(r, r);
                                f.Segments.Add(ar);
                                PathGeometry p = new PathGeometry();
                                p.Figures.Add(f);
                                path.Data = p;
                            }
                            else
                            {
                                path.Data = new EllipseGeometry(new Point(x1, y1), r, r);
                            }
                        }
                        break;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts a draw gesture on whichever dial or compass leg was pressed. Each branch
        /// snapshots the instrument, shows an empty preview and captures the mouse to the pressed
        /// element, so moves keep arriving after the pointer leaves it. It also raises the
        /// instrument above the others.
        /// </summary>
        private void OnMouseDownDial(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;

            if (sender == Ruler180_Dial)
            {
                Gesture = 13;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler180_Border);
                pTop = Canvas.GetTop(Ruler180_Border);
                pWidth = Ruler180_Border.Width;
                pAngle = Ruler180_Rotate.Angle;

                //直线
                double ang = Math.PI * pAngle / 180;
                double x0 = pLeft + 5;
                double y0 = pTop + 0;
                double x1 = x0 + pWidth * Math.Cos(ang);
                double y1 = y0 + pWidth * Math.Sin(ang);
                double x = p.X;
                double y = p.Y;
                //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                double A = x1 - x0;
                double B = y1 - y0;
                double ABxAB = A * B;
                double A2 = A * A;
                double B2 = B * B;
                double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                // The stroke starts at the foot of the press point on the edge rather than at the
                // press point itself, so the drawn line lies on the ruler's edge from its first
                // point.
                lnStartX = h;
                lnStartY = k;
                path.Data = null;
                path.Visibility = Visibility.Visible;

                Mouse.Capture(Ruler180_Dial);
                BringToFront(Ruler180_Border);
            }
            else if (sender == Ruler30_Dial)
            {
                Gesture = 23;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler30_Border);
                pTop = Canvas.GetTop(Ruler30_Border);
                pWidth = Ruler30_Border.Width;
                pAngle = Ruler30_Rotate.Angle;

                //直线
                double ang = Math.PI * pAngle / 180;
                double x0 = pLeft + 5;
                double y0 = pTop + 0;
                double x1 = x0 + pWidth * Math.Cos(ang);
                double y1 = y0 + pWidth * Math.Sin(ang);
                double x = p.X;
                double y = p.Y;
                //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                double A = x1 - x0;
                double B = y1 - y0;
                double ABxAB = A * B;
                double A2 = A * A;
                double B2 = B * B;
                double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                lnStartX = h;
                lnStartY = k;
                path.Data = null;
                path.Visibility = Visibility.Visible;

                Mouse.Capture(Ruler30_Dial);
                BringToFront(Ruler30_Border);
            }
            else if (sender == Ruler45_Dial)
            {
                Gesture = 33;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler45_Border);
                pTop = Canvas.GetTop(Ruler45_Border);
                pWidth = Ruler45_Border.Width;
                pAngle = Ruler45_Rotate.Angle;

                //直线
                double ang = Math.PI * pAngle / 180;
                // The 45° square's edge starts 50 px in, as its scale and its draw move handler
                // do.
                double x0 = pLeft + 50;
                double y0 = pTop + 0;
                double x1 = x0 + pWidth * Math.Cos(ang);
                double y1 = y0 + pWidth * Math.Sin(ang);
                double x = p.X;
                double y = p.Y;
                //向量(x0 - x,y0 - y), (x1 - x0, y1 - y)
                double A = x1 - x0;
                double B = y1 - y0;
                double ABxAB = A * B;
                double A2 = A * A;
                double B2 = B * B;
                double h = (A2 * x + B2 * x0 + ABxAB * (y - y0)) / (A2 + B2);
                double k = (A2 * y0 + B2 * y + ABxAB * (x - x0)) / (A2 + B2);
                lnStartX = h;
                lnStartY = k;
                path.Data = null;
                path.Visibility = Visibility.Visible;

                Mouse.Capture(Ruler45_Dial);
                BringToFront(Ruler45_Border);
            }
            else if (sender == RulerAngle_Dial)
            {
                // The protractor's arc reads its centre and radius from the border on every move,
                // so no start point is computed here.
                Gesture = 43;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(RulerAngle_Border);
                pTop = Canvas.GetTop(RulerAngle_Border);
                pWidth = RulerAngle_Border.Width;
                pAngle = RulerAngle_Rotate.Angle;
                path.Data = null;
                path.Visibility = Visibility.Visible;

                Mouse.Capture(RulerAngle_Dial);
                BringToFront(RulerAngle_Border);
            }
            else if (sender == RulerCompassFoot2)
            {
                Gesture = 55;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(RulerCompass_Border);
                pTop = Canvas.GetTop(RulerCompass_Border);
                pWidth = RulerCompass_Border.Width;
                pHeight = RulerCompass_Border.Height;
                pAngle = RulerCompass_Rotate.Angle;
                // sweepAngle holds the accumulated sweep in radians and restarts at 0 for every
                // stroke. markX/markY hold the last mouse point the sweep was measured from.
                sweepAngle = 0;
                markX = pPressX;
                markY = pPressY;

                path.Data = null;
                path.Visibility = Visibility.Visible;

                Mouse.Capture(RulerCompassFoot2);
                BringToFront(RulerCompass_Border);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts a move gesture for the ruler whose move control was pressed. The snapshot
        /// position is what each move adds the mouse offset to.
        /// </summary>
        private void OnMouseDownCtrl(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (sender == Ruler180_Ctrl)
            {
                Gesture = 10;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler180_Border);
                pTop = Canvas.GetTop(Ruler180_Border);
                pWidth = Ruler180_Border.Width;
                pAngle = Ruler180_Rotate.Angle;

                Mouse.Capture(Ruler180_Ctrl);
                BringToFront(Ruler180_Border);
            }
            else if (sender == Ruler30_Ctrl)
            {
                Gesture = 20;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler30_Border);
                pTop = Canvas.GetTop(Ruler30_Border);
                pWidth = Ruler30_Border.Width;
                pAngle = Ruler30_Rotate.Angle;

                Mouse.Capture(Ruler30_Ctrl);
                BringToFront(Ruler30_Border);
            }
            else if (sender == Ruler45_Ctrl)
            {
                Gesture = 30;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler45_Border);
                pTop = Canvas.GetTop(Ruler45_Border);
                pWidth = Ruler45_Border.Width;
                pAngle = Ruler45_Rotate.Angle;

                Mouse.Capture(Ruler45_Ctrl);
                BringToFront(Ruler45_Border);
            }
            else if (sender == RulerAngle_Ctrl)
            {
                Gesture = 40;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(RulerAngle_Border);
                pTop = Canvas.GetTop(RulerAngle_Border);
                pWidth = RulerAngle_Border.Width;
                pAngle = RulerAngle_Rotate.Angle;

                Mouse.Capture(RulerAngle_Ctrl);
                BringToFront(RulerAngle_Border);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts a resize gesture; pWidth is the base the along-axis travel is added to. For the
        /// protractor, pHeight is the base that code 41 works from.
        /// </summary>
        private void OnMouseDownResize(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (sender == Ruler180_ResizeCtrl)
            {
                Gesture = 11;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler180_Border);
                pTop = Canvas.GetTop(Ruler180_Border);
                pWidth = Ruler180_Border.Width;
                pHeight = RulerAngle_Border.Height;
                pAngle = Ruler180_Rotate.Angle;

                Mouse.Capture(Ruler180_ResizeCtrl);
                BringToFront(Ruler180_Border);
            }
            else if (sender == Ruler30_ResizeCtrl)
            {
                Gesture = 21;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler30_Border);
                pTop = Canvas.GetTop(Ruler30_Border);
                pWidth = Ruler30_Border.Width;
                pHeight = RulerAngle_Border.Height;
                pAngle = Ruler30_Rotate.Angle;

                Mouse.Capture(Ruler30_ResizeCtrl);
                BringToFront(Ruler30_Border);
            }
            else if (sender == Ruler45_ResizeCtrl)
            {
                Gesture = 31;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(Ruler45_Border);
                pTop = Canvas.GetTop(Ruler45_Border);
                pWidth = Ruler45_Border.Width;
                pHeight = RulerAngle_Border.Height;
                pAngle = Ruler45_Rotate.Angle;

                Mouse.Capture(Ruler45_ResizeCtrl);
                BringToFront(Ruler45_Border);
            }
            else if (sender == RulerAngle_ResizeCtrl)
            {
                Gesture = 41;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;

                pLeft = Canvas.GetLeft(RulerAngle_Border);
                pTop = Canvas.GetTop(RulerAngle_Border);
                pWidth = RulerAngle_Border.Width;
                pHeight = RulerAngle_Border.Height;
                pAngle = RulerAngle_Rotate.Angle;

                Mouse.Capture(RulerAngle_ResizeCtrl);
                BringToFront(RulerAngle_Border);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts a rotate gesture; pAngle is the angle the turn is added to, and pLeft/pTop give
        /// the pivot's canvas point.
        /// </summary>
        private void OnMouseDownRotate(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;

            if (sender == Ruler180_RotateCtrl)
            {
                Gesture = 12;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;
                pLeft = Canvas.GetLeft(Ruler180_Border);
                pTop = Canvas.GetTop(Ruler180_Border);
                pWidth = Ruler180_Border.Width;
                pAngle = Ruler180_Rotate.Angle;

                Mouse.Capture(Ruler180_RotateCtrl);
                BringToFront(Ruler180_Border);
            }
            else if (sender == Ruler30_RotateCtrl)
            {
                Gesture = 22;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;
                pLeft = Canvas.GetLeft(Ruler30_Border);
                pTop = Canvas.GetTop(Ruler30_Border);
                pWidth = Ruler30_Border.Width;
                pAngle = Ruler30_Rotate.Angle;

                Mouse.Capture(Ruler30_RotateCtrl);
                BringToFront(Ruler30_Border);
            }
            else if (sender == Ruler45_RotateCtrl)
            {
                Gesture = 32;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;
                pLeft = Canvas.GetLeft(Ruler45_Border);
                pTop = Canvas.GetTop(Ruler45_Border);
                pWidth = Ruler45_Border.Width;
                pAngle = Ruler45_Rotate.Angle;

                Mouse.Capture(Ruler45_RotateCtrl);
                BringToFront(Ruler45_Border);
            }
            else if (sender == RulerAngle_RotateCtrl)
            {
                Gesture = 42;
                Point p = e.GetPosition(PART_BG);
                pPressX = p.X;
                pPressY = p.Y;
                pLeft = Canvas.GetLeft(RulerAngle_Border);
                pTop = Canvas.GetTop(RulerAngle_Border);
                pWidth = RulerAngle_Border.Width;
                pAngle = RulerAngle_Rotate.Angle;

                Mouse.Capture(RulerAngle_RotateCtrl);
                BringToFront(RulerAngle_Border);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds shapes whenever an instrument's inner grid changes size, including its first
        /// layout pass, because the scales and clips are sized from ActualWidth and ActualHeight.
        /// </summary>
        private void OnRulerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender == Ruler180)
            {
                DrawRuler180Ticks();
            }
            else if (sender == Ruler30)
            {
                //绘制直角三角形
                double L = Ruler30.ActualWidth;
                double h = Ruler30.ActualHeight;

                // The 30° square is a right triangle with its right angle at the top-left: (0,0),
                // (L,0), (0,h). The same outline clips the grid, and a separate copy draws its
                // side.
                PathFigure face = new PathFigure();
                face.IsClosed = true;
                face.StartPoint = new Point(0, 0);
                face.Segments.Add(new LineSegment(new Point(L, 0), true));
                face.Segments.Add(new LineSegment(new Point(0, h), true));

                PathGeometry p = new PathGeometry();
                p.Figures.Add(face);

                //绘制刻度
                DrawRuler30Ticks();

                //设置剪切形状
                Ruler30.Clip = p;
                Ruler30_Side.Data = p.Clone();
            }
            else if (sender == Ruler45)
            {
                //绘制等腰直角三角形
                double L = Ruler45.ActualWidth;
                double h = Ruler45.ActualHeight;

                PathFigure face = new PathFigure();
                face.IsClosed = true;
                face.StartPoint = new Point(0, 0);
                face.Segments.Add(new LineSegment(new Point(L, 0), true));
                face.Segments.Add(new LineSegment(new Point(h, h), true));

                PathGeometry p = new PathGeometry();
                p.Figures.Add(face);

                //绘制刻度
                DrawRuler45Ticks();

                //设置剪切形状
                Ruler45.Clip = p;
                Ruler45_Side.Data = p.Clone();
            }
            else if (sender == RulerAngle)
            {
                //绘制半圆
                double L = RulerAngle.ActualWidth;
                double h = RulerAngle.ActualHeight;

                // pgEllipse is the protractor outline: a 10 px strip along the bottom under an arc
                // of radius h − 10 from the left corner to the right. That arc is a half circle
                // when the width equals 2(h − 10), which the resize gesture keeps. It clips the
                // grid, and a clone draws the side.
                PathFigure figEllipse = new PathFigure();
                figEllipse.IsClosed = true;
                figEllipse.StartPoint = new Point(0, h);
                figEllipse.Segments.Add(new LineSegment(new Point(0, h - 10), true));
                figEllipse.Segments.Add(new ArcSegment(new Point(L, h - 10), new Size(h - 10, h - 10), 0, true, SweepDirection.Clockwise, /*Stroke*/true));
                figEllipse.Segments.Add(new LineSegment(new Point(L, h), true));

                PathGeometry pgEllipse = new PathGeometry();
                pgEllipse.Figures.Add(figEllipse);

                // pgRect is the band between the outer arc of radius h − 10 and an inner arc of
                // radius h − 60 whose ends lie 50 px in from each side.
                PathFigure faceRect = new PathFigure();
                faceRect.IsClosed = true;
                faceRect.StartPoint = new Point(0, h - 10);
                faceRect.Segments.Add(new ArcSegment(new Point(L, h - 10), new Size(h - 10, h - 10), 0, true, SweepDirection.Clockwise, /*Stroke*/true));
                faceRect.Segments.Add(new LineSegment(new Point(L - 50, h - 10), true));
                faceRect.Segments.Add(new ArcSegment(new Point(50, h - 10), new Size(h - 60, h - 60), 0, true, SweepDirection.Counterclockwise, /*Stroke*/true));

                PathGeometry pgRect = new PathGeometry();
                pgRect.Figures.Add(faceRect);


                // faceAction is the inner half disk of radius h − 60, used as the clip of the move
                // control, so only that inner area starts a move.
                var faceAction = new PathFigure();
                faceAction.IsClosed = true;
                faceAction.StartPoint = new Point(50, h - 10);
                faceAction.Segments.Add(new ArcSegment(new Point(L - 50, h - 10), new Size(h - 60, h - 60), 0, true, SweepDirection.Clockwise, true));

                PathGeometry pgActionBack = new PathGeometry();
                pgActionBack.Figures.Add(faceAction);


                //绘制刻度
                DrawRulerAngleTicks();

                //设置剪切形状
                RulerAngle.Clip = pgEllipse;
                RulerAngle_Ctrl.Clip = pgActionBack;
                RulerAngle_Side.Data = pgEllipse.Clone();
            }
            else if (sender == RulerCompass)
            {
                // The compass has a 120 px top part and two legs. dx is half the width minus 60
                // and dy the height minus 120. Each leg gets length √(dx² + dy²) and is turned by
                // atan2(dx, dy) from vertical, one leg each way. At 200×300, dx = 40 and dy = 180,
                // giving legs of about 184.4 px at about 12.5°.
                double width = RulerCompass.ActualWidth;
                double height = RulerCompass.ActualHeight;

                double dy = height - 120;       //这里的120是尺子固有的控制区长度
                double dx = width * 0.5 - 60;   //这里的60是尺子固有的控制区宽度的一半，注意，这两个数据的变化会导致控制的非常复杂，故采用了数值化的描述方式
                double L = Math.Sqrt(dy * dy + dx * dx);
                double angle = Math.Atan2(dx, dy);  //相对于尺子初始位置和状态时移动后新的夹角，并非相对于直线参考设置后的移动的转动角度
                angle = (angle + 2 * Math.PI) % (2 * Math.PI);
                angle = angle * 180 / Math.PI;
                CompassPart1Rotate.Angle = angle;
                CompassPart2Rotate.Angle = -angle;
                RulerCompassPart1.Height = L;
                RulerCompassPart2.Height = L;
                // The top and bottom parts are centred. One leg's right edge and the other leg's
                // left edge sit on the centre line, so the legs open evenly.
                Canvas.SetLeft(RulerCompassPart0, 0.5 * width - 0.5 * RulerCompassPart0.Width);
                Canvas.SetLeft(RulerCompassPart1, 0.5 * width - RulerCompassPart1.Width);
                Canvas.SetLeft(RulerCompassPart2, 0.5 * width);
                Canvas.SetLeft(RulerCompassPart3, 0.5 * width - 0.5 * RulerCompassPart3.Width);
            }
        }

        /// <summary>
        /// Moves the element to the end of PART_BG's children so it draws over the others. Nothing
        /// happens when it is already last or the canvas is empty.
        /// </summary>
        private void BringToFront(UIElement ruler)
        {
            int count = PART_BG.Children.Count;
            if (count>0 && PART_BG.Children[count - 1] != ruler)
            {
                PART_BG.Children.Remove(ruler);
                PART_BG.Children.Add(ruler);
            }
        }


        /// <summary>
        /// On load, each ruler is centred on the canvas from its set Width and Height. The compass
        /// is first given 200×300 and then centred using half of those.
        /// </summary>
        private void PART_BG_Loaded(object sender, RoutedEventArgs e)
        {
            //居中定位
            double panelWidth = PART_BG.ActualWidth;
            double panelHeight = PART_BG.ActualHeight;
            double childWidth = Ruler180_Border.Width;
            double childHeight = Ruler180_Border.Height;
            double x = (panelWidth - childWidth) / 2;
            double y = (panelHeight - childHeight) / 2;
            Canvas.SetLeft(Ruler180_Border, x);
            Canvas.SetTop(Ruler180_Border, y);

            childWidth = Ruler30_Border.Width;
            childHeight = Ruler30_Border.Height;
            x = (panelWidth - childWidth) / 2;
            y = (panelHeight - childHeight) / 2;
            Canvas.SetLeft(Ruler30_Border, x);
            Canvas.SetTop(Ruler30_Border, y);

            childWidth = Ruler45_Border.Width;
            childHeight = Ruler45_Border.Height;
            x = (panelWidth - childWidth) / 2;
            y = (panelHeight - childHeight) / 2;
            Canvas.SetLeft(Ruler45_Border, x);
            Canvas.SetTop(Ruler45_Border, y);

            childWidth = RulerAngle_Border.Width;
            childHeight = RulerAngle_Border.Height;
            x = (panelWidth - childWidth) / 2;
            y = (panelHeight - childHeight) / 2;
            Canvas.SetLeft(RulerAngle_Border, x);
            Canvas.SetTop(RulerAngle_Border, y);

            RulerCompass_Border.Width = 200;
            RulerCompass_Border.Height = 300;
            Canvas.SetLeft(RulerCompass_Border, panelWidth / 2 - 100);
            Canvas.SetTop(RulerCompass_Border, panelHeight / 2 - 150);

        }

        /// <summary>
        /// A press on the top part starts the height gesture 53; pHeight and pTop are taken so that
        /// gesture can keep the bottom edge fixed.
        /// </summary>
        private void OnMouseDownRulerCompassPart0(object sender, MouseButtonEventArgs e)
        {
            Gesture = 53;
            Point p = e.GetPosition(PART_BG);
            pPressX = p.X;
            pPressY = p.Y;

            pLeft = Canvas.GetLeft(RulerCompass_Border);
            pTop = Canvas.GetTop(RulerCompass_Border);
            pWidth = RulerCompass_Border.Width;
            pHeight = RulerCompass_Border.Height;
            pAngle = RulerCompass_Rotate.Angle;

            Mouse.Capture(RulerCompassPart0);
            BringToFront(RulerCompass_Border);
            e.Handled = true;
        }

        /// <summary>
        /// A press here starts the compass move gesture 50, which adds the mouse offset to pLeft
        /// and pTop.
        /// </summary>
        private void OnMouseDownRulerCompassPart1(object sender, MouseButtonEventArgs e)
        {
            Gesture = 50;
            Point p = e.GetPosition(PART_BG);
            pPressX = p.X;
            pPressY = p.Y;

            pLeft = Canvas.GetLeft(RulerCompass_Border);
            pTop = Canvas.GetTop(RulerCompass_Border);
            pWidth = RulerCompass_Border.Width;
            pHeight = RulerCompass_Border.Height;
            pAngle = RulerCompass_Rotate.Angle;

            Mouse.Capture(RulerCompassPart1);
            e.Handled = true;
            BringToFront(RulerCompass_Border);
        }

        /// <summary>
        /// A press here starts the spread gesture 51, which works from pWidth, pHeight, pTop and
        /// pAngle.
        /// </summary>
        private void OnMouseDownRulerCompassPart2(object sender, MouseButtonEventArgs e)
        {
            Gesture = 51;
            Point p = e.GetPosition(PART_BG);
            pPressX = p.X;
            pPressY = p.Y;

            pLeft = Canvas.GetLeft(RulerCompass_Border);
            pTop = Canvas.GetTop(RulerCompass_Border);
            pWidth = RulerCompass_Border.Width;
            pHeight = RulerCompass_Border.Height;
            pAngle = RulerCompass_Rotate.Angle;

            Mouse.Capture(RulerCompassPart2);
            BringToFront(RulerCompass_Border);
            e.Handled = true;
        }

        /// <summary>
        /// A press here starts the rotate gesture 52 about the pivot 60 px in and 40 px above the
        /// bottom.
        /// </summary>
        private void OnMouseDownRulerCompassPart3(object sender, MouseButtonEventArgs e)
        {
            Gesture = 52;
            Point p = e.GetPosition(PART_BG);
            pPressX = p.X;
            pPressY = p.Y;

            pLeft = Canvas.GetLeft(RulerCompass_Border);
            pTop = Canvas.GetTop(RulerCompass_Border);
            pWidth = RulerCompass_Border.Width;
            pHeight = RulerCompass_Border.Height;
            pAngle = RulerCompass_Rotate.Angle;

            Mouse.Capture(RulerCompassPart3);
            BringToFront(RulerCompass_Border);
            e.Handled = true;
        }

        #region 设置尺子的属性

        /// <summary>
        /// Resets the ruler being edited to the configured default background and dial colours,
        /// either of which is skipped if curGrid or curBorder is null.
        /// </summary>
        private void Picker_OnDefault(object sender)
        {
            var c1 = LSTool.StrToColor(AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBgCol));
            var c2 = LSTool.StrToColor(AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBorderCol));
            if (curGrid != null)
                curGrid.Background = new SolidColorBrush(c1);
            if (curBorder != null)
                curBorder.BorderBrush = new SolidColorBrush(c2);
        }

        /// <summary>
        /// Applies a picked colour at once, while the dialog is still open.
        /// </summary>
        private void BgPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ColorPicker.ColorPicker cp = sender as ColorPicker.ColorPicker;
            if (cp != null && curGrid != null)
            {
                curGrid.Background = new SolidColorBrush(cp.SelectedColor);
            }
        }

        private void DialPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ColorPicker.ColorPicker cp = sender as ColorPicker.ColorPicker;
            if (cp != null && curBorder != null)
            {
                curBorder.BorderBrush = new SolidColorBrush(cp.SelectedColor);
            }

        }

        /// <summary>
        /// Opens the modal colour window over the ruler named by curBorder and curGrid. The pickers
        /// start at the ruler's present colours, or at the configured defaults when a brush is not
        /// a SolidColorBrush. They are wired before ShowDialog so changes apply live, and the
        /// subscriptions belong to the new window made on each call.
        /// </summary>
        private void ShowSetterWindow()
        {
            LSRulerSetterWindow window = new LSRulerSetterWindow();
            double left = Canvas.GetLeft(curBorder);
            double top = Canvas.GetTop(curBorder);
            double width = curBorder.ActualWidth;
            double height = curBorder.ActualHeight;
            // The ruler's canvas Left and Top are used directly, offset by half the size
            // difference, as the window's Left and Top.
            window.Left = left + (width - window.Width) / 2;
            window.Top = top + (height - window.Height) / 2;
            window.Owner = Application.Current.MainWindow;
            SolidColorBrush b = curGrid.Background as SolidColorBrush;
            Color c1;
            if (b != null)
            {
                c1 = b.Color;
            }
            else
            {
                c1 = LSTool.StrToColor(AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBgCol));
            }

            b = curBorder.BorderBrush as SolidColorBrush;
            Color c2;
            if (b != null)
            {
                c2 = b.Color;
            }
            else
            {
                c2 = LSTool.StrToColor(AppConfig.GetInstance().GetOption(OptionEnum.DefaultRulerBorderCol));
            }
            window.BgPicker.SelectedColor = c1;
            window.BorderPicker.SelectedColor = c2;

            window.BgPicker.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Color>(BgPicker_SelectedColorChanged);
            window.BorderPicker.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Color>(DialPicker_SelectedColorChanged);
            window.OnDefault += new DefaultHandler(Picker_OnDefault);
            window.ShowDialog();
        }

        /// <summary>
        /// Set by the four setter handlers just before ShowSetterWindow; the colour handlers write
        /// to whichever ruler these point at.
        /// </summary>
        private Border curBorder;
        private Grid curGrid;

        private void Ruler180_SetterCtrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            curBorder = Ruler180_Border;
            curGrid = Ruler180;
            ShowSetterWindow();
        }

        private void RulerAngle_SetterCtrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            curGrid = RulerAngle;
            curBorder = RulerAngle_Border;
            ShowSetterWindow();
        }

        private void Ruler30_SetterCtrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            curGrid = Ruler30;
            curBorder = Ruler30_Border;
            ShowSetterWindow();
        }

        private void Ruler45_SetterCtrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            curGrid = Ruler45;
            curBorder = Ruler45_Border;
            ShowSetterWindow();
        }
        #endregion
    }


}
