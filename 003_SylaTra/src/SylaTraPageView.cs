/*
 * Shows a SylaTraPage as a zoomable, pannable page and turns pen, touch and mouse input into edits
 * on it. A fixed 8000 by 6000 grid sits inside a Viewbox and stacks a ruled background, a content
 * image, a canvas holding the page objects' elements, an ink presenter and two selection overlays.
 * UpdatePageView sizes and offsets the Viewbox from the page's Scale and offsets. A listener
 * attached whenever NotePage is assigned routes the page's change reports to Update methods that
 * rebuild the affected layer. Stylus and mouse events on the grid are reduced to point collections
 * and pass through OnDown, OnDrag and OnUp, which dispatch on the editing mode. Handwritten text
 * is recognised with Microsoft.Ink after a 500 ms pause, and the result is posted back to the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Documents;
using System.ComponentModel;
using System.Drawing.Drawing2D;


namespace SylaTra
{
    /**
     * 笔记页面显示编辑视图类
     */
    class SylaTraPageView : Border
    {
        /// <summary>
        /// Backing store for NotePage, registered without metadata or a change callback. A value
        /// written straight through SetValue therefore skips the listener wiring and the LoadPage
        /// call that the CLR setter performs.
        /// </summary>
        public static readonly DependencyProperty NotePageProperty =
            DependencyProperty.Register("NotePage", typeof(SylaTraPage), typeof(SylaTraPageView));

        /// <summary>
        /// Bridges the page's notifications to this view. Each recognised property name picks the
        /// layer to rebuild, and any object list change or object modification repaints the whole
        /// object canvas.
        /// </summary>
        private class PageListener : IPageListener
        {
            SylaTraPageView NoteView;
            public PageListener(SylaTraPageView view)
            {
                NoteView = view;
            }

            /// <summary>
            /// Names are matched by exact string. Type, CanUndo, CanRedo and any name not listed
            /// leave the view as it is.
            /// </summary>
            public void OnPagePropertyChanged(SylaTraPage sender, String name, 
                object oldValue, object newValue)
            {
                if (name.Equals("NoteContent"))
                {
                    NoteView.UpdateNoteContent();
                }
                else if (name.Equals("Background"))
                {
                    NoteView.UpdateBackground();
                }
                else if (name.Equals("BackgroundGrid"))
                {
                    NoteView.UpdateBackgroundGrid();
                }
                else if (name.Equals("Type"))
                {
                    //  do nothing
                }
                else if (name.Equals("CanUndo"))
                {
                    //  do nothing
                }
                else if (name.Equals("CanRedo"))
                {
                    //  do nothing
                }
                else if (name.Equals("Scale"))
                {
                    // Scale and both offsets feed the Viewbox size and margin, so each of them
                    // triggers the same relayout.
                    NoteView.UpdatePageView();
                }
                else if (name.Equals("OffsetX"))
                {
                    NoteView.UpdatePageView();
                }
                else if (name.Equals("OffsetY"))
                {
                    NoteView.UpdatePageView();
                }
            }

            /// <summary>
            /// The added and removed lists are not inspected. The canvas is rebuilt from the page's
            /// full object list.
            /// </summary>
            public void OnObjectListChanged(SylaTraPage sender, 
                List<LSPageObject> added, List<LSPageObject> removed)
            {
                NoteView.UpdateObjects();
            }

            public void OnObjectModified(SylaTraPage sender, LSPageObject obj)
            {
                NoteView.UpdateObjects();
            }
        }

        /// <summary>
        /// Created once in the constructor and kept for the view's lifetime. The same instance can
        /// then be removed from the old page and added to the new one when NotePage changes.
        /// </summary>
        private PageListener _pageListener;

        // 只在 EraserShape 的 Set 中修改
        private Cursor _pointEraseCursor = null;

        // 笔迹相关
        private DrawingAttributes _drawingAttributes = new DrawingAttributes();
        /// <summary>
        /// Shown on PagePane only while the mode is Ink; see PenCursor.
        /// </summary>
        private Cursor _penCursor = Cursors.Pen;

        //  当前编辑模式：0选择编辑 1笔迹橡皮 2对象橡皮 5视图移动 
        //  10手绘墨迹 11文字识别 12图形识别 13自由绘图 
        //  20绘制图形 25填充 30添加文本 
        private int _editingMode = 0;

        // 操作参数
        private DrawingAttributes _shapeDA = null;
        /// <summary>
        /// Created lazily by TextDA and given to the DynamicRenderer in RecognizeText mode.
        /// </summary>
        private DrawingAttributes _textDA = null;
        /// <summary>
        /// Eraser footprint for point erasing. It is passed to NotePage.StartErase and also sets
        /// the size and outline of the point-erase cursor.
        /// </summary>
        private StylusShape _stylusShape = null;

        /// <summary>
        /// AddText assigns a fresh window before each use, so dialog content does not carry over
        /// between insertions.
        /// </summary>
        private LSTextEditWindow TextEditDlg = new LSTextEditWindow();
        
        //  页面布局参数
        private double ReferWidth = SystemParameters.PrimaryScreenWidth;
        /// <summary>
        /// Primary screen size, read once at construction. UpdatePageView divides the view's actual
        /// size by these values to get zoom_x and zoom_y, so a view as large as the screen shows
        /// the page at exactly its Scale.
        /// </summary>
        private double ReferHeight = SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// Stretch.Fill scales PagePane to whatever width and height UpdatePageView sets here. Page
        /// coordinates stay in PagePane's own units while the on-screen size changes.
        /// </summary>
        private Viewbox PageViewbox;
        /// <summary>
        /// Input surface and layer stack. Every pointer handler is attached here and reads points
        /// relative to it, so OnDown, OnDrag and OnUp receive page units.
        /// </summary>
        private MyGrid PagePane;
        
        /// <summary>
        /// Page offsets at the start of a MovePage drag. The move handler adds the pointer's total
        /// displacement to these, so each move sets the offset from the drag's start rather than
        /// from the previous move.
        /// </summary>
        private double beginMoveOffsetX = 0.0;
        private double beginMoveOffsetY = 0.0;
        /// <summary>
        /// Pointer position where the MovePage drag began, in this Border's coordinates.
        /// </summary>
        private double beginMoveX = 0.0;
        private double beginMoveY = 0.0;

        // 编辑模式相关参数
        private int _editFlag = -1;
        /// <summary>
        /// Gesture counter incremented on every up. OnDown copies it into step, and OnDrag acts
        /// only while step still equals it, so moves that arrive after an up and before the next
        /// down are ignored.
        /// </summary>
        private int count = 1;
        /// <summary>
        /// Points of the stroke being drawn in Ink, RecognizeText, RecognizeShape or FreeDraw mode.
        /// It is reset to null once a stroke is consumed.
        /// </summary>
        private StylusPointCollection stylusPoints = null;
        private Canvas _pageBGPane;     //  笔记背景层
        private Grid _pageCTPane;       //  笔记内容层
        private Canvas _canvas;         //  控制层
        /// <summary>
        /// Holds strokes waiting for handwriting recognition. It also hosts the DynamicRenderer's
        /// root visual, so ink is drawn while the pen is still moving.
        /// </summary>
        private InkPresenter _presenter;
        /// <summary>
        /// Stylus plug-in that is added to PagePane only in the Ink and recognition modes. Its
        /// DrawingAttributes are swapped per mode.
        /// </summary>
        private DynamicRenderer _renderer;
        /// <summary>
        /// Rubber-band rectangle for area selection, placed by its Margin in page units.
        /// </summary>
        private Rectangle _rectangle;
        /// <summary>
        /// Selection frame with menu, delete, resize and rotate handles. The value its HitTest
        /// returns becomes _editFlag.
        /// </summary>
        private LSPageEditRect _editRect;

        /// <summary>
        /// Point where the current gesture started. During a move drag it is advanced to the latest
        /// point, so each translation applies only the step since the previous event.
        /// </summary>
        private Point _firstPt;
        /// <summary>
        /// Edit frame's X, Y, width, height and rotation, captured at the gesture's start. Resize
        /// and rotate compute from these values rather than from the live frame, so every drag
        /// event works from the same starting geometry.
        /// </summary>
        private double _tmpRectX, _tmpRectY, _tmpRectW, _tmpRectH, _tmpRectA;
        /// <summary>
        /// Shape being built from successive points. It stays on _canvas until it reports
        /// completion and is then handed to the page. It survives between gestures, so a shape can
        /// take several presses, and it is discarded when the mode changes.
        /// </summary>
        private LSPageObjectShape _creatingShape = null;

        /// <summary>
        /// Takes effect at once only while in Ink mode. In any other mode the EditingMode setter
        /// applies it on entering Ink.
        /// </summary>
        public Cursor PenCursor
        {
            get { return _penCursor; }
            set
            {
                if (_penCursor == value)
                    return;
                _penCursor = value;
                if (_editingMode == InkCanvasEditingMode.Ink)
                    PagePane.Cursor = _penCursor;
            }
        }

        /// <summary>
        /// Each new shape rebuilds the point-erase cursor at that shape's size. Assigning the same
        /// instance does nothing.
        /// </summary>
        public StylusShape EraserShape
        {
            get { return _stylusShape; } 
            set
            {
                if (value == _stylusShape)
                    return;
                _stylusShape = value;
                UpdatePointEraseCursor();
            }
        }

        /// <summary>
        /// Read only by the EditingMode setter. A change made while already in EraseByStroke shows
        /// after the next mode switch; FillCursor below behaves the same for Fill mode.
        /// </summary>
        public Cursor ObjectEraseCursor { get; set; }

        public Cursor FillCursor { get; set; }

        /// <summary>
        /// Type instantiated for CreateShape through its parameterless constructor. If the result
        /// cannot be cast to LSPageObjectShape, CreatingShapeInstance yields null. The setter
        /// ignores null, so the type is never unset.
        /// </summary>
        private Type _shapeType = typeof(LSPageObjectLine);
        public Type ShapeType
        { 
           get { return _shapeType; }
           set
           {
                if (value != null)
                    _shapeType = value;
           }
        }

        /// <summary>
        /// Stroke, dash and thickness are copied onto each new created shape and onto each
        /// recognised polygon or circle. ShapeFillBrush is used instead by Fill mode.
        /// </summary>
        public Brush ShapeFillBrush { get; set; }
        public Brush ShapeStroke { get; set; }
        public double ShapeStrokeThickness { get; set; }
        public DoubleCollection ShapeStrokeDashArray { get; set; }

        //  识别文字属性
        public Color RecognitTextColor { get; set; }
        /// <summary>
        /// Settings applied to text created from recognised handwriting and read when each result
        /// is added. The size also sets that text box's width and height.
        /// </summary>
        public int RecognitTextSize { get; set; }
        public FontFamily RecognitTextFont { get; set; }
        public Boolean RecognitTextBold { get; set; }
        public Boolean RecognitTextItalic { get; set; }
        public Boolean RecognitTextUnderline { get; set; }

       

        /// <summary>
        /// Builds the visual tree once, wires input, and applies default shape and text settings.
        /// No page is attached until NotePage is set.
        /// </summary>
        public SylaTraPageView()
        {
            Background = new SolidColorBrush(Color.FromRgb(177, 177, 177));
            Padding = new Thickness(0);
            Margin = new Thickness(0);
            // A new border size changes zoom_x and zoom_y, so the Viewbox has to be laid out
            // again.
            SizeChanged += new SizeChangedEventHandler(PageBorder_SizeChanged);
            // These handlers are tunnelling (Preview) handlers on the Border, so they run before
            // PagePane's own mouse handlers. They carry the MovePage panning.
            PreviewMouseDown += new MouseButtonEventHandler(PageBorder_PreviewMouseDown);
            PreviewMouseMove += new MouseEventHandler(PageBorder_PreviewMouseMove);
            PreviewMouseUp += new MouseButtonEventHandler(PageBorder_PreviewMouseUp);

            // Clips a zoomed or offset page to the border's area.
            ClipToBounds = true;

            // The size and margin set here are replaced by UpdatePageView as soon as a page is
            // loaded.
            PageViewbox = new Viewbox();
            PageViewbox.Margin = new Thickness(0);
            PageViewbox.Width = 760;
            PageViewbox.Height = 560;
            PageViewbox.Stretch = Stretch.Fill;
            PageViewbox.HorizontalAlignment = HorizontalAlignment.Left;
            PageViewbox.VerticalAlignment = VerticalAlignment.Top;
            Child = PageViewbox;

            
            PagePane = new MyGrid();
            PagePane.ClipToBounds = true;
            PagePane.RenderTransformOrigin = new Point(0.5, 0.5);
            PagePane.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            PagePane.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            PagePane.Background = Brushes.White; 
            // Overwritten by UpdatePageView, with PageWidth and PageHeight, or with zero when no
            // page is set.
            PagePane.Height = 260;
            PagePane.Width = 360;
            // Stylus, touch and mouse input all arrive here. The mouse handlers drop events
            // promoted from a stylus, so each pen contact is handled once.
            PagePane.StylusDown += new StylusDownEventHandler(OnStylusDown);
            PagePane.StylusMove += new StylusEventHandler(OnStylusMove);
            PagePane.StylusUp += new StylusEventHandler(OnStylusUp);
            PagePane.TouchDown += new EventHandler<TouchEventArgs>(OnTouchDown);
            PagePane.TouchMove += new EventHandler<TouchEventArgs>(OnTouchMove);
            PagePane.TouchUp += new EventHandler<TouchEventArgs>(OnTouchUp);
            PagePane.MouseDown += new MouseButtonEventHandler(OnMouseDown);
            PagePane.MouseMove += new MouseEventHandler(OnMouseMove);
            PagePane.MouseUp += new MouseButtonEventHandler(OnMouseUp);
            PageViewbox.Child = PagePane;

            // Children added to PagePane later draw above earlier ones, giving the order:
            // background, content image, objects, live ink, rubber band, edit frame.
            _pageBGPane = new Canvas();
            // Disabled so the background layer takes no input; the content layer below is treated
            // the same way.
            _pageBGPane.IsEnabled = false;
            PagePane.Children.Add(_pageBGPane);

            _pageCTPane = new Grid();
            _pageCTPane.IsEnabled = false;
            PagePane.Children.Add(_pageCTPane);

            _canvas = new Canvas();
            _canvas.HorizontalAlignment = HorizontalAlignment.Stretch;
            _canvas.VerticalAlignment = VerticalAlignment.Stretch;
            PagePane.Children.Add(_canvas);

            _presenter = new InkPresenter();
            _presenter.HorizontalAlignment = HorizontalAlignment.Stretch;
            _presenter.VerticalAlignment = VerticalAlignment.Stretch;
            _renderer = new DynamicRenderer();
            // Places the renderer's drawing inside the presenter, so strokes appear in the same
            // transformed space as the page.
            _presenter.AttachVisuals(_renderer.RootVisual, _renderer.DrawingAttributes);
            PagePane.Children.Add(_presenter);
            
            _rectangle = new Rectangle();
            // Translucent fill with an opaque outline in the same blue.
            _rectangle.Fill = new SolidColorBrush(Color.FromArgb(48, 0, 86, 255));
            _rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 86, 255));
            _rectangle.StrokeThickness = 1.0;
            _rectangle.Width = 0;
            _rectangle.Height = 0;
            _rectangle.HorizontalAlignment = HorizontalAlignment.Left;
            _rectangle.VerticalAlignment = VerticalAlignment.Top;
            _rectangle.Margin = new Thickness(0);
            _rectangle.Visibility = Visibility.Visible; 
            PagePane.Children.Add(_rectangle);
            
            // Hidden until a selection places it through NotePage.SetEditRect.
            _editRect = new LSPageEditRect();
            _editRect.Visibility = Visibility.Hidden;
            _editRect.Margin = new Thickness()
            {
                Left = 3800,
                Top = 2800,
            };
            // The frame's delete, clone, lock and unlock actions call back into this view, which
            // applies them to the page's current selection.
            _editRect.Delete = new DeleteDelegate(DeleteEdit);
            _editRect.Clone = new CloneDelegate(CloneEdit);
            _editRect.Lock = new LockDelegate(LockEdit);
            _editRect.Unlock = new UnlockDelegate(UnlockEdit);
            PagePane.Children.Add(_editRect);
            
            ShapeFillBrush = Brushes.Transparent;
            ShapeStroke = Brushes.Black;
            ShapeStrokeThickness = 2.0;
            ShapeStrokeDashArray = null;

            RecognitTextColor = Colors.Black;
            RecognitTextFont = new FontFamily("Global User Interface");
            RecognitTextSize = 40;
            RecognitTextBold = false;
            RecognitTextItalic = false;
            RecognitTextUnderline = false;

            _pageListener = new PageListener(this);
        }

        /// <summary>
        /// The page is loaded first, and then the mode sets the cursor and plug-ins. Passing mode 0
        /// changes nothing, because the field already starts at 0 and the setter returns early.
        /// </summary>
        public SylaTraPageView(SylaTraPage page, int mode)
            : this()
        {
            NotePage = page;
            EditingMode = mode;
        }

        public SylaTraPage NotePage
        {
            get
            {
                return (SylaTraPage)GetValue(NotePageProperty);
            }
            set
            {
                // The stored page is compared by reference. Assigning the same page again does not
                // reload it.
                SylaTraPage page = (SylaTraPage)GetValue(NotePageProperty);
                if (page == value)
                    return;
                // Detaches from the old page so its later changes stop reaching this view.
                if (page != null)
                    page.RemoveListener(_pageListener);
                page = value;
                if (page != null)
                    page.AddListener(_pageListener);
                SetValue(NotePageProperty, page);
                // Runs after the value is stored, because every Update method reads NotePage.
                LoadPage();
            }
        }

        public int EditingMode
        {
            get { return _editingMode; } 
            set
            {
                // Re-assigning the current mode keeps any in-progress shape, rubber band and frame
                // as they are.
                if (_editingMode == value)
                    return;
                _editingMode = value;
                // Removed before any case can add it again, so switching between two ink modes
                // never puts the same plug-in into the collection twice.
                PagePane.RemoveStylusPlugIns(_renderer);
                // Hides the frame and rubber band. The page's own selection is not cleared here.
                _editRect.Visibility = Visibility.Hidden;
                _rectangle.Visibility = Visibility.Hidden;
                // An unfinished shape belongs to the old mode, so its preview element is taken off
                // the canvas and the shape is dropped.
                if (_creatingShape != null)
                {
                    _canvas.Children.Remove(_creatingShape.Element);
                    _creatingShape = null;
                }
                switch (_editingMode)
                {
                    case InkCanvasEditingMode.Select:
                        PagePane.Cursor = Cursors.Arrow;
                        break;
                    case InkCanvasEditingMode.EraseByPoint:
                        PagePane.Cursor = _pointEraseCursor;
                        break;
                    case InkCanvasEditingMode.EraseByStroke:
                        PagePane.Cursor = ObjectEraseCursor;
                        break;
                    case InkCanvasEditingMode.MovePage:
                        PagePane.Cursor = Cursors.SizeAll;
                        break;
                    case 6:
                        PagePane.Cursor = Cursors.Arrow;
                        break;
                    // Each ink-based mode attaches the renderer with that mode's attributes: PenDA
                    // for Ink, TextDA for RecognizeText and ShapeDA for RecognizeShape.
                    case InkCanvasEditingMode.Ink:
                        PagePane.Cursor = PenCursor;         
                        _renderer.DrawingAttributes = _drawingAttributes;
                        PagePane.AddStylusPlugIns(_renderer);
                        break;
                    case InkCanvasEditingMode.RecognizeText:
                        PagePane.Cursor = Cursors.Pen;         
                        _renderer.DrawingAttributes = TextDA;
                        PagePane.AddStylusPlugIns(_renderer);
                        break;
                    case InkCanvasEditingMode.RecognizeShape:
                        PagePane.Cursor = Cursors.Pen;         
                        _renderer.DrawingAttributes = ShapeDA;
                        PagePane.AddStylusPlugIns(_renderer);
                        break;
                    case InkCanvasEditingMode.Fill:
                        PagePane.Cursor = FillCursor;
                        break;
                    case InkCanvasEditingMode.CreateShape:
                        PagePane.Cursor = Cursors.Cross;
                        break;
                    case InkCanvasEditingMode.AddText:
                        PagePane.Cursor = Cursors.Cross;
                        break;
                    // FreeDraw leaves whatever cursor the previous mode set.
                    case InkCanvasEditingMode.FreeDraw:
                        break;
                    default :
                        PagePane.Cursor = Cursors.Arrow;
                        break;
                }
            }
        }

        /// <summary>
        /// Created on first read with curve fitting off and pressure honoured. It only affects the
        /// live rendering in RecognizeShape mode, because recognised shapes take their look from
        /// ShapeStroke and related properties.
        /// </summary>
        public DrawingAttributes ShapeDA
        {
            get 
            {
                if (_shapeDA == null)
                {
                    _shapeDA = new DrawingAttributes();
                    _shapeDA.FitToCurve = false;
                    _shapeDA.IgnorePressure = false;
                }
                return _shapeDA;
            }
        }

        /// <summary>
        /// Created on first read with curve fitting off and pressure ignored, so recognition ink
        /// draws at an even width.
        /// </summary>
        public DrawingAttributes TextDA
        {
             get
             {
                 if (_textDA == null)
                 {
                     _textDA = new DrawingAttributes();
                     _textDA.FitToCurve = false;
                     _textDA.IgnorePressure = true;
                 }
                 return _textDA;
             }
        }

        /// <summary>
        /// A null value or the same instance is ignored. The renderer picks up a new value at once
        /// only in Ink mode. Each finished Ink stroke stores a clone of the renderer's attributes,
        /// so later changes do not alter earlier strokes.
        /// </summary>
        public DrawingAttributes PenDA
        {
            get
            {
                return _drawingAttributes;
            }
            set
            {
                if (value != null && _drawingAttributes != value)
                {
                    _drawingAttributes = value;
                    if (_editingMode == InkCanvasEditingMode.Ink)
                        _renderer.DrawingAttributes = _drawingAttributes;
                }
            }
        }
	





        /// <summary>
        /// Converts a point in this Border's coordinates to page units. It undoes the centring,
        /// then the offset, then the scale. Example: ActualWidth 1000, PagePane.Width 8000, OffsetX
        /// 100 and Scale 0.5 turn x 700 into 200, then 100, then 200 again, then 4200. Without a
        /// page the point is returned unchanged.
        /// </summary>
        public Point GetPageCoord(Point pt)
        {
            if (NotePage == null)
                return pt;
            double vx = pt.X - this.ActualWidth * 0.5;
            double vy = pt.Y - this.ActualHeight * 0.5;
            double n = (vx - NotePage.OffsetX) / NotePage.Scale + PagePane.Width * 0.5;
            double m = (vy - NotePage.OffsetY) / NotePage.Scale + PagePane.Height * 0.5;
            return new Point(n, m);
        }

        /// <summary>
        /// Converts a length in view units to page units by dividing by Scale. Without a page the
        /// length is returned unchanged.
        /// </summary>
        public double GetPageDist(double s)
        {
            if (NotePage == null)
                return s;
            return s / NotePage.Scale;
        }

        /// <summary>
        /// Inverse of GetPageCoord. With the same numbers, page x 4200 becomes 200, then 100, then
        /// 200, then 700.
        /// </summary>
        public Point GetViewCoord(Point pt)
        {
            if (NotePage == null)
                return pt;
            double x = pt.X - PagePane.Width * 0.5;
            double y = pt.Y - PagePane.Height * 0.5;
            double m = x * NotePage.Scale + NotePage.OffsetX + this.ActualWidth * 0.5;
            double n = y * NotePage.Scale + NotePage.OffsetY + this.ActualHeight * 0.5;
            return new Point(m, n);
        }

        /// <summary>
        /// Converts a length in page units to view units by multiplying by Scale.
        /// </summary>
        public double GetViewDist(double s)
        {
            if (NotePage == null)
                return s;
            return s * NotePage.Scale;
        }



        /// <summary>
        /// Removes the page's selected objects and collapses the frame to zero size so it cannot be
        /// hit again.
        /// </summary>
        private void DeleteEdit()
        {
            if (NotePage != null)
            {
                NotePage.RemoveSelectedObj();
                _editRect.Visibility = Visibility.Hidden;
                _editRect.SetSize(0, 0);
            }
        }

        /// <summary>
        /// The page copies its selection shifted 25 units right and down. The frame moves by the
        /// same amount only when the page reports success.
        /// </summary>
        private void CloneEdit()
        {
            if (NotePage != null)
            {
                if (NotePage.CloneSelectedObj(25, 25))
                {
                    double left = _editRect.X + 25;
                    double top = _editRect.Y + 25;
                    _editRect.SetLocation(left, top);
                }
            }
        }

        /// <summary>
        /// Locks the selection on the page and marks the frame. OnDown then refuses move, resize
        /// and rotate while the frame stays locked.
        /// </summary>
        private void LockEdit()
        {
            if (NotePage != null)
            {
                NotePage.LockSelectedObj(true);
                _editRect.Locked = true;
            }
        }

        private void UnlockEdit()
        {
            if (NotePage != null)
            {
                NotePage.LockSelectedObj(false);
                _editRect.Locked = false;
            }
        }


        /// <summary>
        /// Relayout comes first so later layers are built against the current page size. The method
        /// ends by hiding the frame and clearing the page's selection, so nothing stays selected
        /// from before.
        /// </summary>
        private void LoadPage()
        {
            UpdatePageView();
            UpdateBackground();
            UpdateBackgroundGrid();
            UpdateNoteContent();
            UpdateObjects();
            CancelEditObject();
        }

        private void UpdateBackground()
        {
            if (NotePage == null)
            {
                _pageBGPane.Background = null;
                return;
            }
            _pageBGPane.Background = NotePage.Background;
        }

        /// <summary>
        /// Rebuilds the ruled background from scratch for pattern numbers 1 to 7. Zero, negative or
        /// larger numbers leave it empty. Lengths come from the pane's ActualWidth and
        /// ActualHeight, so a pane with zero actual size receives no lines.
        /// </summary>
        private void UpdateBackgroundGrid()
        {
            _pageBGPane.Children.Clear();
            if (NotePage == null || NotePage.BackgroundGrid <= 0)
                return;
            switch (NotePage.BackgroundGrid)
            {
                // Horizontal lines every 50 units, starting at 50 rather than at the top edge.
                case 1:
                    {
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double span = 50;
                        for (double y = span; y < height; y += span)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.Stroke = Brushes.LightSkyBlue;
                            line.StrokeThickness = 1.0;
                            _pageBGPane.Children.Add(line);
                        }
                    }
                    break;
                // A square grid: horizontal lines then vertical lines, both every 50 units from
                // 50.
                case 2:
                    {
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double span = 50;
                        for (double y = span; y < height; y += span)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.Stroke = Brushes.LightSkyBlue;
                            line.StrokeThickness = 1.0;
                            _pageBGPane.Children.Add(line);
                        }
                        for (double x = span; x < width; x += span)
                        {
                            Line line = new Line();
                            line.X1 = x;
                            line.X2 = x;
                            line.Y1 = 0;
                            line.Y2 = height;
                            line.Stroke = Brushes.LightSkyBlue;
                            line.StrokeThickness = 1.0;
                            _pageBGPane.Children.Add(line);
                        }
                    }
                    break;
                // Gaps alternate, starting with 12 because flag starts negative. Lines land at 0,
                // 12, 50, 62, 100, and so on, a pair of lines every 50 units.
                case 3:
                    {
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double y = 0;
                        double flag = -1;
                        while (y < height)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.Stroke = Brushes.LightSkyBlue;
                            line.StrokeThickness = 1.0;
                            _pageBGPane.Children.Add(line);
                            y += (flag > 0 ? 38 : 12);
                            flag *= -1;
                        }
                    }
                    break;
                // A 50-unit grid from the edges, with solid and dashed lines alternating in each
                // direction. A single dash value means 5 on and 5 off.
                case 4:
                    {
                        DoubleCollection dashs = new DoubleCollection(new double[] { 5 });
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double flag = 1.0;
                        double span = 50;
                        for (double y = 0; y < height; y += span)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.Stroke = Brushes.LightSkyBlue;
                            if (flag > 0)
                                line.StrokeThickness = 1.0;
                            else
                            {
                                line.StrokeDashArray = dashs;
                                line.StrokeThickness = 1.0;
                            }
                            _pageBGPane.Children.Add(line);
                            flag *= -1;
                        }
                        flag = 1.0;
                        for (double x = 0; x < width; x += span)
                        {
                            Line line = new Line();
                            line.X1 = x;
                            line.X2 = x;
                            line.Y1 = 0;
                            line.Y2 = height;
                            line.Stroke = Brushes.LightSkyBlue;
                            if (flag > 0)
                                line.StrokeThickness = 1.0;
                            else
                            {
                                line.StrokeDashArray = dashs;
                                line.StrokeThickness = 1.0;
                            }
                            _pageBGPane.Children.Add(line);
                            flag *= -1;
                        }
                    }
                    break;
                // Lines in groups of four, with gaps 23, 23, 23 and then 31. Trace: 0 solid, 23
                // dashed, 46 dashed, 69 solid, 100 solid, and so on; the outer lines of each group
                // are solid and the middle two are dashed 6 on 2 off.
                case 5:
                    {
                        DoubleCollection dash = new DoubleCollection(new double[] { 6, 2 });
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double n = 0;
                        double y = 0;
                        while (y < height)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.Stroke = Brushes.LightSkyBlue;
                            double r = (n % 4);
                            if (r == 0 || r == 3)
                            {
                                line.StrokeThickness = 1.0;
                            }
                            else
                            {
                                line.StrokeThickness = 1.0;
                                line.StrokeDashArray = dash;
                            }
                            _pageBGPane.Children.Add(line);
                            n++;
                            if (n % 4 == 0)
                                y += 31;
                            else
                                y += 23;
                        }
                    }
                    break;
                case 6:
                    {
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double n = 0;
                        double y = 0;
                        while (y < height)
                        {
                            Line line = new Line();
                            line.X1 = 0;
                            line.X2 = width;
                            line.Y1 = y;
                            line.Y2 = y;
                            line.StrokeThickness = 1.0;
                            double r = (n % 4);
                            if (r == 1)
                            {
                                line.Stroke = Brushes.RoyalBlue;
                            }
                            else if (r == 2)
                            {
                                line.Stroke = Brushes.BlueViolet;
                            }
                            else
                            {
                                line.Stroke = Brushes.LightSkyBlue;
                            }
                            _pageBGPane.Children.Add(line);
                            n++;
                            if (n % 4 == 0)
                                y += 40;
                            else
                                y += 20;
                        }
                    }
                    break;
                // Draws everything as one frozen StreamGeometry inside a single Path instead of
                // many Line elements. Trace: a line at 0, a step of 25, a line at 25, vertical
                // ticks every 50 from 25 to 75, a line at 75, a line at 100, ticks from 100 to
                // 150, and so on.
                case 7:
                    {
                        StreamGeometry geometry = new StreamGeometry();
                        geometry.FillRule = FillRule.EvenOdd;
                        StreamGeometryContext ctx = geometry.Open();
                        double width = _pageBGPane.ActualWidth;
                        double height = _pageBGPane.ActualHeight;
                        double n = 0;
                        for (double y = 0; y < height; )
                        {
                            ctx.BeginFigure(new Point(0, y), false, false);
                            ctx.LineTo(new Point(width, y), true, false);
                            n++;
                            if (n % 2 == 0)
                            {
                                for (double x = 0; x < width; x += 50)
                                {
                                    ctx.BeginFigure(new Point(x, y), false, false);
                                    ctx.LineTo(new Point(x, y + 50), true, false);
                                }
                                y += 50;
                            }
                            else
                                y += 25;
                        }
                        ctx.Close();
                        geometry.Freeze();
                        System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
                        path.StrokeThickness = 1;
                        path.Stroke = Brushes.LightSkyBlue;
                        path.Data = geometry;
                        _pageBGPane.Children.Add(path);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the page's content image as the background of the content layer, at its natural
        /// size without stretching. The layer's children are always cleared.
        /// </summary>
        private void UpdateNoteContent()
        {
            _pageCTPane.Children.Clear();
            if (NotePage == null || NotePage.NoteContent == null)
            {
                _pageCTPane.Background = null;
            }
            else
            {
                if (NotePage.NoteContent != null)
                {
                    ImageBrush brush = new ImageBrush(NotePage.NoteContent);
                    brush.Stretch = Stretch.None;
                    _pageCTPane.Background = brush;
                }
            }
        }

        /// <summary>
        /// Rebuilds the object layer from the page's enumerator, adding each non-null element.
        /// Clear runs first, which detaches every element so it can be added again. The same Clear
        /// also removes the preview element of a shape still being built, and that element is not
        /// put back here.
        /// </summary>
        private void UpdateObjects()
        {
            _canvas.Children.Clear();
            if (NotePage == null)
                return;
            IEnumerator<LSPageObject> e = NotePage.Objects;
            while (e.MoveNext())
            {
                if (e.Current.Element != null)
                    _canvas.Children.Add(e.Current.Element);
            }
            _canvas.InvalidateVisual();
        }

       

        /// <summary>
        /// Renders the whole view, border included, at its current pixel size and 96 dpi. The
        /// result is written as a JPEG, creating or overwriting the file.
        /// </summary>
        private void SaveToImg(string fileName)
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)ActualWidth,
                (int)ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(this);
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            encoder.Save(fs);
            fs.Close();
        }

        /// <summary>
        /// Hides the frame and clears the page's selection; the rubber band is left as it is.
        /// </summary>
        public void CancelEditObject()
        {
            _editRect.Visibility = Visibility.Hidden;
            if (NotePage != null)
                NotePage.ClearObjSelect();
        }

        

        /// <summary>
        /// Fixed page extent in page units; the page height below is fixed at 6000 the same way.
        /// UpdatePageView gives PagePane these sizes.
        /// </summary>
        public int PageWidth()
        {
            return 8000;
        }

        public int PageHeight()
        {
            return 6000;
        }

        /// <summary>
        /// Sizes the Viewbox to the page scaled by Scale and by the view-to-screen ratio, then
        /// centres it and shifts it by the offsets. Example: a 1920 by 1080 screen and a 960 by 540
        /// view give a zoom of 0.5. Scale 0.1 then gives a 400 by 300 box, and OffsetX 40 gives
        /// left 280 + 20 = 300. Without a page everything collapses to zero size.
        /// </summary>
        private void UpdatePageView()
        {
            if (NotePage == null)
            {
                PagePane.Width = 0;
                PagePane.Height = 0;
                PageViewbox.Width = 0;
                PageViewbox.Height = 0;
                return;
            }
            PagePane.Width = PageWidth();
            PagePane.Height = PageHeight();
            double zoom_x = ActualWidth / ReferWidth;
            double zoom_y = ActualHeight / ReferHeight;
            double viewWidth = PagePane.Width * NotePage.Scale * zoom_x;
            double viewHeight = PagePane.Height * NotePage.Scale * zoom_y;
            double left = (ActualWidth - viewWidth) * 0.5 + NotePage.OffsetX * zoom_x;
            double top = (ActualHeight - viewHeight) * 0.5 + NotePage.OffsetY * zoom_y;
            PageViewbox.Width = viewWidth;
            PageViewbox.Height = viewHeight;
            PageViewbox.Margin = new Thickness(left, top, 0, 0);
        }

       


        private void PageBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePageView();
        }

        /// <summary>
        /// Records where a left-button MovePage drag started, both the page offsets and the pointer
        /// position.
        /// </summary>
        private void PageBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (NotePage != null && EditingMode == InkCanvasEditingMode.MovePage && e.LeftButton == MouseButtonState.Pressed)
            {
                beginMoveOffsetX = NotePage.OffsetX;
                beginMoveOffsetY = NotePage.OffsetY;
                Point p = e.GetPosition(this);
                beginMoveX = p.X;
                beginMoveY = p.Y;
            }
        }

        /// <summary>
        /// Example: a start offset of 40, a press at x 500 and the pointer now at 560 set OffsetX
        /// to 100. The page's change report for the offsets then reaches PageListener, which relays
        /// out the view.
        /// </summary>
        private void PageBorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (NotePage != null && EditingMode == InkCanvasEditingMode.MovePage && e.LeftButton == MouseButtonState.Pressed)
            {
                Point p = e.GetPosition(this);
                NotePage.OffsetX = beginMoveOffsetX + p.X - beginMoveX;
                NotePage.OffsetY = beginMoveOffsetY + p.Y - beginMoveY;
            }
        }

        private void PageBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Builds a shape of ShapeType carrying the current stroke settings. Any failure, including
        /// a failed cast, leaves _creatingShape null.
        /// </summary>
        private void CreatingShapeInstance()
        {
            try
            {
                _creatingShape = (LSPageObjectShape)(Activator.CreateInstance(ShapeType));
                _creatingShape.ShapeStroke = ShapeStroke;
                _creatingShape.ShapeStrokeDashArray = ShapeStrokeDashArray;
                _creatingShape.ShapeStrokeThickness = ShapeStrokeThickness;
            }
            catch (Exception)
            {
                _creatingShape = null;
            }
        }

        /// <summary>
        /// A class, so the anchor point can travel through the recognizer's object-typed custom
        /// data and come back as the same reference.
        /// </summary>
        private class MyPoint
        {
            public double X;
            public double Y;
            public MyPoint(double xx, double yy)
            {
                X = xx;
                Y = yy;
            }
        }

      
        /// <summary>
        /// IsCancelled is set on the UI thread when a new pen-down interrupts the pause.
        /// TextRecoWork polls it, and WorkerCompleted uses it to drop the interrupted run.
        /// </summary>
        private class MyBackgroundWorker : BackgroundWorker
        {
            public bool IsCancelled;

        }

       
        /// <summary>
        /// Draws the eraser outline into a System.Drawing bitmap: a dark grey fill with a one-pixel
        /// black border inset by one, so the right and bottom edges stay inside. The bitmap becomes
        /// the point-erase cursor. Sizes are truncated to whole pixels, and a size under 1 gives a
        /// zero dimension, which the Bitmap constructor rejects with an exception.
        /// </summary>
        private void UpdatePointEraseCursor()
        {
            if (_stylusShape != null)
            {
                int width = (int)_stylusShape.Width;
                int height = (int)_stylusShape.Height;
                bool isRectangle = _stylusShape is RectangleStylusShape;
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 1.0f);
                if (isRectangle)
                {
                    g.FillRectangle(System.Drawing.Brushes.DarkGray, 0, 0, width, height);
                    g.DrawRectangle(pen, new System.Drawing.Rectangle(0, 0, width - 1, height - 1));
                }
                else
                {
                    g.FillEllipse(System.Drawing.Brushes.DarkGray, 0, 0, width, height);
                    g.DrawEllipse(pen, new System.Drawing.Rectangle(0, 0, width - 1, height - 1));
                }
                g.Flush();
                g.Dispose();
                pen.Dispose();
                _pointEraseCursor = BitmapCursor.CreateBmpCursor(bitmap);
            }
            else
            {
                _pointEraseCursor = null;
            }
            // The new cursor is applied immediately only while point erasing; otherwise the
            // EditingMode setter uses it later.
            if (EditingMode == InkCanvasEditingMode.EraseByPoint)
                PagePane.Cursor = _pointEraseCursor;
        }

      
        /// <summary>
        /// Runs on a worker thread and polls until 500 ms have passed since the pen-up time given
        /// as the argument, or until the worker is flagged as cancelled. The loop keeps that thread
        /// busy for the whole wait.
        /// </summary>
        private void TextRecoWork(object sender, DoWorkEventArgs e)
        {
            MyBackgroundWorker worker = (MyBackgroundWorker)sender;

            while (!worker.IsCancelled)
            {
                DateTime beginTime = (DateTime)e.Argument;
                if ((DateTime.Now - beginTime).TotalMilliseconds > 500)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread because the worker was started there. A cancelled run does
        /// nothing, so its strokes stay in the presenter and are recognised together with the later
        /// strokes when the next pause completes.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MyBackgroundWorker worker = (MyBackgroundWorker)sender;
            if (worker.IsCancelled) return;
            if (_presenter.Strokes.Count > 0)
            {

                // The top-left of all pending strokes becomes the anchor of the recognised text.
                // It is in page units, because the strokes were built from points relative to
                // PagePane.
                Rect r = _presenter.Strokes.GetBounds();
                double left = r.Left;
                double top = _presenter.Strokes.GetBounds().Top;
                MemoryStream ms = new MemoryStream();
                // The strokes are saved in ISF and loaded into a Microsoft.Ink Ink object, which
                // the recognizer requires. Clearing the presenter removes the ink from view.
                _presenter.Strokes.Save(ms);
                _presenter.Strokes.Clear();
                Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
                ink.Load(ms.ToArray());
                Microsoft.Ink.RecognizerContext context = new Microsoft.Ink.Recognizers().
                    GetDefaultRecognizer(4100).CreateRecognizerContext();
                context.RecognitionWithAlternates +=
                        new Microsoft.Ink.RecognizerContextRecognitionWithAlternatesEventHandler(TextRecognition);
                context.Strokes = ink.Strokes;
                // Recognition runs asynchronously. Its result arrives in TextRecognition with the
                // anchor as custom data.
                context.BackgroundRecognizeWithAlternates(new MyPoint(left, top));
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so building and adding the text object is posted to the
        /// dispatcher. Results whose status is not NoError are dropped. Either way the context and
        /// its ink are then released by a second posting, which the dispatcher runs after the first
        /// has read the result, and outside this event, where the context must not be touched.
        /// </summary>
        private void TextRecognition(object sender,
                Microsoft.Ink.RecognizerContextRecognitionWithAlternatesEventArgs e)
        {
            if (e.RecognitionStatus == Microsoft.Ink.RecognitionStatus.NoError)
            {
                Action addText = () =>
                {
                    string recognized = e.Result.TopAlternate.ToString();
                    // The MyPoint passed by WorkerCompleted, the top-left corner of the recognised
                    // strokes.
                    MyPoint pt = (MyPoint)(e.CustomData);
                    // width grows with the character count and is passed in the third SetBounds
                    // argument, which takes the width in the typed-text call. height is one line's
                    // height. Example: size 40 and 3 characters gives 140 by 60.
                    double height = RecognitTextSize + 20;
                    double width = recognized.Length * RecognitTextSize + 20;
                    LSPageObjectText text = new LSPageObjectText();
                    text.Document.Blocks.Clear();
                    Paragraph para = new Paragraph(new Run(recognized));
                    if (RecognitTextUnderline)
                    {
                        para.TextDecorations = TextDecorations.Underline;
                    }
                    text.Document.Blocks.Add(para);
                    text.Document.Foreground = new System.Windows.Media.SolidColorBrush(RecognitTextColor);
                    text.Document.FontFamily = RecognitTextFont;
                    text.Document.FontSize = RecognitTextSize;
                    text.Document.FontStyle = RecognitTextItalic ? FontStyles.Italic : FontStyles.Normal;
                    text.Document.FontWeight = RecognitTextBold ? FontWeights.Bold : FontWeights.Normal;
                    text.SetBounds(pt.X, pt.Y, width, height);
                    // The text goes to whichever page is current when the posted action runs.
                    NotePage.AddObj(text);
                };
                Dispatcher.BeginInvoke(addText);
                
            }
            // The same context WorkerCompleted created, so one release covers both that context
            // and the Ink it loaded.
            Microsoft.Ink.RecognizerContext context = (Microsoft.Ink.RecognizerContext)sender;
            Action release = () =>
            {
                Microsoft.Ink.Ink ink = context.Strokes.Ink;
                context.RecognitionWithAlternates -= TextRecognition;
                context.Dispose();
                ink.Dispose();
            };
            Dispatcher.BeginInvoke(release);
        }

        /// <summary>
        /// Snapshot of count taken at each down; see count.
        /// </summary>
        int step;
        /// <summary>
        /// Shared entry for stylus and mouse downs, using the first point of the collection. With
        /// no page only step is updated. For Select, _editFlag is set from the frame's hit test:
        /// below zero means a miss, 0 means the body, 1 the menu, 2 delete, 3 and 4 the resize
        /// handles, and 5 rotation.
        /// </summary>
        private void OnDown(StylusPointCollection spc)
        {
            step = count;
            if (NotePage == null)
                return;
            Point p = new Point(spc[0].X, spc[0].Y);
            _firstPt = p;
            switch (_editingMode)
            {
                case InkCanvasEditingMode.Select:     //  选择编辑
                    _editFlag = _editRect.HitTest(p);
                    if (_editFlag < 0)
                    {
                        // A press outside the frame drops the current selection before trying a
                        // new one.
                        if (_editRect.Visibility == Visibility.Visible)
                        {
                            _editRect.Visibility = Visibility.Hidden;
                            NotePage.ClearObjSelect();
                        }
                        _rectangle.Visibility = Visibility.Hidden;
                        // A hit on an object selects it and starts a move (flag 0). An empty spot
                        // starts the rubber band at zero size.
                        NotePage.SelectObjByPoint(p.X, p.Y);
                        if (NotePage.HasSelected())
                        {
                            _editFlag = 0;
                            NotePage.SetEditRect(_editRect);
                        }
                        else
                        {
                            Thickness tk = new Thickness(0);
                            tk.Left = _firstPt.X;
                            tk.Top = _firstPt.Y;
                            _rectangle.Margin = tk;
                            _rectangle.Width = 0;
                            _rectangle.Height = 0;
                            _rectangle.Visibility = Visibility.Visible;
                        }
                    }
                    // A locked selection keeps its menu and delete, but is not moved, resized
                    // or rotated.
                    if (_editRect.Locked && (_editFlag == 0 || _editFlag > 2))
                        _editFlag = -1;
                    if (_editFlag == 1)
                    {
                        _editRect.OnMenu();
                    }
                    else if (_editFlag == 2)
                    {
                        _editRect.OnDelete();
                    }
                    // Snapshot for resize and rotate. OnDrag measures every event against this
                    // starting geometry.
                    if (_editFlag >= 0)
                    {
                        _tmpRectX = _editRect.X;
                        _tmpRectY = _editRect.Y;
                        _tmpRectW = _editRect.W;
                        _tmpRectH = _editRect.H;
                        _tmpRectA = _editRect.RotateAngle;
                    }
                    break;
                case InkCanvasEditingMode.EraseByPoint:     //  笔迹橡皮
                    // An erase or delete stroke is framed by Start and Stop calls on the page,
                    // with the down, every drag and the up point applied in between.
                    NotePage.StartErase(EraserShape);
                    NotePage.Erase(p);
                    break;
                case InkCanvasEditingMode.EraseByStroke:     //  对象橡皮
                    NotePage.StartDelete();
                    NotePage.Delete(p);
                    break;
                case InkCanvasEditingMode.Ink:    //  笔迹绘制
                    stylusPoints = new StylusPointCollection(spc.Description);
                    stylusPoints.Add(spc);
                    // After these lines stylusPoints refers to spc itself, so later drag points
                    // are appended to the collection passed in.
                    stylusPoints = spc;
                    break;
                case InkCanvasEditingMode.CreateShape:    //  绘制图形
                    // The shape is created on the first point of a gesture if none is pending, and
                    // its preview is added to the canvas.
                    if (_creatingShape == null)
                    {
                        CreatingShapeInstance();
                        _canvas.Children.Add(_creatingShape.Element);
                    }
                    // A true return means the shape is complete. It then leaves the preview canvas
                    // and becomes a page object.
                    if (_creatingShape != null && _creatingShape.ReceiveDownPoint(p.X, p.Y))
                    {
                        _canvas.Children.Remove(_creatingShape.Element);
                        NotePage.AddObj(_creatingShape);
                        _creatingShape = null;
                    }
                    break;
                case InkCanvasEditingMode.Fill:        //  填充
                    if (NotePage == null)
                        break;
                    NotePage.FillShapeInPoint(p, ShapeFillBrush);
                    break;
                case InkCanvasEditingMode.AddText:    //  添加文本
                    // The click's view coordinate becomes the dialog's Left and Top, clamped so
                    // the dialog fits the primary screen. Example: with a 1920-wide screen and a
                    // 400-wide dialog, x 1700 becomes 1520 and x -30 becomes 0.
                    Point ppt = GetViewCoord(p);
                    double wnd_x = ppt.X;
                    double wnd_y = ppt.Y;
                    TextEditDlg = new LSTextEditWindow();
                    if (wnd_x < 0)
                        wnd_x = 0;
                    else if (wnd_x > SystemParameters.PrimaryScreenWidth - TextEditDlg.Width)
                        wnd_x = SystemParameters.PrimaryScreenWidth - TextEditDlg.Width;
                    if (wnd_y < 0)
                        wnd_y = 0;
                    else if (wnd_y > SystemParameters.PrimaryScreenHeight - TextEditDlg.Height)
                        wnd_y = SystemParameters.PrimaryScreenHeight - TextEditDlg.Height;
                    TextEditDlg.Left = wnd_x;
                    TextEditDlg.Top = wnd_y;
                    // Modal, so the rest of this case runs only after the dialog closes.
                    TextEditDlg.ShowDialog();
                    // The only check is for at least one block, so a dialog closed with blocks
                    // still present produces a text object.
                    if (TextEditDlg.Document.Blocks.Count > 0)
                    {
                        LSPageObjectText text = new LSPageObjectText();
                        text.Document.Blocks.Clear();
                        foreach (Block b in TextEditDlg.Document.Blocks)
                        {
                            // Each block is deep-copied, because a WPF block can belong to only
                            // one document at a time.
                            text.Document.Blocks.Add(LSTool.DeepCopy<Block>(b));
                        }
                        text.Document.Background = TextEditDlg.Document.Background;
                        text.Document.Foreground = TextEditDlg.Document.Foreground;
                        text.Document.FontFamily = TextEditDlg.Document.FontFamily;
                        text.Document.FontSize = TextEditDlg.Document.FontSize;
                        text.Document.FontStyle = TextEditDlg.Document.FontStyle;
                        text.Document.FontWeight = TextEditDlg.Document.FontWeight;
                        // The text is placed at the clicked page point, not at the dialog's
                        // position, and sized by the dialog's measured text.
                        text.SetBounds(p.X, p.Y, TextEditDlg.GetTextWidth(),
                            TextEditDlg.GetTextHeight());
                        NotePage.AddObj(text);
                    }
                    break;
                case InkCanvasEditingMode.RecognizeText:			//	文字绘制
                    // A new pen-down stops the pending pause. The worker is flagged so its
                    // completion is ignored, and its strokes stay in the presenter to join the
                    // next recognition.
                    if (textRecoWorker != null)
                    {
                        textRecoWorker.CancelAsync();
                        textRecoWorker.IsCancelled = true;
                        textRecoWorker = null;
                    }
                    stylusPoints = new StylusPointCollection(spc.Description);
                    stylusPoints.Add(spc);
                    break;
                case InkCanvasEditingMode.RecognizeShape:    //  图形绘制
                    stylusPoints = new StylusPointCollection(spc.Description);
                    stylusPoints.Add(spc);
                    break;
                case InkCanvasEditingMode.FreeDraw:        //  自由绘图
                    stylusPoints = new StylusPointCollection(spc.Description);
                    stylusPoints.Add(spc);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Worker timing the pause after the last recognition stroke; null when none is pending.
        /// </summary>
        MyBackgroundWorker textRecoWorker = null;
        /// <summary>
        /// Shared move handler. It is ignored after an up until the next down, and uses only the
        /// first point of each collection for positional work.
        /// </summary>
        private void OnDrag(StylusPointCollection spc)
        {
            if (step != count)
                return;
            if (NotePage == null)
                return;
            Point p = new Point(spc[0].X, spc[0].Y);
            switch (_editingMode)
            {
                case InkCanvasEditingMode.Select:     //  选择编辑
                    // Rubber band. Example: a start at (100,200) and the pointer at (40,260) give
                    // a margin of (40,200) and a size of 60 by 60. The page reselects inside it on
                    // every move.
                    if (_editFlag < 0 && _editRect.Visibility != Visibility.Visible)
                    {
                        Thickness tk = new Thickness(0);
                        tk.Left = Math.Min(_firstPt.X, p.X);
                        tk.Top = Math.Min(_firstPt.Y, p.Y);
                        double w = Math.Abs(_firstPt.X - p.X);
                        double h = Math.Abs(_firstPt.Y - p.Y);
                        _rectangle.Margin = tk;
                        _rectangle.Width = w;
                        _rectangle.Height = h;
                        NotePage.SelectObjByRect(tk.Left, tk.Top, w, h);
                    }
                    else if (_editFlag == 0)
                    {
                        double x_len = p.X - _firstPt.X;
                        double y_len = p.Y - _firstPt.Y;
                        _editRect.SetLocation(_editRect.X + x_len, _editRect.Y + y_len);
                        _firstPt = p;
                        NotePage.Translate(x_len, y_len);
                    }
                    else if (_editFlag == 1)
                    {
                    }
                    else if (_editFlag == 2)
                    {
                    }
                    else if (_editFlag == 3)
                    {
                        // Both the start and current points are rotated back by the frame's angle
                        // around its centre, moving them into the unrotated frame; at angle 0 this
                        // leaves them as they are. The width shrinks and the height grows by twice
                        // the displacement, keeping the centre fixed. Example: 100 by 80 with dx
                        // 10 and dy 5 gives 80 by 90 at X+10, Y-5. Both sides stop at 25.
                        double cx = _tmpRectX + 0.5 * _tmpRectW;
                        double cy = _tmpRectY + 0.5 * _tmpRectH;
                        double v = Math.Sqrt((_firstPt.X - cx) * (_firstPt.X - cx) + (_firstPt.Y - cy) * (_firstPt.Y - cy));
                        double t = Math.Atan2(_firstPt.Y - cy, _firstPt.X - cx);
                        t = (t + 2 * Math.PI) % (2 * Math.PI);
                        t = t - _tmpRectA * Math.PI / 180;
                        double x1 = cx + v * Math.Cos(t);
                        double y1 = cy + v * Math.Sin(t);
                        v = Math.Sqrt((p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy));
                        t = Math.Atan2(p.Y - cy, p.X - cx);
                        t = (t + 2 * Math.PI) % (2 * Math.PI);
                        t = t - _tmpRectA * Math.PI / 180;
                        double x2 = cx + v * Math.Cos(t);
                        double y2 = cy + v * Math.Sin(t);
                        double dx = x2 - x1;
                        double dy = y2 - y1;
                        double w = _tmpRectW - dx * 2;
                        double h = _tmpRectH + dy * 2;
                        if (w < 25) w = 25;
                        if (h < 25) h = 25;
                        double x0 = _tmpRectX - (w - _tmpRectW) * 0.5;
                        double y0 = _tmpRectY - (h - _tmpRectH) * 0.5;

                        // The page receives only the change from the frame's current size, because
                        // the new size is measured from the gesture's start.
                        double dw = w - _editRect.W;
                        double dh = h - _editRect.H;
                        NotePage.Resize(dw, dh);
                        _editRect.SetBounds(x0, y0, w, h);
                    }
                    else if (_editFlag == 4)
                    {
                        // Same unrotation as the other resize handle, but both sides grow by twice
                        // the displacement. Example: 100 by 80 with dx 10 and dy 5 gives 120 by 90
                        // at X-10, Y-5, with the centre fixed and a minimum of 25.
                        double cx = _tmpRectX + 0.5 * _tmpRectW;
                        double cy = _tmpRectY + 0.5 * _tmpRectH;
                        double v = Math.Sqrt((_firstPt.X - cx) * (_firstPt.X - cx) + (_firstPt.Y - cy) * (_firstPt.Y - cy));
                        double t = Math.Atan2(_firstPt.Y - cy, _firstPt.X - cx);
                        t = (t + 2 * Math.PI) % (2 * Math.PI);
                        t = t - _tmpRectA * Math.PI / 180;
                        double x1 = cx + v * Math.Cos(t);
                        double y1 = cy + v * Math.Sin(t);
                        v = Math.Sqrt((p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy));
                        t = Math.Atan2(p.Y - cy, p.X - cx);
                        t = (t + 2 * Math.PI) % (2 * Math.PI);
                        t = t - _tmpRectA * Math.PI / 180;
                        double x2 = cx + v * Math.Cos(t);
                        double y2 = cy + v * Math.Sin(t);
                        double dx = x2 - x1;
                        double dy = y2 - y1;
                        double w = _tmpRectW + dx * 2;
                        double h = _tmpRectH + dy * 2;
                        if (w < 25) w = 25;
                        if (h < 25) h = 25;
                        double x0 = _tmpRectX - (w - _tmpRectW) * 0.5;
                        double y0 = _tmpRectY - (h - _tmpRectH) * 0.5;

                        double dw = w - _editRect.W;
                        double dh = h - _editRect.H;
                        NotePage.Resize(dw, dh);
                        _editRect.SetBounds(x0, y0, w, h);
                    }
                    else if (_editFlag == 5)
                    {
                        // The angle swept around the frame centre since the gesture began is added
                        // to the starting rotation and wrapped into 0 to 360. Example: a start at
                        // 30, a first point east of the centre and the pointer now south give 120.
                        // The page rotates by the difference from the frame's current angle.
                        double cx = _tmpRectX + 0.5 * _tmpRectW;
                        double cy = _tmpRectY + 0.5 * _tmpRectH;
                        double angle = 0.0;
                        double t1 = Math.Atan2(_firstPt.Y - cy, _firstPt.X - cx) * 180 / Math.PI;
                        double t2 = Math.Atan2(p.Y - cy, p.X - cx) * 180 / Math.PI;
                        angle = t2 - t1;
                        angle = (_tmpRectA + angle + 360) % 360;
                        NotePage.Rotate(angle - _editRect.RotateAngle, cx, cy);
                        _editRect.RotateAngle = angle;
                    }
                    break;
                case InkCanvasEditingMode.EraseByPoint:     //  笔迹橡皮
                    NotePage.Erase(p);
                    break;
                case InkCanvasEditingMode.EraseByStroke:     //  对象橡皮
                    NotePage.Delete(p);
                    break;
                case InkCanvasEditingMode.Ink:    //  笔迹绘制
                    if (stylusPoints != null)
                    {
                        stylusPoints.Add(spc);
                    }
                    break;
                case InkCanvasEditingMode.CreateShape:     //  绘制图形
                     // Same lazy creation and completion test as on down, using the drag form of
                     // the point callback.
                     if (_creatingShape == null)
                    {
                        CreatingShapeInstance();
                        _canvas.Children.Add(_creatingShape.Element);
                    }
                    if (_creatingShape != null && _creatingShape.ReceiveDragPoint(p.X, p.Y))
                    {
                        _canvas.Children.Remove(_creatingShape.Element);
                        NotePage.AddObj(_creatingShape);
                        _creatingShape = null;
                    }
                     break;
                case InkCanvasEditingMode.RecognizeText:
                case InkCanvasEditingMode.RecognizeShape:
                case InkCanvasEditingMode.FreeDraw:
                    if (stylusPoints != null)
                        stylusPoints.Add(spc);
                    break;
                default:
                    break;
            }
        }
     
        /// <summary>
        /// count is raised before anything else, even with no page, so later moves are ignored
        /// until the next down.
        /// </summary>
        private void OnUp(StylusPointCollection spc)
        {
            count++;
            if (NotePage == null)
                return;
            Point p = new Point(spc[0].X, spc[0].Y);
            switch (_editingMode)
            {
                case InkCanvasEditingMode.Select:         //  选择编辑
                    // Ends a rubber-band gesture, or a press refused on a locked frame: the frame
                    // is fitted to whatever is now selected and the band is hidden.
                    if (_editFlag < 0)
                    {
                        NotePage.SetEditRect(_editRect);
                        _rectangle.Width = 0;
                        _rectangle.Height = 0;
                        _rectangle.Visibility = Visibility.Hidden;
                    }
                    break;
                case InkCanvasEditingMode.EraseByPoint:     //  笔迹橡皮
                    NotePage.Erase(p);
                    NotePage.StopErase();
                    break;
                case InkCanvasEditingMode.EraseByStroke:     //  对象橡皮
                    NotePage.Delete(p);
                    NotePage.StopDelete();
                    break;
                case InkCanvasEditingMode.Ink:    //  笔迹绘制
                    if (stylusPoints != null)
                    {
                        stylusPoints.Add(spc);
                        LSPageObjectStroke obj = new LSPageObjectStroke(
                            new System.Windows.Ink.Stroke(stylusPoints, _renderer.DrawingAttributes.Clone()));
                        NotePage.AddObj(obj);
                        stylusPoints = null;
                    }
                    break;
                case InkCanvasEditingMode.CreateShape:    //  绘制图形
                    if (_creatingShape == null)
                    {
                        CreatingShapeInstance();
                        _canvas.Children.Add(_creatingShape.Element);
                    }
                    if (_creatingShape != null && _creatingShape.ReceiveUpPoint(p.X, p.Y))
                    {
                        _canvas.Children.Remove(_creatingShape.Element);
                        NotePage.AddObj(_creatingShape);
                        _creatingShape = null;
                    }
                    break;
                case InkCanvasEditingMode.RecognizeText:
                    // The stroke is kept in the presenter, where it stays visible until
                    // recognition, and a fresh worker starts timing the 500 ms pause from now.
                    if (stylusPoints != null)
                    {
                        stylusPoints.Add(spc);
                        _presenter.Strokes.Add(new System.Windows.Ink.Stroke
                            (stylusPoints, _renderer.DrawingAttributes.Clone()));
                        stylusPoints = null;
                        textRecoWorker = new MyBackgroundWorker();
                        textRecoWorker.DoWork += new DoWorkEventHandler(TextRecoWork);
                        textRecoWorker.RunWorkerCompleted +=
                            new RunWorkerCompletedEventHandler(WorkerCompleted);
                        textRecoWorker.WorkerSupportsCancellation = true;
                        textRecoWorker.RunWorkerAsync(DateTime.Now);
                    }
                    break;
                case InkCanvasEditingMode.RecognizeShape:		//	图形绘制
                    if (stylusPoints != null)
                    {
                        stylusPoints.Add(spc);
                        // Points are truncated to integers for the AForge checker.
                        List<AForge.IntPoint> points = new List<AForge.IntPoint>();
                        foreach (StylusPoint sp in stylusPoints)
                        {
                            points.Add(new AForge.IntPoint((int)sp.X, (int)sp.Y));
                        }
                        AForge.Math.Geometry.SimpleShapeChecker shapeChecker = new AForge.Math.Geometry.SimpleShapeChecker();
                        List<AForge.IntPoint> cornerPoints = new List<AForge.IntPoint>();
                        // A convex polygon is tried first, and its corner points become an
                        // LSPageObjectPolygon.
                        if (shapeChecker.IsConvexPolygon(points, out cornerPoints))
                        {
                            List<Point> pts = new List<Point>();
                            foreach (AForge.IntPoint ip in cornerPoints)
                            {
                                pts.Add(new Point(ip.X, ip.Y));
                            }
                            //Polygon
                            LSPageObjectPolygon polygon = new LSPageObjectPolygon(pts);
                            polygon.ShapeStroke = ShapeStroke;
                            polygon.ShapeStrokeDashArray = ShapeStrokeDashArray;
                            polygon.ShapeStrokeThickness = ShapeStrokeThickness;
                            NotePage.AddObj(polygon);
                        }
                        else
                        {
                            AForge.Point center = new AForge.Point();
                            float radius = 0;
                            // Changed after the polygon test, so it affects only the circle test
                            // on this local checker.
                            shapeChecker.AngleError = 20;
                            if (shapeChecker.IsCircle(points, out center, out radius))
                            {
                                LSPageObjectCicle circle = new LSPageObjectCicle
                                    (center.X, center.Y, radius);
                                circle.ShapeStroke = ShapeStroke;
                                circle.ShapeStrokeDashArray = ShapeStrokeDashArray;
                                circle.ShapeStrokeThickness = ShapeStrokeThickness;
                                NotePage.AddObj(circle);
                            }
                        }
                    }
                    // The points are dropped whether a polygon, a circle or nothing was
                    // recognised.
                    stylusPoints = null;
                    break;
                default:
                    break;
            }
        }

        

        private void OnTouchDown(object sender, TouchEventArgs e)
        {

        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {

        }

        /// <summary>
        /// Releases any stylus capture when a touch lifts; touch down and move do nothing.
        /// </summary>
        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            Stylus.Capture(null);
        }

        /// <summary>
        /// In-air stylus movement is ignored. A touching pen captures the stylus to PagePane, so
        /// the move and up events keep arriving even outside it.
        /// </summary>
        private void OnStylusDown(object sender, StylusDownEventArgs e)
        {
            if (!e.InAir)
            {
                Stylus.Capture(this.PagePane);
                // Points are taken relative to PagePane, which undoes the Viewbox scaling and
                // yields page units.
                StylusPointCollection spc = e.GetStylusPoints(this.PagePane);
                OnDown(spc);
            }
        }

        private void OnStylusMove(object sender, StylusEventArgs e)
        {
            if (!e.InAir)
            {
                StylusPointCollection spc = e.GetStylusPoints(this.PagePane);
                OnDrag(spc);
            }
        }

        /// <summary>
        /// Handled even when the pen is in the air, so capture is always released and the gesture
        /// is always closed.
        /// </summary>
        private void OnStylusUp(object sender, StylusEventArgs e)
        {
            StylusPointCollection spc = e.GetStylusPoints(this.PagePane);
            Stylus.Capture(null);
            OnUp(spc);
        }

        /// <summary>
        /// Mouse events promoted from a stylus are skipped because the stylus handlers already
        /// processed them. Only the left button starts a gesture.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                return;
            if (e.ChangedButton != MouseButton.Left || e.ButtonState != MouseButtonState.Pressed)
                return;
            Mouse.Capture(this.PagePane);
            Point p = e.GetPosition(this.PagePane);
            // A single-point collection lets the mouse follow the same OnDown path as the stylus.
            StylusPointCollection spc = new StylusPointCollection();
            spc.Add(new StylusPoint(p.X, p.Y));
            OnDown(spc);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
                return;
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            Point p = e.GetPosition(this.PagePane);
            StylusPointCollection spc = new StylusPointCollection();
            spc.Add(new StylusPoint(p.X, p.Y));
            OnDrag(spc);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                return;
            if (e.ChangedButton != MouseButton.Left || e.ButtonState != MouseButtonState.Released)
                return;
            Mouse.Capture(null);
            Point p = e.GetPosition(this.PagePane);
            StylusPointCollection spc = new StylusPointCollection();
            spc.Add(new StylusPoint(p.X, p.Y));
            OnUp(spc);
        }

        /// <summary>
        /// UIElement.StylusPlugIns is protected, so this subclass exposes adding and removing
        /// plug-ins to the view.
        /// </summary>
        private class MyGrid : Grid
        {
            public void AddStylusPlugIns(StylusPlugIn item)
            {
                this.StylusPlugIns.Add(item);
            }
            public void RemoveStylusPlugIns(StylusPlugIn item)
            {
                this.StylusPlugIns.Remove(item);
            }
        }
    }
}
