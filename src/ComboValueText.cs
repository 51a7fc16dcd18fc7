using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The combo value the HUD can show.
    /// HeroHud keeps a field of this type but never makes one, so it adds nothing to
    /// AnimatedText.
    /// </summary>
    public class ComboValueText : AnimatedText
    {
        public ComboValueText(SpriteFont font, string text, Vector2 pos)
            : base(font, text, pos)
        {
        }
    }
}
