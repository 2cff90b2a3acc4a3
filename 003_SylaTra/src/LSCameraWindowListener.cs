using AForge.Video.DirectShow;
using AForge.Video;
using AForge.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace SylaTra
{
    public interface LSCameraWindowListener {
        void OnClosed();
        void OnSnapshot(BitmapSource bs);
    }
}
