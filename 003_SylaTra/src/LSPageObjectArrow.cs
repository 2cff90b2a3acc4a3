/*
 * Draws arrows as a straight segment from PointList[0] to PointList[1] plus a two-stroke head,
 * reusing LSPageObjectLine's input and hit handling and replacing only Update and Clone.
 * LSPageObjectArrow2 puts a head at both ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SylaTra {
	public class LSPageObjectArrow : LSPageObjectLine {
		protected override void Update() {
			StreamGeometry sg = new StreamGeometry();
			using (StreamGeometryContext c = sg.Open()) {
				// Update reads PointList[0] and PointList[1] directly, so both points must exist.
				c.BeginFigure(PointList[0], false, false);
				c.LineTo(PointList[1], true/*stroke*/, false/*smooth join*/);
				double th = ShapeStrokeThickness;
				// back lies 10 + thickness short of the tip along the segment, and the head's
				// flanks sit half that distance either side of it; with thickness 2 that is 12
				// back and 6 out.
				Point back = LSPageObjectShape.PtAtLine(PointList[0].X, PointList[0].Y, PointList[1].X, PointList[1].Y, 10 + th);
				double[] p = LSPageObjectShape.ParallelLns(PointList[0].X, PointList[0].Y, back.X, back.Y, (10 + th) * 0.5, 0);
				// ParallelLns returns null when both ends coincide, leaving only the segment
				// figure.
				if (p != null) {
					c.BeginFigure(new Point(p[2], p[3]), false, false);
					// p[2],p[3] and p[6],p[7] are the two flank points at back, on opposite sides
					// of the segment.
					c.LineTo(new Point(PointList[1].X, PointList[1].Y), true, false);
					c.LineTo(new Point(p[6], p[7]), true, false);
				}
				c.Close();
			}
			_path.Data = sg;
		}
		/// <summary>
		/// Copies stroke style, points and frame into a new object, then redraws it.
		/// </summary>
		public override LSPageObject Clone() {
			LSPageObjectArrow obj = new LSPageObjectArrow();
			obj.ShapeStroke = this.ShapeStroke;
			obj.ShapeStrokeThickness = this.ShapeStrokeThickness;
			obj.ShapeStrokeDashArray = this.ShapeStrokeDashArray;
			for (int i = 0; i < PointList.Count; i++) {
				obj.PointList.Add(new Point(PointList[i].X, PointList[i].Y));
			}
			obj.RectX = this.RectX;
			obj.RectY = this.RectY;
			obj.RectW = this.RectW;
			obj.RectH = this.RectH;
			obj.RectA = this.RectA;
			obj.Update();
			return obj;
		}
	}
	public class LSPageObjectArrow2 : LSPageObjectLine {
		protected override void Update() {
			StreamGeometry sg = new StreamGeometry();
			using (StreamGeometryContext c = sg.Open()) {
				c.BeginFigure(PointList[0], false, false);
				c.LineTo(PointList[1], true/*stroke*/, false/*smooth join*/);
				double th = ShapeStrokeThickness;
				Point back = LSPageObjectShape.PtAtLine(PointList[0].X, PointList[0].Y, PointList[1].X, PointList[1].Y, 10 + th);
				// back2 lies the same distance in from PointList[0] and is the base of the second
				// head.
				Point back2 = LSPageObjectShape.PtAtLine(PointList[1].X, PointList[1].Y, PointList[0].X, PointList[0].Y, 10 + th);
				double[] p = LSPageObjectShape.ParallelLns(back2.X, back2.Y, back.X, back.Y, (10 + th) * 0.5, 0);
				if (p != null) {
					// p[0],p[1] and p[4],p[5] flank back2, so this figure is the head at
					// PointList[0].
					c.BeginFigure(new Point(p[0], p[1]), false, false);
					c.LineTo(new Point(PointList[0].X, PointList[0].Y), true, false);
					c.LineTo(new Point(p[4], p[5]), true, false);
					c.BeginFigure(new Point(p[2], p[3]), false, false);
					c.LineTo(new Point(PointList[1].X, PointList[1].Y), true, false);
					c.LineTo(new Point(p[6], p[7]), true, false);
				}
				c.Close();
			}
			_path.Data = sg;
		}
		public override LSPageObject Clone() {
			LSPageObjectArrow2 obj = new LSPageObjectArrow2();
			obj.ShapeStroke = this.ShapeStroke;
			obj.ShapeStrokeThickness = this.ShapeStrokeThickness;
			obj.ShapeStrokeDashArray = this.ShapeStrokeDashArray;
			for (int i = 0; i < PointList.Count; i++) {
				obj.PointList.Add(new Point(PointList[i].X, PointList[i].Y));
			}
			obj.RectX = this.RectX;
			obj.RectY = this.RectY;
			obj.RectW = this.RectW;
			obj.RectH = this.RectH;
			obj.RectA = this.RectA;
			obj.Update();
			return obj;
		}
	}
}
