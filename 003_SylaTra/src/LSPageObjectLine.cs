/*
 * Handles drawing a straight line with the pointer: a press places both ends at the pointer, drag
 * and release move the second end, and each step rebuilds the padded frame and the geometry.
 * Update draws straight from the points in page coordinates and does not position the element by
 * the frame.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SylaTra {
	/// <summary>
	/// Segment from PointList[0] to PointList[1]. The frame is their box padded by node_R/2 on each
	/// side.
	/// </summary>
	public class LSPageObjectLine : LSPageObjectShape {
		public override bool ReceiveDownPoint(double x, double y) {
			// Inserting at 0 and 1 puts the new pair ahead of any existing points; the frame
			// starts as a node_R square centred on the press.
			PointList.Insert(0, new Point(x, y));
			PointList.Insert(1, new Point(x, y));
			this.RectX = x - node_R / 2;
			this.RectY = y - node_R / 2;
			this.RectW = node_R;
			this.RectH = node_R;
			Update();
			return false;
		}
		public override bool ReceiveDragPoint(double x, double y) {
			PointList[1] = new Point(x, y);
			// Example: ends (0,0) and (30,-20) give RectX -5, RectY -25, RectW 40, RectH 30.
			this.RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			this.RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			this.RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			this.RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;
			Update();
			return false;
		}
		public override bool ReceiveUpPoint(double x, double y) {
			PointList[1] = new Point(x, y);
			this.RectX = Math.Min(PointList[0].X, PointList[1].X) - node_R / 2;
			this.RectY = Math.Min(PointList[0].Y, PointList[1].Y) - node_R / 2;
			this.RectW = Math.Abs(PointList[1].X - PointList[0].X) + node_R;
			this.RectH = Math.Abs(PointList[1].Y - PointList[0].Y) + node_R;
			Update();
			// Only release returns true; press and drag return false.
			return true;
		}
		protected override void Update() {
			LineGeometry lg = new LineGeometry();
			// With fewer than two points the geometry keeps its default start and end.
			if (PointList.Count >= 2) {
				lg.StartPoint = PointList[0];
				lg.EndPoint = PointList[1];
			}
			_path.Data = lg;
		}
		public override bool HitTest(Point point) {
			double x1, y1, x2, y2, th;
			x1 = PointList[0].X;
			y1 = PointList[0].Y;
			x2 = PointList[1].X;
			y2 = PointList[1].Y;
			// Tolerance is half the stroke width plus 4, so 5 for width 2.
			th = ShapeStrokeThickness * 0.5 + 4;
			double dis;
			// First test: distance to the whole line through both ends.
			dis = LSPageObjectShape.PtToLnDis(point.X, point.Y, x1, y1, x2, y2);
			if (dis > th) {
				return false;
			}
			// Second test: the point may be no farther from either end than the length plus
			// tolerance, which cuts the endless strip down to the area around the segment.
			th = LSPageObjectShape.PtToPtDis(x1, y1, x2, y2) + th;
			dis = LSPageObjectShape.PtToPtDis(point.X, point.Y, x1, y1);
			if (dis > th) {
				return false;
			}
			dis = LSPageObjectShape.PtToPtDis(point.X, point.Y, x2, y2);
			if (dis > th) {
				return false;
			}
			return true;
		}
		public override bool HitTest(Rect rect) {
			if (rect.IsEmpty) {
				return false;
			}
			// True only when every point lies inside rect, edges included; an empty rect matches
			// nothing.
			for (int i = 0; i < PointList.Count; i++) {
				if (PointList[i].X < rect.Left || PointList[i].X > rect.Right) {
					return false;
				}
				if (PointList[i].Y < rect.Top || PointList[i].Y > rect.Bottom) {
					return false;
				}
			}
			return true;
		}
		public override LSPageObject Clone() {
			LSPageObjectLine obj = new LSPageObjectLine();
			obj.ShapeStroke = this.ShapeStroke;
			obj.ShapeStrokeThickness = this.ShapeStrokeThickness;
			obj.ShapeStrokeDashArray = this.ShapeStrokeDashArray;
			for (int i = 0; i < PointList.Count; i++) {
				obj.PointList.Add(new Point(PointList[i].X, PointList[i].Y));
			}
			obj.RectX =this.RectX;
			obj.RectY = this.RectY;
			obj.RectW = this.RectW;
			obj.RectH = this.RectH;
			obj.RectA = this.RectA;
			obj.Update();
			return obj;
		}
	}
}
