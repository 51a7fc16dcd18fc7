using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A line of text in screen pixels, drawn by a TextLayer with an optional border.
    /// </summary>
    public class AnimatedText
    {
        protected SpriteFont font;
        protected Vector2 pos;

        /// <summary>
        /// The point of the text (in unscaled text pixels) that sits on pos; the top left by
        /// default.
        /// </summary>
        protected Vector2 origin;

        public AnimatedText(SpriteFont font, string text, Vector2 pos)
        {
            this.font = font;
            this.pos = pos;
            Text = text;
            Colour = Color.White;
            Scale = 1;
            BaseScale = 1;
            Visible = true;
        }

        public string Text { get; set; }

        public Color Colour { get; set; }

        /// <summary>
        /// Size relative to BaseScale.
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// Size the font is drawn at before Scale, e.g. the menu font's scale.
        /// </summary>
        public float BaseScale { get; set; }

        public Color BorderColour { get; set; }

        /// <summary>
        /// Width of the border in pixels; 0 draws none.
        /// </summary>
        public int BorderThickness { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Draws the text, its border first, inside a begun SpriteBatch.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!Visible || string.IsNullOrEmpty(Text))
                return;
            float scale = Scale * BaseScale;
            for (int x = -1; x <= 1 && BorderThickness > 0; x++)
                for (int y = -1; y <= 1; y++)
                    if (x != 0 || y != 0)
                        spriteBatch.DrawString(font, Text, pos + new Vector2(x, y) * BorderThickness, BorderColour, 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, Text, pos, Colour, 0, origin, scale, SpriteEffects.None, 0);
        }
    }
}
