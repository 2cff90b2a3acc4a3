/*
 * Draws a free polygon point by point. Each press adds a corner and drags move the newest one.
 * Once at least three corners exist, a press near the first corner appends a copy of it and
 * returns true to end the shape. The list constructor builds a finished outline at once. After
 * each change the bounds are the corners' box grown by node_R, and Update strokes the points in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
    public class LSPageObjectPolygon : LSPageObjectShape
    {
        public LSPageObjectPolygon()
            : base()
        {
        }

        public LSPageObjectPolygon(List<Point> pts)
            : this()
        {
            // Needs three or more points; fewer leaves the list empty and skips Update. The first
            // point is appended again so the outline ends where it began.
            if (pts.Count >= 3)
            {
                double l, t, r, b;
                l = pts[0].X;
                t = pts[0].Y;
                r = pts[0].X;
                b = pts[0].Y;
                foreach (Point p in pts)
                {
                    this.PointList.Add(p);
                    l = Math.Min(p.X, l);
                    r = Math.Max(p.X, r);
                    t = Math.Min(p.Y, t);
                    b = Math.Max(p.Y, b);
                }
                this.PointList.Add(pts[0]);

                this.RectA = 0;
                this.RectX = l - node_R / 2;
                this.RectY = t - node_R / 2;
                this.RectW = r - l + node_R;
                this.RectH = b - t + node_R;
                this.Update();
            }
        }

        override public bool ReceiveDownPoint(double x, double y)
        {
            bool ret = false;
            if (this.PointList.Count > 2)
            {
                // Example: with a first corner at (10,10), a press at (15,14) is about 6.4 away,
                // under 8. So a copy of the first corner is added instead of the press, and true
                // is returned.
                if (LSPageObjectShape.PtToPtDis(this.PointList[0].X, this.PointList[0].Y, x, y) < 8.0f)
                {
                    ret = true;
                    this.PointList.Add(new Point(this.PointList[0].X, this.PointList[0].Y));
                }
                else
                {
                    this.PointList.Add(new Point(x, y));
                }
            }
            else
            {
                this.PointList.Add(new Point(x, y));
            }

            // Scans every point for the box. The else-if is enough because a point left of l
            // cannot also be right of r.
            double l = this.PointList[0].X;
            double t = this.PointList[0].Y;
            double r = this.PointList[0].X;
            double b = this.PointList[0].Y;
            for (int i = 1; i < this.PointList.Count; i++)
            {
                if (this.PointList[i].X < l)
                {
                    l = this.PointList[i].X;
                }
                else if (this.PointList[i].X > r)
                {
                    r = this.PointList[i].X;
                }
                if (this.PointList[i].Y < t)
                {
                    t = this.PointList[i].Y;
                }
                else if (this.PointList[i].Y > b)
                {
                    b = this.PointList[i].Y;
                }
            }
            this.RectX = l - node_R / 2;
            this.RectY = t - node_R / 2;
            this.RectW = r - l + node_R;
            this.RectH = b - t + node_R;
            this.Update();
            return ret;
        }

        override public bool ReceiveDragPoint(double x, double y)
        {
            // Overwrites the newest point, the one the last press added, so it follows the cursor.
            // With an empty list the index is -1 and the call throws.
            this.PointList[this.PointList.Count - 1] = new Point(x, y);

            double l = this.PointList[0].X;
            double t = this.PointList[0].Y;
            double r = this.PointList[0].X;
            double b = this.PointList[0].Y;
            for (int i = 1; i < this.PointList.Count; i++)
            {
                if (this.PointList[i].X < l)
                {
                    l = this.PointList[i].X;
                }
                else if (this.PointList[i].X > r)
                {
                    r = this.PointList[i].X;
                }
                if (this.PointList[i].Y < t)
                {
                    t = this.PointList[i].Y;
                }
                else if (this.PointList[i].Y > b)
                {
                    b = this.PointList[i].Y;
                }
            }
            this.RectX = l - node_R / 2;
            this.RectY = t - node_R / 2;
            this.RectW = r - l + node_R;
            this.RectH = b - t + node_R;
            this.Update();
            return false;
        }

        override public bool ReceiveUpPoint(double x, double y)
        {
            // Release adds nothing and never ends the shape; corners come only from presses.
            return false;
        }

        protected override void Update()
        {
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext w = geo.Open())
            {
                // The figure is filled but not closed. The fill covers the implied area, yet the
                // last edge is stroked only once the first point has been repeated at the end of
                // the list.
                w.BeginFigure(this.PointList[0], true, false);
                for (int i = 1; i < this.PointList.Count; i++)
                {
                    w.LineTo(this.PointList[i], true, true);
                }
                w.Close();
            }
            this._path.Data = geo;
        }

        override public LSPageObject Clone()
        {
            // Copies the points exactly, including any repeated closing point, so the clone draws
            // the same outline.
            LSPageObjectPolygon o = new LSPageObjectPolygon();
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
