// Stand-in for AForge.NET's video source contract (AForge.Video), which no registry serves.
using System;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        /// <summary>Owned by the source and disposed once the event returns; handlers keep a clone.</summary>
        public Bitmap Frame { get; private set; }
    }

    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;
        void Start();
        void SignalToStop();
        void WaitForStop();
    }
}
