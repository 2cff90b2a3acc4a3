/*
 * Draws a movable, resizable circular spotlight: a grid placed on a canvas, with a radial gradient
 * centred on it whose opacity is Grade. Geometry and opacity live in X, Y, W, H and Grade, and
 * Update pushes them into the visuals after every change. A left press picks a drag mode from the
 * element under the pointer and captures the mouse. Moves then shift the circle, resize it around
 * a fixed centre, or change the opacity. Release clears the mode and the capture.
 */
namespace SylaTra
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class LSControlSpotlight : UserControl
    {
        /// <summary>
        /// Bounds that SetGrade clamps Grade into.
        /// </summary>
        private double MaxGrade = 1.0;
        private double MinGrade = 0.2;

        private double X;
        private double Y;
        private double W;
        private double H;
        private double Grade;

        /// <summary>
        /// 0 is idle, 1 is moving, 2 is resizing from the rim, 3 is changing opacity; set on press,
        /// read on move, reset on release.
        /// </summary>
        private int dragMode = 0;
        private double lastX, lastY;

        /// <summary>
        /// Snapshot taken at press, so resize and opacity are computed from the press state rather
        /// than accumulated per move.
        /// </summary>
        private double pressCenterX, pressCenterY, pressRadius, pressDistance, pressGrade;

        public LSControlSpotlight()
        {
            this.InitializeComponent();
        }

        public void Reset()
        {
            W = 500;
            H = 500;
            // Centres the circle in LayoutRoot; it runs from Loaded, when ActualWidth is known,
            // and gives a negative X if the root is narrower than 500.
            X = 0.5 * (this.LayoutRoot.ActualWidth - W);
            Y = 0.5 * (this.LayoutRoot.ActualHeight - H);
            Grade = 0.95;

            Update();
        }

        private void SetGrade(double grade)
        {
            Grade = grade;
            if ( Grade < MinGrade )
            {
                Grade = MinGrade;
                return;
            }
            if ( Grade > MaxGrade )
            {
                Grade = MaxGrade;
            }
        }

        private void Update()
        {
            Canvas.SetLeft(PART_Grid, X);
            Canvas.SetTop( PART_Grid, Y);
            PART_Grid.Width = W;
            PART_Grid.Height = H;
            double x = X + 0.5 * W;
            double y = Y + 0.5 * H;

            PART_RG.GradientOrigin = new Point(x, y);
            PART_RG.Center = new Point(x, y);
            PART_RG.RadiusX = W;
            PART_RG.RadiusY = H;

            // Puts the gradient stop just past the rim stroke as a fraction of W; W 500 and
            // StrokeThickness 2 give (250 + 2) / 500 = 0.504.
            PART_RG_2.Offset = (0.5 * W + PART_Side.StrokeThickness) / W;

            PART_RG.Opacity = Grade;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void LayoutRoot_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The element actually hit decides the mode; a press on anything other than the three
            // named parts starts no drag.
            UIElement reference = e.OriginalSource as UIElement;
            if ( e.LeftButton == MouseButtonState.Pressed && null != reference )
            {
                if ( reference == PART_Area )
                {
                    dragMode = 1;
                    Point pt = e.GetPosition(LayoutRoot);
                    lastX = pt.X;
                    lastY = pt.Y;
                    // Capture keeps move and release events coming when the pointer leaves the
                    // element mid-drag.
                    Mouse.Capture(PART_Area);
                }
                else if ( reference == PART_Side )
                {
                    dragMode = 2;
                    Point pt = e.GetPosition(LayoutRoot);
                    pressCenterX = X + 0.5 * W;
                    pressCenterY = Y + 0.5 * H;
                    // Only W is read, which is enough because resizing always sets W and H equal.
                    pressRadius = 0.5 * W;
                    pressDistance = Math.Sqrt((pt.X - pressCenterX) * (pt.X - pressCenterX) + (pt.Y - pressCenterY) * (pt.Y - pressCenterY));


                    Mouse.Capture(PART_Side);
                }
                else if ( reference == LayoutRoot )
                {
                    dragMode = 3;
                    Point pt = e.GetPosition(LayoutRoot);
                    lastX = pt.X;
                    lastY = pt.Y;
                    pressCenterX = X + 0.5 * W;
                    pressCenterY = Y + 0.5 * H;
                    pressRadius = 0.5 * W;
                    pressDistance = Math.Sqrt((pt.X - pressCenterX) * (pt.X - pressCenterX) + (pt.Y - pressCenterY) * (pt.Y - pressCenterY));
                    pressGrade = Grade;

                    Mouse.Capture(LayoutRoot);

                }
            }


            // Handled is set even when no mode was chosen, so the press does not bubble further.
            e.Handled = true;

        }

        private void LayoutRoot_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                switch (dragMode)
                {
                    case 1:
                    {
                        Point pt = e.GetPosition(LayoutRoot);
                        // Adds only the delta since the last move and then stores the new point,
                        // so the circle follows the pointer without drift.
                        X = X + pt.X - lastX;
                        Y = Y + pt.Y - lastY;
                        lastX = pt.X;
                        lastY = pt.Y;
                        Update();
                        break;
                    }

                    case 2:
                    {
                        Point pt = e.GetPosition(LayoutRoot);
                        double r = Math.Sqrt((pt.X - pressCenterX) * (pt.X - pressCenterX) + (pt.Y - pressCenterY) * (pt.Y - pressCenterY));
                        // The center stays fixed. The radius grows by how much farther out the
                        // pointer is than where the rim was grabbed. With pressRadius 250,
                        // pressDistance 252 and r 300 the radius is 298. The minimum radius is 50,
                        // a width of 100.
                        double c = pressRadius + r - pressDistance;
                        if (c < 50)
                        {
                            c = 50;
                        }
                        // Keeps the press centre fixed while the radius changes.
                        X = pressCenterX - c;
                        Y = pressCenterY - c;
                        W = H = c * 2;
                        Update();
                        break;
                    }


                    case 3:
                    {
                        Point pt = e.GetPosition(LayoutRoot);

                        double r = Math.Sqrt((pt.X - pressCenterX) * (pt.X - pressCenterX) + (pt.Y - pressCenterY) * (pt.Y - pressCenterY));
                        // Moving 100 px farther out than the press point lowers opacity by 0.1,
                        // and moving inward raises it. With pressGrade 0.95, 300 px out gives 0.65,
                        // which SetGrade then clamps.
                        SetGrade(pressGrade - (r - pressDistance) / 1000);
                        Update();
                        break;
                    }

                }

            }

            e.Handled = true;
        }

        private void LayoutRoot_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clearing the mode makes later moves do nothing until the next press.
            dragMode = 0;
            Mouse.Capture(null);
            e.Handled = true;
        }

        private Cursor ResizeCursor(double x, double y, double cx, double cy)
        {
            // Atan2 gives -π to π, converted to degrees; a point right of the centre gives 0 and
            // one below gives 90, since y grows downward.
            double angle = Math.Atan2(y - cy, x - cx);

            return BitmapCursor.CreateAdjustCursor((float)(180 * angle / Math.PI));
        }
    }
}
