/*
 * Draws an isosceles trapezium from a press-and-drag. Point 0 is the press and serves only as an
 * anchor. Points 2 and 3 lie on the cursor's row at the press's x and the cursor's x. Points 4 and
 * 1 lie on the press's row at one quarter and three quarters of the width, so that edge is half as
 * long and centred. Drag and release compute the same layout; only release returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// 梯形 底
    /// </summary>
    public class LSPageObjectTrapezium1 : LSPageObjectShape
    {
        /// <summary>
        /// Seeds five copies of the press so indexes 1 to 4 exist for the drag. The shape starts
        /// unrotated, with a node_R square centred on the press.
        /// </summary>
        override public bool ReceiveDownPoint(double x, double y)
        {
            this.PointList.Insert(0, new Point(x, y));
            this.PointList.Insert(1, new Point(x, y));
            this.PointList.Insert(2, new Point(x, y));
            this.PointList.Insert(3, new Point(x, y));
            this.PointList.Insert(4, new Point(x, y));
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
            double l, t;
            l = this.PointList[0].X;
            t = this.PointList[0].Y;
            // Example: a press at (0,0) and a cursor at (100,60) give point 1 (75,0), 2 (0,60), 3
            // (100,60) and 4 (25,0). The outline is a 50-wide edge centred over a 100-wide one.
            this.PointList[1] = new Point(l + (x - l) * 0.75, t);
            this.PointList[2] = new Point(l, y);
            this.PointList[3] = new Point(x, y);
            this.PointList[4] = new Point(l + (x - l) * 0.25, t);

            // Corners 2 and 3 sit at the anchor's x and the cursor's x, so points 0 and 3 bound
            // the shape, plus a node_R/2 margin.
            this.RectX = Math.Min(this.PointList[0].X, this.PointList[3].X) - node_R / 2;
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[3].Y) - node_R / 2;
            this.RectW = Math.Abs(this.PointList[3].X - this.PointList[0].X) + node_R;
            this.RectH = Math.Abs(this.PointList[3].Y - this.PointList[0].Y) + node_R;
            this.Update();
            return false;
        }

        override public bool ReceiveUpPoint(double x, double y)
        {
            double l, t;
            l = this.PointList[0].X;
            t = this.PointList[0].Y;
            this.PointList[1] = new Point(l + (x - l) * 0.75, t);
            this.PointList[2] = new Point(l, y);
            this.PointList[3] = new Point(x, y);
            this.PointList[4] = new Point(l + (x - l) * 0.25, t);

            this.RectX = Math.Min(this.PointList[0].X, this.PointList[3].X) - node_R / 2;
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[3].Y) - node_R / 2;
            this.RectW = Math.Abs(this.PointList[3].X - this.PointList[0].X) + node_R;
            this.RectH = Math.Abs(this.PointList[3].Y - this.PointList[0].Y) + node_R;
            this.Update();
            return true;
        }

        protected override void Update()
        {
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext w = geo.Open())
            {
                // Starts at point 4 rather than 0, because point 0 is the anchor and not a corner.
                // The walk 4, 1, 3, 2 goes round the outline, and the closed figure adds the edge
                // back to 4.
                w.BeginFigure(this.PointList[4], true, true);
                w.LineTo(this.PointList[1], true, true);
                w.LineTo(this.PointList[3], true, true);
                w.LineTo(this.PointList[2], true, true);
                w.Close();
            }
            this._path.Data = geo;
        }

        override public LSPageObject Clone()
        {
            // Copies all five points, anchor included, along with style, bounds and angle, and
            // then redraws.
            LSPageObjectTrapezium1 o = new LSPageObjectTrapezium1();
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
