/*
 * A menu screen that offers Easy, Normal and Back while fading the game title in and out letter by
 * letter above the entries. Choosing a difficulty stores it in Parasitus.GameDifficulty and opens
 * one overlay screen: character select if the trooper is unlocked, otherwise the continue screen
 * when a save exists for the current player count, otherwise the tutorial choice. The constructor
 * measures the title and centres it once. After that, Update advances the per-letter fade state
 * and RenderMainTitleText reads it. The title is drawn only while no overlay is open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Xml.Serialization;

using Wimbledon;


namespace Invasion
{
    /// <summary>
    /// Screen for choosing the difficulty of the game
    /// </summary>
    public class ChooseDifficultyScreen : MenuScreen
    {

        /// <summary>
        /// Drawn one character at a time, and its length sizes both fade arrays, so the two must
        /// stay in step.
        /// </summary>
        private const string gameTitle = "Invasion";
        /// <summary>
        /// Current alpha of each title letter, kept between 0 and 255 by Update and cast to a byte
        /// when drawn.
        /// </summary>
        private float[] charFades;
        /// <summary>
        /// Per-letter amount added to that letter's alpha on every Update; each value climbs from 0
        /// up to 5 and then wraps to -4.
        /// </summary>
        private int[] fadeModifiers;
        private Vector2 titleMetrics, titlePosition;

        /// <summary>
        /// iFadeTime gathers elapsed milliseconds until 100; iFadeIndex counts the steps taken, and
        /// modulo the title length it picks the letter to step next.
        /// </summary>
        private int iFadeTime, iFadeIndex;
        private bool b2PModeEnabled;

        public ChooseDifficultyScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent) : base(game, parent)
        {
            // Create menu entries for the choices in the menu.
            MenuEntries.Add(new MenuEntry("Easy", (int)Difficulty.Easy));
            // OnSelectEntry switches on the entry index, so Easy must stay at 0, Normal at 1 and
            // Back at 2.
            MenuEntries.Add(new MenuEntry("Normal", (int)Difficulty.Normal));
            MenuEntries.Add(new MenuEntry("Back", 2));

            // Set the sizing of the menu entries
            LeftBorder = 100;

            // Set whether we can close the menu or not
            canCloseMenu = CanCloseMenu;

            // Setup vars for fading of title
            iFadeTime = 0;
            iFadeIndex = 0;

            // Every letter starts at zero alpha with no modifier, so the title begins invisible
            // and appears one letter per 100 ms step.
            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];

            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] = 0f;
                fadeModifiers[i] = 0;
            }

            Rectangle safeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);

            // MeasureString returns the unscaled size, so it is scaled to match the drawn title;
            // for example, a width of 200 at scale 1.5 becomes 300, and the title then starts 150
            // left of the safe area's centre.
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;

            titlePosition.Y = safeArea.Y + 100;
            titlePosition.X = safeArea.X + safeArea.Width / 2 - titleMetrics.X / 2;

            // Preselects Normal, index 1.
            _selectedEntry = 1;

            InputHelper.InputTime = 30;
        }

        /// <summary>
        /// Back leaves the menu without changing the difficulty; either difficulty choice falls
        /// through to open the next screen.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0: // Easy
                    {
                        Parasitus.GameDifficulty = Difficulty.Easy;
                        break;
                    }

                case 1: // Normal
                    {
                        Parasitus.GameDifficulty = Difficulty.Normal;
                        break;
                    }

                // Returns so that leaving the menu never also opens an overlay.
                case 2: // Back
                    {
                        ExitMenu();
                        return;
                    }
            }

            // Show character select screen if unlocked
            if (Parasitus.UnlockedTrooper)
            {
                // Every branch creates an overlay only when none exists, so repeated selections
                // cannot stack a second screen.
                if (overlay == null)
                {
                    overlay = new CharacterSelectScreen(this.game, false, this, true);
                }
            }
            else
            {
                // Otherwise - normal level select screen

                bool hasSave = false;

                // Saves are kept per player count, so the continue screen is offered only when a
                // save matches the current mode.
                if (game.GameScreen.Is2PlayerGame)
                {
                    hasSave = game.GameScreen.SaveGameSystem.HasTwoPlayerSave;
                }
                else
                {
                    hasSave = game.GameScreen.SaveGameSystem.HasOnePlayerSave;
                }

                if (hasSave == true)
                {
                    if (overlay == null)
                    {
                        overlay = new ContinueScreen(this.game, false, this, game.GameScreen.Is2PlayerGame);
                    }
                }
                else
                {
                    if (overlay == null)
                    {
                        overlay = new ChooseTutorialScreen(this.game, false, this, game.GameScreen.Is2PlayerGame);
                    }
                }
            }
        }

        /// <summary>
        /// Each time 100 ms gathers, the next letter's modifier goes up by one. With the eight
        /// letters of "Invasion", each letter is stepped every 800 ms, so its modifier runs 1, 2,
        /// 3, 4, 5, then -4, -3 and so on, making the letter brighten and then dim in a wave.
        /// Milliseconds beyond 100 are dropped when the timer resets.
        /// </summary>
        public override GameState Update(GameTime gameTime)
        {
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;

            if (iFadeTime >= 100)
            {
                iFadeTime = 0;

                int iIndex = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[iIndex]++;

                // Wrapping to a negative value is what makes a letter fade back out after reaching
                // full brightness.
                if (fadeModifiers[iIndex] > 5) fadeModifiers[iIndex] = -4;

                iFadeIndex++;
            }

            // This runs every frame rather than once per 100 ms step, so the speed of the fade
            // follows the frame rate.
            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0f, 255f);
            }

            return base.Update(gameTime);
        }

        /// <summary>
        /// Stops the current music before the base shutdown runs.
        /// </summary>
        public override void Shutdown()
        {
            game.GameScreen.StopCurrentMusic();
            base.Shutdown();
        }

        public override void Render(GameTime gameTime)
        {
            // The darkening comes first so that the menu entries and the title draw on top of it.
            DrawDarkOverlay();
            base.Render(gameTime);

            // The title is hidden while an overlay screen is showing.
            if (overlay == null)
            {
                RenderMainTitleText(gameTime);
            }
        }

        /// <summary>
        /// Letters are drawn one at a time so that each can carry its own alpha. Each letter's x
        /// position is the scaled width of every letter before it.
        /// </summary>
        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 pos = Vector2.Zero;
            Vector2 shadowPos = Vector2.Zero;

            pos.Y = titlePosition.Y;
            pos.X = titlePosition.X;

            float fXOffset = 0;

            Color GameTitleColor = UIDefines.MenuTitleColor;
            Color GameTitleShadow = UIDefines.MenuTitleShadow;

            float GameTitleScale = GameFonts.TitleFontScale;

            for (int i = 0; i < gameTitle.Length; i++)
            {
                GameTitleColor.A = (byte)charFades[i];
                // The shadow takes the letter's alpha so that both fade together.
                GameTitleShadow.A = GameTitleColor.A;

                pos.X = titlePosition.X + fXOffset;
                // The shadow sits 2 pixels left and 2 pixels down and is drawn first, so the
                // letter covers it.
                shadowPos.X = pos.X - 2; shadowPos.Y = pos.Y + 2;

                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(),
                    shadowPos, GameTitleShadow, 0, origin, GameTitleScale, SpriteEffects.None, 0);

                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(),
                    pos, GameTitleColor, 0, origin, GameTitleScale, SpriteEffects.None, 0);

                // Measuring the whole prefix up to letter i places the next letter after the full
                // width of the text drawn so far, instead of adding up single-letter widths.
                Vector2 charMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
                fXOffset = charMetrics.X * GameTitleScale;
            }
        }
    }
}
