/*
 * Provides a text box object for a page: a transparent RichTextBox that ignores pointer input,
 * placed by a press, drag and release, copied with Clone, and stored with Save and Load. The
 * rectangle comes from two points in PointList: the press point at index 0 and the latest pointer
 * point at index 1. It is normalised so the stored corner is the top-left one. Save writes the
 * base data, a presence flag and then the FlowDocument as length-prefixed XAML; Load reads them
 * back in the same order.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.IO;
using System.Windows.Markup;

namespace SylaTra
{
    public class LSPageObjectText : LSPageObject
    {
        private RichTextBox _textbox;
        public FlowDocument Document
        {
            get { return _textbox.Document; }
            set { _textbox.Document = value; }
        }


        public LSPageObjectText()
        {
            _textbox = new RichTextBox();
            _textbox.Document = new FlowDocument();
            _textbox.Background = System.Windows.Media.Brushes.Transparent;
            _textbox.BorderThickness = new Thickness(2);
            _textbox.BorderBrush = System.Windows.Media.Brushes.Transparent;
            // With hit testing off, the box does not react to the pointer itself.
            _textbox.IsHitTestVisible = false;
            this.Element = _textbox;

            Element.RenderTransformOrigin = new Point(0.5, 0.5);
            Element.RenderTransform = new RotateTransform(this.RectA);

            this.Update();
        }

        public void SetBounds(double x, double y, double w, double h)
        {
            this.RectX = x;
            this.RectY = y;
            this.RectW = w;
            this.RectH = h;
            // Setting bounds also resets the rotation angle to 0.
            this.RectA = 0;

            this.Update();
        }

        public override bool ReceiveDownPoint(double x, double y)
        {
            // Both points start at the press position, so index 1 exists for the drag and release
            // handlers to overwrite.
            this.PointList.Insert(0, new Point(x, y));
            this.PointList.Insert(1, new Point(x, y));

            this.RectX = x;
            this.RectY = y;
            this.RectW = 0;
            this.RectH = 0;

            this.Update();
            return false;
        }

        public override bool ReceiveDragPoint(double x, double y)
        {
            this.PointList[1] = new Point(x, y);

            // Min and absolute difference handle drags in any direction: press (100,50) and
            // pointer (40,90) give X 40, Y 50, W 60, H 40.
            this.RectX = Math.Min(this.PointList[0].X, this.PointList[1].X);
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[1].Y);
            this.RectW = Math.Abs(this.PointList[1].X - this.PointList[0].X);
            this.RectH = Math.Abs(this.PointList[1].Y - this.PointList[0].Y);
            this.Update();
            return false;
        }

        public override bool ReceiveUpPoint(double x, double y)
        {
            this.PointList[1] = new Point(x, y);

            this.RectX = Math.Min(this.PointList[0].X, this.PointList[1].X);
            this.RectY = Math.Min(this.PointList[0].Y, this.PointList[1].Y);
            this.RectW = Math.Abs(this.PointList[1].X - this.PointList[0].X);
            this.RectH = Math.Abs(this.PointList[1].Y - this.PointList[0].Y);
            // A release with almost no movement falls back to a 200 by 80 box at the press point;
            // each side is checked on its own.
            if (this.RectW < 5)
                this.RectW = 200;
            if (this.RectH < 5)
                this.RectH = 80;

            this.Update();

            this._textbox.BorderBrush = System.Windows.Media.Brushes.Transparent;

            // Only the release returns true; the press and drag handlers return false.
            return true;
        }

        public override LSPageObject Clone()
        {
            LSPageObjectText p = new LSPageObjectText();

            // Blocks are copied one by one. Brush and font settings set on the FlowDocument itself
            // are not part of its blocks, so they are copied separately below.
            foreach (var block in this.Document.Blocks)
            {
                p.Document.Blocks.Add(LSTool.DeepCopy(block));
            }
             p.Document.Background = this.Document.Background;
            p.Document.Foreground = this.Document.Foreground;
            p.Document.FontFamily = this.Document.FontFamily;
            p.Document.FontSize = this.Document.FontSize;
            p.Document.FontStyle = this.Document.FontStyle;
            p.Document.FontWeight = this.Document.FontWeight;

            // Points keep their indexes, so the copy's index 0 and 1 keep their roles.
            for (int i = 0; i < this.PointList.Count; i++)
            {
                p.PointList.Insert(i, new Point(this.PointList[i].X, this.PointList[i].Y));
            }

            p.RectX = this.RectX;
            p.RectY = this.RectY;
            p.RectW = this.RectW;
            p.RectH = this.RectH;
            p.RectA = this.RectA;

            p._textbox.BorderBrush = System.Windows.Media.Brushes.Transparent;

            p.Update();
            return p;
        }

        public override void Save(BinaryWriter stream)
        {
            base.Save(stream);

            if (this.Document == null)
            {
                stream.Write(false);
            }
            else
            {
                stream.Write(true);
                System.IO.MemoryStream docms = new System.IO.MemoryStream();
                // The length prefix lets Load read exactly the XAML bytes and leave the reader at
                // whatever follows.
                XamlWriter.Save(this.Document, docms);
                byte[] docdata = docms.ToArray();
                stream.Write(docdata.Length);
                stream.Write(docdata);
            }
        }

        public override void Load(BinaryReader stream)
        {
            // Reads must mirror Save: base data, flag, Int32 length, then bytes.
            base.Load(stream);

            if (stream.ReadBoolean() == true)
            {
                Int32 docdataLength = stream.ReadInt32();
                byte[] docdata = stream.ReadBytes(docdataLength);
                System.IO.MemoryStream docms = new System.IO.MemoryStream(docdata);
                this.Document = XamlReader.Load(docms) as FlowDocument;
            }
            else
            {
                this.Document = null;
            }
            this.Update();
        }
    }
}
