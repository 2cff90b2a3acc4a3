/*
 * Holds one whiteboard page: its page type, background brush, grid value, zoom and pan, an
 * optional note image, and an ordered list of drawable objects in which later entries sit on top
 * for hit testing. Adding, removing, moving, rotating, resizing and filling objects each change
 * the list or the objects, push a CommandItem onto CmdStack, and then report the change to every
 * registered IPageListener. Changes to undo availability are reported as property changes named
 * "CanUndo" and "CanRedo". The nested command classes restore state by writing the page's private
 * fields directly. Erase and delete gestures are bracketed by Start and Stop calls that open and
 * close a merge group. The page saves and loads itself through one binary layout, written and read
 * in the same field order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;

namespace SylaTra
{
    /// <summary>
    /// Views learn of changes only through IPageListener callbacks, which are made synchronously
    /// inside the mutating call, so a view must call AddListener to stay in step with the page.
    /// </summary>
    public class SylaTraPage
    {
        /// <summary>
        /// Changed only through the private Type setter, which SetToBoardPage, SetToNotePage and
        /// ReadFromStream use, so each change is reported to listeners.
        /// </summary>
        private SylaTraPageType _type;
        private Brush _background;
        /// <summary>
        /// Kept and saved as a plain int; this class uses its value only to detect changes and to
        /// persist it.
        /// </summary>
        private int _backgroundGrid;
        /// <summary>
        /// Zoom factor, default 1; the Scale setter keeps it within MinZoom to MaxZoom, but the
        /// undo commands and Clone write it directly.
        /// </summary>
        private double _scale;
        /// <summary>
        /// Pan offsets have no range check; the page only stores, reports and saves them.
        /// </summary>
        private double _offsetx;
        private double _offsety;
        /// <summary>
        /// Non-null only after SetToNotePage or a load whose note-content tag is 1.
        /// </summary>
        private ImageSource _noteContent;

        /// <summary>
        /// A set, so adding the same listener twice registers it once; notification order is
        /// unspecified, and a listener must not add or remove listeners from inside a callback
        /// because the set is being enumerated at that moment.
        /// </summary>
        private HashSet<IPageListener> listenerList = new HashSet<IPageListener>();
        /// <summary>
        /// Z-order list: index 0 is the bottom, and the last entry is the topmost for every hit
        /// test. Command items and the erase handler change it directly.
        /// </summary>
        private List<LSPageObject> _objects = new List<LSPageObject>();

        /// <summary>
        /// Undo history for object edits; ReadFromStream replaces it with a fresh, empty stack.
        /// </summary>
        private CommandStack CmdStack = new CommandStack();

        public SylaTraPage()
        {
            // Defaults describe an empty board page at scale 1 with no pan and no grid; the
            // background is an opaque solid colour.
            _type = SylaTraPageType.BoardPage;
            _background = new SolidColorBrush(Color.FromArgb(0xff, 0x3b, 0x72, 0x5D));
            _backgroundGrid = 0;

            _scale = 1;
            _offsetx = 0;
            _offsety = 0;
            // _noteContent is already null, so the setter finds no change and sends no
            // notification; no listener could be registered yet in any case.
            NoteContent = null;
        }

        /// <summary>
        /// Sends the page, a property name and the boxed old and new values to each listener. The
        /// names used in this class are the property names plus "CanUndo" and "CanRedo", which the
        /// mutating methods report after the stack changes.
        /// </summary>
        private void NotifyPropertyChanged(string name, object oldValue, object newValue)
        {
            foreach (IPageListener listener in listenerList)
            {
                listener.OnPagePropertyChanged(this, name, oldValue, newValue);
            }
        }

        /// <summary>
        /// Either argument may be null: AddObj, RemoveObj, RemoveSelectedObj and Clear pass null
        /// for the side that did not change, so listeners must handle a null list.
        /// </summary>
        private void NotifyObjectListChanged(List<LSPageObject> added, List<LSPageObject> removed)
        {
            foreach (IPageListener listener in listenerList)
            {
                listener.OnObjectListChanged(this, added, removed);
            }
        }

        /// <summary>
        /// Sent after an object's geometry, selection, lock or fill changes in place, as opposed to
        /// being added to or removed from the list.
        /// </summary>
        private void NotifyObjectChanged(LSPageObject obj)
        {
            foreach (IPageListener listener in listenerList)
            {
                listener.OnObjectModified(this, obj);
            }
        }

        /// <summary>
        /// A null listener is ignored rather than stored, so the notify loops never see null.
        /// </summary>
        public void AddListener(IPageListener listener)
        {
            if (listener != null)
            {
                this.listenerList.Add(listener);
            }
        }

        /// <summary>
        /// Removing a listener that is not registered, or null, does nothing.
        /// </summary>
        public void RemoveListener(IPageListener listener)
        {
            if (listener != null)
            {
                this.listenerList.Remove(listener);
            }
        }

        public SylaTraPageType Type
        {
            get { return _type; }
            private set
            {
                // Notifies only on a real change, so setting the current type again is silent.
                if (_type != value)
                {
                    SylaTraPageType oldValue = _type;
                    _type = value;
                    this.NotifyPropertyChanged("Type", oldValue, _type);
                }
            }
        }
        public Brush Background
        {
            get { return _background; }
            set
            {
                // Brush is compared by reference, so assigning a new brush of the same colour
                // still counts as a change and is reported. No undo entry is recorded.
                if (_background != value)
                {
                    Brush oldValue = _background;
                    _background = value;
                    this.NotifyPropertyChanged("Background", oldValue, value);
                }
            }
        }
        public int BackgroundGrid
        {
            get { return _backgroundGrid; }
            set
            {
                // Reported only when the int actually changes; no undo entry is recorded.
                if (_backgroundGrid != value)
                {
                    int oldValue = _backgroundGrid;
                    _backgroundGrid = value;
                    this.NotifyPropertyChanged("BackgroundGrid", oldValue, value);
                }
            }
        }

        public double Scale
        {
            get { return _scale; }
            set
            {
                // Accepts a value only when it differs from the current scale and lies within
                // MinZoom..MaxZoom, allowing 0.00001 of slack at either end. With the defaults,
                // 0.6 and 2.2 are accepted, while 0.59 or 2.3 are dropped silently with no
                // notification and the old scale kept.
                if (Scale != value && MinZoom - value <= 0.00001 && value - MaxZoom <= 0.00001)
                {
                    var oldValue = _scale;
                    _scale = value;
                    this.NotifyPropertyChanged("Scale", oldValue, value);
                }
            }
        }
        public double OffsetX
        {
            get { return _offsetx; }
            set
            {
                // Offsets accept any double; only equality gates the notification.
                if (_offsetx != value)
                {
                    var oldValue = _offsetx;
                    _offsetx = value;
                    this.NotifyPropertyChanged("OffsetX", oldValue, value);
                }
            }
        }
        public double OffsetY
        {
            get { return _offsety; }
            set
            {
                if (_offsety != value)
                {
                    var oldValue = _offsety;
                    _offsety = value;
                    this.NotifyPropertyChanged("OffsetY", oldValue, value);
                }
            }
        }
        public ImageSource NoteContent
        {
            get { return _noteContent; }
            // Private so that the type and note content change together through SetToBoardPage or
            // SetToNotePage.
            private set
            {
                if (_noteContent != value)
                {
                    object oldValue = _noteContent;
                    _noteContent = value;
                    this.NotifyPropertyChanged("NoteContent", oldValue, value);
                }
            }
        }
        /// <summary>
        /// Returns an enumerator over the live list, not a copy; adding or removing objects while a
        /// caller walks it makes the enumerator throw on its next move.
        /// </summary>
        public IEnumerator<LSPageObject> Objects
        {
            get { return _objects.GetEnumerator(); }
        }
        public int ObjectsCount
        {
            get { return _objects.Count; }
        }

        /// <summary>
        /// Public mutable statics shared by every page; changing them affects the Scale setter on
        /// all pages, including during ReadFromStream.
        /// </summary>
        public static double MaxZoom = 2.2;
        public static double MinZoom = 0.6;

        /// <summary>
        /// Read straight from CmdStack. Callers that change the stack snapshot this before and
        /// after, so they can report a flip.
        /// </summary>
        public bool CanUndo
        {
            get { return this.CmdStack.CanUndo; }
        }
        public bool CanRedo
        {
            get { return this.CmdStack.CanRedo; }
        }

        /// <summary>
        /// Reads the fields in exactly the order WriteToStream writes them: type code, brush, grid,
        /// scale, offsets, note content, object count, then a type name and object data for each
        /// object. Any change to one method must be mirrored in the other.
        /// </summary>
        public bool ReadFromStream(BinaryReader stream)
        {
            int type = stream.ReadInt32();
            // Code 1 is a board page and code 2 a note page; any other code falls back to a board
            // page instead of failing.
            switch (type)
            {
                case 1: this.Type = SylaTraPageType.BoardPage; break;
                case 2: this.Type = SylaTraPageType.NotePage; break;
                default: this.Type = SylaTraPageType.BoardPage; break;
            }

            // Goes through the property setters, so each field that differs from the current value
            // raises its own notification during the load.
            this.Background = ReadBrush(stream);
            this.BackgroundGrid = stream.ReadInt32();

            // Because this uses the Scale setter, a stored scale outside MinZoom..MaxZoom leaves
            // the page's current scale unchanged.
            this.Scale = stream.ReadDouble();
            this.OffsetX = stream.ReadDouble();
            this.OffsetY = stream.ReadDouble();

            this.NoteContent = ReadNoteContent(stream);

            // The list is emptied directly, so no object-list notification is sent for the objects
            // being replaced.
            _objects.Clear();
            int cnt = stream.ReadInt32();
            for (int i = 0; i < cnt; i++)
            {
                // BinaryReader.ReadString reads the length-prefixed string that
                // BinaryWriter.Write(string) produced in WriteToStream.
                string objtype = stream.ReadString();

                LSPageObject obj = this.CreateObject(objtype);
                // CreateObject returns null for names it does not list; in that case Load is not
                // called and nothing is added.
                if (obj != null)
                {
                    obj.Load(stream);
                    _objects.Add(obj);
                }
            }

            // Discards all history, because the old commands refer to objects that were just
            // replaced; CanUndo and CanRedo are not re-reported here.
            CmdStack = new CommandStack();

            // The result is always true; a truncated stream surfaces as an exception thrown by
            // BinaryReader, not as false.
            return true;
        }

        public bool WriteToStream(BinaryWriter stream)
        {
            int type;
            // Maps the enum to the same codes ReadFromStream expects, 1 for a board page and 2 for
            // a note page, with 1 as the fallback.
            switch (Type)
            {
                case SylaTraPageType.BoardPage: type = 1; break;
                case SylaTraPageType.NotePage: type = 2; break;
                default: type = 1; break;
            }

            stream.Write(type);
            WriteBrush(stream, Background);
            stream.Write(BackgroundGrid);

            stream.Write(Scale);
            stream.Write(OffsetX);
            stream.Write(OffsetY);

            WriteNoteContent(stream, NoteContent);

            // The count is written first so that the reader knows how many name and data pairs
            // follow.
            stream.Write(_objects.Count);
            for (int i = 0; i < _objects.Count; i++)
            {
                // GetType().ToString() gives the namespace-qualified name, e.g.
                // "SylaTra.LSPageObjectStroke", which must match a case in CreateObject. Renaming a
                // class or its namespace makes saved objects of that type unloadable.
                stream.Write(_objects[i].GetType().ToString());
                _objects[i].Save(stream);
            }

            return true;
        }

        /// <summary>
        /// Maps a saved full type name back to a fresh, empty instance for Load to fill. The
        /// strings must match what GetType().ToString() yields for each class, and an unlisted name
        /// yields null.
        /// </summary>
        private LSPageObject CreateObject(string str)
        {
            LSPageObject obj = null;
            switch (str)
            {
                case "SylaTra.LSPageObjectStroke": obj = new LSPageObjectStroke(); break;
                case "SylaTra.LSPageObjectArrow": obj = new LSPageObjectArrow(); break;
                case "SylaTra.LSPageObjectArrow2": obj = new LSPageObjectArrow2(); break;
                case "SylaTra.LSPageObjectLine": obj = new LSPageObjectLine(); break;
                case "SylaTra.LSPageObjectCicle": obj = new LSPageObjectCicle(); break;
                case "SylaTra.LSPageObjectEllipse": obj = new LSPageObjectEllipse(); break;
                case "SylaTra.LSPageObjectTriangle": obj = new LSPageObjectTriangle(); break;
                case "SylaTra.LSPageObjectTriangle1": obj = new LSPageObjectTriangle1(); break;
                case "SylaTra.LSPageObjectTriangle2": obj = new LSPageObjectTriangle2(); break;
                case "SylaTra.LSPageObjectSquare": obj = new LSPageObjectSquare(); break;
                case "SylaTra.LSPageObjectRectangle": obj = new LSPageObjectRectangle(); break;
                case "SylaTra.LSPageObjectRhombus": obj = new LSPageObjectRhombus(); break;
                case "SylaTra.LSPageObjectParallelogram": obj = new LSPageObjectParallelogram(); break;
                case "SylaTra.LSPageObjectTrapezium1": obj = new LSPageObjectTrapezium1(); break;
                case "SylaTra.LSPageObjectTrapezium2": obj = new LSPageObjectTrapezium2(); break;
                case "SylaTra.LSPageObjectZ5B": obj = new LSPageObjectZ5B(); break;
                case "SylaTra.LSPageObjectZ6B": obj = new LSPageObjectZ6B(); break;
                case "SylaTra.LSPageObjectPolygon": obj = new LSPageObjectPolygon(); break;
                case "SylaTra.LSPageObjectImage": obj = new LSPageObjectImage(); break;
                case "SylaTra.LSPageObjectMedia": obj = new LSPageObjectMedia(); break;
                case "SylaTra.LSPageObjectFlash": obj = new LSPageObjectFlash(); break;
                case "SylaTra.LSPageObjectText": obj = new LSPageObjectText(); break;
                case "SylaTra.LSPageObjectPath": obj = new LSPageObjectPath(); break;
            }
            return obj;
        }

        //Brush IO

        public static void WriteBrush(BinaryWriter stream, Brush brush)
        {
            // Only a SolidColorBrush is saved in full: tag 100 followed by the A, R, G and B
            // bytes. Image, drawing, visual and gradient brushes write a tag alone, and null or
            // any other brush writes 0.
            if (brush is SolidColorBrush)
            {
                stream.Write(100);
                var colorBrush = brush as SolidColorBrush;
                // Color components are bytes, so each of these writes exactly one byte, matching
                // the four ReadByte calls in ReadBrush.
                stream.Write(colorBrush.Color.A);
                stream.Write(colorBrush.Color.R);
                stream.Write(colorBrush.Color.G);
                stream.Write(colorBrush.Color.B);
            }
            else
            {
                if (brush is ImageBrush)
                {
                    stream.Write(201);
                }
                else if (brush is DrawingBrush)
                {
                    stream.Write(202);
                }
                else if (brush is VisualBrush)
                {
                    stream.Write(203);
                }
                else if (brush is LinearGradientBrush)
                {
                    stream.Write(301);
                }
                else if (brush is RadialGradientBrush)
                {
                    stream.Write(302);
                }
                else
                    stream.Write(0);
            }
        }

        /// <summary>
        /// Reverses WriteBrush, but only tag 100 rebuilds a brush; every other tag, including 0,
        /// returns null. A page whose background was an image or gradient brush therefore loads
        /// with a null background.
        /// </summary>
        public static Brush ReadBrush(BinaryReader stream)
        {
            Brush brush = null;

            // Reads the int tag that WriteBrush always writes first; the colour bytes follow only
            // for tag 100.
            int tag = stream.ReadInt32();
            byte alpha;
            byte rcolor;
            byte gcolor;
            byte bcolor;
            switch (tag)
            {
                case 100:
                    alpha = stream.ReadByte();
                    rcolor = stream.ReadByte();
                    gcolor = stream.ReadByte();
                    bcolor = stream.ReadByte();
                    brush = new SolidColorBrush(Color.FromArgb(alpha, rcolor, gcolor, bcolor));
                    break;
                // These tags carry no payload in the written data, so nothing more is read and the
                // brush stays null.
                case 201:
                    break;
                case 202:
                    break;
                case 203:
                    break;
                case 301:
                    break;
                case 302:
                    break;
            }
            return brush;
        }

        //ImageSource IO

        public static void WriteImageSource(BinaryWriter stream, ImageSource img)
        {
            // Only a BitmapSource can be PNG-encoded here; any other ImageSource, such as a
            // drawing, is written as tag 10 with no data and reads back as null.
            BitmapSource source = img as BitmapSource;
            if (source != null)
            {
                // Tag 11 is followed by an int byte count and then the PNG bytes, which lets
                // ReadImageSource read exactly that many bytes.
                stream.Write(11);
                MemoryStream pngStream = new MemoryStream();
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                // The encoder writes a complete PNG into memory first, because its length has to
                // be written to the stream before the bytes.
                encoder.Save(pngStream);
                pngStream.Flush();
                var bytes = pngStream.ToArray();
                stream.Write(bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                stream.Write(10);
            }
        }

        /// <summary>
        /// Returns null for any tag except 11, including the tag 10 written for non-bitmap images.
        /// </summary>
        public static ImageSource ReadImageSource(BinaryReader stream)
        {
            ImageSource img = null;

            int tag = stream.ReadInt32();
            if (tag == 11)
            {
                int length = stream.ReadInt32();
                // ReadBytes returns fewer bytes than requested if the stream ends early; the PNG
                // decoder then receives a truncated image.
                var bytes = stream.ReadBytes(length);
                MemoryStream pngStream = new MemoryStream(bytes);
                PngBitmapDecoder decoder = new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                // Only the first frame is used, matching WriteImageSource, which encodes a single
                // frame.
                img = decoder.Frames[0];
            }

            return img;
        }

        /// <summary>
        /// Writes an outer tag, 0 for no content and 1 for an image, before WriteImageSource adds
        /// its own inner tag. A note image on disk therefore starts with 1 and then 11 or 10.
        /// </summary>
        private static void WriteNoteContent(BinaryWriter stream, ImageSource obj)
        {
            if (obj == null)
            {
                stream.Write(0);
                return;
            }
            if (obj is ImageSource)
            {
                stream.Write(1);
                WriteImageSource(stream, obj);
                return;
            }

            stream.Write(0);
        }

        /// <summary>
        /// Outer tag 1 means an image follows; any other value means no note content and nothing
        /// more is read.
        /// </summary>
        private static ImageSource ReadNoteContent(BinaryReader stream)
        {
            ImageSource img = null;
            int type = stream.ReadInt32();
            if (type == 1)
            {
                img = SylaTraPage.ReadImageSource(stream);
            }
            return img;
        }

        /// <summary>
        /// Takes snapshots of both flags, lets CmdStack.Undo run, and reports only the flags that
        /// flipped. Because a flag is a bool, the new value is always the negation of the old one.
        /// </summary>
        public void Undo()
        {
            bool oldundo = this.CanUndo;
            bool oldredo = this.CanRedo;

            CmdStack.Undo();

            if (oldundo != this.CanUndo)
            {
                this.NotifyPropertyChanged("CanUndo", oldundo, !oldundo);
            }
            if (oldredo != this.CanRedo)
            {
                this.NotifyPropertyChanged("CanRedo", oldredo, !oldredo);
            }
        }
        /// <summary>
        /// Same flag snapshot and reporting pattern as Undo, around CmdStack.Redo.
        /// </summary>
        public void Redo()
        {
            bool oldundo = this.CanUndo;
            bool oldredo = this.CanRedo;
            CmdStack.Redo();
            if (oldundo != this.CanUndo)
            {
                this.NotifyPropertyChanged("CanUndo", oldundo, !oldundo);
            }
            if (oldredo != this.CanRedo)
            {
                this.NotifyPropertyChanged("CanRedo", oldredo, !oldredo);
            }
        }

        /// <summary>
        /// Records a background change as an old and a new brush; Undo and Redo write the field
        /// directly and report the swap themselves.
        /// </summary>
        class LPBackgroundChangedCI : CommandItem
        {
            private SylaTraPage _page;
            private Brush _oldBrush;
            private Brush _newBrush;

            public LPBackgroundChangedCI(SylaTraPage page, Brush oldValue, Brush newValue)
            {
                _page = page;

                _oldBrush = oldValue;
                _newBrush = newValue;
            }

            public override void Undo()
            {
                // Assigns the field rather than the Background property and sends the notification
                // with old and new reversed, so listeners see the brush going back.
                _page._background = this._oldBrush;
                _page.NotifyPropertyChanged("Background", _newBrush, this._oldBrush);
            }

            public override void Redo()
            {
                _page._background = _newBrush;
                _page.NotifyPropertyChanged("Background", _oldBrush, this._newBrush);
            }

            /// <summary>
            /// Folding keeps this command's original old brush and takes the newer command's new
            /// brush, so changes A to B and then B to C undo in one step straight back to A.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                LPBackgroundChangedCI nitem = newitem as LPBackgroundChangedCI;
                if (nitem != null)
                {
                    this._newBrush = nitem._newBrush;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same restore pattern as the background command, applied to the grid int.
        /// </summary>
        class LPBackgroundGridChangedCI : CommandItem
        {
            private SylaTraPage _page;
            private int _oldValue;
            private int _newValue;

            public LPBackgroundGridChangedCI(SylaTraPage page, int oldValue, int newValue)
            {
                _page = page;

                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override void Undo()
            {
                _page._backgroundGrid = _oldValue;
                _page.NotifyPropertyChanged("BackgroundGrid", _newValue, _oldValue);
            }

            public override void Redo()
            {
                _page._backgroundGrid = _newValue;
                _page.NotifyPropertyChanged("BackgroundGrid", _oldValue, _newValue);
            }

            public override bool Merge(CommandItem newitem)
            {
                LPBackgroundGridChangedCI nitem = newitem as LPBackgroundGridChangedCI;
                if (nitem != null)
                {
                    // Chains two grid changes into one undo step: 0 to 1 followed by 1 to 3
                    // becomes 0 to 3.
                    this._newValue = nitem._newValue;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Restores the zoom by writing _scale directly, which skips the MinZoom and MaxZoom check
        /// in the Scale setter.
        /// </summary>
        class LPScaleChangedCI : CommandItem
        {
            private SylaTraPage _page;
            private double _oldValue;
            private double _newValue;

            public LPScaleChangedCI(SylaTraPage page, double oldValue, double newValue)
            {
                _page = page;

                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override void Undo()
            {
                _page._scale = _oldValue;
                _page.NotifyPropertyChanged("Scale", _newValue, _oldValue);
            }

            public override void Redo()
            {
                _page._scale = _newValue;
                _page.NotifyPropertyChanged("Scale", _oldValue, _newValue);
            }

            public override bool Merge(CommandItem newitem)
            {
                LPScaleChangedCI nitem = newitem as LPScaleChangedCI;
                if (nitem != null)
                {
                    // Consecutive zoom steps collapse into one: 1 to 1.2 followed by 1.2 to 1.5
                    // becomes 1 to 1.5.
                    this._newValue = nitem._newValue;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Horizontal pan change with the same fold rule as scale: the first old value and the
        /// latest new value are kept.
        /// </summary>
        class LPOffsetXChangedCI : CommandItem
        {
            private SylaTraPage _page;
            private double _oldValue;
            private double _newValue;

            public LPOffsetXChangedCI(SylaTraPage page, double oldValue, double newValue)
            {
                _page = page;

                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override void Undo()
            {
                _page._offsetx = _oldValue;
                _page.NotifyPropertyChanged("OffsetX", _newValue, _oldValue);
            }

            public override void Redo()
            {
                _page._offsetx = _newValue;
                _page.NotifyPropertyChanged("OffsetX", _oldValue, _newValue);
            }

            public override bool Merge(CommandItem newitem)
            {
                LPOffsetXChangedCI nitem = newitem as LPOffsetXChangedCI;
                if (nitem != null)
                {
                    this._newValue = nitem._newValue;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Vertical pan change, handled the same way as the horizontal one.
        /// </summary>
        class LPOffsetYChangedCI : CommandItem
        {
            private SylaTraPage _page;
            private double _oldValue;
            private double _newValue;

            public LPOffsetYChangedCI(SylaTraPage page, double oldValue, double newValue)
            {
                _page = page;

                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override void Undo()
            {
                _page._offsety = _oldValue;
                _page.NotifyPropertyChanged("OffsetY", _newValue, _oldValue);
            }

            public override void Redo()
            {
                _page._offsety = _newValue;
                _page.NotifyPropertyChanged("OffsetY", _oldValue, _newValue);
            }

            public override bool Merge(CommandItem newitem)
            {
                LPOffsetYChangedCI nitem = newitem as LPOffsetYChangedCI;
                if (nitem != null)
                {
                    this._newValue = nitem._newValue;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Records one net change to the object list as an added set and a removed set. Undo
        /// reverses both sides, Redo reapplies them, and Merge folds later changes from the same
        /// group into this command.
        /// </summary>
        class LPObjectsAddedOrRemovedCI : CommandItem
        {
            /// <summary>
            /// COUNT is a group number shared by every add/remove command. Break starts a new
            /// group. A command built with merge true takes the current number, so it can only fold
            /// into an earlier command that carries the same number. StartErase/StartDelete and
            /// StopErase/StopDelete call Break, so one erase or delete gesture becomes one undo step
            /// of its own.
            /// </summary>
            static int COUNT = 0;
            /// <summary>
            /// Called by every non-merging constructor and by the gesture Start and Stop methods;
            /// any command built after it carries a new number and cannot fold into earlier
            /// commands.
            /// </summary>
            static public void Break()
            {
                COUNT++;
            }

            private SylaTraPage _page;
            private List<LSPageObject> _added;
            private List<LSPageObject> _removed;

            /// <summary>
            /// The group number taken from COUNT when the command is built. Merge compares it, so
            /// only commands with equal numbers combine.
            /// </summary>
            private int number;

            /// <summary>
            /// With merge true no Break is called, so the command shares the current group number.
            /// For example, with COUNT at 7, erase removals all get 7 and can fold into one
            /// another.
            /// </summary>
            public LPObjectsAddedOrRemovedCI(SylaTraPage page, List<LSPageObject> added, List<LSPageObject> removed, bool merge)
            {
                Init(page, added, removed, merge);
            }
            public LPObjectsAddedOrRemovedCI(SylaTraPage page, List<LSPageObject> added, List<LSPageObject> removed)
            {
                Init(page, added, removed, false);
            }

            /// <summary>
            /// Copies both lists so that later changes to the caller's lists cannot alter the
            /// recorded change; a null list becomes an empty one.
            /// </summary>
            private void Init(SylaTraPage page, List<LSPageObject> added, List<LSPageObject> removed, bool merge)
            {
                this._page = page;
                this._added = new List<LSPageObject>();
                if (added != null)
                {
                    this._added.AddRange(added);
                }
                this._removed = new List<LSPageObject>();
                if (removed != null)
                {
                    this._removed.AddRange(removed);
                }
                // Example: with COUNT at 4, a plain AddObj breaks to 5 and takes number 5. A
                // following RemoveObj with merge true also takes 5, so it can merge; a later Break
                // moves COUNT to 6.
                if (merge == false)
                {
                    Break();
                }

                number = COUNT;
            }

            /// <summary>
            /// Takes the added objects out and appends the removed ones at the end of _objects, so
            /// restored objects come back on top rather than at their former depth.
            /// </summary>
            public override void Undo()
            {
                if (_added.Count > 0)
                {
                    foreach (LSPageObject obj in _added)
                    {
                        _page._objects.Remove(obj);
                    }
                }
                if (_removed.Count > 0)
                {
                    foreach (LSPageObject obj in _removed)
                    {
                        _page._objects.Add(obj);
                    }
                }
                // Sends the lists swapped, because undoing means the removed objects reappear and
                // the added ones go away.
                _page.NotifyObjectListChanged(this._removed, this._added);
            }

            /// <summary>
            /// Removals are applied before additions, mirroring the original order in which an
            /// erase removes a stroke and then adds its pieces.
            /// </summary>
            public override void Redo()
            {
                if (_removed.Count > 0)
                {
                    foreach (LSPageObject obj in _removed)
                    {
                        _page._objects.Remove(obj);
                    }
                }
                if (_added.Count > 0)
                {
                    foreach (LSPageObject obj in _added)
                    {
                        _page._objects.Add(obj);
                    }
                }
                _page.NotifyObjectListChanged(this._added, this._removed);
            }

            /// <summary>
            /// Merges only a command of the same type with the same group number. Each newer change
            /// cancels against this command's opposite side before it is recorded, so the result is
            /// a net change.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                LPObjectsAddedOrRemovedCI nitem = newitem as LPObjectsAddedOrRemovedCI;
                if (nitem != null && this.number == nitem.number)
                {
                    // Example: the group first added piece P, and now P is erased. P is dropped
                    // from _added rather than listed as removed, so undo neither adds nor removes
                    // it.
                    foreach (LSPageObject obj in nitem._removed)
                    {
                        if (this._added.Contains(obj))
                        {
                            this._added.Remove(obj);
                        }
                        else
                        {
                            if (!this._removed.Contains(obj))
                            {
                                this._removed.Add(obj);
                            }
                        }
                    }
                    // An object removed earlier in the group and added again leaves _removed, so
                    // the net effect on it is nothing; the Contains checks keep each object listed
                    // at most once.
                    foreach (LSPageObject obj in nitem._added)
                    {
                        if (this._removed.Contains(obj))
                        {
                            this._removed.Remove(obj);
                        }
                        else
                        {
                            if (!this._added.Contains(obj))
                            {
                                this._added.Add(obj);
                            }
                        }
                    }
                    return true;
                }
                else
                    return false;
            }

        }

        /// <summary>
        /// Records a move of a fixed set of objects by dx and dy. It keeps the list it is given,
        /// which Translate builds fresh for each call.
        /// </summary>
        class LPTranslatedCI : CommandItem
        {
            private SylaTraPage _page;
            private List<LSPageObject> _list;
            private double _dx;
            private double _dy;

            public LPTranslatedCI(SylaTraPage page, List<LSPageObject> list, double dx, double dy)
            {
                _page = page;
                _list = list;
                _dx = dx;
                _dy = dy;
            }

            public override void Undo()
            {
                foreach (LSPageObject obj in _list)
                {
                    // Undo moves each object by the negated delta, then reports it so listeners
                    // redraw it.
                    obj.Translate(-_dx, -_dy);
                    _page.NotifyObjectChanged(obj);
                }
            }

            public override void Redo()
            {
                foreach (LSPageObject obj in _list)
                {
                    obj.Translate(_dx, _dy);
                    _page.NotifyObjectChanged(obj);
                }
            }

            /// <summary>
            /// Folds only when both commands hold the same objects in the same order, compared by
            /// reference index by index. The deltas then add up: moves of (3,0) and then (2,1) undo
            /// as a single move of (5,1).
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                LPTranslatedCI nitem = newitem as LPTranslatedCI;
                if (nitem != null && this._list.Count == nitem._list.Count)
                {
                    for (int i = 0; i < this._list.Count; i++)
                    {
                        if (this._list[i] != nitem._list[i])
                        {
                            return false;
                        }
                    }

                    this._dx += nitem._dx;
                    this._dy += nitem._dy;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Records a rotation of a fixed set of objects by an angle about the point (cx, cy).
        /// </summary>
        class LPRotatedCI : CommandItem
        {
            private SylaTraPage _page;
            private List<LSPageObject> _list;
            private double _angle;
            private double _cx;
            private double _cy;

            public LPRotatedCI(SylaTraPage page, List<LSPageObject> list, double angle, double cx, double cy)
            {
                _page = page;
                _list = list;
                _angle = angle;
                _cx = cx;
                _cy = cy;
            }

            public override void Undo()
            {
                foreach (LSPageObject obj in _list)
                {
                    // Undo rotates about the same centre by the negated angle.
                    obj.Rotate(-_angle, _cx, _cy);
                    _page.NotifyObjectChanged(obj);
                }
            }

            public override void Redo()
            {
                foreach (LSPageObject obj in _list)
                {
                    obj.Rotate(_angle, _cx, _cy);
                    _page.NotifyObjectChanged(obj);
                }
            }

            /// <summary>
            /// The list must match element by element, as for translation.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                LPRotatedCI nitem = newitem as LPRotatedCI;
                if (nitem != null && this._list.Count == nitem._list.Count)
                {
                    // Rotations fold only about an identical centre, because angles about
                    // different points do not add up to a single rotation; 10 and then 5 about the
                    // same centre undo as 15.
                    if (_cx != nitem._cx || _cy != nitem._cy)
                    {
                        return false;
                    }

                    for (int i = 0; i < this._list.Count; i++)
                    {
                        if (this._list[i] != nitem._list[i])
                        {
                            return false;
                        }
                    }

                    this._angle += nitem._angle;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Records a size change by dw and dh applied to each listed object.
        /// </summary>
        class LPResizeCI : CommandItem
        {
            private SylaTraPage _page;
            private List<LSPageObject> _list;
            private double _dw;
            private double _dh;

            public LPResizeCI(SylaTraPage page, List<LSPageObject> list, double dw, double dh)
            {
                _page = page;
                _list = list;
                _dw = dw;
                _dh = dh;
            }

            public override void Undo()
            {
                foreach (LSPageObject obj in _list)
                {
                    // Undo applies the negated deltas to each object through its Resize.
                    obj.Resize(-_dw, -_dh);
                    _page.NotifyObjectChanged(obj);
                }
            }

            public override void Redo()
            {
                foreach (LSPageObject obj in _list)
                {
                    obj.Resize(_dw, _dh);
                    _page.NotifyObjectChanged(obj);
                }
            }

            /// <summary>
            /// Same fold rule as translation: identical objects in the same order, and the deltas
            /// are summed.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                LPResizeCI nitem = newitem as LPResizeCI;
                if (nitem != null && this._list.Count == nitem._list.Count)
                {
                    for (int i = 0; i < this._list.Count; i++)
                    {
                        if (this._list[i] != nitem._list[i])
                        {
                            return false;
                        }
                    }

                    this._dw += nitem._dw;
                    this._dh += nitem._dh;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Records a fill change on one shape. It holds no page reference, so Undo and Redo set
        /// ShapeFill without sending any page notification.
        /// </summary>
        class LPFillShapeCI : CommandItem
        {
            private LSPageObjectShape shape;
            private Brush oldBrush;
            private Brush newBrush;

            public LPFillShapeCI(LSPageObjectShape s, Brush o, Brush n) 
            {
                shape = s;
                oldBrush = o;
                newBrush = n;
            }
            public override void Undo()
            {
                shape.ShapeFill = oldBrush;
            }

            public override void Redo()
            {
                shape.ShapeFill = newBrush;
            }

            /// <summary>
            /// Returns false, so each fill stays a separate undo step.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                return false;
            }
        }

        /// <summary>
        /// Both setters report their own change, and no undo entry is recorded for a page-type
        /// switch.
        /// </summary>
        public void SetToBoardPage()
        {
            this.Type = SylaTraPageType.BoardPage;
            this.NoteContent = null;
        }

        /// <summary>
        /// content may be any ImageSource, but only a BitmapSource survives saving; others load
        /// back as null.
        /// </summary>
        public void SetToNotePage(ImageSource content)
        {
            this.Type = SylaTraPageType.NotePage;
            this.NoteContent = content;
        }

        /// <summary>
        /// Appends on top, records the addition and notifies listeners. A null object is ignored
        /// entirely, with no command and no notification.
        /// </summary>
        private void AddObj(LSPageObject obj, bool merge)
        {
            if (obj != null)
            {
                this._objects.Add(obj);

                // The flags depend only on CmdStack, so a snapshot taken after the list change but
                // before Enqueue still catches any flip Enqueue causes.
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                List<LSPageObject> list = new List<LSPageObject>();
                list.Add(obj);
                // With merge false this addition starts its own group; with merge true, as the
                // erase handler uses it, it joins the current group.
                this.CmdStack.Enqueue(new LPObjectsAddedOrRemovedCI(this, list, null, merge));
                this.NotifyObjectListChanged(list, null);

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// The public overload always starts a new group, so each call is its own undo step.
        /// </summary>
        public void AddObj(LSPageObject obj)
        {
            AddObj(obj, false);
        }

        public void RemoveObj(LSPageObject obj, bool merge)
        {
            // List.Remove removes only the first matching entry; when the object is not on the
            // page, nothing is recorded or reported.
            if (this._objects.Remove(obj))
            {

                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                List<LSPageObject> list = new List<LSPageObject>();
                list.Add(obj);
                this.CmdStack.Enqueue(new LPObjectsAddedOrRemovedCI(this, null, list, merge));
                this.NotifyObjectListChanged(null, list);

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// Public overload with merge false, so the removal is a separate undo step.
        /// </summary>
        public void RemoveObj(LSPageObject obj)
        {
            RemoveObj(obj, false);
        }

        /// <summary>
        /// Removes every selected object as one undo step built without merging. The result list
        /// runs from topmost to bottom, and undo appends them in that order.
        /// </summary>
        public void RemoveSelectedObj()
        {
            List<LSPageObject> list = new List<LSPageObject>();
            // The loop runs backwards so that RemoveAt does not shift the indexes still to be
            // visited.
            for (int i = this._objects.Count - 1; i >= 0; i--)
            {
                if (this._objects[i].IsSelected)
                {
                    if (this._objects[i] is LSPageObjectFlash)
                    {
                        // A Flash object is stopped before it leaves the page; its Element is cast
                        // to ObjFlash to reach Stop.
                        ObjFlash flash = (ObjFlash)((LSPageObjectFlash)this._objects[i]).Element;
                        flash.Stop();
                    }
                    else if (this._objects[i] is LSPageObjectMedia)
                    {
                        // Media objects are deselected as they are removed, so they come back
                        // unselected if the removal is undone.
                        _objects[i].IsSelected = false;
                    }

                    list.Add(this._objects[i]);
                    this._objects.RemoveAt(i);
                }
            }

            // When nothing was selected, no command is pushed and no notification is sent.
            if (list.Count > 0)
            {
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                this.CmdStack.Enqueue(new LPObjectsAddedOrRemovedCI(this, null, list));
                this.NotifyObjectListChanged(null, list);

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// Live only between StartErase and StopErase; Erase does nothing while eraseTester is
        /// null.
        /// </summary>
        private IncrementalStrokeHitTester eraseTester;
        private StrokeCollection eraseStrokes;

        /// <summary>
        /// Raised by the incremental hit tester for each stroke the eraser path touches. The page
        /// objects that own the stroke are swapped for the remaining pieces, or removed when
        /// nothing is left.
        /// </summary>
        private void eraseTester_StrokeHit(object sender, StrokeHitEventArgs args)
        {
            // Holds the parts of the hit stroke outside the eraser path; it is empty when the
            // eraser covered the whole stroke.
            StrokeCollection pieces = args.GetPointEraseResults();
            StrokeCollection hitStrokes = new StrokeCollection();
            hitStrokes.Add(args.HitStroke);

            if (pieces.Count > 0)
            {
                // Replaces the hit stroke with its pieces in the tested collection, so later
                // eraser points are tested against the pieces.
                eraseStrokes.Replace(hitStrokes, pieces);
                // Walks backwards because RemoveObj deletes from _objects. Page objects are
                // matched to the hit stroke by Stroke reference. Merge true keeps the removal in
                // the current erase group.
                for (int i = _objects.Count - 1; i >= 0; i--)
                {
                    LSPageObjectStroke obj = _objects[i] as LSPageObjectStroke;
                    if (obj != null && hitStrokes.Contains(obj.Stroke))
                    {
                        this.RemoveObj(_objects[i], true);
                    }
                }
                // Each remaining piece becomes a new stroke object on top of the page, joined to
                // the same erase group through merge true.
                foreach (Stroke piece in pieces)
                {
                    this.AddObj(new LSPageObjectStroke(piece), true);
                }
            }
            else
            {
                // Nothing remains of the stroke, so it only leaves the tested collection and the
                // page.
                eraseStrokes.Remove(hitStrokes);
                for (int i = _objects.Count - 1; i >= 0; i--)
                {
                    LSPageObjectStroke obj = _objects[i] as LSPageObjectStroke;
                    if (obj != null && hitStrokes.Contains(obj.Stroke))
                    {
                        this.RemoveObj(_objects[i], true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a new group, so that every removal and piece addition during this gesture folds
        /// into one undo step. Only stroke objects are collected, so other object types are not
        /// erased this way.
        /// </summary>
        public void StartErase(StylusShape eraserTip)
        {
            LPObjectsAddedOrRemovedCI.Break();
            eraseStrokes = new StrokeCollection();
            foreach (LSPageObject obj in this._objects)
            {
                LSPageObjectStroke strokeObj = obj as LSPageObjectStroke;
                if (strokeObj != null)
                {
                    eraseStrokes.Add(strokeObj.Stroke);
                }
            }

            // The tester watches eraseStrokes with the given tip shape; points fed in through
            // Erase raise StrokeHit.
            eraseTester = eraseStrokes.GetIncrementalStrokeHitTester(eraserTip);
            eraseTester.StrokeHit += new StrokeHitEventHandler(eraseTester_StrokeHit);
        }

        /// <summary>
        /// Ignored outside a gesture or after the tester has stopped being valid.
        /// </summary>
        public void Erase(Point pt)
        {
            if (eraseTester != null && eraseTester.IsValid)
            {
                eraseTester.AddPoint(pt);
            }
        }

        /// <summary>
        /// Unsubscribes before EndHitTesting, so that no late hit reaches the handler. It then
        /// drops the tester and closes the group, so the next edit cannot fold into this erase.
        /// </summary>
        public void StopErase()
        {
            if (eraseTester != null)
            {
                eraseTester.StrokeHit -= eraseTester_StrokeHit;

                eraseTester.EndHitTesting();
                eraseTester = null;
                eraseStrokes = null;

                LPObjectsAddedOrRemovedCI.Break();
            }
        }

        /// <summary>
        /// Starts a new group, so the delete gesture does not fold into the command before it.
        /// </summary>
        public void StartDelete()
        {
            LPObjectsAddedOrRemovedCI.Break();
        }

        /// <summary>
        /// Removes every object under the point, from the topmost down, each with merge true.
        /// Between StartDelete and StopDelete, a whole sweep of removals undoes as one step.
        /// </summary>
        public void Delete(Point pt)
        {
            for (int i = _objects.Count - 1; i >= 0; i--)
            {
                if (this._objects[i].HitTest(pt))
                {
                    this.RemoveObj(this._objects[i], true);
                }
            }
        }
        /// <summary>
        /// Closes the delete group, so a later merging removal cannot join this gesture's undo
        /// step.
        /// </summary>
        public void StopDelete()
        {
            LPObjectsAddedOrRemovedCI.Break();
        }

        /// <summary>
        /// Duplicates the selection, moves the copies by the offset and moves the selection onto
        /// them; it returns false, with no undo entry, when nothing is selected.
        /// </summary>
        public bool CloneSelectedObj(int offsetX, int offsetY)
        {
            List<LSPageObject> list = new List<LSPageObject>();
            // Selected objects are gathered first, because adding copies to _objects while
            // iterating it would throw.
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    list.Add(obj);
                }
            }
            if (list.Count == 0)
            {
                return false;
            }

            List<LSPageObject> added = new List<LSPageObject>(list.Count);
            foreach (LSPageObject obj in list)
            {
                // The originals lose their selection, which is why each one is reported through
                // NotifyObjectChanged after the command is pushed.
                obj.IsSelected = false;

                LSPageObject copy = obj.Clone();
                copy.IsSelected = true;
                // Example: an original at (50,40) with offsets 10 and 10 gets a copy at (60,50),
                // added on top of the page.
                copy.Translate(offsetX, offsetY);

                this._objects.Add(copy);
                added.Add(copy);
            }

            bool cu = this.CanUndo;
            bool cr = this.CanRedo;

            // All copies form one non-merging addition, so a single undo removes every copy.
            this.CmdStack.Enqueue(new LPObjectsAddedOrRemovedCI(this, added, null));
            foreach (LSPageObject obj in list)
            {
                this.NotifyObjectChanged(obj);
            }
            this.NotifyObjectListChanged(added, null);

            if (cu != this.CanUndo)
            {
                this.NotifyPropertyChanged("CanUndo", cu, !cu);
            }
            if (cr != this.CanRedo)
            {
                this.NotifyPropertyChanged("CanRedo", cr, !cr);
            }

            return true;
        }

        /// <summary>
        /// Locks or unlocks each selected object and reports it; no undo entry is recorded.
        /// </summary>
        public void LockSelectedObj(bool locked)
        {
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    obj.IsLocked = locked;
                    this.NotifyObjectChanged(obj);
                }
            }
        }

        /// <summary>
        /// Deselects all objects, reporting only those whose state actually changed.
        /// </summary>
        public void ClearObjSelect()
        {
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    obj.IsSelected = false;
                    this.NotifyObjectChanged(obj);
                }
            }
        }

        /// <summary>
        /// Makes the topmost object under (x, y) the only selected one; a point over empty space
        /// clears the selection. The result is true if any object's selection changed.
        /// </summary>
        public bool SelectObjByPoint(double x, double y)
        {
            LSPageObject top = null;
            Point pt = new Point(x, y);
            // Walks from the top of the z-order, so the first hit is the object drawn above the
            // others.
            for (int i = this._objects.Count - 1; i >= 0; i--)
            {
                if (this._objects[i].HitTest(pt))
                {
                    top = this._objects[i];
                    break;
                }
            }

            bool changed = false;
            // Example: A is selected and the click hits B. A is deselected, B is selected, both
            // are reported and the result is true; clicking B again changes nothing and returns
            // false.
            foreach (LSPageObject obj in this._objects)
            {
                if (obj == top)
                {
                    if (!obj.IsSelected)
                    {
                        obj.IsSelected = true;
                        NotifyObjectChanged(obj);
                        changed = true;
                    }
                }
                else
                {
                    if (obj.IsSelected)
                    {
                        obj.IsSelected = false;
                        NotifyObjectChanged(obj);
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Replaces the selection with exactly the objects that HitTest reports for the rectangle,
        /// reporting each object whose state flips.
        /// </summary>
        public bool SelectObjByRect(double x, double y, double w, double h)
        {
            bool changed = false;
            Rect rt = new Rect(x, y, w, h);
            for (int i = this._objects.Count - 1; i >= 0; i--)
            {
                bool nval = this._objects[i].HitTest(rt);
                if (this._objects[i].IsSelected != nval)
                {
                    this._objects[i].IsSelected = nval;
                    NotifyObjectChanged(this._objects[i]);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Checks from the top of the list down and stops at the first selected object.
        /// </summary>
        public bool HasSelected()
        {
            for (int i = this._objects.Count - 1; i >= 0; i--)
            {
                if (this._objects[i].IsSelected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets up the selection frame: hidden with no selection, shaped to the object for a single
        /// selection, and an unrotated padded box around all of them for several.
        /// </summary>
        public void SetEditRect(LSPageEditRect editRect)
        {
            int selCnt = 0;
            bool rotateEnable = true;
            // Locked is cleared first and then ORed with each selected object's lock, so one
            // locked object locks the whole frame.
            editRect.Locked = false;
            for (int i = this._objects.Count - 1; i >= 0; i--)
            {
                if (this._objects[i].IsSelected)
                {
                    selCnt++;
                    editRect.Locked |= this._objects[i].IsLocked;
                    // Any selected Flash object disables rotation for the whole selection.
                    if (this._objects[i] is LSPageObjectFlash)
                    {
                        rotateEnable = false;
                    }
                }
            }

            if (selCnt == 0)
            {
                editRect.RotateAngle = 0;
                editRect.SetBounds(0, 0, 0, 0);
                editRect.Visibility = Visibility.Hidden;
                return;
            }

            if (selCnt == 1)
            {
                foreach (LSPageObject obj in this._objects)
                {
                    if (obj.IsSelected)
                    {
                        // A single object supplies its own rotated rectangle and angle through
                        // RRectA, RRectX, RRectY, RRectW and RRectH.
                        editRect.RotateAngle = obj.RRectA;
                        editRect.SetBounds(obj.RRectX, obj.RRectY, obj.RRectW, obj.RRectH);
                        // Strokes can be moved and rotated but not resized from the frame.
                        editRect.ResizeEnable = !(obj is LSPageObjectStroke);
                        editRect.RotateEnable = rotateEnable;
                        editRect.Visibility = Visibility.Visible;
                        break;
                    }
                }
                return;
            }

            // With several objects selected, the frame uses their combined axis-aligned bounds
            // with angle 0, and resizing is disabled.
            Rect bounds = this.GetSelectedObjsBounds();
            double x1, y1;
            double w1, h1;
            // Narrow bounds are widened to 25 about their centre. Example: X 100 and width 10 give
            // w1 = 25 and x1 = 100 - (25 - 10) * 0.5 = 92.5. Height is handled the same way.
            if (bounds.Width < 25)
            {
                w1 = 25;
                x1 = bounds.X - (w1 - bounds.Width) * 0.5;
            }
            else
            {
                x1 = bounds.X;
                w1 = bounds.Width;
            }
            if (bounds.Height < 25)
            {
                h1 = 25;
                y1 = bounds.Y - (h1 - bounds.Height) * 0.5;
            }
            else
            {
                y1 = bounds.Y;
                h1 = bounds.Height;
            }
            editRect.RotateAngle = 0;
            editRect.SetBounds(x1, y1, w1, h1);
            editRect.ResizeEnable = false;
            editRect.RotateEnable = rotateEnable;
            editRect.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns the union of the bounds of the selected objects, skipping objects whose bounds
        /// are empty.
        /// </summary>
        public Rect GetSelectedObjsBounds()
        {
            double minx = double.PositiveInfinity;
            double miny = double.PositiveInfinity;
            double maxx = double.NegativeInfinity;
            double maxy = double.NegativeInfinity;
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    Rect objBounds = obj.GetBounds();
                    // Empty bounds are skipped, so an object without geometry does not pull the
                    // union towards infinity.
                    if (!objBounds.IsEmpty)
                    {
                        minx = Math.Min(minx, objBounds.X);
                        miny = Math.Min(miny, objBounds.Y);
                        maxx = Math.Max(maxx, objBounds.X + objBounds.Width);
                        maxy = Math.Max(maxy, objBounds.Y + objBounds.Height);
                    }
                }
            }
            // Nothing selected, or a union with no width or height, gives Rect.Empty. Example:
            // (0,0,10,10) and (20,5,5,30) give (0,0,25,35).
            if (minx >= maxx || miny >= maxy)
            {
                return Rect.Empty;
            }
            return new Rect(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Moves each selected object and records one translation command. Repeated calls on the
        /// same selection can fold together, so a drag made of many small moves can undo as one.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            List<LSPageObject> list = new List<LSPageObject>();
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    obj.Translate(dx, dy);
                    list.Add(obj);

                    this.NotifyObjectChanged(obj);
                }
            }
            if (list.Count > 0)
            {
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                // Enqueued after the objects have already moved, so the command records the change
                // rather than performing it.
                this.CmdStack.Enqueue(new LPTranslatedCI(this, list, dx, dy));

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// Rotates the selection about (cx, cy) and records the rotation; calls with the same
        /// centre and the same selection can fold into one undo step.
        /// </summary>
        public void Rotate(double angle, double cx, double cy)
        {
            List<LSPageObject> list = new List<LSPageObject>();
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    obj.Rotate(angle, cx, cy);
                    list.Add(obj);

                    this.NotifyObjectChanged(obj);
                }
            }
            if (list.Count > 0)
            {
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                this.CmdStack.Enqueue(new LPRotatedCI(this, list, angle, cx, cy));

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// Applies the size deltas to each selected object and records them; consecutive resizes of
        /// the same selection can fold together.
        /// </summary>
        public void Resize(double dw, double dh)
        {
            List<LSPageObject> list = new List<LSPageObject>();
            foreach (LSPageObject obj in this._objects)
            {
                if (obj.IsSelected)
                {
                    obj.Resize(dw, dh);
                    list.Add(obj);

                    this.NotifyObjectChanged(obj);
                }
            }
            if (list.Count > 0)
            {
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;

                this.CmdStack.Enqueue(new LPResizeCI(this, list, dw, dh));

                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// Removes every object as one undo step; an empty page records nothing.
        /// </summary>
        public void Clear()
        {
            if (this._objects.Count <= 0)
            {
                return;
            }

            List<LSPageObject> list = new List<LSPageObject>();
            // The snapshot keeps the original z-order, so undo appends the objects back in their
            // former order.
            list.AddRange(this._objects);
            this._objects.Clear();

            bool cu = this.CanUndo;
            bool cr = this.CanRedo;

            this.CmdStack.Enqueue(new LPObjectsAddedOrRemovedCI(this, null, list));
            this.NotifyObjectListChanged(null, list);

            if (cu != this.CanUndo)
            {
                this.NotifyPropertyChanged("CanUndo", cu, !cu);
            }
            if (cr != this.CanRedo)
            {
                this.NotifyPropertyChanged("CanRedo", cr, !cr);
            }
        }

        /// <summary>
        /// Fills the topmost shape under the point with the brush; points that hit only non-shape
        /// objects, or nothing at all, change nothing.
        /// </summary>
        public void FillShapeInPoint(Point pt, Brush brush)
        {
            LSPageObjectShape shape = null;
            // The z-order is walked from the top, and objects that are not LSPageObjectShape are
            // passed over even when they are hit.
            for (int i = _objects.Count - 1; i >= 0; i--)
            {
                if ((_objects[i] is LSPageObjectShape) && _objects[i].HitTest(pt))
                {
                    shape = _objects[i] as LSPageObjectShape;
                    break;
                }
            }

            if (shape != null)
            {
                bool cu = this.CanUndo;
                bool cr = this.CanRedo;
                Brush oldBrush = shape.ShapeFill;
                shape.ShapeFill = brush;
                this.NotifyObjectChanged(shape);
                // The old brush is captured before the assignment, so undo can restore it.
                this.CmdStack.Enqueue(new LPFillShapeCI(shape, oldBrush, brush));
                if (cu != this.CanUndo)
                {
                    this.NotifyPropertyChanged("CanUndo", cu, !cu);
                }
                if (cr != this.CanRedo)
                {
                    this.NotifyPropertyChanged("CanRedo", cr, !cr);
                }
            }
        }

        /// <summary>
        /// True only with no objects, no undo or redo history, and Type BoardPage.
        /// </summary>
        public bool IsEmpty()
        {
            return this._objects.Count == 0 && this.Type == SylaTraPageType.BoardPage && CmdStack.CanUndo == false && CmdStack.CanRedo == false;
        }
        /// <summary>
        /// Builds an independent page with the same settings and cloned objects. It has no
        /// listeners and an empty undo history, and fields are assigned directly, so no
        /// notifications are raised.
        /// </summary>
        public SylaTraPage Clone()
        {
            SylaTraPage newPage = new SylaTraPage();
            // Brush.Clone and ImageSource.Clone return modifiable copies, so edits to one page's
            // background or note image do not reach the other page.
            newPage._background = this._background != null ? this._background.Clone() : null;
            newPage._backgroundGrid = this._backgroundGrid;
            newPage._noteContent = this._noteContent != null ? this._noteContent.Clone() : null;
            newPage._offsetx = this._offsetx;
            newPage._offsety = this._offsety;
            newPage._scale = this._scale;
            newPage._type = this._type;
            // Replaces the list created by the constructor and fills it with per-object clones,
            // keeping the z-order.
            newPage._objects = new List<LSPageObject>();
            foreach (LSPageObject obj in _objects)
            {
                newPage._objects.Add(obj.Clone());
            }
            return newPage;
        }
    }
}
