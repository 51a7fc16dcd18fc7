/*
 * Shows a game-over menu. On creation it stops vibration on four player indices, pauses background
 * music and adds Retry and Quit entries. Each update advances a millisecond counter that drains
 * the saturation of one rendering-chain pass over three seconds, and it steps a per-letter fade-in
 * of the title. The title is drawn letter by letter with a drop shadow; the entries appear, and
 * selections count, only after about 1.5 seconds of menu rendering. Retry continues the game and
 * any other choice ends it.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Invasion
{
    public class GameOverScreen : MenuScreen
    {
        /// <summary>
        /// Elapsed time in milliseconds: Update adds Ticks * 0.0001, and a tick is 100 ns, so
        /// 10,000 ticks add 1.
        /// </summary>
        private float counter;
        /// <summary>
        /// Selections are ignored while this is true; RenderMenuItems clears it once the entries
        /// are first drawn.
        /// </summary>
        private bool bDisableInput = true;
        private Shader satShader;
        private EffectParameter satParam;
        private float satValue;

        // Game Over text
        private string Message = "";
        // Font fade effect
        private float[] charFades;
        /// <summary>
        /// fadeModifiers holds each letter's alpha step per update, and charFades holds its current
        /// alpha in 0 to 255.
        /// </summary>
        private int[] fadeModifiers;

        private Vector2 titleMetrics;
        private Vector2 titlePosition;
        private int iFadeTime;
        private int iFadeIndex;
        private Vector2 menuPosition;
        private int iMenuTime;

        public GameOverScreen(Parasitus game)
            : base(game, null)
        {
            counter = 0.0f;
            canCloseMenu = false;

            // The saturation fade only runs when pass 2 exists; its value at this moment becomes
            // the starting point of the fade.
            satShader = game.GameScreen.SceneManger.RenderingChain.Passes[2];
            if (satShader != null) {
                satParam = satShader.Parameters["saturation"];
                satValue = satParam.GetValueSingle();
            }

            InitText();
            MenuEntries.Add(new MenuEntry("Retry", (int)GameOverScreenOptions.Retry));
            MenuEntries.Add(new MenuEntry("Quit", (int)GameOverScreenOptions.Quit));

            // Stop the music
            SoundEngine.PauseBGM();

            bDisableInput = true;

            for (int i = 0; i < 4; ++i) {
                GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
            }
        }

        void InitText()
        {
            Message = "Game Over";

            isReady = false;
            iFadeTime = 0;
            iFadeIndex = 0;
            charFades = new float[Message.Length];
            fadeModifiers = new int[Message.Length];
            for (int i = 0; i < charFades.Length; ++i)
            {
                charFades[i] = 0;
                fadeModifiers[i] = 0;
            }

            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;

            titleMetrics = GameFonts.MenuSpriteFont.MeasureString(Message);
            titleMetrics.X *= GameFonts.MenuFontScaleVec.X;
            titleMetrics.Y *= GameFonts.MenuFontScaleVec.Y;
            // The title is centred by offsetting its left edge by half its scaled width, and its
            // top sits at the vertical middle of the safe area.
            titlePosition.Y = titleSafeArea.Y + (titleSafeArea.Height / 2);
            titlePosition.X = titleSafeArea.X + (titleSafeArea.Width / 2) - (titleMetrics.X / 2.0f);

            iMenuTime = 0;
            // The menu starts 20 units below the title, and its X is the centre line the entries
            // are laid out around.
            menuPosition.Y = titlePosition.Y + titleMetrics.Y + 20;
            menuPosition.X = titleSafeArea.X + (titleSafeArea.Width / 2);
        }

        void UpdateText(GameTime gameTime)
        {
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;
            // Every 100 ms one letter's step rises by 1, capped at 5, cycling through the 9
            // characters of Game Over. For example, letter 0 gets step 1 at 100 ms and step 2 at
            // 1000 ms. Any time past 100 ms is dropped on reset.
            if (iFadeTime >= 100) {
                // Less FPS
                iFadeTime = 0;
                int ii = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[ii]++;
                if (fadeModifiers[ii] > 5)
                    fadeModifiers[ii] = 5;
                iFadeIndex++;
            }

            // Each update adds the step to the alpha, so a letter at step 5 gains 5 per update
            // until it clamps at 255.
            for (int i = 0; i < charFades.Length; ++i)
            {
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0f, 255.0f);
            }
        }

        void RenderText(GameTime gameTime)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 position = Vector2.Zero;
            Vector2 offset = Vector2.Zero; // for a drop shadow
            Vector2 measurement = Vector2.Zero;
            position.Y = titlePosition.Y;
            position.X = titlePosition.X;
            float totalX = 0;
            Color color = UIDefines.MenuTitleColor;
            Color dropShadow = UIDefines.MenuTitleShadow;
            for (int i = 0; i < Message.Length; ++i) {
                color.A = (byte)charFades[i];
                dropShadow.A = color.A;
                // Each letter is placed at the scaled width of the prefix before it, so spacing
                // matches the whole string; its shadow is drawn first, 2 left and 2 down.
                position.X = titlePosition.X + totalX;
                offset.X = position.X - 2;
                offset.Y = position.Y + 2;
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, Message[i].ToString(), offset, dropShadow, 0.0f,
                    origin, GameFonts.MenuFontScale, SpriteEffects.None, 0.0f);
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, Message[i].ToString(), position, color, 0.0f, origin,
                    GameFonts.MenuFontScale, SpriteEffects.None, 0.0f);
                measurement = GameFonts.MenuSpriteFont.MeasureString(Message.Substring(0, i + 1));
                totalX = measurement.X * GameFonts.MenuFontScale;
            }
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Input unlocks only after RenderMenuItems has shown the entries.
            if (bDisableInput)
                return;

            switch ((GameOverScreenOptions)entryIndex) {
                case GameOverScreenOptions.Retry:
                    game.GameScreen.ContinueGame(true);
                    break;
                case GameOverScreenOptions.Quit:
                    game.GameScreen.GameOver();
                    break;
                default:
                    game.GameScreen.GameOver();
                    break;
            }
        }

        public override GameState Update(GameTime gameTime)
        {
            counter += gameTime.ElapsedGameTime.Ticks * 0.0001f;

            UpdateText(gameTime);

            // At counter 1500, remaining is 0.5 and saturation is half of satValue; after 3000 ms
            // no further values are set.
            if (counter < 3000f && satShader != null) {
                float remaining = 1f - counter / 3000f;
                float saturation = MathHelper.Lerp(0f, satValue, remaining);
                game.GameScreen.SceneManger.RenderingChain.Passes[2].Parameters["saturation"].SetValue(saturation);
            }

            return base.Update(gameTime);
        }

        public override void Render(GameTime gameTime)
        {
            // Immediate mode draws in call order, so the base content lies under the title.
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            base.Render(gameTime);

            RenderText(gameTime);

            game.SpriteBatch.End();
        }

        #region Publics
        public override void RenderMenuItems(GameTime gameTime)
        {
            iMenuTime += gameTime.ElapsedGameTime.Milliseconds;

            Vector2 position = menuPosition;
            // Nothing is drawn, and input stays locked, until iMenuTime passes 1500 ms.
            if (iMenuTime > 1500) {
                bDisableInput = false;
                for (int i = 0; i < _menuEntries.Count; i++) {
                    Color color;
                    float scale;
                    if (i == _selectedEntry) {
                        // heartbeat runs from 0 to 2, so the selected entry's scale pulses between
                        // the base scale and 0.1 above it.
                        float heartbeat = (float)Math.Sin(time * 3.0) + 1;
                        scale = GameFonts.MenuFontScale + (heartbeat * 0.05f);
                        color = UIDefines.MenuItemSelectedColor;
                    }
                    else {
                        color = UIDefines.MenuItemColor;
                        scale = GameFonts.MenuFontScale;
                    }

                    Vector2 origin = new Vector2(0, GameFonts.MenuSpriteFont.LineSpacing / 2f);
                    Vector2 measurement = _menuSpriteFont.MeasureString(_menuEntries[i].Text);
                    measurement *= scale;
                    // Each entry is centred on menuPosition.X by its scaled width, then the
                    // position moves down one line spacing.
                    position.X = menuPosition.X - (measurement.X / 2.0f);
                    game.SpriteBatch.DrawString(_menuSpriteFont, _menuEntries[i].Text, position, color, 0.0f,
                        origin, scale, SpriteEffects.None, 0.0f);
                    position.Y += _menuSpriteFont.LineSpacing;
                }
            }
        }
        #endregion
    }
}
