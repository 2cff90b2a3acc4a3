/*
 * Shows a Flash movie on a page through an ObjFlash control that becomes the object's Element. It
 * keeps the movie path so the object can be cloned, and so it can be written to and read back from
 * a binary stream after the base class's own fields.
 */
using System.Windows.Controls;
using System.Windows;
using System.IO;

namespace SylaTra
{
    public class LSPageObjectFlash : LSPageObject
    {
        /// <summary>
        /// Movie path. It stays null after the parameterless constructor until Load fills it, and
        /// Save needs it set because BinaryWriter.Write throws on a null string.
        /// </summary>
        string SourceUri;
        ObjFlash Obj;
        public LSPageObjectFlash()
        {
            Obj = new ObjFlash();
            Obj.UserControl.Loaded += new RoutedEventHandler(UserControl_Loaded);

            this.Element = Obj;
            this.Update();
        }

        public LSPageObjectFlash(string uri, double x, double y, double w, double h)
        {
            this.SourceUri = uri;
            this.RectX = x;
            this.RectY = y;
            this.RectW = w;
            this.RectH = h;
            Obj = new ObjFlash();
            Obj.UserControl.Loaded += new RoutedEventHandler(UserControl_Loaded);
            this.Obj.Movie = uri;
            this.Element = Obj;
            this.Update();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        override public LSPageObject Clone()
        {
            LSPageObjectFlash o = new LSPageObjectFlash(this.SourceUri, this.RectX, this.RectY, this.RectW, this.RectH);

            // Rotation is copied after construction, and Update runs again so the copy shows it.
            o.RectA = this.RectA;
            o.Update();

            return o;
        }

        override public void Save(System.IO.BinaryWriter stream)
        {
            base.Save(stream);
            // Written after the base fields, so Load must read the string in that same position.
            stream.Write(SourceUri);
        }

        override public void Load(System.IO.BinaryReader stream)
        {
            base.Load(stream);
            SourceUri = stream.ReadString();
            Obj.MyFlashShow.Movie = SourceUri;
            this.Update();
        }
    }
}
