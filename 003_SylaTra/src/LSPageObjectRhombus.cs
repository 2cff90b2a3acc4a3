/*
 * Draws a diamond inside a rectangle dragged from the press point to the pointer, rotated by RectA
 * about the rectangle's center. The pointer handlers keep two corner points in PointList and
 * rebuild the padded rectangle from them. Update reads only the rectangle fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectRhombus : LSPageObjectShape
	{
		public override bool ReceiveDownPoint(double x, double y)
		{
			PointList.Insert(0, new Point(x, y));
			PointList.Insert(1, new Point(x, y));
			RectA = 0;
			RectX = x - node_R / 2;
			RectY = y - node_R / 2;
			RectW = node_R;
			RectH = node_R;
			Update();

			return false;
		}
		public override bool ReceiveDragPoint(double x, double y)
		{
			PointList[1] = new Point(x, y);
			// Example: press (0,0), drag to (40,20): RectX = -node_R/2, RectW = 40 + node_R, RectH
			// = 20 + node_R.
			RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;

			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			PointList[1] = new Point(x, y);
			RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;

			Update();

			return true;
		}
		protected override void Update()
		{
			StreamGeometry geo = new StreamGeometry();

			double beginX = RectX;
			double endX = RectX + RectW;
			double beginY = RectY;
			double endY = RectY + RectH;

			// Vertices sit at the midpoints of the padded rectangle's edges, and the node_R/2
			// margin is not subtracted as in the ellipse: in the example above the top vertex is
			// (20, -node_R/2).
			using (StreamGeometryContext ctx = geo.Open())
			{
				ctx.BeginFigure(new Point((beginX + endX) / 2, beginY), true, true);
				ctx.LineTo(new Point(endX, (beginY + endY) / 2), true, true);
				ctx.LineTo(new Point((beginX + endX) / 2, endY), true, true);
				ctx.LineTo(new Point(beginX, (beginY + endY) / 2), true, true);
				ctx.Close();
			}

			// Rotation pivots on the same center the vertices are built around.
			geo.Transform = new RotateTransform(RectA, (beginX + endX) * 0.5, (beginY + endY) * 0.5);

			_path.Data = geo;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectRhombus copy = new LSPageObjectRhombus();

			copy.ShapeStroke = ShapeStroke;
			copy.ShapeFill = ShapeFill;
			copy.ShapeStrokeThickness = ShapeStrokeThickness;
			copy.ShapeStrokeDashArray = ShapeStrokeDashArray;

			for (int i = 0; i < PointList.Count; i++)
			{
				copy.PointList.Add(new Point(PointList[i].X, PointList[i].Y));
			}
			copy.RectX = RectX;
			copy.RectY = RectY;
			copy.RectW = RectW;
			copy.RectH = RectH;
			copy.RectA = RectA;

			copy.Update();

			return copy;
		}
	}
}
