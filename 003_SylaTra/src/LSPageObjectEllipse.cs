/*
 * Draws an ellipse dragged out between the press point and the pointer, kept as a bounding
 * rectangle padded by node_R/2 on every side and rotated by RectA. The pointer handlers keep the
 * two corner points in PointList and rebuild the rectangle from them. Update derives the
 * EllipseGeometry from the rectangle fields alone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectEllipse : LSPageObjectShape
	{
		public override bool ReceiveDownPoint(double x, double y)
		{
			PointList.Insert(0, new Point(x, y));
			PointList.Insert(1, new Point(x, y));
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
			// Min and Abs let the drag go in any direction. Example: press (10,20), drag to
			// (50,40): RectX = 10 - node_R/2, RectW = 40 + node_R, and Update yields radii 20 and
			// 10 centered at (30,30).
			RectX = Math.Min(PointList[0].X, PointList[1].X) - (node_R / 2);
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - (node_R / 2);
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;

			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			PointList[1] = new Point(x, y);
			RectX = Math.Min(PointList[0].X, PointList[1].X) - (node_R / 2);
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - (node_R / 2);
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;

			Update();

			return true;
		}
		protected override void Update()
		{
			EllipseGeometry geometryEllipse = new EllipseGeometry();
			geometryEllipse.RadiusX = RectW * 0.5 - node_R / 2;
			geometryEllipse.RadiusY = RectH * 0.5 - node_R / 2;
			geometryEllipse.Center = new Point(RectX + 0.5 * RectW, RectY + 0.5 * RectH);
			// The rotation pivots on the ellipse center, so RectA turns it in place.
			geometryEllipse.Transform = new RotateTransform(RectA, geometryEllipse.Center.X, geometryEllipse.Center.Y);
			_path.Data = geometryEllipse;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectEllipse copy = new LSPageObjectEllipse();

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
