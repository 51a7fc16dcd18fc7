using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The game's two fonts (Content/Fonts/TitleFont and MenuFont) and the scale they are drawn
    /// at, which follows the back buffer height (1 at 720 lines).
    /// </summary>
    public static class GameFonts
    {
        public static SpriteFont TitleSpriteFont { get; private set; }
        public static SpriteFont MenuSpriteFont { get; private set; }
        public static float TitleFontScale { get; private set; }
        public static float MenuFontScale { get; private set; }

        public static Vector2 TitleFontScaleVec
        {
            get { return new Vector2(TitleFontScale); }
        }

        public static Vector2 MenuFontScaleVec
        {
            get { return new Vector2(MenuFontScale); }
        }

        /// <summary>
        /// Loads both fonts; called once from the game's LoadContent.
        /// </summary>
        public static void Load(ContentManager content)
        {
            TitleSpriteFont = content.Load<SpriteFont>("Fonts\\TitleFont");
            MenuSpriteFont = content.Load<SpriteFont>("Fonts\\MenuFont");
            TitleFontScale = MenuFontScale = WimbledonSettings.Display.BackBufferDimensions.Y / 720f;
        }
    }
}
