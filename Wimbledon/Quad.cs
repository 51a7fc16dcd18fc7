using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A plain coloured rectangle in the world, drawn by a PrimitiveLayer where it was last
    /// mapped (MapVerts).
    /// </summary>
    public class Quad
    {
        public Quad(SceneManager sceneManager, Camera camera, Vector3 pos, int width, int height, Color colour)
        {
            Pos = pos;
            Dimensions = new Vector2(width, height);
            Colour = colour;
            MapVerts();
        }

        public Vector3 Pos { get; set; }

        public Vector2 Dimensions { get; set; }

        public Color Colour { get; set; }

        /// <summary>
        /// The world rectangle as of the last MapVerts.
        /// </summary>
        public Rectangle Bounds { get; private set; }

        /// <summary>
        /// Places the drawn rectangle at Pos with the current Dimensions.
        /// </summary>
        public virtual void MapVerts()
        {
            Bounds = new Rectangle((int)Pos.X, (int)Pos.Y, (int)Dimensions.X, (int)Dimensions.Y);
        }
    }
}
