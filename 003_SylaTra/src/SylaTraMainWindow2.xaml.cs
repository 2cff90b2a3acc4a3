using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ColorPicker;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace SylaTra
{
    public partial class SylaTraMainWindow2 : Window
    {
        /// <summary>
        /// Receives the document's callbacks and mirrors them onto the toolbar. Being nested, it
        /// reaches the window's private controls and properties directly. Any page added, removed
        /// or modified clears IsSaved, which is what later makes NewDocument and OpenDocument ask
        /// about saving.
        /// </summary>
        class DocListener : IDocumentListener
        {
            SylaTraMainWindow2 _noteWnd;
            public DocListener(SylaTraMainWindow2 wnd)
            {
                _noteWnd = wnd;
            }

            /// <summary>
            /// Dispatches on the property name as a string; names not listed fall through and are
            /// ignored. oldValue is never read, and newValue is read only to see whether the active
            /// page became null.
            /// </summary>
            public void OnPropertyChanged(SylaTraDocument sender, string name, object oldValue, object newValue)
            {
                switch (name)
                {
                    // A new edit mode rebuilds the property panes from that mode's settings.
                    case "EditMode":
                        _noteWnd.UpdateUI();
                        break;
                    // No active page drops the toolbar to Status 1, which hides the document
                    // window. Otherwise the page type picks the status, so paging from a board
                    // page to a note page switches from Status 2 to 3, together with its radio
                    // button.
                    case "ActivePage":
                        if (newValue == null)
                        {
                            _noteWnd.UndoBtn.IsEnabled = false;
                            _noteWnd.RedoBtn.IsEnabled = false;
                            _noteWnd.Status = 1;
                        }
                        else
                        {
                            _noteWnd.UndoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanUndo;
                            _noteWnd.RedoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanRedo;
                            // Preview (Status 4) stays in preview while pages are turned;
                            // OnUnPreview chooses 2 or 3 later from whichever page is active at
                            // that point.
                            if(_noteWnd.Status != 4)
                            {
                                if(_noteWnd.Document.ActivePage.Type == SylaTraPageType.BoardPage)
                                {
                                    _noteWnd.Status = 2;
                                }
                                else
                                {
                                    _noteWnd.Status = 3;
                                }
                            }
                        }
                        break;
                    case "PageCount":
                        // The preview button is enabled only with at least one page; zero pages
                        // disables it.
                        if (_noteWnd.Document.PageCount > 0)
                        {
                            _noteWnd.PreviewPageBtn.IsEnabled = true;
                        }
                        else
                        {
                            _noteWnd.PreviewPageBtn.IsEnabled = false;
                        }
                        break;
                    case "CanPrev":
                        _noteWnd.PrevPageBtn.IsEnabled = _noteWnd.Document.CanPrev;
                        break;
                    case "CanNext":
                        _noteWnd.NextPageBtn.IsEnabled = _noteWnd.Document.CanNext;
                        break;
                }
            }

            public void OnPageAdded(SylaTraDocument sender, SylaTraPage page)
            {
                _noteWnd.IsSaved = false;
            }

            public void OnPageRemoved(SylaTraDocument sender, SylaTraPage page)
            {
                _noteWnd.IsSaved = false;
            }

            /// <summary>
            /// Any edit can change the active page's undo and redo stacks, so both buttons are read
            /// again here. The name and parameters of the change are not looked at.
            /// </summary>
            public void OnPageModified(SylaTraDocument sender, SylaTraPage page, string name, object param1, object param2)
            {
                _noteWnd.IsSaved = false;
                if (_noteWnd.Document.ActivePage == null)
                {
                    _noteWnd.UndoBtn.IsEnabled = false;
                    _noteWnd.RedoBtn.IsEnabled = false;
                }
                else
                {
                    _noteWnd.UndoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanUndo;
                    _noteWnd.RedoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanRedo;
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and reused, so the instance the Document setter removes
        /// from an old document is the same one it added.
        /// </summary>
        SylaTraMainWindow2.DocListener _docListener;

        SylaTraDocument _doc = null;
        /// <summary>
        /// Swapping documents follows a fixed order: unhook the listener from the old one, give the
        /// new one to the document window, set every navigation and undo button from the new
        /// document's current state (or disable them all for null), hook the listener, then check
        /// the pencil button and rebuild the panes. Status itself is not touched here.
        /// </summary>
        private SylaTraDocument Document
        {
            get
            {
                return _doc;
            }
            set
            {
                // Removing first means the old document can no longer call back into this window
                // once it has been replaced.
                if(_doc != null)
                {
                    _doc.RemoveListener(_docListener);
                }
                _doc = value;
                // DocWindow may still be null while the window is being built; its own setter
                // hands over Document when it is assigned.
                if(DocWindow != null)
                {
                    DocWindow.Document = _doc;
                }
                if(_doc != null)
                {
                    PreviewPageBtn.IsEnabled = _doc.PageCount > 0;
                    PrevPageBtn.IsEnabled = _doc.CanPrev;
                    NextPageBtn.IsEnabled = _doc.CanNext;
                    // Undo and redo need an active page; a document with pages but none active
                    // leaves both disabled.
                    UndoBtn.IsEnabled = _doc.ActivePage != null && _doc.ActivePage.CanUndo;
                    RedoBtn.IsEnabled = _doc.ActivePage != null && _doc.ActivePage.CanRedo;
                    _doc.AddListener(_docListener);
                }
                else
                {
                    PreviewPageBtn.IsEnabled = false;
                    PrevPageBtn.IsEnabled = false;
                    NextPageBtn.IsEnabled = false;
                    UndoBtn.IsEnabled = false;
                    RedoBtn.IsEnabled = false;
                }
                // UpdateUI reads Document.EditMode, so it runs last, after the new document is in
                // place.
                PencilRadioBtn.IsChecked = true;
                UpdateUI();
            }
        }

        /// <summary>
        /// Toolbar sizes per status: the A pair is used by Status 1, by the height in Status 4 and
        /// by the constructor's centring, the B pair by Status 2 and 3. Both pairs hold the same
        /// values, so a status switch changes the size only if they are set apart.
        /// </summary>
        private static int WindowHeiA = 120;
        private static int WindowHeiB = 120;
        private static int WindowWidA = 670;
        private static int WindowWidB = 670;

        private SylaTraDocWindow _docWind;
        /// <summary>
        /// Setting the document window moves the PropertyChanged subscription from the old window
        /// to the new one and hands it the current Document, so the toggle buttons follow tools
        /// that the document window opens or closes itself.
        /// </summary>
        private SylaTraDocWindow DocWindow
        {
            get
            {
                return _docWind;
            }
            set
            {
                if (_docWind != null)
                {
                    _docWind.PropertyChanged -= ListenDocWindow;
                }
                _docWind = value;
                if (_docWind != null)
                {
                    _docWind.PropertyChanged += ListenDocWindow;
                    _docWind.Document = Document;
                }
            }
        }

        /// <summary>
        /// Holds -1 until MainForm_Loaded sets 3. The values used are 1 for the desktop with the
        /// mouse, 2 for a board page, 3 for a note page over a snapshot and 4 for preview; any
        /// other value is stored without effect.
        /// </summary>
        private int _status = -1;
        /// <summary>
        /// The value is stored before the switch. A radio button checked inside a case therefore
        /// raises StatusRadioButton_Checked with Status already equal, so no extra page is added;
        /// and a case 2 or 3 that breaks out early still leaves the new number stored.
        /// </summary>
        private int Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                switch (value)
                {
                    // Desktop mode: the document window is hidden and Owner cleared so the toolbar
                    // stands alone; the property panels collapse and Part1 and Part2 are disabled.
                    case 1:
                        DocWindow.Hide();
                        Owner = null;
                        Show();
                        this.Activate();
                        this.Focus();
                        Application.Current.MainWindow = this;
                        Panel11.Visibility = Visibility.Collapsed;
                        Panel14.Visibility = Visibility.Collapsed;
                        this.Height = WindowHeiA;
                        this.Width = WindowWidA;
                        MouseRadioButton.IsChecked = true;
                        PreviewPageBtn.IsChecked = false;
                        Part1.IsEnabled = false;
                        Part2.IsEnabled = false;
                        break;
                    case 2:
                        // Only a board page may enter Status 2; with no document, no active page
                        // or a note page, nothing is shown or resized.
                        if(!(Document != null && Document.ActivePage != null && Document.ActivePage.Type == SylaTraPageType.BoardPage))
                        {
                            break;
                        }
                        DocWindow.Show();
                        // Owner is set after DocWindow.Show so the toolbar, as an owned window,
                        // stays above the document window.
                        Owner = DocWindow;
                        Show();
                        this.Activate();
                        this.Focus();
                        Application.Current.MainWindow = this;
                        DocWindow.OnEdit();
                        Panel11.Visibility = Visibility.Visible;
                        Panel14.Visibility = Visibility.Visible;
                        this.Height = WindowHeiB;
                        this.Width = WindowWidB;
                        BoardRadioButton.IsChecked = true;
                        PreviewPageBtn.IsChecked = false;
                        // Keeps the toolbar's top no lower than PrimaryScreenHeight - ActualHeight
                        // + 8. For a 1080 high screen and a 120 high toolbar the limit is 968, so
                        // a Top of 1000 becomes 968.
                        if (this.Top > SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8f)
                        {
                            this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8f;
                        }
                        Part1.IsEnabled = true;
                        Part2.IsEnabled = true;
                        break;
                    case 3:
                        // Mirror of the Status 2 guard: only a page that is not a board page may
                        // enter Status 3.
                        if (!(Document != null && Document.ActivePage != null && Document.ActivePage.Type != SylaTraPageType.BoardPage))
                        {
                            break;
                        }
                        DocWindow.Show();
                        Owner = DocWindow;
                        Show();
                        this.Activate();
                        this.Focus();
                        Application.Current.MainWindow = this;
                        DocWindow.OnEdit();
                        Panel11.Visibility = Visibility.Visible;
                        Panel14.Visibility = Visibility.Visible;
                        this.Height = WindowHeiB;
                        this.Width = WindowWidB;
                        ScreenRadioButton.IsChecked = true;
                        PreviewPageBtn.IsChecked = false;
                        if (this.Top > SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8f)
                        {
                            this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8f;
                        }
                        Part1.IsEnabled = true;
                        Part2.IsEnabled = true;
                        break;
                    // Preview: the document window switches to preview before it is shown. Only
                    // the height goes back to the A value; all three status radio buttons are
                    // cleared so none reads as current, and Part1 and Part2 keep their enabled
                    // state.
                    case 4:
                        DocWindow.OnPreview();
                        DocWindow.Show();
                        Owner = DocWindow;
                        Show();
                        this.Activate();
                        this.Focus();
                        Application.Current.MainWindow = this;
                        Panel11.Visibility = Visibility.Collapsed;
                        Panel14.Visibility = Visibility.Collapsed;
                        this.Height = WindowHeiA;
                        PreviewPageBtn.IsChecked = true;
                        MouseRadioButton.IsChecked = false;
                        BoardRadioButton.IsChecked = false;
                        ScreenRadioButton.IsChecked = false;
                        break;
                }
            }
        }

        private bool _isMinimize = false;
        /// <summary>
        /// True hides the toolbar and shows SylaTraFloatWindow at the toolbar's position. The
        /// document window is also hidden unless Status is 1. False does not bring back the
        /// previous document: it starts a new document from a fresh desktop snapshot and enters
        /// Status 3.
        /// </summary>
        public bool IsMinimize
        {
            get
            {
                return _isMinimize;
            }
            set
            {
                _isMinimize = value;
                if (_isMinimize)
                {
                    Hide();
                    if (Status != 1)
                    {
                        DocWindow.Hide();
                    }
                    SylaTraFloatWindow.GetInstance().SetLocation(Left, Top);
                    SylaTraFloatWindow.GetInstance().Show();
                }
                else
                {
                    SylaTraFloatWindow.GetInstance().Hide();
                    Document = new SylaTraDocument();
                    // The toolbar, hidden since it was minimised, and the float window, hidden
                    // just above, are both off screen here, so neither ends up in the new page's
                    // background.
                    ImageSource deskImg = BitmapHelper.ToBitmapSource(BitmapHelper.GetScreenSnapshot());
                    SylaTraPage page = new SylaTraPage();
                    page.SetToNotePage(deskImg);
                    Document.InsertPage(0, page);
                    // As in MainForm_Loaded and AddPageAndNext, NextPage follows the insert to
                    // step onto the new page before Status 3 checks its type.
                    Document.NextPage();
                    Status = 3;
                    if (Status != 1)
                    {
                        DocWindow.Show();
                        Owner = DocWindow;
                    }
                    Show();
                    this.Activate();
                    this.Focus();
                    Application.Current.MainWindow = this;
                }
            }
        }

        /// <summary>
        /// Single instance behind GetInstance, with a private constructor. The first call creates
        /// the window, so it has to come from the UI thread, as WPF windows must.
        /// </summary>
        private static SylaTraMainWindow2 mainWindow = null;
        public static SylaTraMainWindow2 GetInstance()
        {
            if (mainWindow == null)
            {
                mainWindow = new SylaTraMainWindow2();
            }
            return mainWindow;
        }

        /// <summary>
        /// Dialog filters in the WinForms "label|patterns" form; each holds a typed pair and an
        /// all-files pair, and a new dialog in SelectFile starts on the first pair.
        /// </summary>
        private string ImgFileFilter = "图像文件(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|所以文件 (*.*)|*.*";
        private string AudioFileFilter = "音频文件(*.MP3;*.WMA)|*.MP3;*.WMA|所以文件 (*.*)|*.*";
        private string VideoFileFilter = "视频文件(*.AVI;*.WMV;*.MP4;*.RMVB)|*.AVI;*.WMV;*.MP4;*.RMVB|所以文件 (*.*)|*.*";
        private string FlashFileFilter = "Flash文件(*.SWF)|*.SWF;|所以文件 (*.*)|*.*";
        /// <summary>
        /// Made on first use in SelectFile and then kept, so the folder the user last browsed stays
        /// current between picks.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog SelectFileDlg;

        /// <summary>
        /// The listener exists before DocWindow and the controls, because the Document setter uses
        /// it. Document stays null here; MainForm_Loaded supplies the first one.
        /// </summary>
        private SylaTraMainWindow2()
        {
            _docListener = new SylaTraMainWindow2.DocListener(this);
            DocWindow = new SylaTraDocWindow();
            InitializeComponent();

            DocWindow.Title = App.APP_TITLE;
            this.Title = App.APP_TITLE;

            System.Windows.Rect rect = SystemParameters.WorkArea;
            // Centres the toolbar across the work area and sets its top 13 below the work area's
            // bottom minus the height. For a 1920 by 1040 work area: Left = (1920 - 670) / 2 =
            // 625, Top = 1040 - 120 + 13 = 933.
            this.Left = (rect.Width - WindowWidA) / 2f;
            System.Windows.Rect rect2 = SystemParameters.WorkArea;
            this.Top = rect2.Height - WindowHeiA + 13f;

            // Stored as doubles so LineThicknessCB_SelectionChanged can unbox SelectedItem
            // straight to double and UpdateUI can select by the document's thickness value.
            var penSizes = new double[] { 1, 2, 4, 8, 12 };
            LineThicknessCB.ItemsSource = penSizes;

            // Dash patterns for StrokeDashArray in units of stroke thickness: {1,0} has no gaps
            // and draws solid, followed by dots, dashes, dash-dot and dash-dot-dot.
            // LineStyleCB_SelectionChanged stores the chosen instance itself into the document,
            // which is what UpdateUI later selects again.
            DoubleCollection[] strokeDashes = new DoubleCollection[]
                {
                    new DoubleCollection(new double[] { 1, 0 }),
                    new DoubleCollection(new double[] { 1, 1 }),
                    new DoubleCollection(new double[] { 4, 4 }),
                    new DoubleCollection(new double[] { 4, 2, 1, 2 }),
                    new DoubleCollection(new double[] { 4, 2, 1, 2, 1, 2  }),
                };
            LineStyleCB.ItemsSource = strokeDashes;

            // Each size is wrapped in FontSizeListItem, whose Value() TextSizeCB_SelectionChanged
            // reads back.
            var textSizes = new int[] { 10, 12, 14, 16, 18, 20, 24, 28, 32, 40, 48, 56, 72, 88, 100 };
            foreach (var textSize in textSizes)
                TextSizeCB.Items.Add(new FontSizeListItem(textSize));

            this.InitializeFontFamilyList();

            // Any selection handler these raise returns at once, since Document is still null.
            this.TextSizeCB.SelectedIndex = 0;
            this.TextFontCB.SelectedIndex = 0;
        }

        /// <summary>
        /// Copies the system font families into an array, sorts it and fills TextFontCB. Array.Sort
        /// relies on FontFamilyListItem's own comparison, so that comparison decides the list order
        /// and which family sits at index 0.
        /// </summary>
        private void InitializeFontFamilyList()
        {
            var fonts = Fonts.SystemFontFamilies;

            var ffListItems = new FontFamilyListItem[fonts.Count];
            var i = 0;
            foreach (var font in fonts)
                ffListItems[i++] = new FontFamilyListItem(font);

            Array.Sort(ffListItems);

            foreach (var item in ffListItems)
                this.TextFontCB.Items.Add(item);
        }

        /// <summary>
        /// Keeps the toolbar toggles in step with the document window, which raises names such as
        /// OnSpotlightOpened and OnSpotlightClosed; each pair checks or clears the matching button.
        /// Names not listed are ignored.
        /// </summary>
        private void ListenDocWindow(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "OnEdit":
                    PreviewPageBtn.IsChecked = false;
                    break;
                case "OnPreview":
                    PreviewPageBtn.IsChecked = true;
                    break;
                case "OnSpotlightOpened":
                    RBtnSpotlight.IsChecked = true;
                    break;
                case "OnSpotlightClosed":
                    RBtnSpotlight.IsChecked = false;
                    break;
                case "OnCurtainOpened":
                    RBtnCover.IsChecked = true;
                    break;
                case "OnCurtainClosed":
                    RBtnCover.IsChecked = false;
                    break;
                case "OnMagnifierOpened":
                    RBtnMagnifier.IsChecked = true;
                    break;
                case "OnMagnifierClosed":
                    RBtnMagnifier.IsChecked = false;
                    break;
                case "OnTimerOpened":
                    RBtnTimer.IsChecked = true;
                    break;
                case "OnTimerClosed":
                    RBtnTimer.IsChecked = false;
                    break;
                case "OnRuler180Opened":
                    RBtnRuler180.IsChecked = true;
                    break;
                case "OnRuler180Closed":
                    RBtnRuler180.IsChecked = false;
                    break;
                case "OnRuler30Opened":
                    RBtnRuler30.IsChecked = true;
                    break;
                case "OnRuler30Closed":
                    RBtnRuler30.IsChecked = false;
                    break;
                case "OnRuler45Opened":
                    RBtnRuler45.IsChecked = true;
                    break;
                case "OnRuler45Closed":
                    RBtnRuler45.IsChecked = false;
                    break;
                case "OnRulerAngleOpened":
                    RBtnLiangJiaoQi.IsChecked = true;
                    break;
                case "OnRulerAngleClosed":
                    RBtnLiangJiaoQi.IsChecked = false;
                    break;
                case "OnRulerCompassOpened":
                    RBtnYuanGui.IsChecked = true;
                    break;
                case "OnRulerCompassClosed":
                    RBtnYuanGui.IsChecked = false;
                    break;
            }
        }

        /// <summary>
        /// Inserts a page of the given kind at index and steps onto it. Callers pass
        /// IndexOfActivePage() + 1 to put it right after the current page. Page kinds other than
        /// board and note add nothing, and param is not read.
        /// </summary>
        private void AddPageAndNext(SylaTraPageType type, int index, object param)
        {
            if(Document == null)
            {
                return;
            }
            // An index past the end becomes an append: with 3 pages, index 7 turns into 3. Lower
            // values are passed on as they are.
            if (index > Document.PageCount)
                index = Document.PageCount;
            SylaTraPage page;
            switch (type)
            {
                // A board page needs no screen capture, so the windows stay as they are.
                case SylaTraPageType.BoardPage:
                    page = new SylaTraPage();
                    page.SetToBoardPage();
                    Document.InsertPage(index, page);
                    Document.NextPage();
                    break;
                case SylaTraPageType.NotePage:
                    // The toolbar and the document window are hidden while the desktop is
                    // captured, so that neither appears on the new page, then come back as they
                    // were.
                    bool docShown = DocWindow.IsVisible;
                    Hide();
                    DocWindow.Hide();
                    // The snapshot becomes the background that SetToNotePage gives the new note
                    // page.
                    ImageSource deskImg = BitmapHelper.ToBitmapSource(BitmapHelper.GetScreenSnapshot());
                    page = new SylaTraPage();
                    page.SetToNotePage(deskImg);
                    Document.InsertPage(index, page);
                    Document.NextPage();
                    if (docShown)
                    {
                        DocWindow.Show();
                    }
                    Show();
                    break;
            }
        }

        /// <summary>
        /// Loads the current edit mode's settings into the property panes. Colour goes to the
        /// picker, its alpha to SliderPenAlpha, and RectAlpha1 gets a left-to-right ramp from the
        /// opaque colour to fully transparent as the slider's backdrop: for red at alpha 128 the
        /// ramp runs from opaque red to transparent red and the slider sits at 128. A null document
        /// disables both panels and changes nothing else.
        /// </summary>
        private void UpdateUI()
        {
            if(Document == null)
            {
                Panel11.IsEnabled = false;
                Panel14.IsEnabled = false;
                return;
            }
            Panel11.IsEnabled = true;
            Panel14.IsEnabled = true;
            switch (Document.EditMode)
            {
                // Modes 10 to 13 share one layout and differ only in which ink attribute set they
                // read: pencil, pen, writing brush or highlighter. Pane 4 shows the width and pane
                // 5 the fit-to-curve and pressure boxes.
                case DocEditMode.Mode10:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = Document.InkPencilAttri.InkColor;
                    var pencilColor = Document.InkPencilAttri.InkColor;
                    LinearGradientBrush pencilGradient = new LinearGradientBrush();
                    pencilGradient.StartPoint = new Point(0, 0.5);
                    pencilGradient.EndPoint = new Point(1, 0.5);
                    pencilGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(pencilColor, 255), 0.0));
                    pencilGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(pencilColor, 0), 1));
                    RectAlpha1.Fill = pencilGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = Document.InkPencilAttri.InkColor.A;
                    PropertyPane4.Visibility = Visibility.Visible;
                    PropertyPane4.IsEnabled = true;
                    SliderPenWidth.Value = Document.InkPencilAttri.Thickness;
                    PropertyPane5.Visibility = Visibility.Visible;
                    PropertyPane5.IsEnabled = true;
                    CheckBoxFitToCurve.IsChecked = Document.InkPencilAttri.FitToCurve;
                    // The pressure box is the inverse of IgnorePressure, matching the
                    // CheckBoxPressure handlers.
                    CheckBoxPressure.IsChecked = !Document.InkPencilAttri.IgnorePressure;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                case DocEditMode.Mode11:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = Document.InkPenAttri.InkColor;
                    var penColor = Document.InkPenAttri.InkColor;
                    LinearGradientBrush penGradient = new LinearGradientBrush();
                    penGradient.StartPoint = new Point(0, 0.5);
                    penGradient.EndPoint = new Point(1, 0.5);
                    penGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(penColor, 255), 0.0));
                    penGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(penColor, 0), 1));
                    RectAlpha1.Fill = penGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = Document.InkPenAttri.InkColor.A;
                    PropertyPane4.Visibility = Visibility.Visible;
                    PropertyPane4.IsEnabled = true;
                    SliderPenWidth.Value = Document.InkPenAttri.Thickness;
                    PropertyPane5.Visibility = Visibility.Visible;
                    PropertyPane5.IsEnabled = true;
                    CheckBoxFitToCurve.IsChecked = Document.InkPenAttri.FitToCurve;
                    CheckBoxPressure.IsChecked = !Document.InkPenAttri.IgnorePressure;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                case DocEditMode.Mode12:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = Document.InkWritingBrushAttri.InkColor;
                    var writingBrushColor = Document.InkWritingBrushAttri.InkColor;
                    LinearGradientBrush writingBrushGradient = new LinearGradientBrush();
                    writingBrushGradient.StartPoint = new Point(0, 0.5);
                    writingBrushGradient.EndPoint = new Point(1, 0.5);
                    writingBrushGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(writingBrushColor, 255), 0.0));
                    writingBrushGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(writingBrushColor, 0), 1));
                    RectAlpha1.Fill = writingBrushGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = Document.InkWritingBrushAttri.InkColor.A;
                    PropertyPane4.Visibility = Visibility.Visible;
                    PropertyPane4.IsEnabled = true;
                    SliderPenWidth.Value = Document.InkWritingBrushAttri.Thickness;
                    PropertyPane5.Visibility = Visibility.Visible;
                    PropertyPane5.IsEnabled = true;
                    CheckBoxFitToCurve.IsChecked = Document.InkWritingBrushAttri.FitToCurve;
                    CheckBoxPressure.IsChecked = !Document.InkWritingBrushAttri.IgnorePressure;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                case DocEditMode.Mode13:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = Document.InkHighlighterAttri.InkColor;
                    var highlighterColor = Document.InkHighlighterAttri.InkColor;
                    LinearGradientBrush highlighterGradient = new LinearGradientBrush();
                    highlighterGradient.StartPoint = new Point(0, 0.5);
                    highlighterGradient.EndPoint = new Point(1, 0.5);
                    highlighterGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(highlighterColor, 255), 0.0));
                    highlighterGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(highlighterColor, 0), 1));
                    RectAlpha1.Fill = highlighterGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = Document.InkHighlighterAttri.InkColor.A;
                    PropertyPane4.Visibility = Visibility.Visible;
                    PropertyPane4.IsEnabled = true;
                    SliderPenWidth.Value = Document.InkHighlighterAttri.Thickness;
                    PropertyPane5.Visibility = Visibility.Visible;
                    PropertyPane5.IsEnabled = true;
                    CheckBoxFitToCurve.IsChecked = Document.InkHighlighterAttri.FitToCurve;
                    CheckBoxPressure.IsChecked = !Document.InkHighlighterAttri.IgnorePressure;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                // Fill mode: only a SolidColorBrush can be shown. Its RGB goes to the picker with
                // A forced to 255 and its alpha to the slider; any other brush, or none, shows
                // black at alpha 0. The width, curve and line panes are hidden.
                case DocEditMode.Mode15:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    Color fillColor = Colors.Black;
                    byte fillAlpha = 0;
                    if (Document.ShapeFillBrush != null && Document.ShapeFillBrush is SolidColorBrush)
                    {
                        SolidColorBrush fillBrush = (SolidColorBrush)Document.ShapeFillBrush;
                        fillColor = new Color() { R = fillBrush.Color.R, G = fillBrush.Color.G, B = fillBrush.Color.B, A = 255 };
                        fillAlpha = fillBrush.Color.A;
                    }
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = fillColor;
                    LinearGradientBrush fillGradient = new LinearGradientBrush();
                    fillGradient.StartPoint = new Point(0, 0.5);
                    fillGradient.EndPoint = new Point(1, 0.5);
                    fillGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(fillColor, 255), 0.0));
                    fillGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(fillColor, 0), 1));
                    RectAlpha1.Fill = fillGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = fillAlpha;
                    PropertyPane4.Visibility = Visibility.Hidden;
                    PropertyPane5.Visibility = Visibility.Hidden;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                // Text mode loads the fill colour the same way as mode 15 but hides the colour and
                // alpha panes, so no property pane is visible in it.
                case DocEditMode.Mode30:
                    PenColorPane.Visibility = Visibility.Hidden;
                    PenColorPane.IsEnabled = true;
                    var textFillColor = Colors.Black;
                    byte textFillAlpha = 0;
                    if (Document.ShapeFillBrush != null && Document.ShapeFillBrush is SolidColorBrush)
                    {
                        SolidColorBrush fillBrush = (SolidColorBrush)Document.ShapeFillBrush;
                        textFillColor = new Color() { R = fillBrush.Color.R, G = fillBrush.Color.G, B = fillBrush.Color.B, A = 255 };
                        textFillAlpha = fillBrush.Color.A;
                    }
                    PenColorPicker.Visibility = Visibility.Hidden;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = textFillColor;
                    LinearGradientBrush textFillGradient = new LinearGradientBrush();
                    textFillGradient.StartPoint = new Point(0, 0.5);
                    textFillGradient.EndPoint = new Point(1, 0.5);
                    textFillGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(textFillColor, 255), 0.0));
                    textFillGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(textFillColor, 0), 1));
                    RectAlpha1.Fill = textFillGradient;
                    PropertyPane3.Visibility = Visibility.Hidden;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = textFillAlpha;
                    PropertyPane4.Visibility = Visibility.Hidden;
                    PropertyPane5.Visibility = Visibility.Hidden;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                // Shape-recognition stroke: like mode 15 but read from ShapeStrokeBrush, and a
                // missing brush shows alpha 255 rather than 0. Pane 6 shows line thickness and
                // dash style; a null dash array selects the first, solid entry.
                case DocEditMode.Mode50:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;
                    Color strokeColor = Colors.Black;
                    byte strokeAlpha = 255;
                    if (Document.ShapeStrokeBrush != null && Document.ShapeStrokeBrush is SolidColorBrush)
                    {
                        SolidColorBrush strokeBrush = (SolidColorBrush)Document.ShapeStrokeBrush;
                        strokeColor = new Color() { R = strokeBrush.Color.R, G = strokeBrush.Color.G, B = strokeBrush.Color.B, A = 255 };
                        strokeAlpha = strokeBrush.Color.A;
                    }
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = strokeColor;
                    LinearGradientBrush strokeGradient = new LinearGradientBrush();
                    strokeGradient.StartPoint = new Point(0, 0.5);
                    strokeGradient.EndPoint = new Point(1, 0.5);
                    strokeGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(strokeColor, 255), 0.0));
                    strokeGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(strokeColor, 0), 1));
                    RectAlpha1.Fill = strokeGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = strokeAlpha;
                    PropertyPane4.Visibility = Visibility.Hidden;
                    PropertyPane5.Visibility = Visibility.Hidden;
                    PropertyPane6.Visibility = Visibility.Visible;
                    LineThicknessCB.SelectedItem = Document.ShapeStrokeThickness;
                    if (Document.ShapeStrokeDashArray == null)
                    {
                        LineStyleCB.SelectedIndex = 0;
                    }
                    else
                    {
                        LineStyleCB.SelectedItem = Document.ShapeStrokeDashArray;
                    }
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;
                // Recognised text: colour and alpha come from RecognitTextColor, and pane 7 shows
                // bold, italic, underline, size and font. Size and font are set as text so they
                // match the combo items' display text.
                case DocEditMode.Mode51:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = true;

                    var textColor = Document.RecognitTextColor;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = true;
                    PenColorPicker.SelectedColor = textColor;
                    LinearGradientBrush textGradient = new LinearGradientBrush();
                    textGradient.StartPoint = new Point(0, 0.5);
                    textGradient.EndPoint = new Point(1, 0.5);
                    textGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(textColor, 255), 0.0));
                    textGradient.GradientStops.Add(new GradientStop(GetColorOfNewA(textColor, 0), 1));
                    RectAlpha1.Fill = textGradient;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = true;
                    SliderPenAlpha.Value = textColor.A;
                    PropertyPane4.Visibility = Visibility.Hidden;
                    PropertyPane5.Visibility = Visibility.Hidden;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Visible;
                    TextBoldTBtn.IsChecked = Document.RecognitTextBold;
                    TextItalicTBtn.IsChecked = Document.RecognitTextItalic;
                    TextUdLnTBtn.IsChecked = Document.RecognitTextUnderline;
                    TextSizeCB.Text = "" + Document.RecognitTextSize;
                    TextFontCB.Text = new FontFamilyListItem(Document.RecognitTextFont).ToString();
                    break;
                // Every other mode, including the eraser, edit, move and shape-drawing modes set
                // by OperationBtnChecked, keeps the panes visible but disabled and shows black,
                // alpha 0 and width 1.
                default:
                    PenColorPane.Visibility = Visibility.Visible;
                    PenColorPane.IsEnabled = false;
                    PenColorPicker.Visibility = Visibility.Visible;
                    PenColorPicker.IsEnabled = false;
                    PenColorPicker.SelectedColor = Colors.Black;
                    LinearGradientBrush lr = new LinearGradientBrush();
                    lr.StartPoint = new Point(0, 0.5);
                    lr.EndPoint = new Point(1, 0.5);
                    lr.GradientStops.Add(new GradientStop(GetColorOfNewA(Colors.Black, 255), 0.0));
                    lr.GradientStops.Add(new GradientStop(GetColorOfNewA(Colors.Black, 0), 1));
                    RectAlpha1.Fill = lr;
                    PropertyPane3.Visibility = Visibility.Visible;
                    PropertyPane3.IsEnabled = false;
                    SliderPenAlpha.Value = 0;
                    PropertyPane4.Visibility = Visibility.Visible;
                    PropertyPane4.IsEnabled = false;
                    SliderPenWidth.Value = 1;
                    PropertyPane5.Visibility = Visibility.Visible;
                    PropertyPane5.IsEnabled = false;
                    PropertyPane6.Visibility = Visibility.Hidden;
                    PropertyPane7.Visibility = Visibility.Hidden;
                    break;

            }
        }

        /// <summary>
        /// On first load, creates a document whose single page is a note page over a desktop
        /// snapshot. The document must exist before Status = 3, because that case checks that the
        /// active page is not a board page.
        /// </summary>
        private void MainForm_Loaded(object sender, RoutedEventArgs e)
        {
            if(Document == null)
            {
                Document = new SylaTraDocument();
                ImageSource deskImg = BitmapHelper.ToBitmapSource(BitmapHelper.GetScreenSnapshot());
                SylaTraPage page = new SylaTraPage();
                page.SetToNotePage(deskImg);
                Document.InsertPage(0, page);
                Document.NextPage();
            }
            Status = 3;
            PencilRadioBtn.IsChecked = true;
            PreviewPageBtn.IsEnabled = Document != null && Document.PageCount > 0;
        }

        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        /// <summary>
        /// Closing the toolbar shuts down the whole application, document and float windows
        /// included.
        /// </summary>
        private void MainForm_Closed(object sender, EventArgs e)
        {
            App.Current.Shutdown();
        }

        /// <summary>
        /// The listed thickness is written only in shape-recognition mode (Mode50), the only mode
        /// whose pane shows it; UpdateUI's own selection in that mode writes the same value back.
        /// </summary>
        private void LineThicknessCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Document != null && Document.EditMode == DocEditMode.Mode50)
            {
                Document.ShapeStrokeThickness = (double)LineThicknessCB.SelectedItem;
            }
        }

        /// <summary>
        /// Same rule for the dash pattern: the DoubleCollection instance from the list is stored as
        /// it is.
        /// </summary>
        private void LineStyleCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Document != null && Document.EditMode == DocEditMode.Mode50)
            {
                Document.ShapeStrokeDashArray = (DoubleCollection)LineStyleCB.SelectedItem;
            }
        }

        /// <summary>
        /// Attribute sets are replaced, not changed in place: CreateWithNewThickness returns a copy
        /// with the new width, and assigning it back gives the document a new value to notice.
        /// Fill, shape and text modes have no width, so the slider is ignored in them.
        /// </summary>
        private void SliderPenWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Document == null)
            {
                return;
            }
            var thickness = SliderPenWidth.Value;
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewThickness(thickness);
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewThickness(thickness);
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewThickness(thickness);
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewThickness(thickness);
                    break;
            }
        }

        /// <summary>
        /// Applies the slider as the alpha of the current mode's colour; the cast truncates, so
        /// 127.9 becomes 127. Fill and stroke keep the RGB of a solid brush or start from black
        /// when the brush is missing or not solid, and in both cases a new brush is made.
        /// </summary>
        private void SliderPenAlpha_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Document == null)
            {
                return;
            }
            var alpha = (byte)SliderPenAlpha.Value;
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(Document.InkPencilAttri.InkColor, alpha));
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(Document.InkPenAttri.InkColor, alpha));
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(Document.InkWritingBrushAttri.InkColor, alpha));
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(Document.InkHighlighterAttri.InkColor, alpha));
                    break;
                case DocEditMode.Mode15:
                    SolidColorBrush fillBrush = (Document.ShapeFillBrush as SolidColorBrush);
                    if (fillBrush != null)
                    {
                        Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(fillBrush.Color, alpha));
                    }
                    else
                    {
                        Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(Colors.Black, alpha));
                    }
                    break;
                case DocEditMode.Mode50:
                    SolidColorBrush strokeBrush = (Document.ShapeStrokeBrush as SolidColorBrush);
                    if (strokeBrush != null)
                    {
                        Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(strokeBrush.Color, alpha));
                    }
                    else
                    {
                        Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(Colors.Black, alpha));
                    }
                    break;
                case DocEditMode.Mode51:
                    Document.RecognitTextColor = GetColorOfNewA(Document.RecognitTextColor, alpha);
                    break;
            }
        }

        /// <summary>
        /// Returns col with its alpha swapped: red (255, 0, 0) with a = 64 gives A 64, R 255, G 0,
        /// B 0.
        /// </summary>
        private System.Windows.Media.Color GetColorOfNewA(System.Windows.Media.Color col, byte a)
        {
            return new Color() { R = col.R, G = col.G, B = col.B, A = a };
        }

        /// <summary>
        /// Checked stores FitToCurve true for the current ink mode and the Unchecked handler below
        /// stores false; other modes ignore the box.
        /// </summary>
        private void CheckBoxFitToCurve_Checked(object sender, RoutedEventArgs e)
        {
            if (Document == null)
            {
                return;
            }
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewFitToCurve(true);
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewFitToCurve(true);
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewFitToCurve(true);
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewFitToCurve(true);
                    break;
            }
        }

        /// <summary>
        /// A checked pressure box means pressure counts, so IgnorePressure becomes false;
        /// unchecking sets it true.
        /// </summary>
        private void CheckBoxPressure_Checked(object sender, RoutedEventArgs e)
        {
            if (Document == null)
            {
                return;
            }
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewIgnorePressure(false);
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewIgnorePressure(false);
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewIgnorePressure(false);
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewIgnorePressure(false);
                    break;
            }
        }

        private void CheckBoxFitToCurve_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Document == null)
            {
                return;
            }
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewFitToCurve(false);
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewFitToCurve(false);
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewFitToCurve(false);
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewFitToCurve(false);
                    break;
            }
        }

        private void CheckBoxPressure_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Document == null)
            {
                return;
            }
            switch (Document.EditMode)
            {
                case DocEditMode.Mode10:
                    Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewIgnorePressure(true);
                    break;
                case DocEditMode.Mode11:
                    Document.InkPenAttri = Document.InkPenAttri.CreateWithNewIgnorePressure(true);
                    break;
                case DocEditMode.Mode12:
                    Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewIgnorePressure(true);
                    break;
                case DocEditMode.Mode13:
                    Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewIgnorePressure(true);
                    break;
            }
        }

        /// <summary>
        /// Shared by the three status radio buttons; it reads which one is checked rather than the
        /// sender. Moving to the screen or board status first inserts a fresh note or board page
        /// after the current one, then sets Status. The inequality checks, together with the setter
        /// storing Status first, stop the setter's own radio assignments from adding another page.
        /// </summary>
        private void StatusRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if(MouseRadioButton.IsChecked == true)
            {
                if (Status != 1)
                {
                    Status = 1;
                }
            }else if(ScreenRadioButton.IsChecked == true)
            {
                if (Status != 3)
                {
                    if (Document == null)
                    {
                        Document = new SylaTraDocument();
                    }
                    // AddPageAndNext hides both windows while it takes the desktop snapshot for
                    // the note page.
                    AddPageAndNext(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
                    Status = 3;
                }
            }else if(BoardRadioButton.IsChecked == true)
            {
                if (Status != 2)
                {
                    if (Document == null)
                    {
                        Document = new SylaTraDocument();
                    }
                    AddPageAndNext(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
                    Status = 2;
                }
            }
            // Marked handled so the routed Checked event goes no further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// PrevOperationRadioBtn is the last tool button handled below; BeforeRubberOperation is
        /// the tool that was current when the eraser was picked, which MenuItemDeleteAll_Click
        /// checks again after clearing the page.
        /// </summary>
        object PrevOperationRadioBtn = null;
        object BeforeRubberOperation = null;
        /// <summary>
        /// Shared Checked handler of the tool buttons; each button maps to one DocEditMode. When
        /// the document reports the EditMode change, DocListener rebuilds the panes through
        /// UpdateUI.
        /// </summary>
        private void OperationBtnChecked(object sender, RoutedEventArgs e)
        {
            if (Document == null)
            {
                return;
            }
            if (sender == EditBtn)
            {
                Document.EditMode = DocEditMode.Mode0;
            }else if(sender == RubberBtn)
            {
                // The eraser button reapplies whichever entry is ticked in its menu: small,
                // medium, large or object eraser. With none ticked, EditMode is left unchanged.
                if (MenuItemSRubber.IsChecked)
                {
                    MenuItemSRubber_Click(sender, null);
                }else if (MenuItemMRubber.IsChecked)
                {
                    MenuItemMRubber_Click(sender, null);
                }else if (MenuItemLRubber.IsChecked)
                {
                    MenuItemLRubber_Click(sender, null);
                }
                else if (MenuItemORubber.IsChecked)
                {
                    MenuItemORubber_Click(sender, null);
                }
                e.Handled = true;
                // PrevOperationRadioBtn still holds the tool from before the eraser, because it is
                // overwritten only at the end of the method.
                BeforeRubberOperation = PrevOperationRadioBtn;
            }
            else if (sender == MoveAllBtn)
            {
                Document.EditMode = DocEditMode.Mode5;
            }
            else if (sender == PencilRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode10;
            }
            else if (sender == PenRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode11;
            }
            else if (sender == WritingBrushBtn)
            {
                Document.EditMode = DocEditMode.Mode12;
            }
            else if (sender == HighlighterRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode13;
            }
            else if (sender == FillRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode15;
            }
            else if (sender == TextRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode30;
            }
            else if (sender == TextShiBieRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode51;
            }
            else if (sender == ShapeShiBieRadioBtn)
            {
                Document.EditMode = DocEditMode.Mode50;
            }
            else if (sender == BtnShapeLine)
            {
                Document.EditMode = DocEditMode.Mode201;
            }
            else if (sender == BtnShapeArrow)
            {
                Document.EditMode = DocEditMode.Mode202;
            }
            else if (sender == BtnShapeArrow2)
            {
                Document.EditMode = DocEditMode.Mode203;
            }
            else if (sender == BtnShapeCircle)
            {
                Document.EditMode = DocEditMode.Mode210;
            }
            else if (sender == BtnShapeEllipse)
            {
                Document.EditMode = DocEditMode.Mode211;
            }
            else if (sender == BtnShapeTriangle)
            {
                Document.EditMode = DocEditMode.Mode230;
            }
            else if (sender == BtnShapeTriangle1)
            {
                Document.EditMode = DocEditMode.Mode231;
            }
            else if (sender == BtnShapeTriangle2)
            {
                Document.EditMode = DocEditMode.Mode232;
            }
            else if (sender == BtnShapeSquare)
            {
                Document.EditMode = DocEditMode.Mode240;
            }
            else if (sender == BtnShapeRectangle)
            {
                Document.EditMode = DocEditMode.Mode241;
            }
            else if (sender == BtnShapeRhombus)
            {
                Document.EditMode = DocEditMode.Mode242;
            }
            else if (sender == BtnShapeParallelogram)
            {
                Document.EditMode = DocEditMode.Mode243;
            }
            else if (sender == BtnShapeTrapezium1)
            {
                Document.EditMode = DocEditMode.Mode244;
            }
            else if (sender == BtnShapeTrapezium2)
            {
                Document.EditMode = DocEditMode.Mode245;
            }
            else if (sender == BtnShapeZ5B)
            {
                Document.EditMode = DocEditMode.Mode246;
            }
            else if (sender == BtnShapeZ6B)
            {
                Document.EditMode = DocEditMode.Mode247;
            }
            else if (sender == BtnShapePolygon)
            {
                Document.EditMode = DocEditMode.Mode299;
            }
            // Recorded for every sender, the eraser included; a null document has already returned
            // before this point.
            PrevOperationRadioBtn = sender;
        }

        /// <summary>
        /// Palette buttons carry their colour as a SolidColorBrush background. Its RGB replaces
        /// that of the current mode while the mode's alpha is kept; fill and stroke fall back to
        /// alpha 255 when their brush is not solid. The picker and the alpha ramp update even with
        /// no document.
        /// </summary>
        private void ColBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var br = btn.Background as SolidColorBrush;
                if (br != null)
                {
                    PenColorPicker.SelectedColor = br.Color;

                    if (Document != null)
                    {
                        var color = br.Color;
                        switch (Document.EditMode)
                        {
                            case DocEditMode.Mode10:
                                Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPencilAttri.InkColor.A));
                                break;
                            case DocEditMode.Mode11:
                                Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPenAttri.InkColor.A));
                                break;
                            case DocEditMode.Mode12:
                                Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkWritingBrushAttri.InkColor.A));
                                break;
                            case DocEditMode.Mode13:
                                Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkHighlighterAttri.InkColor.A));
                                break;
                            case DocEditMode.Mode15:
                                byte fillAlpha = 255;
                                if (Document.ShapeFillBrush is SolidColorBrush)
                                {
                                    fillAlpha = ((SolidColorBrush)Document.ShapeFillBrush).Color.A;
                                }
                                Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(color, fillAlpha));
                                break;
                            case DocEditMode.Mode50:
                                byte strokeAlpha = 255;
                                if (Document.ShapeStrokeBrush is SolidColorBrush)
                                {
                                    strokeAlpha = ((SolidColorBrush)Document.ShapeStrokeBrush).Color.A;
                                }
                                Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(color, strokeAlpha));
                                break;
                            case DocEditMode.Mode51:
                                Document.RecognitTextColor = GetColorOfNewA(color, Document.RecognitTextColor.A);
                                break;
                        }
                    }

                    LinearGradientBrush lr = new LinearGradientBrush();
                    lr.StartPoint = new Point(0, 0.5);
                    lr.EndPoint = new Point(1, 0.5);
                    lr.GradientStops.Add(new GradientStop(GetColorOfNewA(br.Color, 255), 0.0));
                    lr.GradientStops.Add(new GradientStop(GetColorOfNewA(br.Color, 0), 1));
                    RectAlpha1.Fill = lr;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same write-back as ColBtn_Click but from the picker, and the alpha ramp changes only
        /// when a document is open. The picker's own alpha is dropped in favour of the alpha the
        /// mode already has.
        /// </summary>
        private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            if (Document != null)
            {
                var color = PenColorPicker.SelectedColor;
                switch (Document.EditMode)
                {
                    case DocEditMode.Mode10:
                        Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPencilAttri.InkColor.A));
                        break;
                    case DocEditMode.Mode11:
                        Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPenAttri.InkColor.A));
                        break;
                    case DocEditMode.Mode12:
                        Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkWritingBrushAttri.InkColor.A));
                        break;
                    case DocEditMode.Mode13:
                        Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkHighlighterAttri.InkColor.A));
                        break;
                    case DocEditMode.Mode15:
                        byte fillAlpha = 255;
                        if (Document.ShapeFillBrush is SolidColorBrush)
                        {
                            fillAlpha = ((SolidColorBrush)Document.ShapeFillBrush).Color.A;
                        }
                        Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(color, fillAlpha));
                        break;
                    case DocEditMode.Mode50:
                        byte strokeAlpha = 255;
                        if (Document.ShapeStrokeBrush is SolidColorBrush)
                        {
                            strokeAlpha = ((SolidColorBrush)Document.ShapeStrokeBrush).Color.A;
                        }
                        Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(color, strokeAlpha));
                        break;
                    case DocEditMode.Mode51:
                        Document.RecognitTextColor = GetColorOfNewA(color, Document.RecognitTextColor.A);
                        break;
                }

                LinearGradientBrush lr = new LinearGradientBrush();
                lr.StartPoint = new Point(0, 0.5);
                lr.EndPoint = new Point(1, 0.5);
                lr.GradientStops.Add(new GradientStop(GetColorOfNewA(color, 255), 0.0));
                lr.GradientStops.Add(new GradientStop(GetColorOfNewA(color, 0), 1));
                RectAlpha1.Fill = lr;
            }
        }

        /// <summary>
        /// Closing leads to MainForm_Closed, which shuts the application down.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The family is rebuilt from the item's text, so its ToString has to give a family name.
        /// With no item selected the font falls back to WPF's composite font name "Global User
        /// Interface".
        /// </summary>
        private void TextFontCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Document != null)
            {
                var fontItem = TextFontCB.SelectedItem as FontFamilyListItem;
                if (fontItem != null)
                {
                    Document.RecognitTextFont = new FontFamily(fontItem.ToString());
                }else
                {
                    Document.RecognitTextFont = new FontFamily("Global User Interface");
                }
            }
        }

        /// <summary>
        /// With no item selected, the size falls back to 40.
        /// </summary>
        private void TextSizeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Document != null)
            {
                var fontSize = TextSizeCB.SelectedItem as FontSizeListItem;
                if (fontSize != null)
                {
                    Document.RecognitTextSize = fontSize.Value();
                }else
                {
                    Document.RecognitTextSize = 40;
                }
            }

        }

        /// <summary>
        /// Enter is swallowed while a document is open, so it goes no further than the size box.
        /// </summary>
        private void TextSizeCB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Document != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Undoes any insertion that leaves text which does not parse as a double. Typing "a" after
        /// "12" gives "12a" with offset 2 and added length 1; removing it restores "12" with the
        /// caret at 2. Only the first change is checked, and setting Text raises this handler again
        /// with nothing added, so it stops there.
        /// </summary>
        private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            TextChange[] changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);
            int offset = changes[0].Offset;
            if (changes[0].AddedLength > 0) //添加字符的情况
            {
                double value = 0;
                if (!double.TryParse(tb.Text, out value))
                {
                    tb.Text = tb.Text.Remove(offset, changes[0].AddedLength); //去掉刚添加的字符
                    tb.Select(offset, 0); //定位插入符的位置
                }
            }
        }

        /// <summary>
        /// Lets digit keys through, from the keypad or from the top row without exactly Shift held,
        /// while the box has fewer than 3 characters, so sizes of up to 3 digits such as 100 fit.
        /// Every other key reaching here is marked handled.
        /// </summary>
        private void PART_EditableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) && tb.Text.Length < 3)
            {
                e.Handled = false;
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift && tb.Text.Length < 3)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each style toggle writes its flag to the document's recognised-text settings; with no
        /// document it does nothing.
        /// </summary>
        private void TextBoldTBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextBold = true;
            }
        }

        private void TextBoldTBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextBold = false;
            }
        }

        private void TextItalicTBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextItalic = false;
            }
        }

        private void TextItalicTBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextItalic = true;
            }
        }

        private void TextUdLnTBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextUnderline = true;
            }
        }

        private void TextUdLnTBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Document != null)
            {
                Document.RecognitTextUnderline = false;
            }
        }

        /// <summary>
        /// IsMinimize runs first because it reads Status and hides DocWindow; the document is then
        /// released, which unhooks the listener and disables the page buttons.
        /// </summary>
        private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
        {
            IsMinimize = true;
            Document = null;
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            SysMenu.IsOpen = true;
        }

        /// <summary>
        /// Enters preview unless already there; setting 4 again would rerun the whole preview
        /// setup.
        /// </summary>
        private void OnPreview(object sender, RoutedEventArgs e)
        {
            if(Status != 4)
            {
                Status = 4;
            }
        }

        /// <summary>
        /// Leaves preview for the board or note status by the active page's type; with no document
        /// or page it stays in preview.
        /// </summary>
        private void OnUnPreview(object sender, RoutedEventArgs e)
        {
            if(Status == 4)
            {
                if(Document != null && Document.ActivePage != null)
                {
                    if(Document.ActivePage.Type == SylaTraPageType.BoardPage)
                    {
                        Status = 2;
                    }
                    else
                    {
                        Status = 3;
                    }
                }
            }
        }

        /// <summary>
        /// Turning pages comes back from the document as ActivePage and CanPrev/CanNext changes,
        /// which DocListener turns into status and button updates.
        /// </summary>
        private void PrevPageBtn_Click(object sender, RoutedEventArgs e)
        {
            Document.PrevPage();
        }

        private void NextPageBtn_Click(object sender, RoutedEventArgs e)
        {
            Document.NextPage();
        }

        /// <summary>
        /// Adds the chosen image centred on the page at its own size. BitmapImage.Width is in
        /// device-independent units; for a 1600 by 900 page and a 400 by 300 image, x = 800 - 200 =
        /// 600 and y = 450 - 150 = 300. Any failure, such as an unreadable file, is swallowed and
        /// nothing is added.
        /// </summary>
        private void ImgBtnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = SelectFile(ImgFileFilter);
                if(file == null)
                {
                    return;
                }
                var bitImg = new System.Windows.Media.Imaging.BitmapImage();
                bitImg.BeginInit();
                bitImg.UriSource = new Uri(file, UriKind.RelativeOrAbsolute);
                bitImg.EndInit();

                double areaW = DocWindow.PageWidth() * 0.5;
                double areaH = DocWindow.PageHeight() * 0.5;
                double w = bitImg.Width;
                double h = bitImg.Height;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                LSPageObjectImage obj = new LSPageObjectImage(bitImg, x, y, w, h);
                this.Document.ActivePage.AddObj(obj);
            }catch(Exception)
            {

            }
            
        }

        /// <summary>
        /// Audio gets a fixed 250 by 50 box centred on the page: on 1600 by 900 that is x = 675, y
        /// = 425. It shares LSPageObjectMedia with video and passes false as the last argument
        /// where video passes true.
        /// </summary>
        private void AudioBtnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = SelectFile(AudioFileFilter);
                if (file == null)
                {
                    return;
                }
                double areaW = DocWindow.PageWidth() * 0.5;
                double areaH = DocWindow.PageHeight() * 0.5;
                double w = 250;
                double h = 50;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                LSPageObjectMedia obj = new LSPageObjectMedia(file, x, y, w, h, false);
                this.Document.ActivePage.AddObj(obj);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Video gets a fixed 400 by 300 box centred the same way: on 1600 by 900 that is x = 600,
        /// y = 300.
        /// </summary>
        private void VideoBtnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = SelectFile(VideoFileFilter);
                if (file == null)
                {
                    return;
                }
                double areaW = DocWindow.PageWidth() * 0.5;
                double areaH = DocWindow.PageHeight() * 0.5;
                double w = 400;
                double h = 300;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                LSPageObjectMedia obj = new LSPageObjectMedia(file, x, y, w, h, true);
                this.Document.ActivePage.AddObj(obj);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Flash uses the same 400 by 300 centred box as video, in its own LSPageObjectFlash.
        /// </summary>
        private void FlashBtnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = SelectFile(FlashFileFilter);
                if (file == null)
                {
                    return;
                }
                double areaW = DocWindow.PageWidth() * 0.5;
                double areaH = DocWindow.PageHeight() * 0.5;
                double w = 400;
                double h = 300;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                LSPageObjectFlash obj = new LSPageObjectFlash(file, x, y, w, h);
                this.Document.ActivePage.AddObj(obj);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the shared open dialog with the given filter and returns the chosen path, or null
        /// when the user does not press OK.
        /// </summary>
        private string SelectFile(string filter)
        {
            if(SelectFileDlg == null)
            {
                string folder;
                try
                {
                    // GetFolderPath can fail; an empty initial folder then leaves the starting
                    // folder to the dialog.
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }catch(Exception)
                {
                    folder = "";
                }
                SelectFileDlg = new System.Windows.Forms.OpenFileDialog();
                SelectFileDlg.InitialDirectory = folder;
                // FilterIndex is set only when the dialog is created, so later calls open on
                // whichever filter pair was picked last.
                SelectFileDlg.FilterIndex = 1;
                SelectFileDlg.RestoreDirectory = false;
                SelectFileDlg.Title = "选择文件";
            }
            // Clearing FileName keeps the previous pick out of the name box.
            SelectFileDlg.FileName = null;
            SelectFileDlg.Filter = filter;
            if(SelectFileDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            try
            {
                return SelectFileDlg.FileName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Undoes on the active page and then has the document window cancel object editing, so it
        /// does not keep working on an object the undo may have changed. Button states follow
        /// through OnPageModified.
        /// </summary>
        private void UndoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Document.ActivePage != null)
            {
                Document.ActivePage.Undo();
                if(DocWindow != null)
                {
                    DocWindow.CancelEditObject();
                }
            }
        }

        /// <summary>
        /// Redo mirrors undo, with the same cancel of object editing afterwards.
        /// </summary>
        private void RedoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Document.ActivePage != null)
            {
                Document.ActivePage.Redo();
                if (DocWindow != null)
                {
                    DocWindow.CancelEditObject();
                }
            }
        }

        /// <summary>
        /// Clicking the eraser button opens its menu under the button; choosing an entry applies
        /// it, and Handled stops the click from routing further.
        /// </summary>
        private void RubberBtn_Click(object sender, RoutedEventArgs e)
        {
            RubberBtn.ContextMenu.PlacementTarget = RubberBtn;
            RubberBtn.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Small eraser: a 15 unit rectangle in eraser mode Mode1; the medium and large entries
        /// below differ only in size, 30 and 60. The ticks are kept exclusive so
        /// OperationBtnChecked can reapply the last choice. The event argument is not read, which
        /// lets the Click wrappers pass null.
        /// </summary>
        private void MenuItemSRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Document.InkEraserSize = 15;
            Document.InkEraserShape = InkEraserShapes.Rect;
            Document.EditMode = DocEditMode.Mode1;

            MenuItemSRubber.IsChecked = true;
            MenuItemMRubber.IsChecked = false;
            MenuItemLRubber.IsChecked = false;
            MenuItemORubber.IsChecked = false;
        }

        /// <summary>
        /// Click forwards to the same setup as the mouse press, so either way of choosing gives one
        /// result; when both events arrive the setup simply runs twice.
        /// </summary>
        private void MenuItemSRubber_Click(object sender, RoutedEventArgs e)
        {
            MenuItemSRubber_PreviewMouseLeftButtonDown(sender, null);
        }

        private void MenuItemMRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Document.InkEraserSize = 30;
            Document.InkEraserShape = InkEraserShapes.Rect;
            Document.EditMode = DocEditMode.Mode1;

            MenuItemSRubber.IsChecked = false;
            MenuItemMRubber.IsChecked = true;
            MenuItemLRubber.IsChecked = false;
            MenuItemORubber.IsChecked = false;
        }

        private void MenuItemMRubber_Click(object sender, RoutedEventArgs e)
        {
            MenuItemMRubber_PreviewMouseLeftButtonDown(sender, null);
        }

        private void MenuItemLRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Document.InkEraserSize = 60;
            Document.InkEraserShape = InkEraserShapes.Rect;
            Document.EditMode = DocEditMode.Mode1;

            MenuItemSRubber.IsChecked = false;
            MenuItemMRubber.IsChecked = false;
            MenuItemLRubber.IsChecked = true;
            MenuItemORubber.IsChecked = false;
        }

        private void MenuItemLRubber_Click(object sender, RoutedEventArgs e)
        {
            MenuItemLRubber_PreviewMouseLeftButtonDown(sender, null);
        }

        /// <summary>
        /// The object eraser sets Mode4 and leaves the eraser size and shape as they were.
        /// </summary>
        private void MenuItemORubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Document.EditMode = DocEditMode.Mode4;

            MenuItemSRubber.IsChecked = false;
            MenuItemMRubber.IsChecked = false;
            MenuItemLRubber.IsChecked = false;
            MenuItemORubber.IsChecked = true;
        }

        private void MenuItemORubber_Click(object sender, RoutedEventArgs e)
        {
            MenuItemORubber_PreviewMouseLeftButtonDown(sender, null);
        }

        /// <summary>
        /// Clears the active page, then checks again the tool that was current before the eraser,
        /// so that tool's Checked handler restores its mode. If no tool was recorded or it is not a
        /// RadioButton, the eraser mode stays.
        /// </summary>
        private void MenuItemDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (Document.ActivePage != null)
            {
                Document.ActivePage.Clear();
                var prevRadioBtn = BeforeRubberOperation as RadioButton;
                if (prevRadioBtn != null)
                {
                    prevRadioBtn.IsChecked = true;
                }
            }
        }

        private void MenuItemRubberCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RectBanShua_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void RectYouQiTong_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void ComboBoxPenType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The ZoomInBtn handler, labelled +, enlarges. Scale grows by 0.05 below 1 and by 0.1
        /// from 1 up, for example 0.9, 0.95, 1.0, 1.1. Any step here re-enables the opposite
        /// button.
        /// </summary>
        private void MenuItemZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if(Document.ActivePage.Scale < 1)
            {
                Document.ActivePage.Scale = Document.ActivePage.Scale + 0.05;
            }
            else
            {
                Document.ActivePage.Scale = Document.ActivePage.Scale + 0.1;
            }
            // The button turns off as soon as Scale is at or above MaxZoom after a step.
            if(Document.ActivePage.Scale >= SylaTraPage.MaxZoom)
            {
                ZoomInBtn.IsEnabled = false;
            }
            ZoomOutBtn.IsEnabled = true;
        }

        /// <summary>
        /// Mirror of zoom in: steps of 0.1 above 1 and 0.05 from 1 down, for example 1.1, 1.0,
        /// 0.95, 0.9, so zooming in and out from exactly 1 use different steps. Reaching MinZoom or
        /// less disables this button; any step re-enables zoom in.
        /// </summary>
        private void MenuItemZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (Document.ActivePage.Scale > 1)
            {
                Document.ActivePage.Scale = Document.ActivePage.Scale - 0.1;
            }
            else
            {
                Document.ActivePage.Scale = Document.ActivePage.Scale - 0.05;
            }
            if (Document.ActivePage.Scale <= SylaTraPage.MinZoom)
            {
                ZoomOutBtn.IsEnabled = false;
            }
            ZoomInBtn.IsEnabled = true;
        }

        /// <summary>
        /// The zoom popup is open only while the button has focus; focus moving elsewhere closes
        /// it.
        /// </summary>
        private void ZoomPageBtn_GotFocus(object sender, RoutedEventArgs e)
        {
            ZoomPopup.IsOpen = true;
        }

        private void ZoomPageBtn_LostFocus(object sender, RoutedEventArgs e)
        {
            ZoomPopup.IsOpen = false;
        }

        /// <summary>
        /// Recording state: RecordFlag is -1 when idle and 0 while recording. The area fields are
        /// the screen rectangle from CaptureRectWindow, RecordOption is 0 to record sound and 1
        /// without, and RecordFileName is the final file RecordStop writes.
        /// </summary>
        private int RecordFlag = -1;
        /// <summary>
        /// Path of the cursor image handed to LSCaptureLib.SetCur, or an empty string when no
        /// cursor is wanted.
        /// </summary>
        private static string RecordCursor = "";
        private int RecordAreaX;
        private int RecordAreaY;
        private int RecordAreaW;
        private int RecordAreaH;

        private int RecordOption;
        private string RecordFileName;

        private DateTime RecordStartTime;
        /// <summary>
        /// Starts capture into a fixed file in the temp folder. A call while already recording, a
        /// nonzero AVCInitProgram result, or an exception from it returns without a message and
        /// without changing RecordFlag.
        /// </summary>
        private void RecordStart()
        {
            if (RecordFlag >= 0)
            {
                return;
            }

            string filename = System.IO.Path.GetTempPath() + "video.avi";
            try
            {
                if (LSCaptureLib.AVCInitProgram() != 0)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }

            LSCaptureLib.SetCur(RecordCursor);
            while (true)
            {
                int ret = -1;
                float fi = 0.0f;
                // fi comes from the current minute: at minute 19 it is sin(19 / 19 + 19) =
                // sin(20), about 0.913. It is passed on unchanged as StartRec's last argument.
                fi = float.Parse(System.DateTime.Now.Minute.ToString());
                fi = (float)Math.Sin(fi / 19d + fi);
                // At most two attempts per pass; the loop keeps the result of the last one.
                for (int j = 0; j < 2; j++)
                {
                    // The captured size and position come from the chosen area; the other numbers
                    // are fixed arguments of StartRec.
                    ret = LSCaptureLib.StartRec(RecordAreaW, RecordAreaH, RecordAreaX, RecordAreaY, 1280, 720, "", RecordOption, 22050, filename, "", fi);
                    if (ret == 0)
                    {
                        break;
                    }
                }
                // 0 means started: the start time is kept and RecordFlag becomes 0, which
                // RecStartBtn_Click checks afterwards.
                if(ret ==0)
                {
                    RecordStartTime = DateTime.Now;
                    RecordFlag = 0;
                    return;
                }
                else if( ret == 101)
                {
                    // Result 101 asks whether to go on without sound. Yes switches RecordOption to
                    // 1 and the loop tries again; No leaves the loop for the cancelled message.
                    if(MessageBox.Show("您的电脑没有连接麦克风，将无法同时录制声音，是否继续？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        RecordOption = 1;
                    }else
                    {
                        break;
                    }
                }
                else
                {
                    // Any other result is a failure: the flag stays idle and a message says
                    // recording could not start.
                    RecordFlag = -1;
                    MessageBox.Show("启动录制失败。");
                    return;
                }
            }
            // Reached only by declining the question about recording without sound.
            RecordFlag = -1;
            MessageBox.Show("取消录制。");
        }

        private void RecordPause()
        {

        }

        private DateTime RecordStopTime;
        private void RecordStop()
        {
            // Does nothing unless recording. StopRec ends capture before the temp video is
            // combined into RecordFileName. The flag returns to -1 even when either call threw.
            if (RecordFlag < 0)
            {
                return;
            }
            try
            {
                LSCaptureLib.StopRec();
                RecordStopTime = DateTime.Now;
                if (RecordOption == 0)
                {
                    // m2 is taken from the current minute with cosine: at minute 15 it is cos(15 /
                    // 15 + 15) = cos(16), about -0.958. Both options make the same call, and a
                    // RecordOption other than 0 or 1 skips combining.
                    float m2 = 0.0f;
                    m2 = float.Parse(DateTime.Now.Minute.ToString());
                    m2 = (float)Math.Cos(m2 / 15d + m2);
                    LSCaptureLib.StartCombine(System.IO.Path.GetTempPath() + "video.avi", "", RecordFileName, m2);
                }
                else if (RecordOption == 1)
                {
                    float floatValue = 0.0f;
                    floatValue = float.Parse(DateTime.Now.Minute.ToString());
                    floatValue = (float)Math.Cos(floatValue / 15d + floatValue);
                    LSCaptureLib.StartCombine(System.IO.Path.GetTempPath() + "video.avi", "", RecordFileName, floatValue);
                }
            }catch(Exception)
            {
                MessageBox.Show("生成微视频失败。");
            }
            RecordFlag = -1;
        }

        /// <summary>
        /// The frame shown around the area while recording, and the wait window shown while
        /// stopping; the record button handlers create both and clear them again.
        /// </summary>
        private RecordAreaWindow recordAreaWindow;
        private WaitWindow RecStopWaitWindow;

        /// <summary>
        /// Asks for the area and file name, builds the output path from the configured folder and
        /// format, reads the sound and cursor options and starts recording. Only when RecordFlag is
        /// then 0 do the buttons swap and the area frame appear.
        /// </summary>
        private void RecStartBtn_Click(object sender, RoutedEventArgs e)
        {
            // The default name is a prefix followed by the time as yyyyMMddHHmmss, so names sort
            // by start time.
            var fileName = "微视频-" + DateTime.Now.ToString("yyyyMMddHHmmss");
            CaptureRectWindow crw = new CaptureRectWindow();
            crw.SetFileName(fileName);
            crw.ShowDialog();
            // The capture window returns the area's corners and a name the user may have edited;
            // anything but OK cancels.
            if (crw.DialogResult != true)
            {
                return;
            }
            RecordAreaX = crw.AreaLeft;
            RecordAreaY = crw.AreaTop;
            // Width and height come from the corners: left 100 and right 740 give a width of 640.
            RecordAreaW = crw.AreaRight - crw.AreaLeft;
            RecordAreaH = crw.AreaBottom - crw.AreaTop;
            fileName = crw.GetFileName();
            AppConfig config = AppConfig.GetInstance();
            var folder = config.GetOption(OptionEnum.VideoPath);
            var format = config.GetOption(OptionEnum.VideoExt);
            try
            {
                // Path.Combine can throw for an unusable name, which ends in the invalid-name
                // message.
                RecordFileName = System.IO.Path.Combine(folder, fileName + "."+format);
            }catch(Exception)
            {
                MessageBox.Show("文件名无效。");
                return;
            }
            var optVal = config.GetOption(OptionEnum.HasAudio);
            // Only the exact string "false" turns sound off; any other value records it.
            RecordOption = optVal.Equals("false") ? 1 : 0;
            optVal = config.GetOption(OptionEnum.HasCursor);
            // The cursor image is used only when the option is exactly "true".
            if (optVal.Equals("true"))
            {
                try
                {
                    RecordCursor = AppDomain.CurrentDomain.BaseDirectory + "res\\cursor_arrow.png";
                }catch (Exception)
                {
                    RecordCursor = "";
                }
            }else
            {
                RecordCursor = "";
            }
            RecordStart();
            if (RecordFlag == 0)
            {
                RecStartBtn.IsEnabled = false;
                RecStopBtn.IsEnabled = true;
                recordAreaWindow = new RecordAreaWindow();
                // The frame sits one unit outside the area on every side: an area at (100, 200) of
                // 640 by 480 gives a frame at (99, 199) of 642 by 482, so it surrounds the area.
                recordAreaWindow.Top = RecordAreaY - 1;
                recordAreaWindow.Left = RecordAreaX - 1;
                recordAreaWindow.Width = RecordAreaW + 2;
                recordAreaWindow.Height = RecordAreaH + 2;
                recordAreaWindow.Show();
            }
        }

        /// <summary>
        /// Stops on a worker thread so combining the video does not block the UI. The first post
        /// hides the frame and opens a modal wait window; the second, queued behind it, runs inside
        /// that dialog's message loop once RecordStop is done, restores the buttons and closes both
        /// windows.
        /// </summary>
        private void RecStopBtn_Click(object sender, RoutedEventArgs e)
        {
            Thread th = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    recordAreaWindow.Hide();
                    RecStopWaitWindow = new WaitWindow();
                    RecStopWaitWindow.Title = "正在生成...";
                    RecStopWaitWindow.MsgTB.Text = RecStopWaitWindow.Title;
                    RecStopWaitWindow.CancelBtn.Visibility = Visibility.Collapsed;
                    RecStopWaitWindow.ShowDialog();
                }), null);
                RecordStop();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RecStartBtn.IsEnabled = true;
                    RecStopBtn.IsEnabled = false;
                    recordAreaWindow.Close();
                    recordAreaWindow = null;
                    RecStopWaitWindow.Close();
                    RecStopWaitWindow = null;
                }), null);
            });
            th.Start();
        }

        /// <summary>
        /// If the list window reports an upload, the server's document node reloads its children.
        /// </summary>
        private void RecBrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            RecordListerWindow win = new RecordListerWindow();
            win.Owner = this;
            win.ShowDialog();
            if (win.HasUpload)
            {
                LCServer lcs = LCServer.GetInstance();
                lcs.UserDocNode.StartLoadChildren();
            }
        }

        /// <summary>
        /// Settings made here are read again from AppConfig at the next recording start.
        /// </summary>
        private void RecOptionBtn_Click(object sender, RoutedEventArgs e)
        {
            RecordSetterWindow win = new RecordSetterWindow();
            win.Owner = this;
            win.ShowDialog();
        }

        private void DocumentBtn_Click(object sender, RoutedEventArgs e)
        {
            DocumentBtn.ContextMenu.PlacementTarget = DocumentBtn;
            DocumentBtn.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// _docFilePath is null until a document is opened or saved under a name; SaveDocument uses
        /// it to choose between saving in place and Save As. IsSaved goes false on any page change
        /// reported to DocListener.
        /// </summary>
        private string _docFilePath = null;
        private bool IsSaved = true;
        /// <summary>
        /// Returns false only when saving failed; a cancel or a completed new document both return
        /// true. The question is asked only for an unsaved document that has content.
        /// </summary>
        private bool NewDocument()
        {
            if(Document != null && !IsSaved && !Document.IsEmpty)
            {
                MessageBoxResult res = MessageBox.Show("是否保存当前文档？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                if(res == MessageBoxResult.Cancel)
                {
                    return true;
                }
                if(res == MessageBoxResult.Yes)
                {
                    if(!SaveDocument())
                    {
                        return false;
                    }
                    // A cancelled Save As dialog keeps the current document.
                    if(!IsSaved)
                    {
                        return true;
                    }
                }
            }
            // The replacement's first page follows the current status: a note page over a fresh
            // desktop snapshot in Status 3, otherwise a blank board page.
            Document = new SylaTraDocument();
            _docFilePath = null;
            if(Status == 3)
            {
                AddPageAndNext(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
            }
            else
            {
                AddPageAndNext(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
            }
            // Marked unsaved so that SaveDocument writes the new document rather than treating it
            // as unchanged.
            IsSaved = false;
            return true;
        }

        /// <summary>
        /// Same save question as NewDocument, then an open dialog. The filter the user chose
        /// decides the handling: the first loads a board file into a new document, any other hands
        /// the file to the shell and keeps the current document.
        /// </summary>
        private bool OpenDocument()
        {
            MessageBoxResult res;
            if (!IsSaved && !Document.IsEmpty)
            {
                res = MessageBox.Show("打开新文档前，是否保存当前文档？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                if (res == MessageBoxResult.Cancel)
                {
                    return true;
                }
                if (res == MessageBoxResult.Yes)
                {
                    if (!SaveDocument())
                    {
                        return false;
                    }
                    // A cancelled Save As dialog keeps the current document.
                    if (!IsSaved)
                    {
                        return true;
                    }
                }
            }

            var folder = AppConfig.GetInstance().GetOption(OptionEnum.DocPath);

            System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
            openDlg.InitialDirectory = folder;
            openDlg.Filter = "白板文件 (*.lsn)|*.lsn|PowerPoint文稿 (*.ppt;*.pptx;*.pot;*.pps)|*.ppt;*.pptx;*.pot|Word文档 (*.doc;*.docx;*.dot)|*.doc;*.docx;*.dot;";
            openDlg.FilterIndex = 1;
            openDlg.RestoreDirectory = true;

            if (openDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return true;
            }
            switch(openDlg.FilterIndex)
            {
                case 1:
                    try
                    {
                        // The stream is disposed right after construction, so SylaTraDocument has
                        // to read everything it needs in its constructor.
                        using (Stream sm = openDlg.OpenFile())
                        {
                            Document = new SylaTraDocument(sm);
                        }
                        // Only a successful load records the path and marks the document saved;
                        // any exception returns false and keeps the current document.
                        _docFilePath = openDlg.FileName;
                        IsSaved = true;
                        return true;
                    }
                    catch(Exception) { return false; }
                default:
                    try
                    {
                        // Process.Start with a file name opens it in the program registered for
                        // its type.
                        Process.Start(openDlg.FileName);
                        return true;
                    }
                    catch(Exception)
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Nothing to save, or nothing changed, counts as success. A known path is rewritten in
        /// place; otherwise Save As asks for one.
        /// </summary>
        private bool SaveDocument()
        {
            if(Document == null || Document.PageCount == 0)
            {
                return true;
            }
            if(IsSaved)
            {
                return true;
            }
            if (_docFilePath != null)
            {
                try
                {
                    // File.OpenWrite does not truncate, so the old file is deleted first;
                    // otherwise a shorter save would keep the old file's trailing bytes.
                    File.Delete(_docFilePath);
                    using (Stream sm = File.OpenWrite(_docFilePath))
                    {
                        // A false from the document's own writer fails the save and leaves IsSaved
                        // false.
                        if (!Document.SaveDocument(sm))
                            return false;
                    }
                    IsSaved = true;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }else
            {
                return SaveAsDocument();
            }
        }

        /// <summary>
        /// Cancelling the dialog returns true with IsSaved still false, which callers about to
        /// replace the document check. With FilterIndex 1, AddExtension appends .lsn when the name
        /// has no extension.
        /// </summary>
        private bool SaveAsDocument()
        {
            if (Document == null || Document.PageCount == 0)
            {
                return true;
            }
            
            var config = AppConfig.GetInstance();
            var folder = config.GetOption(OptionEnum.DocPath);

            System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
            saveDlg.InitialDirectory = folder;
            saveDlg.FileName = "未命名";
            saveDlg.AddExtension = true;
            saveDlg.Filter = "SylaTra Files (*.lsn)|*.lsn|All files (*.*)|*.*";
            saveDlg.FilterIndex = 1;
            saveDlg.RestoreDirectory = true;
            saveDlg.AddExtension = true;
            if (saveDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return true;
            }
            try
            {
                // SaveFileDialog.OpenFile creates or truncates the file, so no delete is needed as
                // in SaveDocument. The path is kept only after a successful write.
                using (Stream sm = saveDlg.OpenFile())
                {
                    if (!Document.SaveDocument(sm))
                        return false;
                }
                _docFilePath = saveDlg.FileName;
                IsSaved = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A false result means failure; a cancelled dialog returns true and shows nothing.
        /// </summary>
        private void OnNewDocument(object sender, RoutedEventArgs e)
        {
            if(!NewDocument())
            {
                MessageBox.Show("新建失败！");
            }
        }

        private void OnOpenDocument(object sender, RoutedEventArgs e)
        {
            if(!OpenDocument())
            {
                MessageBox.Show("打开失败！");
            }
        }

        private void OnSaveDocument(object sender, RoutedEventArgs e)
        {
            if (!SaveDocument())
            {
                MessageBox.Show("保存失败！");
            }
        }

        private void OnSaveAsDocument(object sender, RoutedEventArgs e)
        {
            if(!SaveAsDocument())
            {
                MessageBox.Show("保存失败！");
            }
        }

        /// <summary>
        /// CancelImportDoc is set whenever the wait window closes, whether the user closed it or
        /// the import did, and reset at the start of each conversion. ImportWindow is the open wait
        /// window, or null.
        /// </summary>
        private bool CancelImportDoc = false;
        private WaitWindow ImportWindow = null;
        private void WaitWindClosed(object sender, EventArgs e)
        {
            CancelImportDoc = true;
            ImportWindow = null;
        }

        /// <summary>
        /// XPS files are turned into page images at once on the UI thread; the other listed types
        /// are first converted to XPS on a worker thread behind a modal wait window. Either way the
        /// pages become note pages after the active page.
        /// </summary>
        private void OnImportDocument(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
            openDlg.Title = "选择需要注解的文档";
            openDlg.CheckFileExists = true;
            openDlg.Filter = "Office文档,XPS文档|*.doc;*.docx;*.ppt;*.pptx;*.xls;*.xlsx;*.xps";
            // Coming from MenuItemXPS narrows the dialog to XPS files.
            if (sender == MenuItemXPS)
                openDlg.Filter = "XPS文档|*.xps";
            if (openDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = openDlg.FileName;

                try
                {
                    var fileExt = System.IO.Path.GetExtension(fileName).ToLower();
                    if (fileExt.Equals(".xps"))
                    {
                        // XpsToImages2 yields one image path per page; each image becomes a note
                        // page background, and its file is deleted afterwards with errors ignored.
                        var xpsPages = LSDocumentConverter.XpsToImages2(fileName);
                        if (xpsPages != null)
                        {
                            var notedoc = new SylaTraDocument();
                            for (int i = 0; i < xpsPages.Length; i++)
                            {
                                var bitImg = new System.Windows.Media.Imaging.BitmapImage();
                                bitImg.BeginInit();
                                bitImg.UriSource = new Uri(xpsPages[i], UriKind.RelativeOrAbsolute);
                                bitImg.EndInit();
                                var page = new SylaTraPage();
                                page.SetToNotePage(bitImg);
                                // Pages are first collected in a separate document, so Document is
                                // touched only if at least one page was built.
                                notedoc.InsertPage(notedoc.IndexOfActivePage() + i + 1, page);
                                try
                                {
                                    System.IO.File.Delete(xpsPages[i]);
                                }catch(Exception) { }
                            }
                            if (notedoc != null && notedoc.PageCount > 0)
                            {
                                if (Document == null)
                                {
                                    Document = new SylaTraDocument();
                                }
                                else if (Document.ActivePage != null)
                                {
                                    // A blank active page is dropped so importing onto an empty
                                    // page does not leave it in front of the imported ones.
                                    if (Document.ActivePage.IsEmpty())
                                    {
                                        Document.RemoveActivePage();
                                    }
                                }
                                for (int i = 0; i < notedoc.PageCount; i++)
                                {
                                    // Adding i keeps the pages in order after the active page:
                                    // with the active page at 2 they go to 3, 4 and 5.
                                    Document.InsertPage(Document.IndexOfActivePage() + i + 1, notedoc.GetPage(i));
                                }
                                // NextPage steps from the current page onto the first imported
                                // page.
                                Document.NextPage();
                                IsSaved = false;
                            }
                        }
                    }
                    else
                    {
                        // The wait window is posted to the UI thread and shown modally there while
                        // ConvertToXps runs on this thread. GetTempXpsFilePath gives the target,
                        // which the call may change through ref.
                        ThreadStart importThreadStart = new ThreadStart(() => {
                            CancelImportDoc = false;
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ImportWindow = new WaitWindow();
                                ImportWindow.Owner = this;
                                ImportWindow.ShowInTaskbar = false;
                                ImportWindow.Closed += WaitWindClosed;
                                ImportWindow.ShowDialog();
                            }), null);
                            var xpsFileName = LSDocumentConverter.GetTempXpsFilePath();
                            var res = LSDocumentConverter.ConvertToXps(fileName, ref xpsFileName);
                            // Closing the wait window before the conversion ends drops the result;
                            // the conversion itself still runs to the end.
                            if(CancelImportDoc)
                            {
                                return;
                            }
                            if (res.Result == ConversionResult.OK)
                            {
                                // Page images and inserts are made on the UI thread, which
                                // Document and its pages belong to; the wait window closes after
                                // the pages are in.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    var xpsPages = LSDocumentConverter.XpsToImages2(xpsFileName);
                                    if(xpsPages != null && xpsPages.Length > 0)
                                    {
                                        if (Document == null)
                                        {
                                            Document = new SylaTraDocument();
                                        }
                                        else if (Document.ActivePage != null)
                                        {
                                            if (Document.ActivePage.IsEmpty())
                                            {
                                                Document.RemoveActivePage();
                                            }
                                        }
                                        for (int i = 0; i < xpsPages.Length; i++)
                                        {
                                            var bitImg = new System.Windows.Media.Imaging.BitmapImage();
                                            bitImg.BeginInit();
                                            bitImg.UriSource = new Uri(xpsPages[i], UriKind.RelativeOrAbsolute);
                                            bitImg.EndInit();
                                            var page = new SylaTraPage();
                                            page.SetToNotePage(bitImg);
                                            Document.InsertPage(Document.IndexOfActivePage() + i + 1, page);
                                            try
                                            {
                                                System.IO.File.Delete(xpsPages[i]);
                                            }
                                            catch (Exception) { }
                                        }
                                        Document.NextPage();
                                        IsSaved = false;
                                    }
                                    if(ImportWindow != null)
                                    {
                                        ImportWindow.Close();
                                    }
                                }), null);
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (ImportWindow != null)
                                    {
                                        ImportWindow.Close();
                                    }
                                }), null);
                                // This message is shown from the worker thread, not through the
                                // dispatcher.
                                MessageBox.Show("导入失败，打开 Micorsoft Office 失败。");
                            }
                        });
                        Thread importThread = new Thread(importThreadStart);
                        importThread.Start();
                        
                    }
                }catch(Exception ee)
                {
                    MessageBox.Show("导入异常：\n"+ee.ToString());
                }
            }
        }

        /// <summary>
        /// The second filter pair exports with ImagesToPpt, the first with ImagesToDoc; the
        /// document's pages are rendered to images first.
        /// </summary>
        private void OnExportDocument(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveDlg = ChooseExportFile("Word文件 (*.doc)|*.doc|PPT文件 (*.ppt)|*.ppt");
            if (saveDlg == null)
            {
                return;
            }
            try
            {
                // A null folder is passed here, unlike OnExportToPicture, which passes the folder
                // the user chose.
                string[] imgs = LSDocumentConverter.DocumentToImages(Document, null);
                if (!(saveDlg.FilterIndex == 2 ? LSDocumentConverter.ImagesToPpt(imgs, saveDlg.FileName) : LSDocumentConverter.ImagesToDoc(imgs, saveDlg.FileName)))
                {
                    MessageBox.Show("导出失败！");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("导出失败！");
            }
        }

        /// <summary>
        /// 选择导出的文件，文档没有页面或取消时返回 null
        /// </summary>
        private System.Windows.Forms.SaveFileDialog ChooseExportFile(string filter)
        {
            if (Document == null || Document.PageCount == 0)
            {
                return null;
            }

            System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
            saveDlg.InitialDirectory = AppConfig.GetInstance().GetOption(OptionEnum.DocPath);
            saveDlg.FileName = "未命名";
            saveDlg.AddExtension = true;
            saveDlg.Filter = filter;
            saveDlg.RestoreDirectory = true;
            return saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? saveDlg : null;
        }

        /// <summary>
        /// Writes one image per page into the chosen folder; the returned paths are not used.
        /// </summary>
        private void OnExportToPicture(object sender, RoutedEventArgs e)
        {
            if (Document == null || Document.PageCount == 0)
            {
                return;
            }

            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            folderDlg.SelectedPath = AppConfig.GetInstance().GetOption(OptionEnum.DocPath);
            if (folderDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            try
            {
                LSDocumentConverter.DocumentToImages(Document, folderDlg.SelectedPath);
            }
            catch (Exception)
            {
                MessageBox.Show("导出失败！");
            }
        }

        /// <summary>
        /// Like the PPT branch of OnExportDocument, but with a dialog offering both .ppt and .pptx.
        /// </summary>
        private void OnExportToPPT(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveDlg = ChooseExportFile("PPT文件 (*.ppt;*.pptx)|*.ppt;*.pptx");
            if (saveDlg == null)
            {
                return;
            }
            try
            {
                if (!LSDocumentConverter.ImagesToPpt(LSDocumentConverter.DocumentToImages(Document, null), saveDlg.FileName))
                {
                    MessageBox.Show("导出失败！");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("导出失败！");
            }
        }

        /// <summary>
        /// The result of ImagesToPdf is not checked, so only an exception produces the failure
        /// message.
        /// </summary>
        private void OnExportToPDF(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveDlg = ChooseExportFile("PDF文件 (*.pdf)|*.pdf");
            if (saveDlg == null)
            {
                return;
            }
            try
            {
                LSDocumentConverter.ImagesToPdf(LSDocumentConverter.DocumentToImages(Document, null), saveDlg.FileName);
            }
            catch (Exception)
            {
                MessageBox.Show("导出失败！");
            }
        }

        private void OnPrintDocument(object sender, RoutedEventArgs e)
        {
            if (Document == null || Document.PageCount == 0)
            {
                return;
            }

            // Cancelling the print dialog prints nothing.
            PrintDialog printDlg = new PrintDialog();
            if (printDlg.ShowDialog() != true)
            {
                return;
            }
            try
            {
                // 每页的图片等比缩放到纸张上，整个文档作为一个打印任务
                System.Windows.Documents.FixedDocument fixedDoc = new System.Windows.Documents.FixedDocument();
                foreach (string img in LSDocumentConverter.DocumentToImages(Document, null))
                {
                    Image image = new Image();
                    // new Uri(img) needs an absolute path; a relative one throws and ends in the
                    // print failure message.
                    image.Source = new BitmapImage(new Uri(img));
                    image.Width = printDlg.PrintableAreaWidth;
                    image.Height = printDlg.PrintableAreaHeight;
                    System.Windows.Documents.FixedPage fixedPage = new System.Windows.Documents.FixedPage();
                    fixedPage.Width = printDlg.PrintableAreaWidth;
                    fixedPage.Height = printDlg.PrintableAreaHeight;
                    fixedPage.Children.Add(image);
                    System.Windows.Documents.PageContent pageContent = new System.Windows.Documents.PageContent();
                    pageContent.Child = fixedPage;
                    fixedDoc.Pages.Add(pageContent);
                }
                printDlg.PrintDocument(fixedDoc.DocumentPaginator, App.APP_TITLE);
            }
            catch (Exception)
            {
                MessageBox.Show("打印失败！");
            }
        }

        // Simple MAPI：把附件交给用户默认的邮件程序
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            /// <summary>
            /// Fields mirror Simple MAPI's MapiMessage; sequential layout with ANSI strings matches
            /// the native struct, so their order must not change. Being a class, it reaches
            /// MAPISendMail as a pointer.
            /// </summary>
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            /// <summary>
            /// Fields mirror Simple MAPI's MapiFileDesc; it is copied into unmanaged memory by hand
            /// because the message refers to it only through the files pointer.
            /// </summary>
            public int reserved;
            public int flags;
            public int position;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }

        /// <summary>
        /// Simple MAPI flags: allow a logon dialog if one is needed, and show the compose dialog
        /// instead of sending at once.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        private void OnEmailDocument(object sender, RoutedEventArgs e)
        {
            if (Document == null || Document.PageCount == 0)
            {
                return;
            }

            try
            {
                // 文档存为临时 .lsn 文件，作为附件打开用户的写邮件窗口
                string lsnPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), _docFilePath == null ? "未命名.lsn" : System.IO.Path.GetFileName(_docFilePath));
                // The temp file takes the current file's name, or a default name when there is
                // none; File.Create overwrites an earlier copy.
                using (Stream sm = File.Create(lsnPath))
                {
                    if (!Document.SaveDocument(sm))
                    {
                        MessageBox.Show("保存失败！");
                        return;
                    }
                }

                MapiFileDesc file = new MapiFileDesc();
                // A position of -1 leaves the attachment's place in the body unspecified;
                // recipients stay empty so the user fills them in.
                file.position = -1;
                file.pathName = lsnPath;
                MapiMessage message = new MapiMessage();
                message.fileCount = 1;
                // The file description is copied into unmanaged memory; DestroyStructure later
                // frees the ANSI strings that copy allocated, and FreeHGlobal the block itself.
                message.files = Marshal.AllocHGlobal(Marshal.SizeOf(file));
                Marshal.StructureToPtr(file, message.files, false);
                // The toolbar's window handle is the parent of the mail program's dialogs.
                int ret = MAPISendMail(IntPtr.Zero, new System.Windows.Interop.WindowInteropHelper(this).Handle, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                Marshal.DestroyStructure(message.files, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(message.files);
                // 0 成功，1 用户取消
                if (ret > 1)
                {
                    MessageBox.Show("发送邮件失败！");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("发送邮件失败！");
            }
        }

        /// <summary>
        /// Needs a logged-in cloud account, then uploads a chosen file on a worker thread behind a
        /// modal wait window and refreshes the server's document list on success.
        /// </summary>
        private void OnUploadDocument(object sender, RoutedEventArgs e)
        {
            var lcServer = LCServer.GetInstance();
            if(!LCLoginWindow.EnsureLogin(this))
            {
                MessageBox.Show(this, "请先登录云账号。", "提示");
                return;
            }
            var dataPath = AppConfig.GetInstance().GetOption(OptionEnum.DocPath);
            System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
            openDlg.InitialDirectory = dataPath;
            openDlg.Filter = "SylaTra Files (*.lsn)|*.lsn|All files (*.*)|*.*";
            openDlg.FilterIndex = 1;
            openDlg.RestoreDirectory = true;
            openDlg.Title = "选择文件";

            if (openDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            
            WaitWindow window = new WaitWindow();
            window.Owner = this;
            window.MsgTB.Text = "正在上传...";
            window.CancelBtn.Visibility = System.Windows.Visibility.Hidden;
            // upRet and uploading are captured by the worker and read here after the dialog
            // returns; upRet stays -1 unless UserUpload returns 0.
            int upRet = 0;
            bool uploading = true;
            Thread wk = new Thread(() =>
            {
                upRet = -1;
                try
                {
                    int ret = lcServer.UserUpload(openDlg.FileName);
                    if (ret == 0)
                    {
                        upRet = 0;
                    }
                }
                catch (Exception)
                {

                }
                if (window != null)
                {
                    Dispatcher.BeginInvoke(new Action(() => { window.Close(); window = null; }), null);
                }
                uploading = false;
            });
            wk.Start();
            // The close posted by the worker can only run once this method yields to the
            // dispatcher, which happens inside ShowDialog, so the dialog cannot miss it. If the
            // upload has already finished, uploading is false and the dialog is skipped. The queued
            // Close then runs on a window that was never shown.
            if (uploading)
            {
                window.ShowDialog();
            }
            if (upRet != 0)
            {
                MessageBox.Show(this, "上传失败！");
                return;
            }
            lcServer.UserDocNode.StartLoadChildren();
        }

        private void DownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            
        }

        private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// The new page matches the active page's kind: a note page after a note page, otherwise a
        /// board page, also when there is no active page.
        /// </summary>
        private void NewPageBtn_Click(object sender, RoutedEventArgs e)
        {
            if(Document == null)
            {
                Document = new SylaTraDocument();
            }
            if(Document.ActivePage != null && Document.ActivePage.Type == SylaTraPageType.NotePage)
            {
                AddPageAndNext(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
            }
            else
            {
                AddPageAndNext(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
            }
        }

        private void MenuItemScreenBoard_Click(object sender, RoutedEventArgs e)
        {
            // Inserts a note page over a new desktop snapshot after the current page.
            AddPageAndNext(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
        }

        private void MenuItemXPS_Click(object sender, RoutedEventArgs e)
        {
            // Passing the sender on lets OnImportDocument narrow the dialog to XPS files.
            OnImportDocument(sender, e);
        }

        private void MenuItemEmptyBoard_Click(object sender, RoutedEventArgs e)
        {
            // Inserts a blank board page after the current page.
            AddPageAndNext(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
        }

        /// <summary>
        /// A new board page, then the camera window over it, so its snapshot lands on that page.
        /// </summary>
        private void MenuItemCamera_Click(object sender, RoutedEventArgs e)
        {
            MenuItemEmptyBoard_Click(sender, e);
            RBtnZhanTai.IsChecked = true;
        }

        private void MenuItemDelCurrentPage_Click(object sender, RoutedEventArgs e)
        {
            // If the document then reports no active page, DocListener switches the toolbar to
            // Status 1.
            Document.RemoveActivePage();
        }

        /// <summary>
        /// Each background button replaces the active page's background with a solid colour; with
        /// no page it does nothing.
        /// </summary>
        private void BtnBgColWhite_Click(object sender, RoutedEventArgs e)
        {
            if (Document != null && Document.ActivePage != null)
            {
                Document.ActivePage.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            }
        }

        private void BtnBgColBlue_Click(object sender, RoutedEventArgs e)
        {
            if (Document != null && Document.ActivePage != null)
            {
                Document.ActivePage.Background = new SolidColorBrush(new Color { A = 0xFF, R = 0x12, G = 0x37, B = 0x2F });
            }
        }

        private void BtnBgColBlack_Click(object sender, RoutedEventArgs e)
        {
            if (Document != null && Document.ActivePage != null)
            {
                Document.ActivePage.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        /// <summary>
        /// Opens the colour popup under wrapPanel1, preset to the page's background when that is a
        /// solid colour; any other brush leaves the picker's previous colour.
        /// </summary>
        private void BtnBgColMore_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Document != null && Document.ActivePage != null)
            {
                var br = Document.ActivePage.Background as System.Windows.Media.SolidColorBrush;
                if (br != null)
                {
                    BgColPicker.SelectedColor = br.Color;
                }
            }

            BgColMorePopup.PlacementTarget = wrapPanel1;
            BgColMorePopup.IsOpen = true;
        }

        /// <summary>
        /// Focus leaving the button closes the popup.
        /// </summary>
        private void BtnBgColMore_LostFocus(object sender, RoutedEventArgs e)
        {
            BgColMorePopup.IsOpen = false;
        }

        private void BgColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            if (Document != null && Document.ActivePage != null)
            {

                // The picked colour is used as it is, alpha included.
                Document.ActivePage.Background = new SolidColorBrush(e.NewValue);
            }
        }

        /// <summary>
        /// Grid buttons carry an integer code in Tag: a Tag of "2" sets BackgroundGrid to 2.
        /// OriginalSource lets one handler serve every grid button, so the element raising the
        /// event must carry the Tag itself; a tag that is not a number is ignored.
        /// </summary>
        private void HandleSetBgGrid(object sender, RoutedEventArgs e)
        {
            var btn = e.OriginalSource as System.Windows.FrameworkElement;
            if (btn != null && btn.Tag != null && Document != null && Document.ActivePage != null)
            {
                var tagStr = btn.Tag.ToString();
                try
                {
                    var gridOption = Convert.ToInt32(tagStr);
                    Document.ActivePage.BackgroundGrid = gridOption;
                }catch(Exception)
                {

                }
            }
        }

        private void BtnToolCalculator_Click(object sender, RoutedEventArgs e)
        {
            WindowAppHelper.OpenCalc();
        }

        private void BtnToolOsk_Click(object sender, RoutedEventArgs e)
        {
            WindowAppHelper.OpenTabTip();
        }

        /// <summary>
        /// Spotlight and curtain exclude each other: checking one unchecks the other, whose
        /// Unchecked handler hides its tool.
        /// </summary>
        private void RBtnSpotlight_Checked(object sender, RoutedEventArgs e)
        {
            RBtnCover.IsChecked = false;
            DocWindow.SetToolVisible(PageToolEnum.Spotlight, true);
        }

        private void RBtnSpotlight_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Spotlight, false);
        }

        private void RBtnCover_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Curtain, false);
        }

        private void RBtnCover_Checked(object sender, RoutedEventArgs e)
        {
            RBtnSpotlight.IsChecked = false;
            DocWindow.SetToolVisible(PageToolEnum.Curtain, true);
        }

        /// <summary>
        /// Adds a region picked on screen as an image at its captured size, centred on the page:
        /// 300 by 200 on a 1600 by 900 page lands at x = 650, y = 350.
        /// </summary>
        private void BtnScreenshot_Click(object sender, RoutedEventArgs e)
        {
            CaptureRectWindow cw = new CaptureRectWindow();
            cw.HideSetBtn();
            cw.ShowDialog();
            if(cw.DialogResult == true)
            {
                ImageSource shot = cw.GetScreenshot();

                double areaW = DocWindow.PageWidth() * 0.5;
                double areaH = DocWindow.PageHeight() * 0.5;
                double w = cw.AreaRight - cw.AreaLeft;
                double h = cw.AreaBottom - cw.AreaTop;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                LSPageObjectImage obj = new LSPageObjectImage(shot, x, y, w, h);
                this.Document.ActivePage.AddObj(obj);
            }
        }

        /// <summary>
        /// The ruler, magnifier and timer buttons each show their tool on Checked and hide it on
        /// Unchecked; ListenDocWindow keeps the buttons right when the document window closes a
        /// tool itself.
        /// </summary>
        private void RBtnRulerCompass_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.RulerCompass, true);
        }

        private void RBtnRulerCompass_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.RulerCompass, false);
        }

        private void RBtnRuler180_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler180, true);
        }

        private void RBtnRuler180_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler180, false);
        }

        private void RBtnRulerAngle_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.RulerAngle, true);
        }

        private void RBtnRulerAngle_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.RulerAngle, false);
        }

        private void RBtnRuler30_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler30, true);
        }

        private void RBtnRuler30_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler30, false);
        }

        private void RBtnRuler45_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler45, true);
        }

        private void RBtnRuler45_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Ruler45, false);
        }

        private void RBtnMagnifier_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Magnifier, true);
        }

        private void RBtnMagnifier_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Magnifier, false);
        }

        private void RBtnTimer_Unchecked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Timer, false);
        }

        private void RBtnTimer_Checked(object sender, RoutedEventArgs e)
        {
            DocWindow.SetToolVisible(PageToolEnum.Timer, true);
        }

        /// <summary>
        /// Non-null only while the camera window is open.
        /// </summary>
        private LSCameraWindow cameraWindow;
        /// <summary>
        /// Receives the camera window's close and snapshot events on behalf of the toolbar.
        /// </summary>
        class CameraWindowListener : LSCameraWindowListener
        {
            SylaTraMainWindow2 mainWindow;
            public CameraWindowListener(SylaTraMainWindow2 w)
            {
                mainWindow = w;
            }

            /// <summary>
            /// Clearing the field before unchecking the button makes RBtnZhanTai_Unchecked find no
            /// window, so the closed window is not closed again.
            /// </summary>
            public void OnClosed()
            {
                mainWindow.cameraWindow = null;
                mainWindow.RBtnZhanTai.IsChecked = false;
            }

            /// <summary>
            /// Places a snapshot centred on the active page at its size in device-independent
            /// units, first creating a document, adding a board page or turning to page 0 when any
            /// of them is missing.
            /// </summary>
            public void OnSnapshot(BitmapSource bs)
            {
                double areaW = mainWindow.DocWindow.PageWidth() * 0.5;
                double areaH = mainWindow.DocWindow.PageHeight() * 0.5;
                double w = bs.Width;
                double h = bs.Height;
                double x = areaW - w * 0.5;
                double y = areaH - h * 0.5;
                if (mainWindow.Document == null)
                {
                    mainWindow.Document = new SylaTraDocument();
                }
                if (mainWindow.Document.PageCount == 0)
                {
                    var newPage = new SylaTraPage();
                    newPage.SetToBoardPage();
                    mainWindow.Document.AddPage(newPage);
                }
                if (mainWindow.Document.ActivePage == null)
                {
                    mainWindow.Document.TurnToPage(0);
                }
                LSPageObjectImage obj = new LSPageObjectImage(bs, x, y, w, h);
                mainWindow.Document.ActivePage.AddObj(obj);
            }
        }

        /// <summary>
        /// Opens at most one camera window, owned by the toolbar.
        /// </summary>
        private void RBtnZhanTai_Checked(object sender, RoutedEventArgs e)
        {
            if (cameraWindow == null)
            {
                cameraWindow = new LSCameraWindow();
                cameraWindow.Owner = this;
                cameraWindow.AddListener(new CameraWindowListener(this));
                cameraWindow.Show();
            }
        }

        /// <summary>
        /// Closes the camera window and forgets it; with none open it does nothing.
        /// </summary>
        private void RBtnZhanTai_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cameraWindow != null)
            {
                cameraWindow.Close();
                cameraWindow = null;
            }
        }

        private void MinBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging the minimised border moves the window with WPF's DragMove.
            this.DragMove();
        }

        /// <summary>
        /// Manual drag state: the window position and the cursor position taken when the left
        /// button went down.
        /// </summary>
        private bool isDragging;
        private LSTool.ScreenPoint dragStartPoint;
        private double windowLeft = -1;
        private double windowTop = -1;

        private void Main_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Keyboard focus moves to border first, taking it off a focused button such as
            // ZoomPageBtn, whose LostFocus handler closes its popup.
            System.Windows.Input.Keyboard.Focus(border);
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                this.windowLeft = this.Left;
                this.windowTop = this.Top;
                this.dragStartPoint = new LSTool.ScreenPoint();
                LSTool.GetCursorPos(out this.dragStartPoint);
                isDragging = true;
                // Capturing the mouse on border keeps move and up events coming even when the
                // cursor leaves the toolbar.
                Mouse.Capture(border);
            }
        }

        private void Main_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Released)
            {
                isDragging = false;
                Mouse.Capture(null);
            }
        }

        private void Main_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDragging)
            {
                LSTool.ScreenPoint screenPoint;
                screenPoint = new LSTool.ScreenPoint();
                LSTool.GetCursorPos(out screenPoint);
                // The window moves by the cursor's travel since the press: Left 100 and a cursor
                // going from 500 to 530 give Left 130.
                this.Left = this.windowLeft + (screenPoint.X - this.dragStartPoint.X);
                this.Top = this.windowTop + (screenPoint.Y - this.dragStartPoint.Y);
            }
        }

        /// <summary>
        /// Snaps to the primary screen's edges: within 10 of the left or top edge the window goes
        /// to -8, and near the right or bottom it overhangs by 8. On a 1920 wide screen with a 670
        /// wide window, x 1245 passes the 1240 limit and becomes 1258, while x 1235 stays.
        /// </summary>
        private void SetLocation(double x, double y)
        {
            if(x < 10)
            {
                x = -8;
            }else if(x > SystemParameters.PrimaryScreenWidth - ActualWidth - 10)
            {
                x = SystemParameters.PrimaryScreenWidth - ActualWidth + 8;
            }
            if(y < 10)
            {
                y = -8;
            }else if(y > SystemParameters.PrimaryScreenHeight - ActualHeight - 10)
            {
                y = SystemParameters.PrimaryScreenHeight - ActualHeight + 8f;
            }
            this.Left = x;
            this.Top = y;
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
        }

        private void MainForm_Deactivated(object sender, EventArgs e)
        {
        }

        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            // Asks the server for the latest version. No answer or a nonzero ret reports failure,
            // a version not above APP_UPGRADE_VERSION reports that this one is current, and
            // otherwise the user may open the download link.
            LCUpgradeJson json = LCServer.GetInstance().GetUpgrade();
            if (json == null || json.ret != 0)
                MessageBox.Show(this, "检查更新失败！", "提示");
            else if (json.version <= App.APP_UPGRADE_VERSION)
                MessageBox.Show(this, "当前已是最新版本。", "提示");
            else if (MessageBox.Show(this, "发现新版本，是否下载？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                LCServer.OpenLink(json.url);
        }

        private void OnAbout(object sender, RoutedEventArgs e)
        {
            AboutWindow win = new AboutWindow();
            win.Owner = this;
            // ForegroundRect covers the toolbar while the modal About window is open; ShowDialog
            // blocks, so it is hidden again once that window closes.
            ForegroundRect.Visibility = Visibility.Visible;
            win.ShowDialog();
            ForegroundRect.Visibility = Visibility.Hidden;
        }
    }
}
