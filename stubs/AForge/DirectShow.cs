// Stand-in for AForge.NET's DirectShow capture (AForge.Video.DirectShow), which no registry serves. The camera is a
// device that cannot be had here: the stand-in lists one camera, which delivers generated frames (a turning
// gradient with the frame number) at the chosen resolution.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>DirectShow's video input device category.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category: the stand-in camera for video input, none for any other.</summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(category == FilterCategory.VideoInputDevice
                ? new[] { new FilterInfo(VideoCaptureDevice.CameraName, VideoCaptureDevice.CameraMoniker) }
                : new FilterInfo[0])
        {
        }
    }

    public class VideoCapabilities
    {
        internal VideoCapabilities(int width, int height)
        {
            FrameSize = new Size(width, height);
        }

        public Size FrameSize { get; private set; }
    }

    public class VideoCaptureDevice : IVideoSource
    {
        internal const string CameraName = "Stand-in camera";
        internal const string CameraMoniker = @"@device:stand-in\camera";
        // About 15 frames a second.
        private const int FrameInterval = 66;

        private Thread thread;
        private ManualResetEvent stopEvent;

        public VideoCaptureDevice(string deviceMoniker)
        {
            VideoCapabilities = new[] { new VideoCapabilities(640, 480), new VideoCapabilities(320, 240) };
            VideoResolution = VideoCapabilities[0];
        }

        /// <summary>Raised on the capture thread; the frame is disposed when the handlers return.</summary>
        public event NewFrameEventHandler NewFrame;

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        /// <summary>Frame size used from the next frame on.</summary>
        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
            if (thread != null)
                return;
            stopEvent = new ManualResetEvent(false);
            thread = new Thread(WorkerThread) { IsBackground = true, Name = CameraName };
            thread.Start();
        }

        public void SignalToStop()
        {
            if (thread != null)
                stopEvent.Set();
        }

        public void WaitForStop()
        {
            if (thread == null)
                return;
            thread.Join();
            thread = null;
            stopEvent.Close();
        }

        private void WorkerThread()
        {
            for (int n = 0; !stopEvent.WaitOne(FrameInterval); n++)
            {
                Size size = VideoResolution.FrameSize;
                Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
                using (Bitmap frame = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics g = Graphics.FromImage(frame))
                    using (Brush brush = new LinearGradientBrush(rect, Color.SteelBlue, Color.Black, n * 3 % 360f))
                    using (Font font = new Font(FontFamily.GenericSansSerif, size.Height / 12f))
                    {
                        g.FillRectangle(brush, rect);
                        g.DrawString(CameraName + " #" + n, font, Brushes.White, 8, 8);
                    }
                    NewFrameEventHandler handler = NewFrame;
                    if (handler != null)
                        handler(this, new NewFrameEventArgs(frame));
                }
            }
        }
    }
}
