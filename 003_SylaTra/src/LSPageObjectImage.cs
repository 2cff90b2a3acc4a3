/*
 * Places an ImageSource on a page as a WPF Image that is stretched to the object's rectangle and
 * can rotate about its centre. The source is held both in img and in the Image control, and SetImg
 * keeps the two in step. Save and Load write and read it through SylaTraPage after the base
 * fields.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace SylaTra
{
    public class LSPageObjectImage : LSPageObject
    {
        private ImageSource img;
        public LSPageObjectImage()
            : base()
        {
            this.RectX = 0;
            this.RectY = 0;
            this.RectW = 0;
            this.RectH = 0;

            // Fill stretches the picture to the rectangle's exact width and height, ignoring
            // aspect ratio. Hit testing is off, so mouse input does not land on the Image itself.
            Image image = new Image();
            image.Source = this.img;
            image.Stretch = Stretch.Fill;
            image.IsHitTestVisible = false;
            this.Element = image;
            // Origin (0.5, 0.5) makes the RotateTransform turn the picture about its centre rather
            // than its top-left corner.
            this.Element.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Element.RenderTransform = new RotateTransform();

            this.Update();
        }

        public LSPageObjectImage(ImageSource s, double x, double y, double w, double h)
            : base()
        {
            this.img = s;
            this.RectX = x;
            this.RectY = y;
            this.RectW = w;
            this.RectH = h;

            Image image = new Image();
            image.Source = this.img;
            image.Stretch = Stretch.Fill;
            image.IsHitTestVisible = false;
            this.Element = image;
            this.Element.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Element.RenderTransform = new RotateTransform();

            this.Update();
        }

        /// <summary>
        /// Relies on Element still being the Image built in the constructor; any other element
        /// makes the cast give null and the assignment throw.
        /// </summary>
        public void SetImg(ImageSource s)
        {
            this.img = s;
            (this.Element as Image).Source = this.img;
        }

        public void SetRect(double x, double y, double w, double h)
        {
            this.RectX = x;
            this.RectY = y;
            this.RectW = w;
            this.RectH = h;
            this.Update();
        }

        override public LSPageObject Clone()
        {
            // The copy points at the same ImageSource object as this one. Rotation is applied
            // afterwards and redrawn.
            LSPageObjectImage o = new LSPageObjectImage(this.img, this.RectX, this.RectY, this.RectW, this.RectH);

            o.RectA = this.RectA;
            o.Update();

            return o;
        }

        override public void Save(System.IO.BinaryWriter stream)
        {
            base.Save(stream);
            SylaTraPage.WriteImageSource(stream, this.img);
        }

        override public void Load(System.IO.BinaryReader stream)
        {
            base.Load(stream);
            this.SetImg(SylaTraPage.ReadImageSource(stream));
            this.Update();
        }
    }
}
