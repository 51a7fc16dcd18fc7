using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// An axis-aligned rectangle with float coordinates: X, Y is the top-left corner.
    /// </summary>
    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// The right edge.
        /// </summary>
        public float X2
        {
            get { return X + Width; }
        }

        /// <summary>
        /// The bottom edge.
        /// </summary>
        public float Y2
        {
            get { return Y + Height; }
        }

        /// <summary>
        /// The top-left corner.
        /// </summary>
        public Vector2 Pos
        {
            get { return new Vector2(X, Y); }
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public Vector2 Centre
        {
            get { return new Vector2(X + Width / 2, Y + Height / 2); }
        }

        public Vector2 BottomRight
        {
            get { return new Vector2(X2, Y2); }
        }

        /// <summary>
        /// True when the two rectangles overlap; rectangles that only touch at an edge do not.
        /// </summary>
        public static bool IsCollision(RectangleF a, RectangleF b)
        {
            return a.X < b.X2 && b.X < a.X2 && a.Y < b.Y2 && b.Y < a.Y2;
        }
    }
}
