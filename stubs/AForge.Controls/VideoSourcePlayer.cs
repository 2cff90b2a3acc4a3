// Stand-in for AForge.NET's AForge.Controls (the video player control), which no registry serves.
using System.Windows.Forms;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
    }
}
