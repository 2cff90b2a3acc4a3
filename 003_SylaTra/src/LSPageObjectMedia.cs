/*
 * Plays audio or video on a page through an ObjVideo control that rotates about its centre. It
 * keeps SourceUri and HasVideo so the object can be cloned. Save writes both after the base
 * fields, and Load reads them back in that order and pushes them into the control.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace SylaTra
{
    public class LSPageObjectMedia : LSPageObject
    {
        string SourceUri;
        bool HasVideo;
        ObjVideo Obj;
        /// <summary>
        /// Leaves SourceUri and the control's source unset; Load is what supplies them for this
        /// constructor.
        /// </summary>
        public LSPageObjectMedia()
        {
            Obj = new ObjVideo();
            this.Element = Obj;
            this.Element.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Element.RenderTransform = new RotateTransform();
            this.Update();
        }

        public LSPageObjectMedia(string uri, double x, double y, double w, double h, bool hasVideo)
        {
            this.SourceUri = uri;
            this.RectX = x;
            this.RectY = y;
            this.RectW = w;
            this.RectH = h;
            this.HasVideo = hasVideo;
            Obj = new ObjVideo();
            // new Uri needs an absolute URI string. A relative path throws UriFormatException and
            // null throws ArgumentNullException, before the control is placed.
            this.Obj.myMediaElement.Source = new Uri(SourceUri);
            this.Obj.HasVideo = hasVideo;
            this.Element = Obj;
            this.Element.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Element.RenderTransform = new RotateTransform();
            this.Update();
        }

        override public LSPageObject Clone()
        {
            LSPageObjectMedia o = new LSPageObjectMedia(this.SourceUri, this.RectX, this.RectY, this.RectW, this.RectH, HasVideo);

            o.RectA = this.RectA;
            o.Update();

            return o;
        }

        override public void Save(System.IO.BinaryWriter stream)
        {
            base.Save(stream);
            stream.Write(SourceUri);
            // Load must read these two values in this same order, the string first and then the
            // bool.
            stream.Write(HasVideo);
        }

        override public void Load(System.IO.BinaryReader stream)
        {
            base.Load(stream);
            SourceUri = stream.ReadString();
            HasVideo = stream.ReadBoolean();
            this.Obj.myMediaElement.Source = new Uri(SourceUri);
            this.Obj.HasVideo = HasVideo;
            this.Update();
        }
    }
}
