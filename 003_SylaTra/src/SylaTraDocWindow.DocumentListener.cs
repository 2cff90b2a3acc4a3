/*
 * Relays document change notices to the window that shows the document. The window registers one
 * listener instance with its document, and the document calls it when a property, the page list or
 * a page changes. Property changes are pushed into the ink canvas, either by rerunning the
 * window's mode setup or by rebuilding only the affected pen, eraser, shape or text settings. Pen
 * and eraser changes for a mode other than the current one are ignored here; UpdateEdit picks them
 * up when that mode is entered. Page list changes rebuild the thumbnails only in preview, and page
 * offset changes refresh the X/Y labels.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;

namespace SylaTra {
    //应用程序（文档窗口）
    public partial class SylaTraDocWindow : Window {
        private class DocumentListener : IDocumentListener {
            /// <summary>
            /// The window given at construction; every handler reads Document and PageInkCanvas
            /// through it, so it must be the window whose document holds this listener.
            /// </summary>
            private SylaTraDocWindow DocWnd;

            public DocumentListener(SylaTraDocWindow wind) {
                DocWnd = wind;
            }

            /// <summary>
            /// Dispatches on the property name string and ignores oldValue and newValue, rereading
            /// each current value from the document instead. Names not listed change nothing.
            /// </summary>
            public void OnPropertyChanged(SylaTraDocument sender, string name, object oldValue, object newValue) {
                switch (name) {
                    case "EditMode":   // 编辑模式改变
                        DocWnd.UpdateEdit();
                        break;
                    // PropertyChanged属性变化---------------------
                    case "ActivePage":    // 当前页被改变
                        // In edit view only the active page is on the canvas, so it is swapped in;
                        // in preview the whole thumbnail list is reconciled so the selection
                        // follows the new active page.
                        if (DocWnd.isEditMode) {
                            // 刷新页面视图
                            DocWnd.PageInkCanvas.NotePage = DocWnd.Document.ActivePage;
                        }
                        else {
                            DocWnd.OnPreview();    // 显示页面缩略视图
                        }
                        // The offset labels show the active page's offsets, so they are refreshed
                        // after a page change in either view.
                        DocWnd.UpdateOffsetXTip();
                        DocWnd.UpdateOffsetYTip();
                        break;
                    case "InkEraserShape": // 擦除图形
                    case "InkEraserSize":  // 擦除大小
                        // Applied only while the point-eraser mode is current; otherwise
                        // UpdateEdit builds the eraser when that mode is entered. Width and height
                        // both equal the eraser size, so a size of 8 gives an 8 by 8 square or
                        // circle.
                        if (DocWnd.Document.EditMode == DocEditMode.Mode1) {
                            double size = DocWnd.Document.InkEraserSize;
                            if (DocWnd.Document.InkEraserShape == InkEraserShapes.Rect)
                                DocWnd.PageInkCanvas.EraserShape = new RectangleStylusShape(size, size);
                            else
                                DocWnd.PageInkCanvas.EraserShape = new EllipseStylusShape(size, size);
                            // Reasserts the point-erase editing mode after the shape is replaced,
                            // the same order UpdateEdit uses for this mode.
                            DocWnd.PageInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                        }
                        break;
                    //-------------------------------
                    case "InkPenAttri":        // 笔属性
                        // Rebuilt only while the pen mode is current; the attributes match
                        // UpdateEdit's pen branch, but the cursor is left as it is.
                        if (DocWnd.Document.EditMode == DocEditMode.Mode11) {
                            DrawingAttributes da = new DrawingAttributes();
                            da.Color = DocWnd.Document.InkPenAttri.InkColor;
                            da.FitToCurve = DocWnd.Document.InkPenAttri.FitToCurve;
                            da.IgnorePressure = DocWnd.Document.InkPenAttri.IgnorePressure;
                            da.Width = DocWnd.Document.InkPenAttri.Thickness;
                            da.Height = DocWnd.Document.InkPenAttri.Thickness;
                            da.StylusTip = StylusTip.Ellipse;
                            da.IsHighlighter = false;
                            // Flattens the tip ellipse to a third of its height, then Rotate
                            // appends a 60 degree turn, giving a slanted nib: a thickness of 3
                            // becomes a 3 by 1 ellipse tilted 60 degrees.
                            Matrix tipTransform = new Matrix(1.0, 0.0, 0.0, 0.333333, 0.0, 0.0);
                            tipTransform.Rotate(60);
                            da.StylusTipTransform = tipTransform;
                            DocWnd.PageInkCanvas.PenDA = da;
                        }
                        break;
                    case "InkPencilAttri":        // 笔属性
                        // Pencil settings apply only in pencil mode, with a round tip of equal
                        // width and height and no tip transform.
                        if (DocWnd.Document.EditMode == DocEditMode.Mode10) {
                            DrawingAttributes da = new DrawingAttributes();
                            da.Color = DocWnd.Document.InkPencilAttri.InkColor;
                            da.FitToCurve = DocWnd.Document.InkPencilAttri.FitToCurve;
                            da.IgnorePressure = DocWnd.Document.InkPencilAttri.IgnorePressure;
                            da.Width = DocWnd.Document.InkPencilAttri.Thickness;
                            da.Height = DocWnd.Document.InkPencilAttri.Thickness;
                            da.StylusTip = StylusTip.Ellipse;
                            da.IsHighlighter = false;
                            DocWnd.PageInkCanvas.PenDA = da;
                        }
                        break;
                    case "InkWritingBrushAttri":
                        if (DocWnd.Document.EditMode == DocEditMode.Mode12) {
                            DrawingAttributes da = new DrawingAttributes();
                            da.Color = DocWnd.Document.InkWritingBrushAttri.InkColor;
                            da.FitToCurve = DocWnd.Document.InkWritingBrushAttri.FitToCurve;
                            da.IgnorePressure = DocWnd.Document.InkWritingBrushAttri.IgnorePressure;
                            da.Width = DocWnd.Document.InkWritingBrushAttri.Thickness;
                            da.Height = DocWnd.Document.InkWritingBrushAttri.Thickness;
                            da.StylusTip = StylusTip.Ellipse;
                            da.IsHighlighter = false;
                            // Scales the tip width to two thirds and appends a -30 degree turn; a
                            // thickness of 6 gives a 4 by 6 ellipse, tilted the other way from the
                            // pen's nib.
                            Matrix tipTransform = new Matrix(0.666666, 0.0, 0.0, 1.0, 0.0, 0.0);
                            tipTransform.Rotate(-30);
                            da.StylusTipTransform = tipTransform;
                            DocWnd.PageInkCanvas.PenDA = da;
                        }
                        break;
                    //高亮笔(荧光笔)
                    case "InkHighlighterAttri":        // 荧光笔属
                        if (DocWnd.Document.EditMode == DocEditMode.Mode13) {
                            DrawingAttributes da = new DrawingAttributes();
                            da.Color = DocWnd.Document.InkHighlighterAttri.InkColor;
                            da.FitToCurve = DocWnd.Document.InkHighlighterAttri.FitToCurve;
                            da.IgnorePressure = DocWnd.Document.InkHighlighterAttri.IgnorePressure;
                            da.Width = DocWnd.Document.InkHighlighterAttri.Thickness;
                            da.Height = DocWnd.Document.InkHighlighterAttri.Thickness;
                            da.StylusTip = StylusTip.Rectangle;
                            da.IsHighlighter = true;
                            DocWnd.PageInkCanvas.PenDA = da;
                        }
                        break;
                    // Fill, stroke and text settings below are pushed whatever the current mode
                    // is, unlike the pen and eraser cases.
                    case "ShapeFillBrush":    // 填充画刷
                        DocWnd.PageInkCanvas.ShapeFillBrush = DocWnd.Document.ShapeFillBrush;
                        break;
                    case "ShapeStrokeBrush":  // 边沿画刷
                        {
                            // A non-solid brush has no single colour, so ShapeDA's colour falls
                            // back to black while the brush itself still goes to the canvas.
                            Color strokeColor = Colors.Black;
                            if (DocWnd.Document.ShapeStrokeBrush is SolidColorBrush)
                                strokeColor = ((SolidColorBrush)(DocWnd.Document.ShapeStrokeBrush)).Color;
                            DocWnd.PageInkCanvas.ShapeStroke = DocWnd.Document.ShapeStrokeBrush;
                            DocWnd.PageInkCanvas.ShapeDA.Color = strokeColor;
                        }
                        break;
                    case "ShapeStrokeThickness":
                        DocWnd.PageInkCanvas.ShapeStrokeThickness = DocWnd.Document.ShapeStrokeThickness;
                        // The thickness goes both to the shape outline and to ShapeDA's width and
                        // height, keeping the two in step.
                        DocWnd.PageInkCanvas.ShapeDA.Width = DocWnd.Document.ShapeStrokeThickness;
                        DocWnd.PageInkCanvas.ShapeDA.Height = DocWnd.Document.ShapeStrokeThickness;
                        break;
                    case "ShapeStrokeDashArray":   // 画刷虚线
                        DocWnd.PageInkCanvas.ShapeStrokeDashArray = DocWnd.Document.ShapeStrokeDashArray;
                        break;
                    //文字属性
                    case "RecognitTextColor":      // 字体颜色
                        // The text colour is also copied into TextDA; the font, size and style
                        // cases below set only the matching canvas property.
                        DocWnd.PageInkCanvas.RecognitTextColor = DocWnd.Document.RecognitTextColor;
                        DocWnd.PageInkCanvas.TextDA.Color = DocWnd.Document.RecognitTextColor;
                        break;
                    case "RecognitTextFont":       // 字体名称
                        DocWnd.PageInkCanvas.RecognitTextFont = DocWnd.Document.RecognitTextFont;
                        break;
                    case "RecognitTextSize":       // 字体大小
                        DocWnd.PageInkCanvas.RecognitTextSize = DocWnd.Document.RecognitTextSize;
                        break;
                    case "RecognitTextBold":       // 粗体显示文字
                        DocWnd.PageInkCanvas.RecognitTextBold = DocWnd.Document.RecognitTextBold;
                        break;
                    case "RecognitTextItalic":     // 斜体显示文字
                        DocWnd.PageInkCanvas.RecognitTextItalic = DocWnd.Document.RecognitTextItalic;
                        break;
                    case "RecognitTextUnderline":  // 字体下划线
                        DocWnd.PageInkCanvas.RecognitTextUnderline = DocWnd.Document.RecognitTextUnderline;
                        break;
                };
            }

            /// <summary>
            /// The thumbnail list is rebuilt only in preview; in edit view the canvas shows just
            /// the active page, so nothing is updated here.
            /// </summary>
            public void OnPageAdded(SylaTraDocument sender, SylaTraPage page) {
                if (!DocWnd.isEditMode)
                    DocWnd.OnPreview();
            }

            public void OnPageRemoved(SylaTraDocument sender, SylaTraPage page) {
                if (!DocWnd.isEditMode)
                    DocWnd.OnPreview();
            }

            /// <summary>
            /// name must not be null, since Equals is called on it. The page argument is not
            /// compared with the active page, so a change on another page makes the labels reread
            /// and redisplay the active page's unchanged offsets.
            /// </summary>
            public void OnPageModified(SylaTraDocument sender, SylaTraPage page, string name, object param1, object param2) {
                if (name.Equals("OffsetX")) {
                    DocWnd.UpdateOffsetXTip();
                }
                else if (name.Equals("OffsetY")) {
                    DocWnd.UpdateOffsetYTip();
                }
            }
        }
    }
}
