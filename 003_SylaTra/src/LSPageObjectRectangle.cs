/*
 * Draws a rectangle from four corner points: PointList[0] is the press point, [3] the opposite
 * corner, [1] shares [0]'s Y and [2] shares [0]'s X. Update outlines the points in the order 0, 1,
 * 3, 2, which runs around the perimeter. RectX, RectY, RectW and RectH hold the corners' bounds
 * padded by node_R/2, but Update reads neither them nor RectA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectRectangle : LSPageObjectShape
	{
		public LSPageObjectRectangle()
		{
		}
		public LSPageObjectRectangle(List<Point> pts)
			: this()
		{
			// With fewer than four points the object stays empty and Update is not called.
			if (pts.Count >= 4)
			{
				double beginX, beginY, endX, endY;
				beginX = endX = pts[0].X;
				beginY = endY = pts[0].Y;
				for (int i = 0; i < 4; i++)
				{
					PointList.Add(new Point(pts[i].X, pts[i].Y));
					beginX = Math.Min(beginX, pts[i].X);
					endX = Math.Max(endX, pts[i].X);
					beginY = Math.Min(beginY, pts[i].Y);
					endY = Math.Max(endY, pts[i].Y);
				}

				// The swap puts pts[2] at index 3, so a list given in perimeter order ends with
				// index 3 diagonal to index 0, the layout the drag handlers build.
				Point temp = PointList[2];
				PointList[2] = PointList[3];
				PointList[3] = temp;

				RectX = beginX - node_R / 2;
				RectY = beginY - node_R / 2;
				RectW = endX - beginX + node_R;
				RectH = endY - beginY + node_R;
				Update();
			}
		}

		public override bool ReceiveDownPoint(double x, double y)
		{
			// Four copies of the press so that drags can overwrite indices 1 to 3. Inserting at the
			// front shifts back any points left from an earlier press.
			PointList.Insert(0, new Point(x, y));
			PointList.Insert(1, new Point(x, y));
			PointList.Insert(2, new Point(x, y));
			PointList.Insert(3, new Point(x, y));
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
			// Example: press (10,10), drag to (40,30): points become (10,10), (40,10), (10,30),
			// (40,30), and RectW = 30 + node_R.
			PointList[1] = new Point(x, PointList[0].Y);
			PointList[2] = new Point(PointList[0].X, y);
			PointList[3] = new Point(x, y);

			RectX = Math.Min(PointList[0].X, PointList[3].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[3].Y) - node_R / 2;
			RectW = Math.Abs(PointList[3].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[3].Y - PointList[0].Y) + node_R;
			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			PointList[1] = new Point(x, PointList[0].Y);
			PointList[2] = new Point(PointList[0].X, y);
			PointList[3] = new Point(x, y);
			RectX = Math.Min(PointList[0].X, PointList[3].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[3].Y) - node_R / 2;
			RectW = Math.Abs(PointList[3].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[3].Y - PointList[0].Y) + node_R;
			Update();

			return true;
		}
		protected override void Update()
		{
			StreamGeometry geo = new StreamGeometry();
			using (StreamGeometryContext ctx = geo.Open())
			{
				// Visits 0, 1, 3, 2 because indices 2 and 3 are stored swapped relative to
				// perimeter order.
				ctx.BeginFigure(PointList[0], true, true);
				ctx.LineTo(PointList[1], true, true);
				ctx.LineTo(PointList[3], true, true);
				ctx.LineTo(PointList[2], true, true);
				ctx.Close();
			}

			_path.Data = geo;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectRectangle copy = new LSPageObjectRectangle();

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
