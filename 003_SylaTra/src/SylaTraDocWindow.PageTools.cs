/*
 * Gathers the window's page tools: thin wrappers around the ink canvas, the X/Y offset labels, and
 * the overlay tools (rulers, curtain, spotlight, magnifier, timer). SetToolVisible shows or hides
 * an overlay and raises a matching Opened or Closed notice through NotifyPropertyChanged. For
 * rulers, that notice is left to OnRulerControlChanged, which handles the ruler control's own
 * change reports. Shapes drawn with the rulers reach OnRulerShapeCreated, are converted from
 * canvas to page coordinates and are added to the page on the canvas.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace SylaTra {
    public partial class SylaTraDocWindow : Window {
        /// <summary>
        /// PageWidth, PageHeight and CancelEditObject pass straight through to the ink canvas.
        /// </summary>
        public int PageWidth() {
            return PageInkCanvas.PageWidth();
        }

        public int PageHeight() {
            return PageInkCanvas.PageHeight();
        }

        public void CancelEditObject() {
            PageInkCanvas.CancelEditObject();
        }

        //页偏移量X
        private void UpdateOffsetXTip() {
            // Falls back to X:0 when there is no document or active page, so clearing the document
            // resets the label. An offset of 12.5 shows as X:12.5.
            if (Document != null && Document.ActivePage != null)
                Label_OffsetX.Content = "X:" + Document.ActivePage.OffsetX;
            else
                Label_OffsetX.Content = "X:0";
        }

        //页偏移量Y
        private void UpdateOffsetYTip() {
            if (Document != null && Document.ActivePage != null)
                Label_OffsetY.Content = "Y:" + Document.ActivePage.OffsetY;
            else
                Label_OffsetY.Content = "Y:0";
        }
        /// <summary>
        /// Ruler cases only set the ruler control's flag and raise no notice here. The other
        /// overlays are hidden with Hidden rather than Collapsed. Tools not listed are ignored.
        /// </summary>
        public void SetToolVisible(PageToolEnum tool, bool isOpen) {
            switch (tool) {
                case PageToolEnum.Ruler180:
                    RulersControl.Ruler180Visible = isOpen;
                    break;
                case PageToolEnum.Ruler30:
                    RulersControl.Ruler30Visible = isOpen;
                    break;
                case PageToolEnum.Ruler45:
                    RulersControl.Ruler45Visible = isOpen;
                    break;
                case PageToolEnum.RulerAngle:
                    RulersControl.RulerAngleVisible = isOpen;
                    break;
                case PageToolEnum.RulerCompass:
                    RulersControl.RulerCompassVisible = isOpen;
                    break;
                case PageToolEnum.Curtain:
                    if (isOpen) {
                        // Reset is called before the overlay is made visible, on every opening.
                        CoverControl.Reset();
                        CoverControl.Visibility = Visibility.Visible;
                        NotifyPropertyChanged("OnCurtainOpened");
                    }
                    else {
                        CoverControl.Visibility = Visibility.Hidden;
                        NotifyPropertyChanged("OnCurtainClosed");
                    }
                    break;
                case PageToolEnum.Spotlight:
                    if (isOpen) {
                        SpotlightControl.Reset();
                        SpotlightControl.Visibility = Visibility.Visible;
                        NotifyPropertyChanged("OnSpotlightOpened");
                    }
                    else {
                        SpotlightControl.Visibility = Visibility.Hidden;
                        NotifyPropertyChanged("OnSpotlightClosed");
                    }
                    break;
                case PageToolEnum.Magnifier:
                    // The magnifier is pointed at the ink canvas on both opening and closing,
                    // before the visibility changes.
                    MagnifierControl.SetVisual(this.PageInkCanvas);
                    if (isOpen) {
                        MagnifierControl.Reset();
                        MagnifierControl.Visibility = Visibility.Visible;
                        NotifyPropertyChanged("OnMagnifierOpened");
                    }
                    else {
                        MagnifierControl.Visibility = Visibility.Hidden;
                        NotifyPropertyChanged("OnMagnifierClosed");
                    }
                    break;
                case PageToolEnum.Timer:
                    // Unlike the curtain, spotlight and magnifier, the timer is not reset on
                    // opening.
                    if (isOpen) {
                        TimerControl.Visibility = Visibility.Visible;
                        NotifyPropertyChanged("OnTimerOpened");
                    }
                    else {
                        TimerControl.Visibility = Visibility.Hidden;
                        NotifyPropertyChanged("OnTimerClosed");
                    }
                    break;
                default:
                    break;
            }//switch end---------------------------------
        }

        /// <summary>
        /// Turns the ruler control's visibility changes into window notices named after the ruler
        /// with Opened or Closed, chosen from the control's current flag. Senders that are not
        /// LSControlRuler, and other property names, are ignored.
        /// </summary>
        private void OnRulerControlChanged(object sender, PropertyChangedEventArgs e) {
            LSControlRuler ruler = sender as LSControlRuler;
            if (ruler == null)
                return;

            switch (e.PropertyName) {
                case "Ruler180Visible":
                    if (ruler.Ruler180Visible)
                        NotifyPropertyChanged("OnRuler180Opened");
                    else
                        NotifyPropertyChanged("OnRuler180Closed");
                    break;
                case "Ruler30Visible":
                    if (ruler.Ruler30Visible)
                        NotifyPropertyChanged("OnRuler30Opened");
                    else
                        NotifyPropertyChanged("OnRuler30Closed");
                    break;
                case "Ruler45Visible":
                    if (ruler.Ruler45Visible)
                        NotifyPropertyChanged("OnRuler45Opened");
                    else
                        NotifyPropertyChanged("OnRuler45Closed");
                    break;
                case "RulerAngleVisible":
                    if (ruler.RulerAngleVisible)
                        NotifyPropertyChanged("OnRulerAngleOpened");
                    else
                        NotifyPropertyChanged("OnRulerAngleClosed");
                    break;
                case "RulerCompassVisible":
                    if (ruler.RulerCompassVisible)
                        NotifyPropertyChanged("OnRulerCompassOpened");
                    else
                        NotifyPropertyChanged("OnRulerCompassClosed");
                    break;
            }
        }

        /// <summary>
        /// Nothing is added when the canvas has no page or the geometry is null. Points are
        /// converted with GetPageCoord and lengths with GetPageDist before anything is stored.
        /// </summary>
        private void OnRulerShapeCreated(object sender, Geometry geometry) {
            if (PageInkCanvas.NotePage != null) {
                if (geometry == null)
                    return;

                if (geometry is EllipseGeometry) {
                    EllipseGeometry elliGeo = geometry as EllipseGeometry;
                    // An ellipse becomes a circle using RadiusX only; RadiusY is not read.
                    Point pt = PageInkCanvas.GetPageCoord(new Point(elliGeo.Center.X, elliGeo.Center.Y));
                    double radius = PageInkCanvas.GetPageDist(elliGeo.RadiusX);
                    LSPageObjectCicle cicle = new LSPageObjectCicle(pt.X, pt.Y, radius);
                    PageInkCanvas.NotePage.AddObj(cicle);
                }
                else if (geometry is LineGeometry) {
                    LineGeometry lineGeo = geometry as LineGeometry;
                    Point pt1 = PageInkCanvas.GetPageCoord(lineGeo.StartPoint), pt2 = PageInkCanvas.GetPageCoord(lineGeo.EndPoint);
                    // The line is built by replaying a pointer sequence, down at the start point
                    // and then drag and up at the end point, as if it were drawn by hand.
                    LSPageObjectLine line = new LSPageObjectLine();
                    line.ReceiveDownPoint(pt1.X, pt1.Y);
                    line.ReceiveDragPoint(pt2.X, pt2.Y);
                    line.ReceiveUpPoint(pt2.X, pt2.Y);
                    PageInkCanvas.NotePage.AddObj(line);
                }
                else if (geometry is PathGeometry) {
                    // Expects the first figure to hold a LineSegment followed by an ArcSegment;
                    // any other layout throws on the index or the casts. Points and arc size are
                    // rewritten in place, so the geometry object received is the one stored, now
                    // in page units.
                    PathGeometry pathGeo = geometry as PathGeometry;
                    PathFigure pathFigure = pathGeo.Figures[0];
                    pathFigure.StartPoint = PageInkCanvas.GetPageCoord(pathFigure.StartPoint);
                    LineSegment lineSegment = (LineSegment)pathFigure.Segments[0];
                    lineSegment.Point = PageInkCanvas.GetPageCoord(lineSegment.Point);
                    ArcSegment arcSegment = (ArcSegment)pathFigure.Segments[1];
                    arcSegment.Point = PageInkCanvas.GetPageCoord(arcSegment.Point);
                    arcSegment.Size = new Size(PageInkCanvas.GetPageDist(arcSegment.Size.Width), PageInkCanvas.GetPageDist(arcSegment.Size.Height));
                    LSPageObjectPath lsPath = new LSPageObjectPath(pathGeo);
                    PageInkCanvas.NotePage.AddObj(lsPath);
                }
            }
        }

        private void OnMagnifierClosing(object sender, RoutedEventArgs e) {
            // Closing buttons go through SetToolVisible so the Closed notice is raised, as when
            // the tool is hidden any other way.
            SetToolVisible(PageToolEnum.Magnifier, false);
        }

        private void OnTimerClosing(object sender, RoutedEventArgs e) {
            SetToolVisible(PageToolEnum.Timer, false);
        }

        // 页面偏移复位
        private void ResetMoveBtn_Click(object sender, RoutedEventArgs e) {
            // Only the offsets are set; the labels are not touched here and refresh when
            // OnPageModified receives OffsetX or OffsetY.
            if (Document != null && Document.ActivePage != null) {
                Document.ActivePage.OffsetX = 0.0;
                Document.ActivePage.OffsetY = 0.0;
            }
        }
    }
}
