namespace ZaltaVex.Licensing.v4 {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed partial class Images {
        
        /// <summary>
        /// These fields start out null and are not assigned here, so code reading them must run
        /// after they are loaded.
        /// </summary>
        internal static System.Drawing.Image BigErrorImage;
        
        internal static System.Drawing.Image BigError7Image;
        
        internal static System.Drawing.Image BigInfoImage;
        
        internal static System.Drawing.Image BigKeysImage;
        
        internal static System.Drawing.Image BigWarningImage;
        
        internal static System.Drawing.Image BulletImage;
        
        internal static System.Drawing.Image ErrorImage;
        
        internal static System.Drawing.Image GoImage;
        
        internal static System.Drawing.Image HelpImage;
        
        internal static System.Drawing.Image Image10;
        
        internal static System.Drawing.Image Image11;
        
        internal static System.Drawing.Image Image12;
        
        internal static System.Drawing.Image Image13;
        
        internal static System.Drawing.Image Image14;
        
        /// <summary>
        /// This is an Icon rather than an Image, for use as a window icon.
        /// </summary>
        internal static System.Drawing.Icon Icon;
        
        internal static System.Drawing.Image Image15;
        
        internal static System.Drawing.Image Image16;
        
        /// <summary>
        /// The private constructor means no instance is ever created, so the class serves only as a
        /// holder for its static images.
        /// </summary>
        private Images() {
        }
    }
}
