/*
 * Draws a right trapezium from a press-and-drag using four points. Point 0 is the press and a
 * corner, and point 1 sits halfway across on the press's row. Points 2 and 3 lie on the cursor's
 * row at the press's x and the cursor's x. So one side is square to the rows, and the edge on the
 * press's row is half the length of the other. Drag and release share this layout; only release
 * returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// 梯形 頂
    /// </summary>
    public class LSPageObjectTrapezium2 : LSPageObjectShape
    {
        /// <summary>
        /// Inserts four copies of the press so indexes 1 to 3 exist before any drag. Rotation is
        /// reset, with a node_R square around the press.
        /// </summary>
        override public bool ReceiveDownPoint(double x, double y)
        {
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
            double l, t;
            l = this.PointList[0].X;
            t = this.PointList[0].Y;
            // Example: a press at (0,0) and a cursor at (100,60) give point 1 (50,0), 2 (0,60) and
            // 3 (100,60). The outline (0,0), (50,0), (100,60), (0,60) has a 50-wide edge over a
            // 100-wide one.
            this.PointList[1] = new Point(l + (x - l) * 0.5, t);
            this.PointList[2] = new Point(l, y);
            this.PointList[3] = new Point(x, y);

            // Every corner lies within the x and y range of points 0 and 3, so those two set the
            // bounds, plus node_R/2 on each side.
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
            this.PointList[1] = new Point(l + (x - l) * 0.5, t);
            this.PointList[2] = new Point(l, y);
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
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext w = geo.Open())
            {
                // Traces 0, 1, 3, 2 because 2 and 3 are stored press side first, not in outline
                // order. The closed figure draws the edge from 2 back to 0.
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
            LSPageObjectTrapezium2 o = new LSPageObjectTrapezium2();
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
