// Stand-in for the Flash player control that ObjFlash hosts. The Flash player is a host program
// that cannot be had here: this one plays nothing and shows the name of the movie it was given.
using System.Windows.Controls;

namespace FlashPlayer
{
    public class FlashPlayer : ContentControl
    {
        private string movie;
        public string Movie
        {
            get { return movie; }
            set
            {
                movie = value;
                Content = value;
            }
        }

        /// <summary>
        /// Nothing plays, so there is nothing to stop.
        /// </summary>
        public void Stop()
        {
        }
    }
}
