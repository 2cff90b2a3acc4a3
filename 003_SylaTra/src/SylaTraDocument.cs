/*
 * Holds an ordered list of pages, the index of the active page and a set of editing-tool settings
 * (eraser, pens, shape brushes, text style), and reports each change to the registered
 * IDocumentListener objects. Page-level events reach those listeners through the nested
 * PageListener. OpenDocument, AddPage and InsertPage attach this PageListener to each page, and it
 * forwards page callbacks into NotifyPageModified. OpenDocument and SaveDocument read and write a
 * binary layout: a marker string, version data, a skip block, the page count, then each page's own
 * data. The navigation and add, insert and remove methods keep _activePageIndex pointing at the
 * same page object where they can. Afterwards they raise ActivePage, CanPrev, CanNext and
 * PageCount notifications only for the values that actually changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;

namespace SylaTra
{
    /// <summary>
    /// LSNote文档，包含多个页面，每个页面对应于一个Canvas画布
    /// </summary>
    public class SylaTraDocument
    {
        #region 监听机制



        /// <summary>
        /// A HashSet means that registering the same listener twice still gives it one callback per
        /// event; the order in which listeners are called is not the order they were added.
        /// </summary>
        HashSet<IDocumentListener> listenerList = new HashSet<IDocumentListener>();

        /// <summary>
        /// 通知属性更改事件
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="oldValue">旧值</param>
        /// <param name="newValue">新值</param>
        private void NotifyPropertyChanged(string name, object oldValue, object newValue)
        {
            // A listener must not call AddListener or RemoveListener from inside a callback,
            // because changing the set while this foreach runs throws InvalidOperationException;
            // the same holds for the other Notify methods.
            foreach (IDocumentListener listener in listenerList)
            {
                // Every listener gets the document itself as sender, so one listener can serve
                // several documents.
                listener.OnPropertyChanged(this, name, oldValue, newValue);
            }
        }

        /// <summary>
        /// 通知新页面已添加事件
        /// </summary>
        /// <param name="page">新页面</param>
        private void NotifyPageAdded(SylaTraPage page)
        {
            foreach (IDocumentListener listener in listenerList)
            {
                // Raised only by AddPage and InsertPage; pages loaded by OpenDocument are added
                // without this event.
                listener.OnPageAdded(this, page);
            }
        }

        /// <summary>
        /// 通知页面已移除事件
        /// </summary>
        /// <param name="page">移除的页面</param>
        private void NotifyPageRemoved(SylaTraPage page)
        {
            foreach (IDocumentListener listener in listenerList)
            {
                // Raised after the page has left PageList and its PageListener has been detached.
                listener.OnPageRemoved(this, page);
            }
        }

        /// <summary>
        /// 通知页面被修改事件
        /// </summary>
        /// <param name="page">被修改的页面</param>
        /// <param name="name">修改的名称</param>
        /// <param name="param1">参数1</param>
        /// <param name="param2">参数2</param>
        private void NotifyPageModified(SylaTraPage page, string name, object param1, object param2)
        {
            foreach (IDocumentListener listener in listenerList)
            {
                // param1 and param2 carry whatever the forwarding PageListener passes: old and new
                // property values, added and removed object lists, or the modified object and
                // null.
                listener.OnPageModified(this, page, name, param1, param2);
            }

        }

        /// <summary>
        /// 添加一个文档监听器
        /// </summary>
        /// <param name="listener">要添加的监听器</param>
        public void AddListener(IDocumentListener listener)
        {
            // A null listener is ignored rather than stored.
            if (listener != null)
            {
                listenerList.Add(listener);
            }
        }
        /// <summary>
        /// 移除一个文档监听器
        /// </summary>
        /// <param name="listener">要移除的监听器</param>
        public void RemoveListener(IDocumentListener listener)
        {
            if (listener != null)
            {
                // Removing a listener that was never added does nothing.
                listenerList.Remove(listener);
            }
        }

        #endregion

        #region 编辑状态属性字段

        /// <summary>
        /// The document starts in Mode10; every setter below skips notification when the value is
        /// unchanged.
        /// </summary>
        DocEditMode editMode = DocEditMode.Mode10;
        /// <summary>
        /// 获取或设置当前文档的编辑状态
        /// </summary>
        public DocEditMode EditMode
        {
            get { return editMode; }
            set
            {
                // Returning early on an equal value means listeners only ever see real
                // transitions, never a notification whose old and new values match.
                if (editMode == value)
                {
                    return;
                }
                DocEditMode oldValue = editMode;
                editMode = value;
                // The field is updated before notifying, so a listener that reads EditMode during
                // the callback already sees the new mode.
                NotifyPropertyChanged("EditMode", oldValue, value);
            }
        }

        /// <summary>
        /// 非标尺辅助模式下的墨迹橡皮尺寸大小
        /// </summary>
        public const int SmallInkEraserSize = 15;
        /// <summary>
        /// 同点大小的橡皮尺寸大小
        /// </summary>
        public const int SameInkEraserSize = 30;
        /// <summary>
        /// 大橡皮尺寸大小
        /// </summary>
        public const int LargeInkEraserSize = 60;


        /// <summary>
        /// 墨迹擦除模式下的橡皮形态
        /// </summary>
        InkEraserShapes inkEraserShape;
        /// <summary>
        /// 获取或设置墨迹擦除方式
        /// </summary>
        public InkEraserShapes InkEraserShape
        {
            get { return inkEraserShape; }
            set { 
                if (inkEraserShape == value)
                {
                    return;
                }
                InkEraserShapes oldValue = inkEraserShape;
                inkEraserShape = value;
                NotifyPropertyChanged("InkEraserShape", oldValue, value);
            }

        }

        /// <summary>
        /// Starts at SameInkEraserSize, that is 30.
        /// </summary>
        int inkEraserSize = SameInkEraserSize;
        /// <summary>
        /// 获取或设置墨迹擦除时的橡皮大小
        /// </summary>
        public int InkEraserSize
        {
            get{ return inkEraserSize; }
            set { 
                // Zero and negative sizes are ignored silently: setting -5 leaves the size at 30
                // and raises no event.
                if (inkEraserSize == value || value <= 0)
                {
                    return;
                }
                int oldValue = inkEraserSize;
                inkEraserSize = value;
                NotifyPropertyChanged("InkEraserSize", oldValue, value);
            }
        }




        /// <summary>
        /// 以下是频繁用到的各类绘制模式下的属性
        /// </summary>
        InkPenAttributes inkPen = new InkPenAttributes(Color.FromArgb(255, 0, 0, 127), 4, true, true);
        /// <summary>
        /// 获取或设置墨迹笔绘制时的属性
        /// </summary>
        public InkPenAttributes InkPenAttri 
        { 
            get { return inkPen; }
            set 
            {
                // Null is rejected, so the pen attributes are never null; changing fields inside
                // the current object does not pass through this setter and raises no event.
                if (value == null || value == inkPen)
                {
                    return;
                }
                InkPenAttributes oldValue = inkPen;
                inkPen = value;
                NotifyPropertyChanged("InkPenAttri", oldValue, value);
            } 
        }

        /// <summary>
        /// Default pencil: opaque near-black, width 3.
        /// </summary>
        InkPenAttributes inkPencil = new InkPenAttributes(Color.FromArgb(255, 10, 10, 10), 3, true, true);
        /// <summary>
        /// 获取或设置墨迹铅笔绘制时的属性
        /// </summary>
        public InkPenAttributes InkPencilAttri 
        {
            get { return inkPencil; }
            set
            {
                // Same null and equality guard as the pen, so this property also never becomes
                // null.
                if (value == null || value == inkPencil)
                {
                    return;
                }
                InkPenAttributes oldValue = inkPencil;
                inkPencil = value;
                NotifyPropertyChanged("InkPencilAttri", oldValue, value);
            }
        }

        /// <summary>
        /// Default writing brush: opaque dark grey, width 6.
        /// </summary>
        InkPenAttributes inkWritingBrush = new InkPenAttributes(Color.FromArgb(255, 60, 60, 60),
            6, true, true);
        /// <summary>
        /// 获取或设置墨迹毛笔绘制时的属性
        /// </summary>
        public InkPenAttributes InkWritingBrushAttri 
        {
            get { return inkWritingBrush; }
            set
            {
                if (value == null || value == inkWritingBrush)
                {
                    return;
                }
                InkPenAttributes oldValue = inkWritingBrush;
                inkWritingBrush = value;
                NotifyPropertyChanged("InkWritingBrushAttri", oldValue, value);
            }
        }

        /// <summary>
        /// Default highlighter: half-transparent yellow (alpha 127), width 12.
        /// </summary>
        InkPenAttributes inkHighlighter = new InkPenAttributes(Color.FromArgb(127, 255, 255, 0),
            12, true, true);
        /// <summary>
        /// 获取或设置墨迹荧光笔绘制时的属性
        /// </summary>
        public InkPenAttributes InkHighlighterAttri 
        {
            get { return inkHighlighter; }
            set
            {
                if (value == null || value == inkHighlighter)
                {
                    return;
                }
                InkPenAttributes oldValue = inkHighlighter;
                inkHighlighter = value;
                NotifyPropertyChanged("InkHighlighterAttri", oldValue, value);
            }
        }

        /// <summary>
        /// Unlike the pen properties, the shape brushes accept null; only an equal value is
        /// skipped.
        /// </summary>
        Brush shapeFillBrush = Brushes.Black;
        /// <summary>
        /// 获取或设置形状填充所用的画刷
        /// </summary>
        public Brush ShapeFillBrush 
        {
            get { return shapeFillBrush; }
            set
            {
                if (value == shapeFillBrush)
                {
                    return;
                }
                Brush oldValue = shapeFillBrush;
                shapeFillBrush = value;
                NotifyPropertyChanged("ShapeFillBrush", oldValue, value);
            }
        }
        /// <summary>
        /// Starts as the same shared Brushes.Black instance as the fill brush.
        /// </summary>
        Brush shapeStrokeBrush = Brushes.Black;
        /// <summary>
        /// 获取或设置形状轮廓线画刷
        /// </summary>
        public Brush ShapeStrokeBrush 
        {
            get { return shapeStrokeBrush; }
            set
            {
                if (value == shapeStrokeBrush)
                {
                    return;
                }
                Brush oldValue = shapeStrokeBrush;
                shapeStrokeBrush = value;
                NotifyPropertyChanged("ShapeStrokeBrush", oldValue, value);
            }
        }

        /// <summary>
        /// Outline width starts at 2; no range check is made, so zero or negative widths are stored
        /// and notified.
        /// </summary>
        double shapeStrokeThickness = 2;
        /// <summary>
        /// 获取或设置形状绘制的轮廓线宽度
        /// </summary>
        public double ShapeStrokeThickness 
        {
            get { return shapeStrokeThickness; }
            set
            {
                if (value == shapeStrokeThickness)
                {
                    return;
                }
                double oldValue = shapeStrokeThickness;
                shapeStrokeThickness = value;
                NotifyPropertyChanged("ShapeStrokeThickness", oldValue, value);
            }
        }

        /// <summary>
        /// Starts null, and the setter accepts null as well as any collection.
        /// </summary>
        DoubleCollection strokeDashArray;
        /// <summary>
        /// 获取或设置形状绘制的虚线数组
        /// </summary>
        public DoubleCollection ShapeStrokeDashArray 
        {
            get { return strokeDashArray; }
            set
            {
                if (value == strokeDashArray)
                {
                    return;
                }
                DoubleCollection oldValue = strokeDashArray;
                strokeDashArray = value;
                NotifyPropertyChanged("ShapeStrokeDashArray", oldValue, value);
            }
        }

        /// <summary>
        /// Color is a struct, so the equality check below compares the colour values, not
        /// references.
        /// </summary>
        Color textColor = Colors.Black;
        /// <summary>
        /// 文本对象绘制时所用的文字颜色
        /// </summary>
        public Color RecognitTextColor 
        {
            get { return textColor; }
            set
            {
                if (value == textColor)
                {
                    return;
                }
                Color oldValue = textColor;
                textColor = value;
                NotifyPropertyChanged("RecognitTextColor", oldValue, value);
            }
        }

        /// <summary>
        /// Text size starts at 40 and is stored without a range check.
        /// </summary>
        int textSize = 40;
        /// <summary>
        /// 文本对象绘制时所用的文字大小
        /// </summary>
        public int RecognitTextSize 
        {
            get { return textSize; }
            set
            {
                if (value == textSize)
                {
                    return;
                }
                int oldValue = textSize;
                textSize = value;
                NotifyPropertyChanged("RecognitTextSize", oldValue, value);
            }
        }
        /// <summary>
        /// Text font starts as the SimSun family.
        /// </summary>
        FontFamily textFont = new FontFamily("SimSun");
        /// <summary>
        /// 文本对象绘制时所用的文字字体
        /// </summary>
        public FontFamily RecognitTextFont 
        {
            get { return textFont; }
            set
            {
                if (value == textFont)
                {
                    return;
                }
                FontFamily oldValue = textFont;
                textFont = value;
                NotifyPropertyChanged("RecognitTextFont", oldValue, value);
            }
        }

        bool textBold;
        /// <summary>
        /// 文本对象绘制时所用的文字是否黑体
        /// </summary>
        public bool RecognitTextBold 
        {
            get { return textBold; }
            set
            {
                if (value == textBold)
                {
                    return;
                }
                textBold = value;
                // The old value is sent as !value: the early return guarantees the flag really
                // flipped, so the previous value was its opposite.
                NotifyPropertyChanged("RecognitTextBold", !value, value);
            }
        }
        bool textItalic;
        /// <summary>
        /// 文本对象绘制时所用的文字是否斜体
        /// </summary>
        public bool RecognitTextItalic 
        {
            get { return textItalic; }
            set
            {
                if (value == textItalic)
                {
                    return;
                }
                textItalic = value;
                // Same !value trick as the bold flag.
                NotifyPropertyChanged("RecognitTextItalic", !value, value);
            }
        }
        bool textUnderline;
        /// <summary>
        /// 文本对象绘制时所用的文字是否有下划线
        /// </summary>
        public bool RecognitTextUnderline 
        {
             get { return textUnderline; }
            set
            {
                if (value == textUnderline)
                {
                    return;
                }
                textUnderline = value;
                // Same !value trick as the bold flag.
                NotifyPropertyChanged("RecognitTextUnderline", !value, value);
            }
        }
        #endregion

        #region 页面属性
        /// <summary>
        /// 使用自定义的PageListener监听页面的事件
        /// </summary>
        private PageListener _pageListener;

        /// <summary>
        /// Turns each page callback into one NotifyPageModified call with the page as sender:
        /// property changes keep their name and old and new values, list changes use "ObjectList"
        /// with the added and removed lists, and object edits use "Object" with the object and
        /// null.
        /// </summary>
        class PageListener : IPageListener
        {
            /// <summary>
            /// Back-reference to the owning document, needed to reach its private
            /// NotifyPageModified.
            /// </summary>
            SylaTraDocument NoteDoc;
            public PageListener(SylaTraDocument doc)
            {
                NoteDoc = doc;
            }
            public void OnPagePropertyChanged(SylaTraPage sender, string name, object oldValue, object newValue)
            {
                NoteDoc.NotifyPageModified(sender, name, oldValue, newValue);
            }
           

            public void OnObjectListChanged(SylaTraPage sender, List<LSPageObject> added, List<LSPageObject> removed)
            {
                // param1 is the added list and param2 the removed list.
                NoteDoc.NotifyPageModified(sender, "ObjectList", added, removed);
            }

            public void OnObjectModified(SylaTraPage sender, LSPageObject obj)
            {
                NoteDoc.NotifyPageModified(sender, "Object", obj, null);
            }
        }

        /// <summary>
        /// 页面对象列表
        /// </summary>
        List<SylaTraPage> PageList = new List<SylaTraPage>();

        /// <summary>
        /// 获取文档中的所有页面
        /// </summary>
        public IEnumerator<SylaTraPage> Pages { get { return PageList.GetEnumerator(); } }

        /// <summary>
        /// 当前处于激活状态的文档页索引号
        /// </summary>
        int _activePageIndex = -1;

        /// <summary>
        /// 获取当前激活的页面
        /// </summary>
        public SylaTraPage ActivePage { 
            get
            {
                // -1 means no page is active; any other value is taken to be a valid index into
                // PageList.
                if (_activePageIndex != -1)
                {
                    return PageList[_activePageIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// 获取当前文档中包含的页面数
        /// </summary>
        public int PageCount { get { return PageList.Count; } }
        /// <summary>
        /// 是否可以切换到上一页面
        /// </summary>
        public bool CanPrev { get { return _activePageIndex > 0; } }
        /// <summary>
        /// 是否可以切换到下一页面
        /// </summary>
        public bool CanNext { get { return _activePageIndex < PageList.Count -1; } }
        /// <summary>
        /// 文档是否为空
        /// </summary>
        public bool IsEmpty 
        { 
            get
            {
                bool isEmpty = true;
                
                // A document with no pages counts as empty. Any page that is not of type
                // BoardPage, or that holds content, makes it non-empty.
                for(int i=0; i != PageList.Count; i++)
                {
                    SylaTraPage page = PageList[i];
                    // The || short-circuits, so page.IsEmpty() is asked only of board pages.
                    if( page.Type != SylaTraPageType.BoardPage || !page.IsEmpty())
                    {
                        isEmpty = false;
                        break;
                    }
                }

                return isEmpty;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造一个空文档
        /// </summary>
        public SylaTraDocument()
        {
            // One PageListener per document, shared by all of its pages, so page events from any
            // page are routed back to this document.
            _pageListener = new PageListener(this);
        }
        /// <summary>
        /// 构造一个文档，文档内容取自一个二进制流
        /// </summary>
        /// <param name="stream">包含文档内容的二进制流</param>
        public SylaTraDocument(Stream stream) : this()
        {
            // OpenDocument turns every failure, thrown exceptions included, into false, and this
            // constructor turns that into an exception.
            if (!OpenDocument(stream))
            {
                throw new Exception("从流中加载LSNoteDocument失败！");
            }
           
            if (PageCount > 0)
            {
                // Makes the first loaded page active; no listener can be registered yet inside the
                // constructor, so the resulting notifications reach nobody.
                TurnToPage(0);
            }
        }
        #endregion
        #region 文档方法
        /// <summary>
        /// 将一个二进制流打开为文档
        /// </summary>
        /// <param name="stream">包含文档对象的二进制流</param>
        /// <returns>成功返回true</returns>
        private bool OpenDocument(Stream stream)
        {
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                // The layout matches SaveDocument: a length-prefixed "SylaTra" marker, an int
                // version, an int count of further version ints, an int count of bytes to skip, an
                // int page count, then each page's own data.
                string flag = reader.ReadString();
                // ReadString expects the length-prefixed form that BinaryWriter.Write(string)
                // produces; a different marker returns false without throwing.
                if (!"SylaTra".Equals(flag))
                {
                    return false;
                }

                // The file is accepted if this version is 1 or if any of the extra version ints
                // read next is 1.
                int version = reader.ReadInt32();
                bool isTarget = (version == 1);

                //跳过范围
                int skipSize = reader.ReadInt32();
                for (int i = 0; i < skipSize; i++)
                {
                    // Every extra int is read even after a match, so the reader stays positioned
                    // at the skip block; for example version 3 followed by count 2 and values 2
                    // and 1 is accepted.
                    isTarget |= reader.ReadInt32() == 1;
                }
                if (!isTarget)
                {
                    return false;
                }
                //跳过字节
                skipSize = reader.ReadInt32();
                // A zero or negative count skips nothing.
                if (skipSize > 0)
                {
                    reader.ReadBytes(skipSize);
                }

                // skipSize is reused here as the page count.
                skipSize = reader.ReadInt32();
                for (int i = 0; i < skipSize; i++)
                {
                    SylaTraPage page = new SylaTraPage();
                    page.ReadFromStream(reader);
                    // Each loaded page gets the shared PageListener before it joins the list, so
                    // its later edits reach document listeners.
                    page.AddListener(_pageListener);
                    PageList.Add(page);
                }
                
            }
            catch (System.Exception )
            {
                // Any read error ends loading; pages already read remain in PageList, and the
                // stream constructor then throws.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 将文档保存至一个流
        /// </summary>
        /// <param name="stream">输出目的流，必须可以写入</param>
        public bool SaveDocument(Stream stream)
        {
            try
            {
                BinaryWriter wr = new BinaryWriter(stream);

                // The header written here is exactly what OpenDocument accepts: marker, version 1,
                // zero extra version ints and zero skip bytes. The active page index and the
                // editing settings are not written.
                wr.Write("SylaTra");
                //文件版本1
                wr.Write(1);
                //跳过范围
                wr.Write(0);
                //跳过字节
                wr.Write(0);

                wr.Write(PageList.Count);
                foreach (SylaTraPage page in PageList)
                {
                    // Pages are written in list order, so reading them back keeps their indexes.
                    page.WriteToStream(wr);
                }
            }
            catch (Exception )
            {
                // Write errors are reported as false; anything written before the error stays in
                // the stream.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 切换到上一页面
        /// </summary>
        /// <returns>成功返回true</returns>
        public bool PrevPage()
        {
            // CanPrev is checked first, so TurnToPage is never called with a negative index from
            // here.
            return CanPrev && TurnToPage(_activePageIndex - 1);
        }
        /// <summary>
        /// 切换到下一页面
        /// </summary>
        /// <returns>成功返回true</returns>
        public bool NextPage()
        {
            // With no active page and at least one page, CanNext is true and -1 + 1 is 0, so
            // NextPage activates the first page.
            return CanNext && TurnToPage(_activePageIndex + 1);
        }
        /// <summary>
        /// 切换到指定页面
        /// </summary>
        /// <param name="page">要切换至的指定页面对象</param>
        /// <returns>成功返回true</returns>
        public bool TurnToPage(SylaTraPage page)
        {
            // A page that is not in this document gives index -1, which TurnToPage treats as
            // clearing the active page.
            return TurnToPage(IndexOfPage(page));
        }
        /// <summary>
        /// 切换到指定索引号所对应的页面
        /// </summary>
        /// <param name="index">要切换到的页面索引号,以0开始</param>
        /// <returns>成功返回true</returns>
        public bool TurnToPage(int index)
        {
            // Only the upper bound is checked: with PageCount 3, index 5 returns false and changes
            // nothing, while any negative index, such as -2, sets the active index to -1 and
            // returns true.
            if (index < PageCount)
            {
                // The old values are taken before the index changes, so only values that really
                // changed are notified below.
                SylaTraPage oldValue = ActivePage;
                bool oldCanPrev = CanPrev;
                bool oldCanNext = CanNext;
                if (index < 0)     //if pageCount == 0, -1 means no page is shown
                {
                    _activePageIndex = -1;
                }
                else
                {
                    _activePageIndex = index;
                }
                // This is a reference comparison, so turning to the page that is already active
                // raises nothing but still returns true.
                if (oldValue != ActivePage)
                {
                    NotifyPropertyChanged("ActivePage", oldValue, ActivePage);
                }
                if (oldCanPrev != CanPrev)
                {
                    // CanPrev is a bool that has changed, so its new value is the negation of the
                    // old one.
                    NotifyPropertyChanged("CanPrev", oldCanPrev, !oldCanPrev);
                }
                if (oldCanNext != CanNext)
                {
                    NotifyPropertyChanged("CanNext", oldCanNext, !oldCanNext);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 在当前文档的末尾加入一个新页面
        /// </summary>
        /// <param name="page">要添加的新页面</param>
        public void AddPage(SylaTraPage page)
        {
            // A null page is ignored.
            if (page == null)
            {
                return;
            }
            // Appending can only turn CanNext from false to true, which happens when the last page
            // was active or when the list was empty with no page active.
            bool oldCanNext = CanNext;
            PageList.Add(page);
            // The PageListener is attached before listeners hear about the page, so edits made
            // from inside OnPageAdded are already forwarded; appending never moves the active
            // index.
            page.AddListener(_pageListener);

            NotifyPageAdded(page);
            if (oldCanNext != CanNext)
            {
                NotifyPropertyChanged("CanNext", oldCanNext, !oldCanNext);
            }
            // The old count is rebuilt as Count - 1 because exactly one page was appended.
            NotifyPropertyChanged("PageCount", PageList.Count - 1, PageList.Count);
        }
        /// <summary>
        /// 按指定索引号获取页面对象
        /// </summary>
        /// <param name="index">要获取的页面索引号，大于等于0小于PageCount</param>
        /// <returns>如果index值不在PageCount所指定的范围内，返回null</returns>
        public SylaTraPage GetPage(int index)
        {
            if (index < 0 || index >= PageCount)
            {
                return null;
            }
            return PageList[index];
        }
        /// <summary>
        /// 在文档的第index位置上插入新的一页
        /// </summary>
        /// <param name="index">要插入的索引位置，如果大于页面总数，将追加到最后，如果小于0，将插入最前</param>
        /// <param name="page">要插入的页面</param>
        public void InsertPage(int index, SylaTraPage page)
        {
            // Out-of-range indexes are clamped rather than rejected: with PageCount 4, index -3
            // becomes 0 and index 9 becomes 4, which appends.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > PageCount)
            {
                index = PageCount;
            }

            PageList.Insert(index, page);
            page.AddListener(_pageListener);
            // Inserting at or before the active page shifts that page one place right, so the
            // index is raised to keep ActivePage on the same object; for example, active 2 with an
            // insert at 1 gives active 3.
            if (index <= _activePageIndex)
            {
                _activePageIndex++;
                NotifyPageAdded(page);
                // The index reaches 1 here only if it was 0, meaning the first page was active and
                // the insert was at 0; that is the only case where CanPrev flips from false to
                // true.
                if (_activePageIndex == 1)
                {
                    NotifyPropertyChanged("CanPrev", false, true);
                }
                NotifyPropertyChanged("PageCount", PageList.Count - 1, PageList.Count);
            }
            else
            {
                NotifyPageAdded(page);
                // The active index is unchanged in this branch, so CanNext flips only if the
                // active page was the last one before the insert. With no pages and no active
                // page, -1 equals 1 - 2 and CanNext becomes true.
                if (_activePageIndex == PageCount - 2)
                {
                    NotifyPropertyChanged("CanNext", false, true);
                }
                NotifyPropertyChanged("PageCount", PageList.Count - 1, PageList.Count);
            }
        }
        /// <summary>
        /// 判定一个页面对象所在的索引位置
        /// </summary>
        /// <param name="page">指定的页面对象</param>
        /// <returns>返回-1表示该页面不属于当前文档</returns>
        public int IndexOfPage(SylaTraPage page)
        {
            // List.IndexOf uses the page's Equals, which is reference equality unless SylaTraPage
            // overrides it.
            return PageList.IndexOf(page);
        }

        /// <summary>
        /// 获取当前激活状态的页面的页索引
        /// </summary>
        /// <returns>如果没有激活状态的页面，返回-1</returns>
        public int IndexOfActivePage()
        {
            // Returns the raw index: -1 when no page is active.
            return _activePageIndex;
        }

        /// <summary>
        /// 移除指定页索引位置上的页面
        /// </summary>
        /// <param name="index">要移除的页索引</param>
        public void RemovePageAt(int index)
        {
            // Indexes outside the list are ignored.
            if (index < 0 || index > PageList.Count -1)
            {
                return ;
            }

            SylaTraPage page = PageList[index];
            bool oldCanPrev = CanPrev;
            bool oldCanNext = CanNext;
            page.RemoveListener(_pageListener);
            PageList.RemoveAt(index);
            // Removing the active page leaves no page active instead of selecting a neighbour;
            // RemoveActivePage behaves differently.
            if (index == _activePageIndex)
            {
                _activePageIndex = -1;
                NotifyPropertyChanged("ActivePage", page, null);
            }
            else if (index < _activePageIndex)
            {
                // Removing a page before the active one shifts the active page left, so the index
                // is lowered to keep ActivePage on the same object, and no ActivePage event is
                // needed.
                _activePageIndex--;
            }
            NotifyPageRemoved(page);
            if (oldCanPrev != CanPrev)
            {
                NotifyPropertyChanged("CanPrev", oldCanPrev, !oldCanPrev);
            }
            if (oldCanNext != CanNext)
            {
                NotifyPropertyChanged("CanNext", oldCanNext, !oldCanNext);
            }
            // The old count is rebuilt as Count + 1 because exactly one page was removed.
            NotifyPropertyChanged("PageCount", PageList.Count + 1, PageList.Count);
        }

        /// <summary>
        /// 移除当前激活状态的页面
        /// </summary>
        public void RemoveActivePage()
        {
            // With no active page there is nothing to remove.
            if (_activePageIndex < 0)
            {
                return;
            }
            SylaTraPage page = PageList[_activePageIndex];
            bool oldCanPrev = CanPrev;
            bool oldCanNext = CanNext;
            page.RemoveListener(_pageListener);
            PageList.RemoveAt(_activePageIndex);
            // When a previous page exists, it becomes active: with A, B, C and B active, A becomes
            // active. Otherwise the index stays put, now pointing at the following page. It drops
            // to -1 only when the last page was removed: A active in A, B activates B, and
            // removing the only page leaves none active.
            if (oldCanPrev || PageList.Count == 0)
            {
                _activePageIndex--;
            }
            // Always raised, because the removed page can never be the new active page.
            NotifyPropertyChanged("ActivePage", page, ActivePage);
            NotifyPageRemoved(page);
            if (oldCanPrev != CanPrev)
            {
                NotifyPropertyChanged("CanPrev", oldCanPrev, !oldCanPrev);
            }
            if (oldCanNext != CanNext)
            {
                NotifyPropertyChanged("CanNext", oldCanNext, !oldCanNext);
            }
            // The old count is rebuilt as Count + 1 because exactly one page was removed.
            NotifyPropertyChanged("PageCount", PageList.Count + 1, PageList.Count);
        }
        #endregion

        #region Canvas方法
        /// <summary>
        /// This function create a new SylaTraDocument with its newly created pages cloned from the current pages.
        /// </summary>
        /// <returns>new SylaTraDocument whose pages are cloned from the current pages </returns>
        public SylaTraDocument Clone()
        {
            // The new document is built by the normal constructor, so it has its own PageListener,
            // no listeners and the default editing settings; none of this document's settings are
            // copied.
            SylaTraDocument newDoc = new SylaTraDocument();
            // The active index is copied so the clone has the same page position active.
            newDoc._activePageIndex = _activePageIndex;
            // Replaces the empty list created by the constructor, so the clone never shares a list
            // with the original.
            newDoc.PageList = new List<SylaTraPage>();
            foreach (SylaTraPage current in PageList)
                newDoc.PageList.Add(current.Clone());
            return newDoc;
        }

        #endregion

    }
}
