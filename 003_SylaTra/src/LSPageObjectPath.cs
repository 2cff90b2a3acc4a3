/*
 * Wraps a ready-made PathGeometry and fits it to the object's rectangle. The geometry field keeps
 * the shape untransformed; Update clones it and applies scale, rotation and translation from the
 * rectangle fields and RectA, so transforms never pile up on the stored copy. Save and Load put
 * the geometry as XAML after the base fields.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.IO;

namespace SylaTra
{
	public class LSPageObjectPath : LSPageObjectShape
	{
		PathGeometry geometry;
		public LSPageObjectPath(PathGeometry path)
		{
			// 10 on every side, the same 20 Update takes off before scaling, so the scale starts
			// at 1.
			RectX = path.Bounds.X - 10;
			RectY = path.Bounds.Y - 10;
			RectW = path.Bounds.Width + 20;
			RectH = path.Bounds.Height + 20;
			RectA = 0;
			geometry = path.Clone();

			_path.Data = geometry.Clone();
		}
		// For CreateObject: Load replaces the empty geometry with the saved one.
		public LSPageObjectPath()
		{
			geometry = new PathGeometry();
		}
		public override void Save(BinaryWriter stream)
		{
			base.Save(stream);
			stream.Write(XamlWriter.Save(geometry));
		}
		public override void Load(BinaryReader stream)
		{
			base.Load(stream);
			// Reads in the order Save writes: base fields, then the XAML string.
			geometry = (PathGeometry)XamlReader.Parse(stream.ReadString());
			Update();
		}

		protected override void Update()
		{
			PathGeometry geo = geometry.Clone();

			double pathOriginCenterX = geo.Bounds.X + geo.Bounds.Width * 0.5;
			double pathOriginCenterY = geo.Bounds.Y + geo.Bounds.Height * 0.5;

			double translateX = RectX + RectW * 0.5 - pathOriginCenterX;
			double translateY = RectY + RectH * 0.5 - pathOriginCenterY;

			double scaleX = (RectW - 20) / geo.Bounds.Width;
			double scaleY = (RectH - 20) / geo.Bounds.Height;

			TransformGroup transformGroup = new TransformGroup();
			// Scale and rotation pivot on the stored path's center; the translation then moves
			// that center to the rectangle's center. Example: bounds 100 wide, RectW 220: scaleX =
			// 200 / 100 = 2.
			transformGroup.Children.Add(new ScaleTransform(scaleX, scaleY, pathOriginCenterX, pathOriginCenterY));
			transformGroup.Children.Add(new RotateTransform(RectA, pathOriginCenterX, pathOriginCenterY));
			transformGroup.Children.Add(new TranslateTransform(translateX, translateY));

			geo.Transform = transformGroup;
			_path.Data = geo;

		}
		public override LSPageObject Clone()
		{
			// Built from the untransformed geometry; the rectangle fields set below then decide
			// placement.
			LSPageObjectPath copy = new LSPageObjectPath(geometry);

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
