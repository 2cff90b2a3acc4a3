/*
 * Draws a regular pentagon centred on the press, with the drag distance as its circumradius. Point
 * 0 is the centre, point 1 the cursor and points 2 to 6 the corners. The corners start straight up
 * and step 72 degrees clockwise on screen. The cursor sets only the size, not the rotation. Drag
 * and release compute the same layout, and only release returns true.
 */
using System;
using System.Windows;
using System.Windows.Media;
namespace SylaTra
{
    /// <summary>
    /// 正五边形
    /// </summary>
    public class LSPageObjectZ5B : LSPageObjectShape
    {
        /// <summary>
        /// Seven copies of the press give indexes 1 to 6 for the drag to overwrite.
        /// </summary>
        override public bool ReceiveDownPoint(double x, double y)
        {
            this.PointList.Insert(0, new Point(x, y));
            this.PointList.Insert(1, new Point(x, y));
            this.PointList.Insert(2, new Point(x, y));
            this.PointList.Insert(3, new Point(x, y));
            this.PointList.Insert(4, new Point(x, y));
            this.PointList.Insert(5, new Point(x, y));
            this.PointList.Insert(6, new Point(x, y));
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
            // The cursor is stored first because x and y are reused below as scratch for each
            // corner.
            this.PointList[1] = new Point(x, y);

            double r = LSPageObjectShape.PtToPtDis(this.PointList[0].X, this.PointList[0].Y, this.PointList[1].X, this.PointList[1].Y);
            double perAng = Math.PI * 2.0 / 5.0;

            for (int i = 0; i < 5; i++)
            {
                x = this.PointList[0].X + r * Math.Cos(-Math.PI / 2.0 + perAng * i);
                y = this.PointList[0].Y + r * Math.Sin(-Math.PI / 2.0 + perAng * i);
                this.PointList[2 + i] = new Point(x, y);
            }

            // Width is the full circle diameter plus node_R. Height drops the gap below corners 4
            // and 5, the lowest ones: at 54 and 126 degrees their y is centre + 0.809r. So for r =
            // 100 the height is 200 - 19.1 = 180.9, plus node_R.
            this.RectX = this.PointList[0].X - r - node_R / 2;
            this.RectY = this.PointList[0].Y - r - node_R / 2;
            this.RectW = r * 2 + node_R;
            this.RectH = r * 2 - (this.PointList[0].Y + r - this.PointList[4].Y) + node_R;
            this.Update();
            return false;
        }

        override public bool ReceiveUpPoint(double x, double y)
        {
            // Same computation as the drag, done for the release point.
            this.PointList[1] = new Point(x, y);

            double r = LSPageObjectShape.PtToPtDis(this.PointList[0].X, this.PointList[0].Y, this.PointList[1].X, this.PointList[1].Y);
            double perAng = Math.PI * 2.0 / 5.0;

            for (int i = 0; i < 5; i++)
            {
                x = this.PointList[0].X + r * Math.Cos(-Math.PI / 2.0 + perAng * i);
                y = this.PointList[0].Y + r * Math.Sin(-Math.PI / 2.0 + perAng * i);
                this.PointList[2 + i] = new Point(x, y);
            }

            this.RectX = this.PointList[0].X - r - node_R / 2;
            this.RectY = this.PointList[0].Y - r - node_R / 2;
            this.RectW = r * 2 + node_R;
            this.RectH = r * 2 - (this.PointList[0].Y + r - this.PointList[4].Y) + node_R;
            this.Update();
            return true;
        }

        protected override void Update()
        {
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext w = geo.Open())
            {
                // Draws only corners 2 to 6; the centre and cursor points stay in the list but are
                // not part of the outline.
                w.BeginFigure(this.PointList[2], true, true);
                w.LineTo(this.PointList[3], true, true);
                w.LineTo(this.PointList[4], true, true);
                w.LineTo(this.PointList[5], true, true);
                w.LineTo(this.PointList[6], true, true);
                w.Close();
            }
            this._path.Data = geo;
        }

        override public LSPageObject Clone()
        {
            // Copies all seven points, centre and cursor included, then style, bounds and angle,
            // and redraws.
            LSPageObjectZ5B o = new LSPageObjectZ5B();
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
