namespace SylaTra
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The curtain. It covers the page from the top; dragging the handle on its lower edge up
    /// draws it back and shows the page beneath, which the empty lower row leaves clickable.
    /// </summary>
    public partial class LSControlCover : UserControl
    {
        public LSControlCover()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closes the curtain over the whole page again.
        /// </summary>
        public void Reset()
        {
            PART_Open.Height = new GridLength(0);
        }

        private void PART_Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging up opens the curtain. The handle always stays on the page, so the
            // curtain can be pulled down again.
            double h = PART_Open.ActualHeight - e.VerticalChange;
            h = Math.Max(0, Math.Min(h, LayoutRoot.ActualHeight - PART_Thumb.Height));
            PART_Open.Height = new GridLength(h);
        }
    }
}
