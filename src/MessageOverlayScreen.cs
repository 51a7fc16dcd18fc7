using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Shows a centred title whose characters fade in one after another.
    /// </summary>
    public class MessageOverlayScreen : Screen
    {
        #region Fields

        String Message = "";
        float[] charFades;
        int[] fadeModifiers;
        Vector2 titleMetrics;
        Vector2 titlePosition;
        int iFadeTime;
        int iFadeIndex;
        #endregion

        #region initialization
        public MessageOverlayScreen(Parasitus game, String msg)
            : base(game)
        {
            Message = msg;
            isReady = false;
            
            iFadeTime = 0;
            iFadeIndex = 0;

            // An empty message gives zero-length arrays, and Update's modulo by
            // fadeModifiers.Length would then divide by zero.
            charFades = new float[Message.Length];
            fadeModifiers = new int[Message.Length];
            int i;
            for (i = 0 ; i < charFades.Length ; i++)
            {
                charFades[i] = 0f;
                fadeModifiers[i] = 0;
            }

            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.MenuSpriteFont.MeasureString(Message);
            // The message's top edge sits at the vertical centre of the title-safe area; only the
            // width is used for centring.
            titlePosition.Y = titleSafeArea.Y + titleSafeArea.Height / 2;
            titlePosition.X = titleSafeArea.X + titleSafeArea.Width / 2 - titleMetrics.X / 2;
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Advances the fade-in of the message characters.
        /// </summary>
        public override GameState Update(GameTime gameTime)
        {
            // update our timer
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;

            // Every 1/10th of a second, update the alpha for a character
            if (iFadeTime >= 100)
            {
                iFadeTime = 0;

                // The modulo wraps back to the first character, so every character's rate keeps
                // rising, one step each pass, up to the cap.
                int toModify = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[toModify]++;
                // Alpha rises by at most 5 per update, so a capped character goes from 0 to 255 in
                // 51 updates.
                if (fadeModifiers[toModify] > 5)
                    fadeModifiers[toModify] = 5;

                iFadeIndex++;
            }

            // Update the alpha of all of the characters in the string.
            int i;
            for (i = 0 ; i < charFades.Length ; i++)
            {
                charFades[i] += fadeModifiers[i];
                // The clamp keeps the alpha inside the byte range that RenderMessageText casts to.
                charFades[i] = MathHelper.Clamp(charFades[i], 0, 255);
            }

            return base.Update(gameTime);
        }

        /// <summary>
        /// Renders the message overlay
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            base.Render(gameTime);

            // The text is drawn only while no other overlay is showing.
            if (overlay == null)
            {
                RenderMessageText(gameTime);
            }

            game.SpriteBatch.End();
        }

        private void RenderMessageText(GameTime gameTime)
        {
            Vector2 zeroVec = Vector2.Zero;
            Vector2 shadowPos = Vector2.Zero;
            Vector2 charPos = Vector2.Zero;

            charPos.Y = titlePosition.Y;
            charPos.X = titlePosition.X;

            float xpos = 0f;

            // For each character in the message
            Color color = UIDefines.MenuTitleColor;
            Color shadow = UIDefines.MenuTitleShadow;
            for (int i = 0; i < Message.Length; ++i)
            {
                // Set the alpha level for this character. The character has already
                // been updated, so it should be drawn using the new level.
                color.A = (byte)charFades[i];
                shadow.A = color.A;

                // Figure out the position for this character
                charPos.X = titlePosition.X + xpos;
                // The shadow copy sits 2 pixels left and 2 pixels down from the text.
                shadowPos.X = charPos.X - 2;
                shadowPos.Y = charPos.Y + 2;

                // Draw the characters
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, Message[i].ToString(),
                    shadowPos, shadow, 0f, zeroVec, 1f, SpriteEffects.None, 0f);
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, Message[i].ToString(),
                    charPos, color, 0f, zeroVec, 1f, SpriteEffects.None, 0f);

                // Determine the position for the next character based on this characters size.
                Vector2 dist = GameFonts.MenuSpriteFont.MeasureString(Message.Substring(0, i + 1));
                xpos = dist.X;
            }
        }

        #endregion

    }
}
