using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The combo rating the HUD can show ("Great", "Excellent", ... as ComboLevelInfo
    /// classifies them).
    /// HeroHud keeps a field of this type but never makes one, so it adds nothing to
    /// AnimatedText.
    /// </summary>
    public class ComboMessageText : AnimatedText
    {
        public ComboMessageText(SpriteFont font, string text, Vector2 pos)
            : base(font, text, pos)
        {
        }
    }
}
