using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// One shape of a character's body mask (standing, crawling, wall sliding...): its offset from
    /// the character and its size.
    /// </summary>
    public class RectMaskInfo
    {
        public Vector2 dev;
        public Vector2 dimensions;

        public RectMaskInfo(Vector2 dev, Vector2 dimensions)
        {
            this.dev = dev;
            this.dimensions = dimensions;
        }
    }
}
