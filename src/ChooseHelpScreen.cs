/*
 * Shows a help menu whose entries open a controls screen, a moveset screen (listed only when
 * Parasitus.CurrentUnlockedCombo is above zero) or exit, while the word "Invasion" pulses above
 * them letter by letter. Update steps a per-letter fade rate every 100 ms and adds the rates into
 * per-letter alpha values. Render draws each letter with a drop shadow at its alpha, but only
 * while no sub-screen is held in overlay. Shutdown stops the current music before the base
 * shutdown.
 */
using Wimbledon;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class ChooseHelpScreen : MenuScreen
    {
        private const string gameTitle = "Invasion";
        /// <summary>
        /// Alpha for each letter of gameTitle; Update clamps it to 0 to 255 so the byte cast in
        /// RenderMainTitleText stays valid.
        /// </summary>
        private float[] charFades;
        /// <summary>
        /// Amount added to the matching alpha on each Update; it rises by one per step and wraps
        /// from 6 to -4, so a letter brightens and then dims.
        /// </summary>
        private int[] fadeModifiers;
        private Vector2 titleMetrics;
        private Vector2 titlePosition;
        private int iFadeTime;
        private int iFadeIndex;
        private bool b2PModeEnabled;

        public ChooseHelpScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent) : base(game, parent)
        {
            MenuEntries.Add(new MenuEntry("Controls", 0));
            if (Parasitus.CurrentUnlockedCombo > 0)
            {
                MenuEntries.Add(new MenuEntry("Moveset", 1));
            }
            MenuEntries.Add(new MenuEntry("Back", 2));

            LeftBorder = 100.0f;
            canCloseMenu = CanCloseMenu;

            iFadeTime = 0;
            iFadeIndex = 0;
            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];
            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] = 0.0f;
                fadeModifiers[i] = 0;
            }

            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;

            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;

            titlePosition.Y = titleSafeArea.Y + 100;
            // Centres the scaled title in the title-safe area, 100 below its top: a safe area at X
            // 64 and width 1152, with a title 400 wide, gives X = 64 + 576 - 200 = 440.
            titlePosition.X = titleSafeArea.X + titleSafeArea.Width / 2 - titleMetrics.X / 2;

            InputHelper.InputTime = 30;
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                     // Opens a sub-screen only when none is open, so one already in use is not
                     // replaced.
                     if (overlay == null)
                     {
                         overlay = new ControllerHelpScreen(game, false, this);
                     }
                     break;
                case 1:
                     if (overlay == null)
                     {
                         overlay = new UnlockedMovesScreen(game, false, this);
                     }
                     break;
                case 2:
                    ExitMenu();
                    break;
                default:
                    break;
            }
        }

        public override GameState Update(GameTime gameTime)
        {
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;

            // Every 100 ms one letter's rate steps, visiting the letters in turn, so each of the
            // eight letters steps once every 800 ms; the timer resets to zero, dropping any
            // overshoot.
            if (iFadeTime >= 100)
            {
                iFadeTime = 0;

                int index = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[index]++;

                if (fadeModifiers[index] > 5)
                {
                    fadeModifiers[index] = -4;
                }

                iFadeIndex++;
            }

            // Rates are added once per call, not scaled by elapsed time: a rate of 5 takes a
            // letter from 0 to 255 in 51 calls.
            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0.0f, 255.0f);
            }

            return base.Update(gameTime);
        }
        public override void Shutdown()
        {
            game.GameScreen.StopCurrentMusic();
            base.Shutdown();
        }
        
        public override void Render(GameTime gameTime)
        {
            DrawDarkOverlay();
            base.Render(gameTime);
            if (overlay == null)
            {
                RenderMainTitleText(gameTime);
            }
        }

        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 position = Vector2.Zero;
            Vector2 shadowPosition = Vector2.Zero;

            position.Y = titlePosition.Y;
            position.X = titlePosition.X;

            float textWidth = 0.0f;

            Color titleColor = UIDefines.MenuTitleColor;
            Color shadowColor = UIDefines.MenuTitleShadow;
            float titleScale = GameFonts.TitleFontScale;


            // Each letter sits at the measured width of the prefix before it, so spacing matches
            // the font's layout of the whole word.
            for (int i = 0; i < gameTitle.Length; i++)
            {
                titleColor.A = (byte)charFades[i];
                shadowColor.A = titleColor.A;
                position.X = titlePosition.X + textWidth;
                // The shadow, 2 left and 2 down, is drawn first so the letter covers it; both use
                // the letter's alpha.
                shadowPosition.X = position.X - 2;
                shadowPosition.Y = position.Y + 2;
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), shadowPosition, shadowColor,
                    0f, origin, titleScale, SpriteEffects.None, 0f);
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), position, titleColor,
                    0f, origin, titleScale, SpriteEffects.None, 0f);
                Vector2 charMeasurement = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
                textWidth = charMeasurement.X * titleScale;
            }
        }
    }
}
