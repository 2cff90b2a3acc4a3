/*
 * Three triangle tools share PointList and the padded bounding rectangle used by the other shapes.
 * LSPageObjectTriangle is built click by click, each press adding a vertex until three exist, and
 * its up handler returns true only once it has three. LSPageObjectTriangle1 and
 * LSPageObjectTriangle2 are built in one drag, the press fixing vertex 0 and the pointer setting
 * the other two: an isosceles triangle mirrored about the press's vertical line, and a right
 * triangle with a right-angle mark. Each Update turns PointList into a closed StreamGeometry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SylaTra
{
	public class LSPageObjectTriangle : LSPageObjectShape
	{
		public override bool ReceiveDownPoint(double x, double y)
		{
			// Until three vertices exist each press adds one; after that a press replaces the last
			// vertex.
			if (PointList.Count < 3)
			{
				PointList.Add(new Point(x, y));
			}
			else
			{
				PointList[PointList.Count - 1] = new Point(x, y);
			}

			double beginX, beginY, endX, endY;
			{

				beginX = PointList[0].X;
				beginY = PointList[0].Y;
				endX = PointList[0].X;
				endY = PointList[0].Y;

				// Bounds cover at most the first three vertices; with one vertex the rectangle is
				// just the node_R square around it.
				for (int i = 1; i < PointList.Count && i < 3; i++)
				{

					beginX = Math.Min(beginX, PointList[i].X);
					beginY = Math.Min(beginY, PointList[i].Y);

					endX = Math.Max(endX, PointList[i].X);
					endY = Math.Max(endY, PointList[i].Y);
				}
			}
			RectX = beginX - node_R / 2;
			RectY = beginY - node_R / 2;
			RectW = endX - beginX + node_R;
			RectH = endY - beginY + node_R;

			Update();

			return false;
		}
		public override bool ReceiveDragPoint(double x, double y)
		{
			// A drag before any press has nothing to move and is ignored.
			if (PointList.Count == 0)
			{
				return false;
			}

			// The vertex that moves is the one the last press added, or index 2 once all three
			// exist.
			if (PointList.Count < 3)
			{
				PointList[PointList.Count - 1] = new Point(x, y);
			}
			else
			{
				PointList[2] = new Point(x, y);
			}

			double beginX, beginY, endX, endY;
			{
				beginX = PointList[0].X;
				beginY = PointList[0].Y;
				endX = PointList[0].X;
				endY = PointList[0].Y;

				for (int i = 1; i < PointList.Count && i < 3; i++)
				{
					beginX = Math.Min(beginX, PointList[i].X);
					beginY = Math.Min(beginY, PointList[i].Y);

					endX = Math.Max(endX, PointList[i].X);
					endY = Math.Max(endY, PointList[i].Y);
				}
			}
			RectX = beginX - node_R / 2;
			RectY = beginY - node_R / 2;
			RectW = endX - beginX + node_R;
			RectH = endY - beginY + node_R;

			Update();

			return false;
		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			// Releases before the third vertex return false.
			return PointList.Count >= 3;
		}
		protected override void Update()
		{
			StreamGeometry geo = new StreamGeometry();
			using (StreamGeometryContext ctx = geo.Open())
			{
				// A lone vertex makes a zero-length closed figure; two vertices make a line, three
				// the triangle.
				if (PointList.Count == 1)
				{
					ctx.BeginFigure(PointList[0], true, true);
					ctx.LineTo(PointList[0], true, true);
				}
				else
				{
					ctx.BeginFigure(PointList[0], true, true);

					for (int i = 1; i < PointList.Count; i++)
					{
						ctx.LineTo(PointList[i], true, true);
					}
				}
				ctx.Close();
			}

			_path.Data = geo;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectTriangle copy = new LSPageObjectTriangle();

			copy.ShapeStroke = ShapeStroke;
			copy.ShapeFill = ShapeFill;
			copy.ShapeStrokeThickness = ShapeStrokeThickness;
			copy.ShapeStrokeDashArray = ShapeStrokeDashArray;

			for (int i = 0; i < PointList.Count; i++)
			{
				copy.PointList.Insert(i, new Point(PointList[i].X, PointList[i].Y));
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


	public class LSPageObjectTriangle1 : LSPageObjectShape
	{
		public override bool ReceiveDownPoint(double x, double y)
		{
			// Clear makes every press start a new triangle, with all three vertices at the press
			// until the pointer moves.
			PointList.Clear();

			PointList.Add(new Point(x, y));
			PointList.Add(new Point(x, y));
			PointList.Add(new Point(x, y));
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
			// Vertex 2 mirrors the pointer about the vertical line through the press. Example:
			// press (50,0), pointer (80,40): vertices (50,0), (80,40), (20,40), RectX = 20 -
			// node_R/2, RectW = 60 + node_R, RectH = 40 + node_R.
			PointList[2] = new Point(2 * PointList[0].X - x, y);

			RectX = Math.Min(PointList[1].X, PointList[2].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[2].X) + node_R;
			RectH = Math.Abs(PointList[0].Y - PointList[1].Y) + node_R;

			Update();

			return false;

		}
		public override bool ReceiveUpPoint(double x, double y)
		{
			PointList[1] = new Point(x, y);
			PointList[2] = new Point(2 * PointList[0].X - x, y);
			RectX = Math.Min(PointList[1].X, PointList[2].X) - node_R / 2;
			RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			RectW = Math.Abs(PointList[1].X - PointList[2].X) + node_R;
			RectH = Math.Abs(PointList[0].Y - PointList[1].Y) + node_R;

			Update();
			return true;
		}
		protected override void Update()
		{
			StreamGeometry geo = new StreamGeometry();
			using (StreamGeometryContext ctx = geo.Open())
			{
				if (PointList.Count == 1)
				{
					ctx.BeginFigure(PointList[0], true, true);
					ctx.LineTo(PointList[0], true, true);
				}
				else
				{
					ctx.BeginFigure(PointList[0], true, true);

					for (int i = 1; i < PointList.Count; i++)
					{
						ctx.LineTo(PointList[i], true, true);
					}
				}
				ctx.Close();
			}

			_path.Data = geo;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectTriangle1 copy = new LSPageObjectTriangle1();

			copy.ShapeStroke = ShapeStroke;
			copy.ShapeFill = ShapeFill;
			copy.ShapeStrokeThickness = ShapeStrokeThickness;
			copy.ShapeStrokeDashArray = ShapeStrokeDashArray;

			for (int i = 0; i < PointList.Count; i++)
			{
				copy.PointList.Insert(i, new Point(PointList[i].X, PointList[i].Y));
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


	public class LSPageObjectTriangle2 : LSPageObjectShape
	{
		public override bool ReceiveDownPoint(double x, double y)
		{
			PointList.Clear();

			PointList.Add(new Point(x, y));
			PointList.Add(new Point(x, y));
			PointList.Add(new Point(x, y));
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
			// Vertex 2 takes the press's X and the pointer's Y, so the right angle is at vertex 2.
			// Example: press (0,0), pointer (30,40): (0,0), (30,40), (0,40).
			PointList[2] = new Point(PointList[0].X, y);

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
			PointList[2] = new Point(PointList[0].X, y);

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
			using (StreamGeometryContext ctx = geo.Open())
			{
				ctx.BeginFigure(PointList[0], true, true);
				ctx.LineTo(PointList[1], true, true);
				ctx.LineTo(PointList[2], true, true);

				// oa and ob come from PtToPtDis between the corner and the other two vertices; the
				// mark is drawn only when both exceed 10.
				double oa = PtToPtDis(PointList[2].X, PointList[2].Y, PointList[0].X, PointList[0].Y);
				double ob = PtToPtDis(PointList[2].X, PointList[2].Y, PointList[1].X, PointList[1].Y);

				if (oa > 10 && ob > 10)
				{
					Point a = PtAtLine(PointList[0].X, PointList[0].Y, PointList[2].X, PointList[2].Y, 10);
					Point b = PtAtLine(PointList[1].X, PointList[1].Y, PointList[2].X, PointList[2].Y, 10);

					// Along the bisector of a right angle, the far corner of a 10-by-10 square on
					// its legs lies 10 times the square root of 2 from the vertex.
					double d = Math.Sqrt(2) * 10;
					// The angles are in degrees; when they differ by more than 180 the larger
					// loses 360 so the average falls inside the angle between the legs. Example:
					// 350 and 80 become -10 and 80, averaging 35.
					double angle1 = GetAngle(PointList[2].X, PointList[2].Y, PointList[0].X, PointList[0].Y);
					double angle2 = GetAngle(PointList[2].X, PointList[2].Y, PointList[1].X, PointList[1].Y);
					if (angle1 - angle2 > 180)
					{
						angle1 -= 360;
					}
					else if (angle2 - angle1 > 180)
					{
						angle2 -= 360;
					}
					double angle = (angle1 + angle2) * 0.5;
					angle = angle * Math.PI / 180;
					angle = (angle + 2 * Math.PI) % (2 * Math.PI);
					double c1X = PointList[2].X + d * Math.Cos(angle);
					double c1Y = PointList[2].Y + d * Math.Sin(angle);

					// A separate open, unfilled figure, so the mark is stroked as two segments and
					// adds no fill.
					ctx.BeginFigure(a, false, false);
					ctx.LineTo(new Point(c1X, c1Y), true, true);
					ctx.LineTo(b, true, true);
				}
				ctx.Close();
			}

			_path.Data = geo;
		}

		public override LSPageObject Clone()
		{
			LSPageObjectTriangle2 copy = new LSPageObjectTriangle2();

			copy.ShapeStroke = ShapeStroke;
			copy.ShapeFill = ShapeFill;
			copy.ShapeStrokeThickness = ShapeStrokeThickness;
			copy.ShapeStrokeDashArray = ShapeStrokeDashArray;

			for (int i = 0; i < PointList.Count; i++)
			{
				copy.PointList.Insert(i, new Point(PointList[i].X, PointList[i].Y));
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
