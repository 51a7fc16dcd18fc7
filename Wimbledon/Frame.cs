using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// One frame of a frame animation: a rectangle of a texture, an offset from the tile's
    /// position and how long it shows, in milliseconds.
    /// </summary>
    public class Frame
    {
        /// <summary>
        /// A copy of another frame.
        /// </summary>
        public Frame(Frame source)
            : this(source.Texture, source.TextureCoordinate, new Vector2(source.Width, source.Height),
                source.Deviation, source.AnimLength, source.Mirror, source.IsChanged)
        {
        }

        /// <param name="texture">The sheet; null draws from the tile's own texture.</param>
        /// <param name="pos">Top left of the frame on the sheet, in pixels.</param>
        /// <param name="isChanged">Marks the frame as needing its vertices worked out again.</param>
        public Frame(Texture2D texture, Vector2 pos, Vector2 size, Vector2 deviation, int animLength, bool mirror, bool isChanged)
        {
            Texture = texture;
            TextureCoordinate = pos;
            Width = (int)size.X;
            Height = (int)size.Y;
            Deviation = deviation;
            AnimLength = animLength;
            Mirror = mirror;
            IsChanged = isChanged;
        }

        /// <summary>
        /// Milliseconds the frame shows; 0 or less holds it.
        /// </summary>
        public int AnimLength { get; set; }

        /// <summary>
        /// Offset of the frame from the tile's position.
        /// </summary>
        public Vector2 Deviation { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Set when the frame was edited; cleared when a tile works out its vertices from it.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Draws the frame's picture flipped left to right in its rectangle.
        /// </summary>
        public bool Mirror { get; set; }

        public Texture2D Texture { get; set; }

        public Vector2 TextureCoordinate { get; set; }
    }
}
