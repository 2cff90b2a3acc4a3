using System.Windows;
using System.Windows.Controls;

namespace SylaTra
{
    /// <summary>
    /// The element of an audio or video page object: the clip and a play/pause button. It plays
    /// only when the button is pressed, not each time the page is shown.
    /// </summary>
    public partial class ObjVideo : UserControl
    {
        bool isPlaying;
        bool hasVideo = true;

        public ObjVideo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An audio clip has no picture, so its box shows only the button.
        /// </summary>
        public bool HasVideo
        {
            get { return hasVideo; }
            set
            {
                hasVideo = value;
                myMediaElement.Visibility = hasVideo ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (isPlaying)
            {
                myMediaElement.Pause();
                BtnPlay.Content = "播放";
            }
            else
            {
                myMediaElement.Play();
                BtnPlay.Content = "暂停";
            }
            isPlaying = !isPlaying;
        }

        private void myMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Back to the start, so the next press plays the clip again.
            myMediaElement.Stop();
            BtnPlay.Content = "播放";
            isPlaying = false;
        }
    }
}
