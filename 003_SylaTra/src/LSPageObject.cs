/*
 * Represents one movable object on a page by a frame (RectX, RectY, RectW, RectH) rotated by RectA
 * degrees about its centre, plus an optional PointList of page coordinates that subclasses draw
 * from. Translate, Resize and Rotate change the points and the frame together and then call
 * Update. By default Update pushes the frame into Element's size and Canvas position, and into its
 * angle when Element already carries a RotateTransform. The hit tests and GetBounds rebuild the
 * rotated frame on the fly from the same five values. Save and Load write and read one fixed field
 * order that subclasses extend by calling the base first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;

namespace SylaTra {
	public abstract class LSPageObject {
		/// <summary>
		/// Frame in page coordinates before rotation; RectA is in degrees, and the frame turns
		/// around its centre (RectX + RectW/2, RectY + RectH/2).
		/// </summary>
		protected double RectX, RectY, RectW, RectH, RectA;
		protected List<Point> PointList = new List<Point>();
		private bool _isSelected = false;
		public abstract LSPageObject Clone();
		public FrameworkElement Element{ get; protected set; }
		/// <summary>
		/// The setter runs OnSelected or OnUnselected on every assignment, even when the value does
		/// not change, so Load triggers one of them too.
		/// </summary>
		public bool IsSelected { get { return _isSelected; } set { _isSelected = value; if (_isSelected) { OnSelected(); } else { OnUnselected(); } } }
		public bool IsLocked { get; set; }
		/// <summary>
		/// The base versions accept every point and return true; LSPageObjectLine returns false
		/// from down and drag and true from up.
		/// </summary>
		public virtual bool ReceiveDownPoint(double x, double y) { return true;	}
		public virtual bool ReceiveDragPoint(double x, double y) { return true; }
		public virtual bool ReceiveUpPoint(double x, double y) { return true; }
		protected virtual void Update() {
			if (Element != null) {
				Element.Width = this.RectW;
				Element.Height = this.RectH;
				// Only an element that already has a RotateTransform gets the angle; for any other
				// element the rotation is not shown by the element itself.
				RotateTransform rt = Element.RenderTransform as RotateTransform;
				if (rt != null) {
					rt.Angle = RectA;
				}
				Canvas.SetLeft(Element, this.RectX);
				Canvas.SetTop(Element, this.RectY);
			}
		}
		public virtual void Translate(double dx, double dy) {
			for (int i = 0; i < PointList.Count; i++) {
				Point pt = PointList[i];
				PointList[i] = new Point(pt.X + dx, pt.Y + dy);
			}
			RectX += dx;
			RectY += dy;
			Update();
		}
		public virtual void Resize(double dw, double dh) {
			if (PointList.Count > 0 ) {
				double midx = RectX + 0.5 * RectW;
				double midy = RectY + 0.5 * RectH;
				// The scale factors keep the centre fixed: RectW 100 and dw 20 give 1.2, and RectX
				// then moves left by 10.
				double scaleX = (RectW + dw) / RectW;
				double scaleY = (RectH + dh) / RectH;
				// Points are turned back by -RectA into the frame's unrotated axes, scaled there,
				// then turned forward again, so stretching follows the frame's own sides rather
				// than the page axes.
				Matrix m1 = new Matrix();
				m1.RotateAt(-RectA, midx, midy);
				m1.ScaleAt(scaleX, scaleY, midx, midy);
				m1.RotateAt(RectA, midx, midy);
				MatrixTransform mt = new MatrixTransform(m1);
				Point pt;
				for (int i = 0; i < PointList.Count; i++) {
					pt = new Point();
					if (mt.TryTransform(PointList[i], out pt)) {
						PointList[i] = pt;
					}
				}
			}
			RectX -= dw / 2;
			RectY -= dh / 2;
			RectW += dw;
			RectH += dh;
			Update();
		}
		public virtual void Rotate(double ang, double cx, double cy) {
			if (PointList.Count > 0) {
				Matrix mt = new Matrix();
				mt.RotateAt(ang, cx, cy);
				MatrixTransform m = new MatrixTransform(mt);
				Point pt;
				for (int i = 0; i < PointList.Count; i++) {
					pt = new Point();
					if (m.TryTransform(PointList[i], out pt)) {
						PointList[i] = pt;
					}
				}
			}

			try {
				// p1 is the frame centre and p2 the midpoint of its right side; turning p2 by the
				// current RectA gives the real direction of the frame's x axis.
				Point p1 = new Point(this.RectX + 0.5 * RectW, this.RectY + 0.5 * RectH);
				Point p2 = new Point(this.RectX + RectW, p1.Y);
				RotateTransform rt = new RotateTransform();
				rt.CenterX = p1.X;
				rt.CenterY = p1.Y;
				rt.Angle = this.RectA;
				p2 = rt.Transform(p2);
				rt.CenterX = cx;
				rt.CenterY = cy;
				rt.Angle = ang;
				// Both points are then turned by ang about (cx, cy); the frame moves with its
				// centre and the new angle is the direction from p1 to p2. Example: centre
				// (50,50), width 100, RectA 0, ang 90 about the centre gives km2 (50,100) and
				// RectA 90.
				Point km1 = rt.Transform(p1);
				Point km2 = rt.Transform(p2);
				RectX += km1.X - p1.X;
				RectY += km1.Y - p1.Y;
				RectA = LSPageObject.GetAngle(km1.X, km1.Y, km2.X, km2.Y);
			}
			catch (System.InvalidOperationException) { 
				return; 
			}
			Update();
		}
		/// <summary>
		/// Turning the point by -RectA around the centre lets a plain box test stand in for the
		/// rotated frame.
		/// </summary>
		public virtual bool HitTest(Point point) {
			RotateTransform rt = new RotateTransform();
			rt.CenterX = RectX + 0.5 * RectW;
			rt.CenterY = RectY + 0.5 * RectH;
			rt.Angle = -RectA;
			try {
				point = rt.Transform(point);
			}
			catch (System.InvalidOperationException) { }
			return IsContains(RectX, RectY, RectX + RectW, RectY + RectH, point.X, point.Y);
		}
		/// <summary>
		/// True only when all four rotated corners lie inside rect, so the frame must be fully
		/// enclosed, not merely overlapped.
		/// </summary>
		public virtual bool HitTest(Rect rect) {
			RotateTransform rt = new RotateTransform();
			rt.CenterX = RectX + 0.5 * RectW;
			rt.CenterY = RectY + 0.5 * RectH;
			rt.Angle = RectA;
			Point pt = new Point();
			try {
				pt.X = RectX;
				pt.Y = RectY;
				pt = rt.Transform(pt);
				if (!IsContains(rect.X, rect.Y, rect.Right, rect.Bottom, pt.X, pt.Y)) {
					return false;
				}
				pt = rt.Transform(new Point(RectX + RectW, RectY));
				if (!IsContains(rect.X, rect.Y, rect.Right, rect.Bottom, pt.X, pt.Y)) {
					return false;
				}
				pt = rt.Transform(new Point(RectX + RectW, RectY + RectH));
				if (!IsContains(rect.X, rect.Y, rect.Right, rect.Bottom, pt.X, pt.Y)) {
					return false;
				}
				pt = rt.Transform(new Point(RectX, RectY + RectH));
				if (!IsContains(rect.X, rect.Y, rect.Right, rect.Bottom, pt.X, pt.Y)) {
					return false;
				}
			}
			catch (System.InvalidOperationException) { 
				return false; 
			}
			return true;
		}
		private bool IsContains(double left, double top, double right, double bottom, double x, double y)
		{
			if (x >= left && x <= right && y >= top && y <= bottom) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Axis-aligned box of the four rotated corners. Example: frame 0,0,100,50 at 90 degrees
		/// gives X 25, Y -25, width 50, height 100.
		/// </summary>
		public Rect GetBounds() {
			Point pt1 = new Point(RectX, RectY);
			Point pt2 = new Point(RectX + RectW, RectY);
			Point pt3 = new Point(RectX, RectY + RectH);
			Point pt4 = new Point(RectX + RectW, RectY + RectH);
			RotateTransform rt;
			try {
				rt = new RotateTransform();
				rt.CenterX = RectX + 0.5 * RectW;
				rt.CenterY = RectY + 0.5 * RectH;
				rt.Angle = RectA;
				pt1 = rt.Transform(pt1);
				pt2 = rt.Transform(pt2);
				pt3 = rt.Transform(pt3);
				pt4 = rt.Transform(pt4);
			}
			catch (System.InvalidOperationException) {
				return Rect.Empty;
			}
			Rect rect = new Rect();
			rect.X = Math.Min(Math.Min(pt1.X, pt2.X), Math.Min(pt3.X, pt4.X));
			rect.Y = Math.Min(Math.Min(pt1.Y, pt2.Y), Math.Min(pt3.Y, pt4.Y));
			rect.Width = Math.Max(Math.Max(pt1.X, pt2.X), Math.Max(pt3.X, pt4.X)) - rect.X;
			rect.Height = Math.Max(Math.Max(pt1.Y, pt2.Y), Math.Max(pt3.Y, pt4.Y)) - rect.Y;
			return rect;
		}
		public Rect GetRect() {
			return new Rect(RectX, RectY, RectW, RectH);
		}
		public double RRectX { get { return RectX; } }
		public double RRectY { get { return RectY; } }
		public double RRectW { get { return RectW; } }
		public double RRectH { get { return RectH; } }
		public double RRectA { get { return RectA; } }
		protected virtual void OnSelected() {
		}
		protected virtual void OnUnselected() {
		}

		/// <summary>
		/// Order is angle, X, Y, W, H, point count, points, selected, locked; Load reads the same
		/// order, and subclass data follows after it.
		/// </summary>
		public virtual void Save(BinaryWriter stream) {
			stream.Write(RectA);
			stream.Write(RectX);
			stream.Write(RectY);
			stream.Write(RectW);
			stream.Write(RectH);
			stream.Write(PointList.Count);
			for (int i = 0; i < PointList.Count; i++) {
				stream.Write(PointList[i].X);
				stream.Write(PointList[i].Y);
			}
			stream.Write(IsSelected);
			stream.Write(IsLocked);
		}

		public virtual void Load(BinaryReader stream) {
			RectA = stream.ReadDouble();
			RectX = stream.ReadDouble();
			RectY = stream.ReadDouble();
			RectW = stream.ReadDouble();
			RectH = stream.ReadDouble();
			PointList.Clear();
			int cnt = stream.ReadInt32();
			for (int i = 0; i < cnt; i++) {
				double x = stream.ReadDouble();
				double y = stream.ReadDouble();
				PointList.Add(new Point(x, y));
			}
			IsSelected = stream.ReadBoolean();
			IsLocked = stream.ReadBoolean();
		}

		/// <summary>
		/// Direction from the first point to the second in degrees, in [0, 360), matching
		/// RotateTransform's angles on a y-down canvas: an atan2 result of -90 becomes 270.
		/// </summary>
		public static double GetAngle(double x1, double y1, double x2, double y2)
		{
			double ang1 = Math.Atan2(y2 - y1, x2 - x1);
			double ang2 = (ang1 * 180) / Math.PI;
			ang2 = (ang2 + 360) % 360;
			return ang2;
		}
	}
}
