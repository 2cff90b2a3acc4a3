namespace SylaTra.Properties {
    
    
    /// <summary>
    /// The cursor pictures. Their art is missing, so each is a blank placeholder: every get makes a
    /// new transparent 32 x 32 bitmap, which the caller owns and disposes.
    /// </summary>
    internal class Resources {
        
        internal static global::System.Drawing.Bitmap cursor_eraser { get { return new global::System.Drawing.Bitmap(32, 32); } }
        
        internal static global::System.Drawing.Bitmap cursor_pencil { get { return new global::System.Drawing.Bitmap(32, 32); } }
        
        internal static global::System.Drawing.Bitmap cursor_pen { get { return new global::System.Drawing.Bitmap(32, 32); } }
        
        internal static global::System.Drawing.Bitmap cursor_writingbrush { get { return new global::System.Drawing.Bitmap(32, 32); } }
        
        internal static global::System.Drawing.Bitmap cursor_highlight { get { return new global::System.Drawing.Bitmap(32, 32); } }
        
        internal static global::System.Drawing.Bitmap cursor_fill { get { return new global::System.Drawing.Bitmap(32, 32); } }
    }
}
