using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The back buffer the game draws to, and whether it waits for the vertical sync.
    /// </summary>
    public class DisplaySettings
    {
        public DisplaySettings()
        {
            BackBufferDimensions = new Vector2(1280, 720);
            VSync = true;
        }

        public Vector2 BackBufferDimensions { get; set; }

        public bool VSync { get; set; }

        /// <summary>
        /// True when the back buffer is wider than 4:3.
        /// </summary>
        public bool WideScreen
        {
            get { return BackBufferDimensions.X / BackBufferDimensions.Y > 4f / 3f; }
        }
    }
}
