using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AForge.Video.DirectShow;
using AForge.Video;
using System.Drawing;

namespace SylaTra
{
    /// <summary>
    /// LSCameraWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LSCameraWindow : Window
    {
        /// <summary>
        /// Filled in Window_Loaded; cb1 items are added in the same order, so cb1's index selects
        /// the matching device.
        /// </summary>
        private FilterInfoCollection videoDevices;
        private VideoCaptureDevice videoDevice;
        private VideoCapabilities[] videoCapabilities;
        public LSCameraWindow()
        {
            InitializeComponent();
        }

        #region ListenerManage
        /// <summary>
        /// Null and duplicate listeners are ignored on add, so each listener is notified at most
        /// once per event.
        /// </summary>
        private List<LSCameraWindowListener> listeners = new List<LSCameraWindowListener>();

        public void AddListener(LSCameraWindowListener listener)
        {
            if (listener != null && !listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(LSCameraWindowListener listener)
        {
            if (listener != null)
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// 向所有监听器通知关闭
        /// </summary>
        private void NotifyListenerOnClosed()
        {
            foreach (LSCameraWindowListener listener in listeners)
            {
                listener.OnClosed();
            }
        }

        /// <summary>
        /// 向所有监听器发送截图
        /// </summary>
        /// <param name="bs"></param>
        private void NotifyListenerOnSnapshot(BitmapSource bs)
        {
            foreach (LSCameraWindowListener listener in listeners)
            {
                listener.OnSnapshot(bs);
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // enumerate video devices
            videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

            if (videoDevices.Count != 0)
            {
                // add all devices to combo
                foreach (FilterInfo device in videoDevices)
                {
                    this.cb1.Items.Add(device.Name);
                }
            }
            else
            {
                // With no device, a placeholder item is shown and selected. cb1_SelectionChanged
                // therefore checks Count before indexing videoDevices.
                this.cb1.Items.Add("没有发现摄像设备");
            }
            this.cb1.SelectedIndex = 0;

            bool isEnable = !(videoDevices.Count == 0);
            cb1.IsEnabled = isEnable;
            cb2.IsEnabled = isEnable;
            btn1.IsEnabled = isEnable;
        }

        /// <summary>
        /// 关闭窗口回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            StopVideoSource();

            NotifyListenerOnClosed();

        }

        /// <summary>
        /// Stops the shown device, on close and before another device is chosen.
        /// </summary>
        private void StopVideoSource()
        {
            // Wait for the capture thread to stop before detaching the source from the player.
            if (vsp.VideoSource != null)
            {
                vsp.SignalToStop();
                vsp.WaitForStop();

                // 必须先断开连接， 否则会出现 object has been deleted 错误
                vsp.VideoSource = null;
                // Unhook the frame handler so the stopped device holds no reference to this window.
                videoDevice.NewFrame -= new NewFrameEventHandler(videoDevice_SnapshotFrame);
            }
        }

        private void cb1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The previous device is stopped and unhooked before the newly selected one starts.
            StopVideoSource();

            if (videoDevices.Count != 0)
            {
                videoDevice = new VideoCaptureDevice(videoDevices[this.cb1.SelectedIndex].MonikerString);
                EnumeratedSupportedFrameSizes(videoDevice);
            }

            if (videoDevice != null)
            {
                // The handler is attached before Start so frames are seen from the first one.
                videoDevice.NewFrame += new NewFrameEventHandler(videoDevice_SnapshotFrame);

                // show video device and resource usage
                vsp.VideoSource = videoDevice;
                vsp.Start();

            }
        }

        private void cb2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no capabilities, cb2 shows "Not supported" at index 0 while the array is empty.
            // The bounds check keeps that index out of the array.
            if ((videoDevice != null) && (videoCapabilities != null) && (videoCapabilities.Length != 0)
                && (cb2.SelectedIndex >= 0) && (cb2.SelectedIndex < videoCapabilities.Length))
            {
                // set video resolution
                videoDevice.VideoResolution = videoCapabilities[cb2.SelectedIndex];
                ResizeHost();
            }
        }

        /// <summary>
        /// 更改设备支持的视频格式
        /// </summary>
        /// <param name="videoDevice"></param>
        private void EnumeratedSupportedFrameSizes(VideoCaptureDevice videoDevice)
        {
            this.Cursor = Cursors.Wait;

            cb2.Items.Clear();

            try
            {
                videoCapabilities = videoDevice.VideoCapabilities;

                foreach (VideoCapabilities capability in videoCapabilities)
                {
                    cb2.Items.Add(string.Format("{0} x {1}",
                        capability.FrameSize.Width, capability.FrameSize.Height));
                }

                if (videoCapabilities.Length == 0)
                {
                    cb2.Items.Add("Not supported");
                }

                // Selecting index 0 raises cb2_SelectionChanged, which sets the resolution and
                // resizes the host.
                cb2.SelectedIndex = 0;
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Set by the snapshot button and cleared on the capture thread when a frame is taken, so
        /// one click yields one snapshot. The frame is sent with BeginInvoke, so the capture thread
        /// never waits for the UI thread, which may be waiting for it to stop.
        /// </summary>
        bool snapshotRequested;

        /// <summary>
        /// 回抓视频图片，用来截图用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void videoDevice_SnapshotFrame(object sender, NewFrameEventArgs eventArgs)
        {
            if (snapshotRequested)
            {
                snapshotRequested = false;
                Console.WriteLine(eventArgs.Frame.Size);
                // The frame belongs to the video source and is only valid during this handler, so
                // a copy is handed to the UI thread.
                Bitmap bmp = (Bitmap)(eventArgs.Frame.Clone());
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    NotifyListenerOnSnapshot(BitmapHelper.ToBitmapSource(bmp));
                    bmp.Dispose();
                }));
            }

        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            snapshotRequested = true;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeHost();
        }

        /// <summary>
        /// 调整画面的宽高比
        /// </summary>
        private void ResizeHost()
        {
            double width = this.grid2.ActualWidth;
            double height = this.grid2.ActualHeight;

            // Keeps the host at the frame's aspect ratio inside grid2; without a known frame size
            // it simply fills the area.
            if ((videoDevice != null) && (videoCapabilities != null) && (videoCapabilities.Length != 0))
            {
                double w;
                double h;
                double frameWidth = videoCapabilities[cb2.SelectedIndex].FrameSize.Width;
                double frameHeight = videoCapabilities[cb2.SelectedIndex].FrameSize.Height;
                // Area wider than the frame: fit the height. For example, area 800x400 with a
                // 640x480 frame gives h = 400 and w = 640/480*400 = 533.3. For an area of 400x800,
                // w = 400 and h = 480/640*400 = 300.
                if (width / height > frameWidth / frameHeight)
                {
                    h = height;
                    w = frameWidth / frameHeight * height;
                }
                else
                {
                    w = width;
                    h = frameHeight / frameWidth * width;
                }
                this.host.Width = w;
                this.host.Height = h;
            }
            else
            {
                this.host.Width = width;
                this.host.Height = height;
            }
        }
    }
}
