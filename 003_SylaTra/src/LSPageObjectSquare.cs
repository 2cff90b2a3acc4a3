/*
 * Draws a square whose side follows the pointer's horizontal distance from the press point,
 * rotated by RectA about its center. The pointer handlers compute a constrained second corner in
 * PointList[1] and a padded bounding rectangle from it. Update draws from that rectangle alone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectSquare : LSPageObjectShape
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
			// The second corner's vertical offset equals its horizontal one, with the sign set by
			// which side of the press the pointer is on; the pointer's own vertical distance is
			// ignored. Example: press (0,0), pointer (30,5) gives (30,30); pointer (30,-5) gives
			// (30,-30).
			if (PointList[0].Y < y)
				PointList[1] = new Point(x, PointList[0].Y + Math.Abs(PointList[0].X - x));
			else
				PointList[1] = new Point(x, PointList[0].Y - Math.Abs(PointList[0].X - x));
			RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;

			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			if (PointList[0].Y < y)
				PointList[1] = new Point(x, PointList[0].Y + Math.Abs(PointList[0].X - x));
			else
				PointList[1] = new Point(x, PointList[0].Y - Math.Abs(PointList[0].X - x));

			RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;
			Update();

			return true;
		}
		protected override void Update()
		{
			double centerX = RectX + 0.5 * RectW;
			double centerY = RectY + 0.5 * RectH;
			// width is half the side: the smaller of RectW and RectH minus the node_R padding,
			// halved, so the example's rectangle yields a square 30 wide; the minimum keeps it
			// square even if the fields differ.
			double width = (Math.Min(RectW, RectH)) * 0.5 - node_R / 2;

			RectangleGeometry geometryRect = new RectangleGeometry();
			geometryRect.Rect = new Rect(centerX - width, centerY - width, width * 2, width * 2);
			geometryRect.Transform = new RotateTransform(RectA, centerX, centerY);
			_path.Data = geometryRect;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectSquare copy = new LSPageObjectSquare();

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
