/*
 * Shows a screen snapshot as the window background and lets the user pick a rectangle on it by
 * dragging, moving and resizing a frame. The frame can be locked to 4:3 or 16:9, and the window
 * also collects a file name. Window_Loaded takes the snapshot and places a default box.
 * canvas_MouseDown records which element was grabbed and copies the four edges. canvas_MouseMove
 * rebuilds the edges from that copy plus the drag offset, and updatePosition then moves every
 * handle, mask, label and the button bar. The ratio buttons and the drag code share rectFlag.
 * After the dialog closes, callers read the Area values, GetFileName and GetScreenshot, which
 * crops the background bitmap with the same Area values used as pixel offsets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SylaTra
{
    public partial class CaptureRectWindow : Window
    {
        /// <summary>
        /// Edges of the selection in window units, with Right and Bottom exclusive, so width is
        /// Right minus Left. The drag handlers clamp them to 0..ActualWidth and 0..ActualHeight and
        /// swap them so Left is not greater than Right and Top is not greater than Bottom.
        /// </summary>
        public int AreaLeft { get; private set; }
        public int AreaRight { get; private set; }
        public int AreaTop { get; private set; }
        public int AreaBottom { get; private set; }
        /// <summary>
        /// Derived views of the edges, for example Left 760 and Right 1160 give AreaX 760 and
        /// AreaWidth 400.
        /// </summary>
        public int AreaX { get { return AreaLeft; } }
        public int AreaY { get { return AreaTop; } }
        public int AreaWidth { get { return AreaRight - AreaLeft; } }
        public int AreaHeight { get { return AreaBottom - AreaTop; } }
        
        /// <summary>
        /// 获得文件名
        /// </summary>
        public string GetFileName()
        {
            // Text reaching here has already had the characters \ / : * ? " < > | stripped by
            // NameTextBox_TextChanged, and is trimmed of surrounding spaces.
            return FileNameTB.Text.Trim();
        }

        /// <summary>
        /// 设置文件名
        /// </summary>
        public void SetFileName(String fileName)
        {
            FileNameTB.Text = fileName;
        }

        /// <summary>
        /// 隐藏录制设置菜单按钮
        /// </summary>
        public void HideSetBtn()
        {
            // Also enables BtnOk regardless of whether a file name is present. The bar shrinks by
            // 42 by 24 on every call, so repeated calls keep shrinking it.
            BtnSetter.Visibility = System.Windows.Visibility.Collapsed;
            grid.Visibility = System.Windows.Visibility.Collapsed;
            BtnOk.IsEnabled = true;
            BtnBar.Width = BtnBar.Width - 42;
            BtnBar.Height = BtnBar.Height - 24;
        }

        /// <summary>
        /// 获得截图
        /// </summary>
        public ImageSource GetScreenshot()
        {
            // 取屏幕截图
            ImageBrush brush = Background as ImageBrush;
            // Background only becomes an ImageBrush in Window_Loaded, so before loading this
            // returns null; any exception from the crop also yields null rather than propagating.
            if (brush != null)
            {
                BitmapSource bitmapSource = brush.ImageSource as BitmapSource;
                if (bitmapSource != null)
                {
                    try
                    {
                        // 分割
                        return BitmapHelper.SplitImage(bitmapSource, new System.Windows.Int32Rect(AreaLeft, AreaTop, AreaRight - AreaLeft, AreaBottom - AreaTop));

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The snapshot and default area are set in Window_Loaded, so all Area values stay zero
        /// until the window has loaded.
        /// </summary>
        public CaptureRectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The snapshot is taken at load time, after ActualWidth and ActualHeight are known, which
        /// the centred default box relies on.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 取屏幕截图（背景）
            // 设为背景
            Background = new ImageBrush(BitmapHelper.ToBitmapSource(BitmapHelper.GetScreenSnapshot()));

            // 默认选区大小和位置
            AreaLeft = (int)(ActualWidth * 0.5 - 200);
            // Default box is 400 by 300 centred, for example a 1920 by 1080 window gives Left 760,
            // Right 1160, Top 390, Bottom 690.
            AreaRight = AreaLeft + 400;
            AreaTop = (int)(ActualHeight * 0.5 - 150);
            AreaBottom = AreaTop + 300;

            updatePosition();
        }

        // 更新坐标
        private void updatePosition()
        {
            // Rect0 is the visible frame of the selection and is also the drag target for moving
            // the whole area.
            Canvas.SetLeft(Rect0, AreaLeft);
            Canvas.SetTop(Rect0, AreaTop);
            Rect0.Width = AreaRight - AreaLeft;
            Rect0.Height = AreaBottom - AreaTop;


            // Handles are centred on their anchor point by subtracting half their width; the extra
            // -1 on right and bottom puts them on the last pixel inside, since those edges are
            // exclusive. With an 8-wide handle and Left 760, Right 1160, Rect1 sits at 756 and
            // Rect2 at 1155.
            double offset = Rect1.Width * 0.5;

            Canvas.SetLeft(Rect1, AreaLeft - offset);
            Canvas.SetTop(Rect1, AreaTop - offset);

            Canvas.SetLeft(Rect2, AreaRight - offset - 1);
            Canvas.SetTop(Rect2, AreaTop - offset);

            Canvas.SetLeft(Rect3, AreaLeft - offset);
            Canvas.SetTop(Rect3, AreaBottom - offset - 1);

            Canvas.SetLeft(Rect4, AreaRight - offset - 1);
            Canvas.SetTop(Rect4, AreaBottom - offset - 1);


            // Midpoint handles use integer division on the inclusive span, for example (760 + 1160
            // - 1) / 2 = 959.
            Canvas.SetLeft(Rect5, (AreaLeft + AreaRight - 1) / 2 - offset);
            Canvas.SetTop(Rect5, AreaTop - offset);

            Canvas.SetLeft(Rect6, AreaLeft - offset);
            Canvas.SetTop(Rect6, (AreaTop + AreaBottom - 1) / 2 - offset);

            Canvas.SetLeft(Rect7, AreaRight - offset - 1);
            Canvas.SetTop(Rect7, (AreaTop + AreaBottom - 1) / 2 - offset);

            Canvas.SetLeft(Rect8, (AreaLeft + AreaRight - 1) / 2 - offset);
            Canvas.SetTop(Rect8, AreaBottom - offset - 1);



            // Grid1 to Grid4 are strips lying along the top, left, right and bottom edges, sized
            // to the frame; canvas_MouseDown maps them to single-edge resizing.
            Canvas.SetLeft(Grid1, AreaLeft);
            Canvas.SetTop(Grid1, AreaTop - offset);
            Grid1.Width = Rect0.Width;

            Canvas.SetLeft(Grid2, AreaLeft - offset);
            Canvas.SetTop(Grid2, AreaTop);
            Grid2.Height = Rect0.Height;

            Canvas.SetLeft(Grid3, AreaRight - 1 - offset);
            Canvas.SetTop(Grid3, AreaTop);
            Grid3.Height = Rect0.Height;

            Canvas.SetLeft(Grid4, AreaLeft);
            Canvas.SetTop(Grid4, AreaBottom - 1 - offset);
            Grid4.Width = Rect0.Width;

        
            
            // Four masks cover everything outside the selection: top and bottom span the full
            // width, while left and right only span from Top to Bottom, so they tile without
            // overlapping.
            Canvas.SetLeft(RectTop, 0);
            Canvas.SetTop(RectTop, 0);
            RectTop.Width = ActualWidth;
            RectTop.Height = AreaTop;

            Canvas.SetLeft(RectBottom, 0);
            Canvas.SetTop(RectBottom, AreaBottom);
            RectBottom.Width = ActualWidth;
            RectBottom.Height = ActualHeight - AreaBottom;

            Canvas.SetLeft(RectLeft, 0);
            Canvas.SetTop(RectLeft, AreaTop);
            RectLeft.Width = AreaLeft;
            RectLeft.Height = AreaBottom - AreaTop;

            Canvas.SetLeft(RectRight, AreaRight);
            Canvas.SetTop(RectRight, AreaTop);
            RectRight.Width = ActualWidth - AreaRight;
            RectRight.Height = AreaBottom - AreaTop;

            //坐标Text
            CoordText.Text = (AreaRight - AreaLeft).ToString() + " X " + (AreaBottom - AreaTop).ToString();
            // The size label is placed just above the top-left corner; if there is no room above
            // (pane taller than AreaTop) it drops inside at AreaTop, and if it is wider than the
            // space right of AreaLeft it shifts to end at AreaLeft. For example AreaTop 10 with a
            // 20-tall pane puts it at y 10.
            double tmpx;
            double tmpy;

            if (CoordPane.ActualWidth > ActualWidth - AreaLeft)
            {
                tmpx = AreaLeft - CoordPane.ActualWidth;
            }
            else
            {
                tmpx = AreaLeft;
            }

            if (CoordPane.ActualHeight > AreaTop)
            {
                tmpy = AreaTop;
            }
            else
            {
                tmpy = AreaTop - CoordPane.ActualHeight;
            }
            Canvas.SetLeft(CoordPane, tmpx);
            Canvas.SetTop(CoordPane, tmpy);

        
            // The button bar's right side sits 2 units inside AreaRight and 5 units below the
            // area; if it would pass the window bottom it moves inside, above AreaBottom. For
            // example height 1080, AreaBottom 1060 and bar height 30 give 30 > 15, so y is 1025.
            // If the bar is wider than AreaRight it is pinned to x 0.
            if (BtnBar.ActualWidth > AreaRight)
            {
                tmpx = 0;
             }
            else
            {
                tmpx = AreaRight - BtnBar.ActualWidth-2;
            }

            if (BtnBar.ActualHeight > ActualHeight - AreaBottom - 5)
            {
                tmpy = AreaBottom - BtnBar.ActualHeight - 5;
            }
            else
            {
                tmpy = AreaBottom + 5;
            }
            Canvas.SetLeft(BtnBar, tmpx);
            Canvas.SetTop(BtnBar, tmpy);



        }
        /// <summary>
        /// Element grabbed on mouse down, compared by reference in canvas_MouseMove to choose move
        /// or resize; null means no drag is active.
        /// </summary>
        object tempRect;

        // 移动用
        Point tempPoint;
        /// <summary>
        /// Edges copied at mouse down. Every move recomputes from these plus the total offset, so
        /// truncation to int does not accumulate across events.
        /// </summary>
        int tempTop;
        int tempBottom;
        int tempLeft;
        int tempRight;
        /// <summary>
        /// 3 locks the ratio to 4:3 and 4 locks it to 16:9, while 0 leaves it free; 1 or 2 stop
        /// moving by Rect0 and make the ratio buttons reset to the default box.
        /// </summary>
        int rectFlag = 0;
             

        // 区域尺寸变更

        private void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            

            // The test order gives corners priority over edge strips and strips over the frame
            // body, so where a corner handle overlaps a strip the corner wins. Midpoint handles
            // Rect5 to Rect8 map to their strip so they resize the same edge.
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                // 判断按下的是哪个元素
                if (Rect1.IsMouseOver)
                {
                    tempRect = Rect1;
                }
                else if (Rect2.IsMouseOver)
                {
                    tempRect = Rect2;
                }
                else if (Rect3.IsMouseOver)
                {
                    tempRect = Rect3;
                }
                else if (Rect4.IsMouseOver)
                {
                    tempRect = Rect4;
                }
                else if (Grid1.IsMouseOver || Rect5.IsMouseOver)
                {
                    tempRect = Grid1;
                }
                else if (Grid2.IsMouseOver || Rect6.IsMouseOver)
                {
                    tempRect = Grid2;
                }
                else if (Grid3.IsMouseOver || Rect7.IsMouseOver)
                {
                    tempRect = Grid3;
                }
                else if (Grid4.IsMouseOver || Rect8.IsMouseOver)
                {
                    tempRect = Grid4;
                }
                else if (Rect0.IsMouseOver)
                {
                    tempRect = Rect0;
                }
                else
                {
                    tempRect = null;
                }

                // 如果按下了可操作的元素，记录初始状态
                if (tempRect != null)
                {
                    // Start point and edges are saved only when something was hit; a press
                    // elsewhere leaves tempRect null and later moves are ignored.
                    tempPoint = e.GetPosition(canvas);
                    tempLeft = AreaLeft;
                    tempRight = AreaRight;
                    tempTop = AreaTop;
                    tempBottom = AreaBottom;
                }
            }
        }

        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing tempRect ends the drag, so moves with the button still down after release
            // of an earlier press do nothing until a new press hits an element.
            tempRect = null;
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            

            // 鼠标左键未按下不作响应
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // 当前鼠标位置
            Point pt = e.GetPosition(canvas);

            // 移动区域
            if (tempRect == Rect0)
            {
                // When rectFlag is 1 or 2, grabbing Rect0 does nothing, because the resize branch
                // below is an else of the outer test.
                if (rectFlag != 1 && rectFlag != 2)
                {
                    

                // The same offset is added to all four edges, so the size stays fixed while
                // moving.
                double offsetx = pt.X - tempPoint.X;
                double offsety = pt.Y - tempPoint.Y;
                AreaLeft = (int)(tempLeft + offsetx);
                AreaRight = (int)(tempRight + offsetx);
                AreaTop = (int)(tempTop + offsety);
                AreaBottom = (int)(tempBottom + offsety);

                // 不能超出上边界
                if (AreaTop < 0)
                {
                    // Pushing past the top keeps the height, for example tempTop 100, tempBottom
                    // 400 dragged up 150 gives Top 0, Bottom 300.
                    AreaTop = 0;
                    AreaBottom = tempBottom - tempTop;
                }

                // 不能超出下边界
                else if (AreaBottom > (int)ActualHeight)
                {
                    // Pushing past the bottom shifts by the remaining room, for example height
                    // 1080, tempTop 700, tempBottom 1000 dragged down 200 gives Top 780, Bottom
                    // 1080.
                    AreaTop = tempTop + (int)(ActualHeight - tempBottom);
                    AreaBottom = (int)ActualHeight;
                }

                // 不能超出左边界
                if (AreaLeft < 0)
                {
                    AreaLeft = 0;
                    AreaRight = tempRight - tempLeft;
                }

                // 不能超出右边界
                else if (AreaRight > (int)ActualWidth)
                {
                    AreaLeft = tempLeft + (int)(ActualWidth - tempRight);
                    AreaRight = (int)ActualWidth;
                }

                // 更新UI
                updatePosition();
                // Returning here skips the resize code and the final swap, which a pure move does
                // not need.
                return;
                }
            }

            // 改变尺寸
            else if (tempRect != null)
            {
                // 变更之前的状态

                AreaLeft = tempLeft;
                // Resizing starts from the saved edges each time, and then only the edges
                // belonging to the grabbed element change: Rect1 is top-left, Rect2 top-right,
                // Rect3 bottom-left and Rect4 bottom-right.
                AreaRight = tempRight;
                AreaTop = tempTop;
                AreaBottom = tempBottom;



                // 上边的，只改变Y轴坐标
                if (tempRect == Rect1 || tempRect == Rect2 || tempRect == Grid1)
                {
                    // Top follows the vertical drag offset, clamped to 0..ActualHeight.
                    double tmpy = pt.Y - tempPoint.Y;
                    AreaTop = (int)(tempTop + tmpy);
                    if (AreaTop < 0)
                    {
                        AreaTop = 0;
                    }
                    else if (AreaTop > (int)ActualHeight)
                    {
                        AreaTop = (int)ActualHeight;
                    }
                    // This keeps the height from reaching zero or below when the top meets or passes
                    // the bottom. The bottom-edge branch pushes the bottom down instead.
                    if (AreaTop >= AreaBottom)
                    {
                        AreaTop = AreaBottom - 1;
                    }
                }

                // 左边的，只改变X轴坐标
                if (tempRect == Rect1 || tempRect == Rect3 || tempRect == Grid2)
                {
                    // Left follows the horizontal offset, clamped to the window and kept at least
                    // 1 unit left of AreaRight.
                    double tmpx = pt.X - tempPoint.X;
                    AreaLeft = (int)(tempLeft + tmpx);
                    if (AreaLeft < 0)
                    {
                        AreaLeft = 0;
                    }
                    else if (AreaLeft > (int)ActualWidth)
                    {
                        AreaLeft = (int)ActualWidth;
                    }
                    if (AreaLeft >= AreaRight)
                    {
                        AreaLeft = AreaRight - 1;
                    }
                }

                // 右边的，只改变X轴坐标
                if (tempRect == Rect2 || tempRect == Rect4 || tempRect == Grid3)
                {
                    // Right follows the horizontal offset and is kept at least 1 unit right of
                    // AreaLeft, the mirror of the left edge.
                    double tmpx = pt.X - tempPoint.X;
                    AreaRight = (int)(tempRight + tmpx);
                    if (AreaRight < 0)
                    {
                        AreaRight = 0;
                    }
                    else if (AreaRight > (int)ActualWidth)
                    {
                        AreaRight = (int)ActualWidth;
                    }
                    if (AreaRight <= AreaLeft)
                    {
                        AreaRight = AreaLeft + 1;
                    }
                }

                // 下边的，只改变Y轴坐标
                if (tempRect == Rect3 || tempRect == Rect4 || tempRect == Grid4)
                {
                    // Bottom follows the vertical offset and is kept at least 1 unit below
                    // AreaTop.
                    double tmpy = pt.Y - tempPoint.Y;
                    AreaBottom = (int)(tempBottom + tmpy);
                    if (AreaBottom < 0)
                    {
                        AreaBottom = 0;
                    }
                    else if (AreaBottom > (int)ActualHeight)
                    {
                        AreaBottom = (int)ActualHeight;
                    }
                    if (AreaBottom <= AreaTop)
                    {
                        AreaBottom = AreaTop + 1;
                    }
                }

                // 固定纵横比

                int aspectwidth = 0;
                // A zero ratio, when rectFlag is neither 3 nor 4, skips the aspect adjustment
                // entirely.
                int aspectheight = 0;

                if (rectFlag == 3)
                {
                    aspectwidth = 4;
                    aspectheight = 3;
                }
                else if (rectFlag == 4)
                {
                    aspectwidth = 16;
                    aspectheight = 9;
                }

                if (aspectwidth != 0 && aspectheight != 0)
                {
                    if (tempRect == Rect1)
                    {
                        // Cross-multiplying compares width/height with the ratio without division.
                        // If the box is relatively wider, height is rebuilt from width by moving
                        // Top with Bottom fixed; otherwise width is rebuilt from height by moving
                        // Left with Right fixed. For 4:3 with width 400 and height 200, 1200 >
                        // 800, so Top becomes Bottom - 300. When the rebuilt edge leaves the
                        // window it is clamped and the other edge is recomputed from the clamped
                        // size.
                        if (Math.Abs(AreaRight - AreaLeft) * aspectheight > Math.Abs(AreaBottom - AreaTop) * aspectwidth)
                        {
                            // Integer division truncates, so the ratio is approximate; at 16:9 a
                            // width of 401 gives height 401 * 9 / 16 = 225.
                            AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;

                            // 取最远值
                            if (AreaTop < 0)
                            {
                                AreaTop = 0;
                                AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                            else if (AreaTop > ActualHeight)
                            {
                                AreaTop = (int)ActualHeight;
                                AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                        }
                        else
                        {
                            AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;

                            // 取最远值
                            if (AreaLeft < 0)
                            {
                                AreaLeft = 0;
                                AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                            else if (AreaLeft > ActualWidth)
                            {
                                AreaLeft = (int)ActualWidth;
                                AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                        }
                    }
                    else if (tempRect == Rect2)
                    {
                        // Same rule as Rect1 but anchored at the bottom-left corner, so Top and
                        // Right are the edges that change.
                        if (Math.Abs(AreaRight - AreaLeft) * aspectheight > Math.Abs(AreaBottom - AreaTop) * aspectwidth)
                        {
                            AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;

                            // 取最远值
                            if (AreaTop < 0)
                            {
                                AreaTop = 0;
                                AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                            else if (AreaTop > ActualHeight)
                            {
                                AreaTop = (int)ActualHeight;
                                AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                        }
                        else
                        {
                            AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;

                            // 取最远值
                            if (AreaRight > ActualWidth)
                            {
                                AreaRight = (int)ActualWidth;
                                AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                            else if (AreaRight < 0)
                            {
                                AreaRight = 0;
                                AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                        }
                    }
                    else if (tempRect == Rect3)
                    {
                        // Anchored at the top-right corner, so Bottom and Left are the edges that
                        // change.
                        if (Math.Abs(AreaRight - AreaLeft) * aspectheight > Math.Abs(AreaBottom - AreaTop) * aspectwidth)
                        {
                            AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;

                            // 取最远值
                            if (AreaBottom > ActualHeight)
                            {
                                AreaBottom = (int)ActualHeight;
                                AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                            else if (AreaBottom < 0)
                            {
                                AreaBottom = 0;
                                AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                        }
                        else
                        {
                            AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;

                            // 取最远值
                            if (AreaLeft < 0)
                            {
                                AreaLeft = 0;
                                AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                            else if (AreaLeft > ActualWidth)
                            {
                                AreaLeft = (int)ActualWidth;
                                AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                        }
                    }
                    else if (tempRect == Rect4)
                    {
                        // Anchored at the top-left corner, so Bottom and Right are the edges that
                        // change.
                        if (Math.Abs(AreaRight - AreaLeft) * aspectheight > Math.Abs(AreaBottom - AreaTop) * aspectwidth)
                        {
                            AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;

                            // 取最远值
                            if (AreaBottom > ActualHeight)
                            {
                                AreaBottom = (int)ActualHeight;
                                AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                            else if (AreaBottom < 0)
                            {
                                AreaBottom = 0;
                                AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                            }
                        }
                        else
                        {
                            AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;

                            // 取最远值
                            if (AreaRight > ActualWidth)
                            {
                                AreaRight = (int)ActualWidth;
                                AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                            else if (AreaRight < 0)
                            {
                                AreaRight = 0;
                                AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                            }
                        }
                    }
                    else if (tempRect == Grid1)
                    {
                        // 取X轴坐标
                        AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        // Dragging the top strip sets the height, and width follows by growing
                        // AreaRight; if that leaves the window, Right is clamped and Top is
                        // recomputed to keep the ratio.
                        if (AreaRight > ActualWidth)
                        {
                            AreaRight = (int)ActualWidth;
                            AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        }
                        else if (AreaRight < 0)
                        {
                            AreaRight = 0;
                            AreaTop = AreaBottom - (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        }
                    }
                    else if (tempRect == Grid2)
                    {
                        // 取Y轴坐标
                        AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        // Dragging the left strip sets the width, and height follows by moving
                        // AreaBottom; overflow clamps Bottom and recomputes Left.
                        if (AreaBottom > ActualHeight)
                        {
                            AreaBottom = (int)ActualHeight;
                            AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        }
                        else if (AreaBottom < 0)
                        {
                            AreaBottom = 0;
                            AreaLeft = AreaRight - (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        }
                    }
                    else if (tempRect == Grid3)
                    {
                        // 取Y轴坐标
                        AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        // Dragging the right strip also derives height from width through
                        // AreaBottom, but overflow recomputes Right instead of Left.
                        if (AreaBottom > ActualHeight)
                        {
                            AreaBottom = (int)ActualHeight;
                            AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        }
                        else if (AreaBottom < 0)
                        {
                            AreaBottom = 0;
                            AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        }
                    }
                    else if (tempRect == Grid4)
                    {
                        // 取X轴坐标
                        AreaRight = AreaLeft + (AreaBottom - AreaTop) * aspectwidth / aspectheight;
                        // Dragging the bottom strip derives width from height through AreaRight;
                        // overflow clamps Right and recomputes Bottom.
                        if (AreaRight > ActualWidth)
                        {
                            AreaRight = (int)ActualWidth;
                            AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        }
                        else if (AreaRight < 0)
                        {
                            AreaRight = 0;
                            AreaBottom = AreaTop + (AreaRight - AreaLeft) * aspectheight / aspectwidth;
                        }
                    }
                }

                // 处理上下颠倒或左右颠倒的情况
                if (AreaTop > AreaBottom)
                {
                    // The ratio step can push an edge past its opposite, for example Top clamped
                    // to ActualHeight beyond Bottom, so swapping restores non-negative sizes
                    // before updatePosition lays things out.
                    int temp = AreaTop;
                    AreaTop = AreaBottom;
                    AreaBottom = temp;
                }
                if (AreaLeft > AreaRight)
                {
                    int temp = AreaLeft;
                    AreaLeft = AreaRight;
                    AreaRight = temp;
                }

                // 更新UI
                updatePosition();
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {

            // Setting DialogResult only works when the window was opened with ShowDialog, which
            // then returns true so the caller can read the area, name and screenshot.
            DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false, telling the caller to ignore the selection.
            DialogResult = false;
            Close();
        }

        private void BtnFull_Click(object sender, RoutedEventArgs e)
        {
            // Selects the whole window and drops any ratio lock, since a full window would
            // generally not match 4:3 or 16:9.
            AreaLeft = 0;
            AreaRight = (int)ActualWidth;
            AreaTop = 0;
            AreaBottom = (int)ActualHeight;
            Btn4B3.IsChecked = false;
            Btn16B9.IsChecked = false;
            rectFlag = 0;
            updatePosition();
        }

        private void BtnDesk_Click(object sender, RoutedEventArgs e)
        {
            // Uses the primary work area size from SystemParameters, anchored at 0,0 and clamped
            // to the window. Any exception is swallowed and the ratio lock is still cleared and
            // the layout redrawn.
            try
            {
            AreaLeft = 0;
            AreaTop = 0;
            AreaRight = (int)SystemParameters.WorkArea.Width;
            AreaBottom = (int)SystemParameters.WorkArea.Height;
                
            if (AreaRight > ActualWidth)
            {
                AreaRight = (int)ActualWidth;
            }
            if (AreaBottom > ActualHeight)
            {
                AreaBottom= (int)ActualHeight;
            }
            

            }
            catch (Exception)
            {
                
            }

            Btn4B3.IsChecked = false;
            Btn16B9.IsChecked = false;
            rectFlag = 0;
            updatePosition();
        }

        private void Btn16B9_Click(object sender, RoutedEventArgs e)
        {
            // The ratio buttons are mutually exclusive, so choosing one unchecks the other.
            Btn4B3.IsChecked = false;

            if (Btn16B9.IsChecked == true)
            {
                if (rectFlag == 1 || rectFlag == 2)
                {
                    // With rectFlag 1 or 2 the box resets to the centred default, 400 wide and 400
                    // * 9 / 16 = 225 tall.
                    AreaLeft = (int)(ActualWidth * 0.5 - 200);
                    AreaRight = AreaLeft + 400;
                    AreaTop = (int)(ActualHeight * 0.5 - 150);
                    AreaBottom = AreaTop + (400 * 9 / 16);
                }
                else
                {
                    // Otherwise Left, Top and width are kept and the height is set from width, for
                    // example width 400 gives height 225; if that passes the bottom, height is
                    // clamped and width shrinks to match.
                    AreaBottom = AreaTop + (AreaRight - AreaLeft) * 9 / 16;

                    if (AreaBottom > ActualHeight)
                    {
                        AreaBottom = (int)ActualHeight;
                        AreaRight = AreaLeft + (AreaBottom - AreaTop) * 16 / 9;
                    }
                }
                rectFlag = 4;
            }
            else
            {
                // Unchecking only removes the lock and keeps the current box.
                rectFlag = 0;
            }

            updatePosition();
        }

        private void Btn4B3_Click(object sender, RoutedEventArgs e)
        {
            // The same flow as Btn16B9_Click with 4:3, where the default box is 400 by 300 and
            // width 400 gives height 300.
            Btn16B9.IsChecked = false;

            if (Btn4B3.IsChecked == true)
            {
                if (rectFlag == 1 || rectFlag == 2)
                {
                    AreaLeft = (int)(ActualWidth * 0.5 - 200);
                    AreaRight = AreaLeft + 400;
                    AreaTop = (int)(ActualHeight * 0.5 - 150);
                    AreaBottom = AreaTop + (400 * 3 / 4);
                }
                else
                {
                    AreaBottom = AreaTop + (AreaRight - AreaLeft) * 3 / 4;

                    if (AreaBottom > ActualHeight)
                    {
                        AreaBottom = (int)ActualHeight;
                        AreaRight = AreaLeft + (AreaBottom - AreaTop) * 4 / 3;
                    }
                }
                rectFlag = 3;
            }
            else
            {
                rectFlag = 0;
            }

            updatePosition();
        }

        /// <summary>
        /// The settings window is modal and owned by this one, so this window is blocked until it
        /// closes.
        /// </summary>
        private void BtnSetter_Click(object sender, RoutedEventArgs e)
        {
            (new RecordSetterWindow { Owner = this }).ShowDialog();
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while InitializeComponent is still building the tree, before
            // BtnOk is assigned, hence the null checks.
            if (string.IsNullOrWhiteSpace(FileNameTB.Text))
            {
                if (BtnOk != null)
                    BtnOk.IsEnabled = false; 
            }
            else {

                // Characters not allowed in Windows file names are removed, for example "a:b"
                // becomes "ab".
                String tmp = FileNameTB.Text;

                tmp = tmp.Replace("\\", "");
                tmp = tmp.Replace("/", "");
                tmp = tmp.Replace(":", "");
                tmp = tmp.Replace("*", "");
                tmp = tmp.Replace("?", "");
                tmp = tmp.Replace("\"", "");
                tmp = tmp.Replace("<", "");
                tmp = tmp.Replace(">", "");
                tmp = tmp.Replace("|", "");

                if (!FileNameTB.Text.Equals(tmp))
                {
                    // Assigning Text raises TextChanged again, but that pass finds nothing to
                    // strip, so it does not loop. The caret is moved to the end because replacing
                    // Text resets it.
                    FileNameTB.Text = tmp;
                    FileNameTB.SelectionStart = tmp.Length;
                }
                // Text that was only forbidden characters and spaces ends up blank here and
                // disables BtnOk.
                if (BtnOk != null)
                    BtnOk.IsEnabled = !string.IsNullOrWhiteSpace(FileNameTB.Text);
            }
        }

       
        private void FileNameTB_TextInput(object sender, TextCompositionEventArgs e)
        {
        }


    }
}
