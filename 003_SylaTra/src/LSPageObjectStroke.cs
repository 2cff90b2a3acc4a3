/*
 * Wraps an ink Stroke as a page object whose frame is the stroke's bounds padded by the pen width
 * on every side, with the angle fixed at 0. Move, rotate and resize transform the stroke itself
 * and rebuild the frame from its new bounds. The private StrokeCanvas paints the stroke inside an
 * element that Update places over those bounds. Save stores the stroke after the base record as a
 * length-prefixed, ink-serialized StrokeCollection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.IO;

namespace SylaTra {
	public class LSPageObjectStroke : LSPageObject {
		public Stroke Stroke {
			get {
				return _stroke;
			}
			// Setting the stroke always recomputes the whole frame, so the frame values read by
			// the base Load are replaced by ones derived from the stroke.
			private set {
				_stroke = value;
				StrokeCanvas scanv = Element as StrokeCanvas;
				if (scanv != null) {
					scanv.stroke = _stroke;
				}
				if (_stroke != null) {
					Rect rect = _stroke.GetBounds();
					// Example: bounds 100 wide at left 20 with pen width 2 give RectX 18 and RectW
					// 104.
					RectX = rect.Left - _stroke.DrawingAttributes.Width;
					RectY = rect.Top - _stroke.DrawingAttributes.Width;
					RectW = rect.Width + _stroke.DrawingAttributes.Width * 2;
					RectH = rect.Height + _stroke.DrawingAttributes.Width * 2;
					RectA = 0;
				}
				else {
					RectX = 0;
					RectY = 0;
					RectW = 0;
					RectH = 0;
					RectA = 0;
				}
			}
		}
		private Stroke _stroke;
		private class StrokeCanvas : Canvas {
			public Stroke stroke;
			public StrokeCanvas(Stroke s) {
				this.IsHitTestVisible = false;
				this.IsEnabled = false;
				this.stroke = s;
			}
			
			protected override void OnRender(DrawingContext dc) {
				base.OnRender(dc);
				if (stroke != null) {
					Rect rect = stroke.GetBounds();
					// Shifting by the bounds' top-left draws the stroke from the canvas origin,
					// which is where Update places the canvas.
					Transform tf = new TranslateTransform(-rect.Left, -rect.Top);
					dc.PushTransform(tf);
					stroke.Draw(dc);
					dc.Pop();
				}
			}
		}
		public LSPageObjectStroke() {
			// The setter runs before Element exists, so the canvas receives the stroke through its
			// constructor instead.
			Stroke = null;
			Element = new StrokeCanvas(null);
			Update();
		}
		public LSPageObjectStroke(Stroke s) {
			Stroke = s;
			Element = new StrokeCanvas(s);
			Update();
		}
		protected override void Update() {
			double lw = Stroke == null ? 0 : Stroke.DrawingAttributes.Width;
			// Removing the pen-width padding sets the canvas exactly over the stroke's bounds.
			Element.Width = RectW - lw * 2;
			Element.Height = RectH - lw * 2;
			Canvas.SetLeft(Element, RectX + lw);
			Canvas.SetTop(Element, RectY + lw);
			Element.InvalidateVisual();
		}
		public override void Translate(double dx, double dy) {
			if (Stroke != null) {
				Matrix mt = new Matrix();
				mt.Translate(dx, dy);
				// false leaves the pen tip shape untransformed.
				Stroke.Transform(mt, false);
				Rect rect = Stroke.GetBounds();
				RectX = rect.Left - Stroke.DrawingAttributes.Width;
				RectY = rect.Top - Stroke.DrawingAttributes.Width;
				RectW = rect.Width + Stroke.DrawingAttributes.Width * 2;
				RectH = rect.Height + Stroke.DrawingAttributes.Width * 2;
				RectA = 0;
				Update();
			}
		}
		public override void Rotate(double ang, double cx, double cy) {
			if (Stroke != null) {
				Matrix mt = new Matrix();
				mt.RotateAt(ang, cx, cy);
				Stroke.Transform(mt, false);
				Rect rect = Stroke.GetBounds();
				RectX = rect.Left - Stroke.DrawingAttributes.Width;
				RectY = rect.Top - Stroke.DrawingAttributes.Width;
				RectW = rect.Width + Stroke.DrawingAttributes.Width * 2;
				RectH = rect.Height + Stroke.DrawingAttributes.Width * 2;
				RectA = 0;
				Update();
			}
		}
		public override void Resize(double dw, double dh) {
			if (Stroke != null) {
				double midx = RectX + 0.5 * RectW;
				double midy = RectY + 0.5 * RectH;
				// Scales about the frame centre by the padded size and then pads again, so the new
				// RectW need not equal RectW + dw: RectW 104 with pen width 2 and dw 10 gives
				// bounds about 109.6 wide and RectW about 113.6.
				double scaleX = (RectW + dw) / RectW;
				double scaleY = (RectH + dh) / RectH;
				Matrix m1 = new Matrix();
				m1.ScaleAt(scaleX, scaleY, midx, midy);
				Stroke.Transform(m1, false);
				Rect rect = Stroke.GetBounds();
				RectX = rect.Left - Stroke.DrawingAttributes.Width;
				RectY = rect.Top - Stroke.DrawingAttributes.Width;
				RectW = rect.Width + Stroke.DrawingAttributes.Width * 2;
				RectH = rect.Height + Stroke.DrawingAttributes.Width * 2;
				RectA = 0;
				Update();
			}
		}
		public override bool HitTest(Point point) {
			if (Stroke == null) {
				return false;
			}
			// 10 is the diameter of the area around the point that counts as touching the stroke.
			return Stroke.HitTest(point, 10);
		}
		public override bool HitTest(Rect rect) {
			if (Stroke == null) {
				return false;
			}
			// 100 percent: the whole stroke must lie inside rect.
			return Stroke.HitTest(rect, 100);
		}
		public override LSPageObject Clone()
		{
			return new LSPageObjectStroke(Stroke.Clone());
		}
		public override void Save(BinaryWriter stream)
		{
			base.Save(stream);
			if (Stroke == null) {
				stream.Write(false);
			}
			else {
				stream.Write(true);
				StrokeCollection sc = new StrokeCollection();
				sc.Add(Stroke);
				MemoryStream ms = new MemoryStream();
				sc.Save(ms);
				byte[] bys = ms.ToArray();
				stream.Write(bys.Length);
				stream.Write(bys);
			}
		}

		public override void Load(BinaryReader stream) {
			base.Load(stream);
			bool hasStroke = stream.ReadBoolean();
			if (hasStroke) {
				int len = stream.ReadInt32();
				// Reads exactly the byte count Save wrote, and keeps only the first stroke of the
				// collection.
				byte[] bys = stream.ReadBytes(len);
				MemoryStream ms = new MemoryStream(bys);
				StrokeCollection sc = new StrokeCollection(ms);
				Stroke = sc[0];
			}
			else {
				Stroke = null;
			}
			Update();
		}
	}
}
