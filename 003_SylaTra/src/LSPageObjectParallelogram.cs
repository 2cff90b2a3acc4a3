/*
 * Draws a parallelogram from four corner points kept in PointList. A press seeds the corners, and
 * each drag and the release move them so that point 0 is the press and point 3 the cursor. The two
 * edges on the press's row and the cursor's row are each three quarters of the width. List order
 * differs from drawing order: Update traces 0, 1, 3, 2, which is why the list constructor swaps
 * its last two inputs. Bounds add a node_R margin to the corners' box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace SylaTra
{
    public class LSPageObjectParallelogram : LSPageObjectShape
    {
        public LSPageObjectParallelogram()
            : base()
        {
        }

        public LSPageObjectParallelogram(List<Point> pts)
            : this()
        {
            // Uses only the first four points, taken as corners in outline order. With fewer than
            // four, nothing is added and Update does not run, so the shape stays empty.
            if (pts.Count >= 4)
            {
                double l, t, r, b;
                l = r = pts[0].X;
                t = b = pts[0].Y;
                for (int i = 0; i < 4; i++)
                {
                    this.PointList.Add(new Point(pts[i].X, pts[i].Y));
                    l = Math.Min(l, pts[i].X);
                    r = Math.Max(r, pts[i].X);
                    t = Math.Min(t, pts[i].Y);
                    b = Math.Max(b, pts[i].Y);
                }
                // Swapping 2 and 3 converts the given outline order into the internal order, so
                // Update's 0, 1, 3, 2 walk visits the corners in the order they were given.
                Point ptt = PointList[2];
                PointList[2] = PointList[3];
                PointList[3] = ptt;
                // Bounds get a node_R/2 margin on every side, hence -node_R/2 on the origin and
                // +node_R on the size.
                this.RectX = l - node_R / 2;
                this.RectY = t - node_R / 2;
                this.RectW = r - l + node_R;
                this.RectH = b - t + node_R;
                this.Update();
            }
        }

        override public bool ReceiveDownPoint(double x, double y)
        {
            // Four identical points, so indexes 1 to 3 exist before the first drag. Inserting at
            // the front shifts back any points left from an earlier press.
            this.PointList.Insert(0, new Point(x, y));
            this.PointList.Insert(1, new Point(x, y));
            this.PointList.Insert(2, new Point(x, y));
            this.PointList.Insert(3, new Point(x, y));
            this.RectA = 0;
            this.RectX = x - node_R / 2;
            this.RectY = y - node_R / 2;
            this.RectW = node_R;
            this.RectH = node_R;
            this.Update();
            return false;
        }

        override public bool ReceiveDragPoint(double x, double y)
        {
            // Needs the four entries ReceiveDownPoint inserts; without them the index writes
            // throw.
            double l, t;
            l = this.PointList[0].X;
            t = this.PointList[0].Y;
            // Example: a press at (0,0) and a cursor at (100,40) give point 1 (75,0), point 2
            // (25,40) and point 3 (100,40). The outline (0,0), (75,0), (100,40), (25,40) has two
            // 75-wide edges offset by 25, and the bounds become size 100+node_R by 40+node_R.
            this.PointList[1] = new Point(l + (x - l) * 0.75, t);
            this.PointList[2] = new Point(x + (l - x) * 0.75, y);
            this.PointList[3] = new Point(x, y);

            // Points 1 and 2 lie between the x values of points 0 and 3 and share their y values,
            // so those two points bound the shape.
            this.RectX = Math.Min(this.PointList[0].X, this.PointList[3].X) - node_R / 2;
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[3].Y) - node_R / 2;
            this.RectW = Math.Abs(this.PointList[3].X - this.PointList[0].X) + node_R;
            this.RectH = Math.Abs(this.PointList[3].Y - this.PointList[0].Y) + node_R;
            this.Update();
            return false;
        }

        override public bool ReceiveUpPoint(double x, double y)
        {
            // Repeats the drag geometry for the release position; only this handler returns true.
            double l, t;
            l = this.PointList[0].X;
            t = this.PointList[0].Y;
            this.PointList[1] = new Point(l + (x - l) * 0.75, t);
            this.PointList[2] = new Point(x + (l - x) * 0.75, y);
            this.PointList[3] = new Point(x, y);

            this.RectX = Math.Min(this.PointList[0].X, this.PointList[3].X) - node_R / 2;
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[3].Y) - node_R / 2;
            this.RectW = Math.Abs(this.PointList[3].X - this.PointList[0].X) + node_R;
            this.RectH = Math.Abs(this.PointList[3].Y - this.PointList[0].Y) + node_R;
            this.Update();
            return true;
        }

        protected override void Update()
        {
            // Rebuilds the geometry on every call as one filled, closed figure, so the edge from
            // point 2 back to point 0 is drawn too. It needs at least four points.
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext w = geo.Open())
            {
                w.BeginFigure(this.PointList[0], true, true);
                w.LineTo(this.PointList[1], true, true);
                w.LineTo(this.PointList[3], true, true);
                w.LineTo(this.PointList[2], true, true);
                w.Close();
            }
            this._path.Data = geo;
        }

        override public LSPageObject Clone()
        {
            LSPageObjectParallelogram o = new LSPageObjectParallelogram();
            o.ShapeStroke = this.ShapeStroke;
            o.ShapeFill = this.ShapeFill;
            o.ShapeStrokeThickness = this.ShapeStrokeThickness;
            o.ShapeStrokeDashArray = this.ShapeStrokeDashArray;
            for (int i = 0; i < this.PointList.Count; i++)
            {
                o.PointList.Add(new Point(this.PointList[i].X, this.PointList[i].Y));
            }
            o.RectX = this.RectX;
            o.RectY = this.RectY;
            o.RectW = this.RectW;
            o.RectH = this.RectH;
            o.RectA = this.RectA;
            o.Update();
            return o;
        }
    }
}
