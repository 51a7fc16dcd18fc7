/*
 * Declares a class holding only a private texture and a vector.
 */
using Wimbledon;

namespace Invasion
{
    public class Inventory
    {
        private Microsoft.Xna.Framework.Graphics.Texture2D helpTex;
        private Microsoft.Xna.Framework.Vector2 centreRect;
    }
}
