/*
 * Callback interface for two notifications: closing, and delivering a captured BitmapSource.
 */
using System.Windows.Media.Imaging;

namespace SylaTra
{
    public interface LSCameraWindowListener {
        void OnClosed();
        void OnSnapshot(BitmapSource bs);
    }
}
