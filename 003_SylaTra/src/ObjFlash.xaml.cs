using System.Windows.Controls;

namespace SylaTra
{
    /// <summary>
    /// The element of a Flash page object: it hosts the Flash player MyFlashShow.
    /// </summary>
    public partial class ObjFlash : UserControl
    {
        public ObjFlash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The movie file the player shows.
        /// </summary>
        public string Movie
        {
            get { return MyFlashShow.Movie; }
            set { MyFlashShow.Movie = value; }
        }

        public void Stop()
        {
            MyFlashShow.Stop();
        }
    }
}
