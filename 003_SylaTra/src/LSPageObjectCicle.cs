/*
 * Draws a circle whose diameter runs from the press point to the pointer, kept as a bounding
 * square padded by node_R/2 on every side. The pointer handlers move PointList[1] and rebuild
 * RectX, RectY, RectW and RectH from the two points. Update turns those rectangle fields into the
 * EllipseGeometry set on _path. Only the up handler returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectCicle : LSPageObjectShape
	{
		public LSPageObjectCicle()
		{
		}
		/// <summary>
		/// Makes a circle of radius r around (x, y): the square's corners go into PointList, and
		/// the padded square gives RectW = 2r + node_R, so Update recovers r.
		/// </summary>
		public LSPageObjectCicle(double x, double y, double r) : this()
		{
			double x1 = x - r;
			double y1 = y - r;
			double x2 = x + r;
			double y2 = y + r;
			PointList.Add(new Point(x1, y1));
			PointList.Add(new Point(x2, y2));
			RectA = 0;
			RectX = x1 - node_R / 2;
			RectY = y1 - node_R / 2;
			RectW = RectH = 2 * r + node_R;
			Update();
		}

		public override bool ReceiveDownPoint(double x, double y)
		{
			// Both points start at the press, so drags only ever replace index 1. Inserting at the
			// front shifts back any points left from an earlier press.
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

			// The center is the midpoint of the two points and the diameter is their distance.
			// Example: press (0,0), drag to (6,8): dist 10, center (3,4), RectX = 3 - 5 -
			// node_R/2, RectW = RectH = 10 + node_R.
			double centerX = (PointList[0].X + PointList[1].X) / 2;
			double centerY = (PointList[0].Y + PointList[1].Y) / 2;

			double dPx = PointList[1].X - PointList[0].X;
			double dPy = PointList[1].Y - PointList[0].Y;

			double dist = Math.Sqrt(dPx * dPx + dPy * dPy);

			RectX = centerX - dist * 0.5 - node_R / 2;
			RectY = centerY - dist * 0.5 - node_R / 2;
			RectW = dist + node_R;
			RectH = dist + node_R;

			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			// Same computation as the drag handler, but it returns true.
			PointList[1] = new Point(x, y);

			double centerX = (PointList[0].X + PointList[1].X) / 2;
			double centerY = (PointList[0].Y + PointList[1].Y) / 2;

			double dPx = PointList[1].X - PointList[0].X;
			double dPy = PointList[1].Y - PointList[0].Y;

			double dist = Math.Sqrt(dPx * dPx + dPy * dPy);

			RectX = centerX - dist * 0.5 - node_R / 2;
			RectY = centerY - dist * 0.5 - node_R / 2;
			RectW = dist + node_R;
			RectH = dist + node_R;

			Update();

			return true;
		}
		protected override void Update()
		{
			double centerX = RectX + 0.5 * RectW;
			double centerY = RectY + 0.5 * RectH;
			// Center and radius come from the rectangle fields alone, with the node_R padding
			// removed before halving.
			double radius = ((Math.Min(RectW, RectH)) - node_R) * 0.5;

			EllipseGeometry ball = new EllipseGeometry();
			ball.Center = new Point(centerX, centerY);
			ball.RadiusX = radius;
			ball.RadiusY = radius;

			_path.Data = ball;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectCicle copy = new LSPageObjectCicle();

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
