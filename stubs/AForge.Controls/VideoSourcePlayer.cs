// Stand-in for AForge.NET's AForge.Controls (the video player control), which no registry serves: a WinForms
// control that starts and stops its video source and paints the latest frame the source delivers.
using System.Drawing;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
        private IVideoSource videoSource;
        private Bitmap currentFrame;
        private readonly object frameLock = new object();

        public VideoSourcePlayer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Black;
        }

        /// <summary>
        /// The source whose frames are shown; setting it detaches the previous one and clears the picture.
        /// </summary>
        public IVideoSource VideoSource
        {
            get { return videoSource; }
            set
            {
                if (videoSource != null)
                    videoSource.NewFrame -= videoSource_NewFrame;
                videoSource = value;
                if (videoSource != null)
                    videoSource.NewFrame += videoSource_NewFrame;
                SetFrame(null);
            }
        }

        public void Start()
        {
            if (videoSource != null)
                videoSource.Start();
        }

        public void SignalToStop()
        {
            if (videoSource != null)
                videoSource.SignalToStop();
        }

        public void WaitForStop()
        {
            if (videoSource != null)
                videoSource.WaitForStop();
        }

        /// <summary>
        /// Runs on the source's thread: the frame is only valid during the event, so a copy is kept.
        /// </summary>
        private void videoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            SetFrame((Bitmap)eventArgs.Frame.Clone());
        }

        private void SetFrame(Bitmap frame)
        {
            lock (frameLock)
            {
                if (currentFrame != null)
                    currentFrame.Dispose();
                currentFrame = frame;
            }
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Invalidate));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            lock (frameLock)
            {
                if (currentFrame != null)
                    e.Graphics.DrawImage(currentFrame, ClientRectangle);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (videoSource != null)
                    videoSource.NewFrame -= videoSource_NewFrame;
                lock (frameLock)
                {
                    if (currentFrame != null)
                        currentFrame.Dispose();
                    currentFrame = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
