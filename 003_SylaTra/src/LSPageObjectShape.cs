/*
 * Base for objects drawn as one WPF Path: each style property stores its value and writes it
 * straight into the Path, which the constructor creates with round caps and hands over as Element.
 * Save and Load extend the base record with stroke, fill, thickness and dash pattern, then redraw.
 * The static helpers are plane geometry used by lines and arrows for hit testing and arrowheads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.IO;

namespace SylaTra {
	public abstract class LSPageObjectShape : LSPageObject {
		public Brush ShapeFill {
			get { return _shapeFill; }
			set {
				_shapeFill = value;
				_path.Fill = _shapeFill;
			}
		}
		public Brush ShapeStroke {
			get { return _shapeStroke; }
			set {
				_shapeStroke = value;
				_path.Stroke = _shapeStroke;
			}
		}
		public double ShapeStrokeThickness {
			get { return _shapeThickness; }
			set {
				_shapeThickness = value;
				_path.StrokeThickness = _shapeThickness;
			}
		}
		public DoubleCollection ShapeStrokeDashArray {
			get { return _shapeStrokeDashArray; }
			set {
				_shapeStrokeDashArray = value;
				_path.StrokeDashArray = value;
			}
		}
		private Brush _shapeFill = Brushes.Transparent;
		private Brush _shapeStroke = Brushes.Black;
		private double _shapeThickness = 2;
		private DoubleCollection _shapeStrokeDashArray;
		protected System.Windows.Shapes.Path _path;
		protected const int node_R = 10;

		public LSPageObjectShape()
			: base() {
			_path = new System.Windows.Shapes.Path();
			// The Path itself ignores mouse hits; hits are decided by the HitTest methods.
			_path.IsHitTestVisible = false;
			_path.StrokeStartLineCap = PenLineCap.Round;
			_path.StrokeEndLineCap = PenLineCap.Round;
			_path.Stroke = this.ShapeStroke;
			_path.StrokeThickness = this.ShapeStrokeThickness;
			_path.StrokeDashArray = this.ShapeStrokeDashArray;
			_path.Fill = this.ShapeFill;
			this.Element = _path;
		}
		public override void Save(BinaryWriter stream)
		{
			base.Save(stream);
			SylaTraPage.WriteBrush(stream, ShapeStroke);
			SylaTraPage.WriteBrush(stream, ShapeFill);
			stream.Write(ShapeStrokeThickness);
			// A dash count of 0 stands for no pattern, so an empty but non-null collection comes
			// back from Load as null.
			if (ShapeStrokeDashArray == null) {
				stream.Write(0);
			}
			else {
				stream.Write(ShapeStrokeDashArray.Count);
				foreach (double d in ShapeStrokeDashArray) {
					stream.Write(d);
				}
			}
		}
		public override void Load(BinaryReader stream) {
			base.Load(stream);
			ShapeStroke = SylaTraPage.ReadBrush(stream);
			ShapeFill = SylaTraPage.ReadBrush(stream);
			ShapeStrokeThickness = stream.ReadDouble();
			int count = stream.ReadInt32();
			if (count == 0) {
				ShapeStrokeDashArray = null;
			}
			else {
				DoubleCollection dc = new DoubleCollection();
				for (int i = 0; i < count; i++) {
					dc.Add(stream.ReadDouble());
				}
				ShapeStrokeDashArray = dc;
			}
			// Redraws once every field is read, since the setters only restyle the Path and do not
			// rebuild its geometry.
			Update();
		}
		//点到点的距离
		public static double PtToPtDis(double x1, double y1, double x2, double y2) {
			return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
		}
		//点到线端的距离
		public static double PtToLnDis(double x, double y, double x1, double y1, double x2, double y2) {
			//两点成式：（y-y1）/（x-x1）=（y2-y1）/（x2-x1）
			//化为直线的一般式：（y2-y1）x+（x1-x2）y+（x2y1-x1y2）=0
			//建立方程组：分子：|（y2-y1）x+（x1-x2）y+x2y1-x1y2|
			//分母:根号（（y2-y1）平方+（x1-x2）平方）
			double fenzi;//分子
			double fenmu;//分母
			double A, B, C, D;
			// A, B and C form the line A·x + B·y + C = 0 through both points; the result is |A·x +
			// B·y + C| / sqrt(A² + B²), the distance to the whole line, not the segment. Example:
			// point (0,5) with ends (0,0),(10,0) gives 5.
			A = y1 - y2;
			B = x2 - x1;
			C = -x1 * A - y1 * B;
			D = A * x + B * y + C;
			D = D * D;
			fenmu = A * A + B * B;
			fenzi = D / fenmu;
			fenzi = Math.Sqrt(fenzi);
			return fenzi;
		}
		//求直线延长线上的点
		public static Point PtAtLine(double x1, double y1, double x2, double y2, double Length) {
			// Returns the point Length away from (x2, y2) toward (x1, y1): ends (0,0),(10,0) with
			// Length 3 give (7,0). Coincident ends return (x1, y1).
			double len = PtToPtDis(x1, y1, x2, y2);
			Point pt = new Point();
			if (len < 1e-10) {
				pt.X = x1;
				pt.Y = y1;
			}
			else {
				pt.X = ((len - Length) * x2 + x1 * Length) / len;
				pt.Y = ((len - Length) * y2 + y1 * Length) / len;
			}
			return pt;
		}
		//得到由点（x1，y1）看 向量（x2-x1，y2-y1）的弧度值
		public static double RadianVector(double x1, double y1, double x2, double y2) {
			// Angle of the vector in [0, 2π), growing from the +x axis toward +y; (0,0) to (0,-1)
			// gives 3π/2, and a zero vector gives 0.
			if (y1 == y2 && x1 == x2) {
				return 0.0;
			}
			double dis = PtToPtDis(x1, y1, x2, y2);//求由点x1，y1到点x2，y2的长度
			double x = x2 - x1;
			if (y1 <= y2) {
				return Math.Acos(x / dis);
			}
			else {
				return Math.PI * 2 - Math.Acos(x / dis);
			}
		}
		//求平行线
		public static double[] ParallelLns(Point ptA, Point ptB, Point ptP) {
			// Returns a, b, c of a·x + b·y + c = 0, the line through ptP parallel to AB; a
			// vertical AB gives x - ptP.X = 0.
			double[] d = new double[3];
			if (ptA.X == ptB.X) {
				d[0] = 1;
				d[1] = 0;
				d[2] = -ptP.X;
			}
			else {
				double k = (ptB.Y - ptA.Y) / (ptB.X - ptA.X);
				d[0] = ptB.Y - ptA.Y;
				d[1] = ptA.X - ptB.X;
				d[2] = (ptB.X - ptA.X) * (ptP.Y - k * ptP.X);
			}
			return d;
		}
		//求平行线
		public static double[] ParallelLns(double ax, double ay, double bx, double by, double s, double e) {
			//求：平行线ab横坐标间距为s,纵坐标间距为s*k的平行线
			if (Math.Abs(ax - bx) <= e && Math.Abs(ay - by) <= e) {
				return null;
			}
			if (s <= 0) {
				return null;
			}
			// p holds four points: a and b shifted by an offset of length s across ab (p[0..3]),
			// then a and b shifted the opposite way (p[4..7]). Null comes back when a and b lie
			// within e of each other or s is not positive.
			double[] p = new double[8];
			double dx, dy;
			if (Math.Abs(ay - by) <= e) {
				dx = 0;
				dy = s;
			}
			else {
				//求两直线的斜率
				double ks = (bx - ax) / (ay - by);
				double dx2 = s / Math.Sqrt(ks * ks + 1);
				dx = dx2;
				dy = dx2 * ks;
			}
			p[0] = ax + dx;
			p[1] = ay + dy;			//p1为以ab为实体的向量ab，求出的向量大坐标系向量ab逆时针移动90度的向量坐标
			double sa1 = RadianVector(ax, ay, bx, by);//求向量ab的弧度
			double sa2 = RadianVector(ax, ay, p[0], p[1]);
			// If the first shifted point is not within π after ab's direction, the sides are
			// swapped, so p[0..3] always lands on the same side of ab. Example: a (0,0), b (10,0),
			// s 6 give (0,6),(10,6) then (0,-6),(10,-6).
			if (sa2 < sa1) {
				sa2 += Math.PI * 2;
			}
			if (sa2 - sa1 < Math.PI) {
				p[2] = bx + dx;
				p[3] = by + dy;
				p[4] = ax - dx;
				p[5] = ay - dy;
				p[6] = bx - dx;
				p[7] = by - dy;
			}
			else {
				p[0] = ax - dx;
				p[1] = ay - dy;
				p[2] = bx - dx;
				p[3] = by - dy;
				p[4] = ax + dx;
				p[5] = ay + dy;
				p[6] = bx + dx;
				p[7] = by + dy;
			}
			return p;
		}
	}
}
