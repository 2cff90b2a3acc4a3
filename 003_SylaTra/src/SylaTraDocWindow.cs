/*
 * Hosts a document in a window with two views: an edit view, where one page sits on an ink canvas,
 * and a preview view that lists a thumbnail per page. The Document setter moves the nested
 * listener from the old document to the new one and redraws whichever view is current. The
 * listener then drives UpdateEdit, OnPreview and the offset labels as the document changes.
 * isEditMode records the current view and is switched only by OnPreview and OnEdit, which raise an
 * OnPreview or OnEdit notice on a real change. UpdateEdit maps the document's edit mode onto the
 * canvas's editing mode, drawing attributes, cursor and shape type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

using System.ComponentModel;

namespace SylaTra {
    public partial class SylaTraDocWindow : Window, INotifyPropertyChanged {
        /// <summary>
        /// InitializeComponent runs first so the named controls exist. The listener is created once
        /// and reused for every document, which lets the Document setter remove exactly the
        /// instance it added.
        /// </summary>
        public SylaTraDocWindow() {
            InitializeComponent();
            _docListener = new DocumentListener(this);
        }

        // 由文档修改事件派生出来的用户接口状态改变通告
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged carries UI state notices rather than property names: the tag is a name
        /// such as OnPreview or OnCurtainClosed.
        /// </summary>
        private void NotifyPropertyChanged(string tag) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(tag));
        }
        #endregion

        #region Document属性
        // 文件数据
        private DocumentListener _docListener;
        private SylaTraDocument _document;
        public SylaTraDocument Document {
            get { return _document; }
            set {
                // Assigning the current document again returns early, so the listener is not added
                // to it a second time.
                if (_document == value)
                    return;

                // The old document loses the listener before the field changes, so its later
                // changes no longer reach this window.
                if (_document != null)
                    _document.RemoveListener(_docListener);

                _document = value;
                if (_document != null) {
                    _document.AddListener(_docListener);
                    // The current view is redrawn for the new document. In edit view its active
                    // page goes on the canvas and its edit mode is applied; in preview the
                    // thumbnail list is reconciled.
                    if (isEditMode) {
                        // 刷新页面视图
                        this.PageInkCanvas.NotePage = _document.ActivePage;
                        UpdateEdit();
                    }
                    else
                        OnPreview();
                }
                else {
                    // With no document the canvas is emptied. UpdateEdit then only closes the
                    // spotlight and magnifier before returning, and OnPreview removes every
                    // thumbnail.
                    if (isEditMode) {
                        // 刷新页面视图
                        this.PageInkCanvas.NotePage = null;
                        UpdateEdit();
                    }
                    else
                        OnPreview();
                }
            }
        }
        #endregion

        // NotePage字典
        private Dictionary<SylaTraPage, SylaTraPageView> ViewDic = new Dictionary<SylaTraPage, SylaTraPageView>();
        /// <summary>
        /// Starts in edit view. OnPreview sets it false and OnEdit sets it true, and the listener's
        /// handlers read it to decide which view to refresh.
        /// </summary>
        private bool isEditMode = true;
        

        /// <summary>
        /// Reapplies the document's edit mode to the canvas. The spotlight and magnifier are closed
        /// on every call, even without a document, and each raises its Closed notice through
        /// SetToolVisible.
        /// </summary>
        private void UpdateEdit() {
            // 关闭聚光灯
            SetToolVisible(PageToolEnum.Spotlight, false);
            // 关闭万能镜
            SetToolVisible(PageToolEnum.Magnifier, false);
            NotifyPropertyChanged("OnSpotlightClosed");

            // 编辑模式的 编辑区 切换------------------------------------
            if (Document == null)
                return;

            // The offset label pane is visible only in the page-move mode, Mode5.
            if (Document.EditMode != DocEditMode.Mode5)
                OffsetTipPane.Visibility = Visibility.Hidden;
            else
                OffsetTipPane.Visibility = Visibility.Visible;

            // Each case sets the canvas state for one mode. Modes not listed fall to the default,
            // which is also the only case that resets the canvas cursor to the arrow.
            switch (Document.EditMode) {
                case DocEditMode.Mode0:		// 编辑模式： 
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.Select;
                    break;
                case DocEditMode.Mode1:      // 墨迹橡皮模式
                    // Eraser width and height both equal InkEraserSize; the listener rebuilds the
                    // same shape when size or shape changes while this mode is current.
                    double size = Document.InkEraserSize;
                    if (Document.InkEraserShape == InkEraserShapes.Rect)
                        PageInkCanvas.EraserShape = new RectangleStylusShape(size, size);
                    else
                        PageInkCanvas.EraserShape = new EllipseStylusShape(size, size);
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                    break;
                case DocEditMode.Mode4:		// 对象擦除模式
                    // As with the other cursor bitmaps, it is disposed once the cursor is built.
                    System.Drawing.Bitmap bmp = SylaTra.Properties.Resources.cursor_eraser;    // 橡皮擦状光标
                    PageInkCanvas.ObjectEraseCursor = BitmapCursor.CreateBmpCursor(bmp);
                    bmp.Dispose();
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    break;
                case DocEditMode.Mode5:		// 页面偏移
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.MovePage;
                    break;
                case DocEditMode.Mode10: {    // 铅笔模式
                        // Each ink mode builds a fresh DrawingAttributes from that tool's document
                        // settings, then the tool's cursor, and sets the Ink editing mode last.
                        DrawingAttributes da = new DrawingAttributes();
                        da.Color = Document.InkPencilAttri.InkColor;
                        da.FitToCurve = Document.InkPencilAttri.FitToCurve;
                        da.IgnorePressure = Document.InkPencilAttri.IgnorePressure;
                        da.Width = Document.InkPencilAttri.Thickness;
                        da.Height = Document.InkPencilAttri.Thickness;
                        da.StylusTip = StylusTip.Ellipse;
                        da.IsHighlighter = false;
                        PageInkCanvas.PenDA = da;
                        System.Drawing.Bitmap curbmp = SylaTra.Properties.Resources.cursor_pencil;    // 铅笔状光标
                        PageInkCanvas.PenCursor = BitmapCursor.CreateBmpCursor(curbmp);
                        curbmp.Dispose();
                        PageInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    }
                    break;
                case DocEditMode.Mode11: {    // 钢笔模式
                        DrawingAttributes da = new DrawingAttributes();
                        da.Color = Document.InkPenAttri.InkColor;
                        da.FitToCurve = Document.InkPenAttri.FitToCurve;
                        da.IgnorePressure = Document.InkPenAttri.IgnorePressure;
                        da.Width = Document.InkPenAttri.Thickness;
                        da.Height = Document.InkPenAttri.Thickness;
                        da.StylusTip = StylusTip.Ellipse;
                        da.IsHighlighter = false;
                        // Pen nib: the tip ellipse is flattened to a third of its height and then
                        // turned 60 degrees, so a thickness of 3 gives a 3 by 1 ellipse at 60
                        // degrees.
                        Matrix tipTransform = new Matrix(1.0, 0.0, 0.0, 0.333333, 0.0, 0.0);
                        tipTransform.Rotate(60);
                        da.StylusTipTransform = tipTransform;
                        PageInkCanvas.PenDA = da;
                        System.Drawing.Bitmap curbmp = SylaTra.Properties.Resources.cursor_pen;    // 钢笔状光标
                        PageInkCanvas.PenCursor = BitmapCursor.CreateBmpCursor(curbmp);
                        curbmp.Dispose();
                        PageInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    }
                    break;
                case DocEditMode.Mode12: {    // 毛笔模式
                        DrawingAttributes da = new DrawingAttributes();
                        da.Color = Document.InkWritingBrushAttri.InkColor;
                        da.FitToCurve = Document.InkWritingBrushAttri.FitToCurve;
                        da.IgnorePressure = Document.InkWritingBrushAttri.IgnorePressure;
                        da.Width = Document.InkWritingBrushAttri.Thickness;
                        da.Height = Document.InkWritingBrushAttri.Thickness;
                        da.StylusTip = StylusTip.Ellipse;
                        da.IsHighlighter = false;
                        // Brush tip: the width is scaled to two thirds and then turned -30
                        // degrees, so a thickness of 6 gives a 4 by 6 ellipse.
                        Matrix tipTransform = new Matrix(0.666666, 0.0, 0.0, 1.0, 0.0, 0.0);
                        tipTransform.Rotate(-30);
                        da.StylusTipTransform = tipTransform;
                        PageInkCanvas.PenDA = da;
                        System.Drawing.Bitmap curbmp = SylaTra.Properties.Resources.cursor_writingbrush;    // 毛笔状光标
                        PageInkCanvas.PenCursor = BitmapCursor.CreateBmpCursor(curbmp);
                        curbmp.Dispose();
                        PageInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    }
                    break;
                case DocEditMode.Mode13: {    // 荧光笔模式
                        DrawingAttributes da = new DrawingAttributes();
                        da.Color = Document.InkHighlighterAttri.InkColor;
                        da.FitToCurve = Document.InkHighlighterAttri.FitToCurve;
                        da.IgnorePressure = Document.InkHighlighterAttri.IgnorePressure;
                        da.Width = Document.InkHighlighterAttri.Thickness;
                        da.Height = Document.InkHighlighterAttri.Thickness;
                        // A rectangular tip with IsHighlighter set, unlike the round tips of the
                        // other ink modes.
                        da.StylusTip = StylusTip.Rectangle;
                        da.IsHighlighter = true;
                        PageInkCanvas.PenDA = da;
                        System.Drawing.Bitmap curbmp = SylaTra.Properties.Resources.cursor_highlight;    // 荧光笔状光标
                        PageInkCanvas.PenCursor = BitmapCursor.CreateBmpCursor(curbmp);
                        curbmp.Dispose();
                        PageInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    }
                    break;
                case DocEditMode.Mode14:     // 印章模式
                    break;
                case DocEditMode.Mode15:		// 填充模式：
                    // Fill mode reads the fill brush once here; later fill brush changes reach the
                    // canvas through the listener.
                    PageInkCanvas.ShapeFillBrush = Document.ShapeFillBrush;
                    System.Drawing.Bitmap fillbmp = SylaTra.Properties.Resources.cursor_fill; // 填充状光标
                    PageInkCanvas.FillCursor = BitmapCursor.CreateBmpCursor(fillbmp);
                    fillbmp.Dispose();
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.Fill;
                    break;
                case DocEditMode.Mode201:	// 线段：
                    // The shape modes all use CreateShape editing and differ only in the page
                    // object type the canvas is told to create.
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectLine);
                    break;
                case DocEditMode.Mode202:	// 箭头Ⅰ：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectArrow);
                    break;
                case DocEditMode.Mode203:	// 箭头Ⅱ：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectArrow2);
                    break;
                case DocEditMode.Mode210:	// 圆形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectCicle);
                    break;
                case DocEditMode.Mode211:	// 椭圆形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectEllipse);
                    break;
                case DocEditMode.Mode230:    // 三角形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectTriangle);
                    break;
                case DocEditMode.Mode231:    // 直角三角形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectTriangle1);
                    break;
                case DocEditMode.Mode232:    // 等腰直角三角形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectTriangle2);
                    break;
                case DocEditMode.Mode240:    // 正方形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectSquare);
                    break;
                case DocEditMode.Mode241:    // 长方形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectRectangle);
                    break;
                case DocEditMode.Mode242:    // 菱形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectRhombus);
                    break;
                case DocEditMode.Mode243:    // 平行四边形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectParallelogram);
                    break;
                case DocEditMode.Mode244:    // 等腰梯形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectTrapezium1);
                    break;
                case DocEditMode.Mode245:    // 直角梯形：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectTrapezium2);
                    break;
                case DocEditMode.Mode246:    // Z字形Ⅰ：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectZ5B);
                    break;
                case DocEditMode.Mode247:    // Z字形Ⅱ：
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectZ6B);
                    break;
                case DocEditMode.Mode299:    // 多边形
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.CreateShape;
                    PageInkCanvas.ShapeType = typeof(LSPageObjectPolygon);
                    break;
                case DocEditMode.Mode30:		// 图形擦除模式
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.AddText;     // 模式30
                    break;
                case DocEditMode.Mode50:    // 画刷属性
                    // ShapeDA takes the brush colour only from a SolidColorBrush and otherwise
                    // stays black. Brush, thickness and dash pattern are all applied before the
                    // switch to RecognizeShape.
                    Color strokeColor = Colors.Black;
                    if (Document.ShapeStrokeBrush is SolidColorBrush)
                        strokeColor = ((SolidColorBrush)Document.ShapeStrokeBrush).Color;
                    PageInkCanvas.ShapeStroke = Document.ShapeStrokeBrush;
                    PageInkCanvas.ShapeDA.Color = strokeColor;
                    PageInkCanvas.ShapeStrokeThickness = Document.ShapeStrokeThickness;
                    PageInkCanvas.ShapeDA.Width = Document.ShapeStrokeThickness;
                    PageInkCanvas.ShapeDA.Height = Document.ShapeStrokeThickness;
                    PageInkCanvas.ShapeStrokeDashArray = Document.ShapeStrokeDashArray;
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.RecognizeShape;    // 模式50
                    break;
                case DocEditMode.Mode51:   // 文本属性设置模式
                    // Only the text colour is pushed on entry; font, size and style reach the
                    // canvas through the listener when they change.
                    PageInkCanvas.RecognitTextColor = Document.RecognitTextColor;
                    PageInkCanvas.TextDA.Color = Document.RecognitTextColor;
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.RecognizeText;
                    break;
                case DocEditMode.Mode52:   // 透明画布模式
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.FreeDraw;
                    break;
                default:		// 编辑模式： 
                    PageInkCanvas.EditingMode = InkCanvasEditingMode.Select;
                    PageInkCanvas.Cursor = System.Windows.Input.Cursors.Arrow; // 主光标
                    break;
            }   //switch end--------------------------------------
        }

        /// <summary>
        /// Switches to preview and reconciles the thumbnail list with the document's pages in
        /// order, reusing existing items. The OnPreview notice is raised only when leaving edit
        /// view, but the list is reconciled on every call. The canvas page is set to null first.
        /// </summary>
        public void OnPreview() {
            if (isEditMode)
                NotifyPropertyChanged("OnPreview");
            isEditMode = false;

            // Preview窗口处于显示状态
            PreviewBorder.Visibility = Visibility.Visible;

            // 刷新页面视图
            this.PageInkCanvas.NotePage = null;

            // index is the next list position to match; at each step, every item below it shows
            // the page at the same position in the document.
            int index = 0;
            if (_document != null && _document.PageCount > 0) {
                IEnumerator<SylaTraPage> pages = _document.Pages;
                while (pages.MoveNext()) {
                    SylaTraPage page = pages.Current;
                    ListViewItem itemView;
                    // Past the end of the list: a new thumbnail is appended for this page.
                    if (PagesPreview.Items.Count <= index) {
                        itemView = new ListViewItem();
                        itemView.Content = new SylaTraPageView(page, 6);
                        itemView.IsSelected = (page == _document.ActivePage);
                        itemView.Selected += new RoutedEventHandler(PageViewItemSelected);
                        itemView.PreviewMouseUp += new MouseButtonEventHandler(PageViewItemClicked);
                        this.PagesPreview.Items.Add(itemView);
                    }
                    else {
                        int lp;
                        // Searches forward from index for the item already showing this page; lp
                        // ends at Items.Count when there is none.
                        for (lp = index; lp < PagesPreview.Items.Count; lp++) {
                            itemView = (ListViewItem)this.PagesPreview.Items[lp];
                            SylaTraPageView notePageView = (SylaTraPageView)itemView.Content;
                            if (notePageView.NotePage == page)
                                break;
                        }

                        // If the page is found further on, the items in between are removed, which
                        // slides the match down to index; if it is not found, a new item is
                        // inserted at index. With items A,B,C and pages A,D,B, D is inserted at 1,
                        // B matches at 2, and the leftover C is removed after the loop.
                        if (lp != index) {
                            if (lp > index && lp < PagesPreview.Items.Count) {
                                for (int i = lp - 1; i >= index; i--)
                                    this.PagesPreview.Items.RemoveAt(i);
                            }
                            else {
                                itemView = new ListViewItem();
                                itemView.Content = new SylaTraPageView(page, 6);
                                itemView.IsSelected = (page == _document.ActivePage);
                                itemView.Selected += new RoutedEventHandler(PageViewItemSelected);
                                itemView.PreviewMouseUp += new MouseButtonEventHandler(PageViewItemClicked);
                                this.PagesPreview.Items.Insert(index, itemView);
                            }
                        }
                    }

                    // Selection follows the active page on every pass, for reused items as well as
                    // new ones.
                    ListViewItem itemView2 = (ListViewItem)PagesPreview.Items[index];
                    itemView2.IsSelected = (page == _document.ActivePage);
                    index++;
                }
            }

            // 移除多余的视图
            for (int i = this.PagesPreview.Items.Count - 1; i >= index; i--)
                this.PagesPreview.Items.RemoveAt(i);
        }

        /// <summary>
        /// Switches to edit view. The OnEdit notice is raised only when leaving preview; the
        /// thumbnail list is emptied and the active page goes on the canvas. UpdateEdit is not
        /// called here.
        /// </summary>
        public void OnEdit() {
            if (!isEditMode)
                NotifyPropertyChanged("OnEdit");
            isEditMode = true;

            // Preview窗口处于隐藏状态
            PreviewBorder.Visibility = Visibility.Collapsed;

            // 刷新页面视图
            foreach (ListViewItem itemView in this.PagesPreview.Items) {
                // Every item built by OnPreview holds a SylaTraPageView, and each one has its page
                // cleared before the list is emptied.
                SylaTraPageView notePageView = itemView.Content as SylaTraPageView;
                notePageView.NotePage = null;
            }

            // 移除多余的视图
            PagesPreview.Items.Clear();

            // 进入编辑模式时，只显示激活的页
            PageInkCanvas.NotePage = _document != null ? _document.ActivePage : null;
        }

        /// <summary>
        /// Selecting a thumbnail turns the document to that thumbnail's page; _document is used
        /// without a null check.
        /// </summary>
        private void PageViewItemSelected(object sender, RoutedEventArgs e) {
            ListViewItem item = sender as ListViewItem;
            if (item != null) {
                SylaTraPageView view = item.Content as SylaTraPageView;
                if (view != null)
                    _document.TurnToPage(view.NotePage);
            }
        }

        /// <summary>
        /// Attached to PreviewMouseUp, so releasing the mouse on any thumbnail leaves preview for
        /// the edit view, which shows the active page.
        /// </summary>
        private void PageViewItemClicked(object sender, RoutedEventArgs e) {
            OnEdit();
        }
    }
}
