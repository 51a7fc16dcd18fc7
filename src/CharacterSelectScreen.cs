/*
 * Shows a menu where a player picks Ninja or Trooper and then moves on to a continue or tutorial
 * screen. A choice sets the static Player1IsTrooper or Player2IsTrooper flag, depending on which
 * player this instance serves. In a two-player game, the first player's instance opens a second
 * instance for player two as its overlay. That second instance reads its own pad-bound control set
 * in place of the base menu input. Update steps a per-letter alpha pulse for the game title, which
 * Render draws letter by letter with a shadow while no overlay is open.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;
using Wimbledon.Render;
using Wimbledon.Input;

namespace Invasion
{
    /// <summary>
    /// A 2D menu which allows the player to select characters
    /// </summary>
    public class CharacterSelectScreen : MenuScreen
    {
        const string gameTitle = "Invasion";
        /// <summary>
        /// One alpha value per title letter, clamped to 0..255 in Update.
        /// </summary>
        float[] charFades;
        /// <summary>
        /// Per-letter step added to that letter's alpha on every update; Update cycles it through
        /// 1..5, then wraps it to -4 and it climbs again.
        /// </summary>
        int[] fadeModifiers;
        Vector2 titleMetrics;
        Vector2 titlePosition;
        /// <summary>
        /// iFadeTime sums milliseconds toward the next step; iFadeIndex counts steps and, taken
        /// modulo the title length, picks the letter.
        /// </summary>
        int iFadeTime, iFadeIndex;

        bool b2PModeEnabled = false;
        bool isFirstPlayer;

        #region Properties

        protected GameControls p2Controls;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game"></param>
        /// <param name="CanCloseMenu"></param>
        /// <param name="parent"></param>
        public CharacterSelectScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent, bool isPlayer1)
            : base(game, parent)
        {
            isFirstPlayer = isPlayer1;
            string playerSig = "Player " + (isPlayer1 ? "1" : "2") + ": ";

            // The entry ids 0, 1 and 2 are the indexes that OnSelectEntry switches on.
            MenuEntries.Add(new MenuEntry(playerSig + "Ninja", 0));
            MenuEntries.Add(new MenuEntry(playerSig + "Trooper", 1));
            MenuEntries.Add(new MenuEntry("Back", 2));

            LeftBorder = 100;
            canCloseMenu = CanCloseMenu;

            iFadeTime = 0;
            iFadeIndex = 0;
            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];
            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] = 0;
                fadeModifiers[i] = 0;
            }

            // calculate metrics
            Rectangle screenSize = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;
            titlePosition.Y = screenSize.Y + 100;
            // The title width is scaled to match the scale used when drawing, then centred in the
            // title-safe area.
            titlePosition.X = screenSize.X + screenSize.Width / 2 - titleMetrics.X / 2;

            InputHelper.InputTime = 30; // set up a delay of half a second between inputs

            // Only the player-two instance builds its own controls; player one uses the base menu
            // input.
            if (!isFirstPlayer)
                CreateScreenControls();
        }

        protected void CreateScreenControls()
        {
            p2Controls = new GameControls(PlayerDevice.Trooper, game.GameScreen.ObjectLayer);

            p2Controls.AddInput("Up", Keys.Up, GamePadKeys.DPadUp);
            p2Controls.AddInput("Down", Keys.Down, GamePadKeys.DPadDown);
            p2Controls.AddInput("Left", Keys.Left, GamePadKeys.DPadLeft);
            p2Controls.AddInput("Right", Keys.Right, GamePadKeys.DPadRight);

            p2Controls.AddInput("Confirm", Keys.X, GamePadKeys.A);
            p2Controls.AddInput("Cancel", Keys.S, GamePadKeys.B);
            p2Controls.AddInput("Exit", Keys.Escape, GamePadKeys.Start);

            p2Controls.UseCheckInput = false;
            p2Controls.RestrictToPad = true;
        }

        /// <summary>
        /// An entry has been selected
        /// </summary>
        /// <param name="entryIndex"></param>
        protected override void OnSelectEntry(int entryIndex)
        {
            // Back leaves before any character flag is set.
            switch (entryIndex)
            {
                case 2:
                    ExitMenu();
                    return;
            }

            if (entryIndex == 0)
            {
                if (isFirstPlayer)
                    Parasitus.Player1IsTrooper = false;
                else
                    Parasitus.Player2IsTrooper = false;
            }
            if (entryIndex == 1)
            {
                if (isFirstPlayer)
                    Parasitus.Player1IsTrooper = true;
                else
                    Parasitus.Player2IsTrooper = true;
            }
      
            // pull in this game screens save game system
            SaveGameSystem saveGameSystem = game.GameScreen.SaveGameSystem;

            // Computed before the two-player branch but used only after it.
            bool hasSave = game.GameScreen.Is2PlayerGame ? saveGameSystem.HasTwoPlayerSave 
                                                         : saveGameSystem.HasOnePlayerSave;

            // In co-op, player one's choice opens this same screen for player two, and only player
            // two's choice leads on to the save check.
            if (game.GameScreen.Is2PlayerGame && isFirstPlayer)
            {
                // An overlay is created only when none is open, so repeated confirmations don't
                // replace it.
                if (overlay == null)
                {
                    overlay = new CharacterSelectScreen(game, false, this, false);
                }
                return;
            }
            

            // A matching save leads to the continue screen; otherwise the tutorial choice follows.
            if (hasSave)
            {
                if (overlay == null)
                {
                    overlay = new ContinueScreen(game, false, this, game.GameScreen.Is2PlayerGame);
                }
            }
            else
            {
                if (overlay == null)
                {
                    overlay = new ChooseTutorialScreen(game, false, this, game.GameScreen.Is2PlayerGame);
                }
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public override GameState Update(GameTime gameTime)
        {
            // update fades
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;
            // Every 100 ms one letter's step moves up by one, so with the eight letters of
            // gameTitle each letter is stepped every 800 ms. A step goes 0, 1 and on up to 5, then
            // wraps to -4 and climbs again. Letters therefore brighten and dim in a staggered wave
            // over a ten-step cycle of 8 seconds.
            if (iFadeTime >= 100)
            {
                iFadeTime = 0;

                // modify current index
                int i = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[i]++;
                if (fadeModifiers[i] > 5)
                {
                    fadeModifiers[i] = -4;
                }
            
                // increment index
                iFadeIndex ++;
            }
            // apply modifiers
            for (int i = 0; i < charFades.Length; i++)
            {
                // Applied on every Update rather than on each 100 ms tick, so the fade speed
                // follows the frame rate.
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0, 255);
            }

            return base.Update(gameTime);
        }

        /// <summary>
        /// Remove this on the menus
        /// </summary>
        protected override void CheckInput()
        {
            if (isFirstPlayer)
            {
                base.CheckInput();
                return;
            }
            // Up wraps from the first entry to the last, and Down wraps from the last entry to the
            // first.
            if (p2Controls["Up", false])
            {
                _selectedEntry--;

                if (_selectedEntry < 0)
                    _selectedEntry = _menuEntries.Count - 1;
                SoundEngine.PlaySound("scrollmenu");
            }

            if (p2Controls["Down", false])
            {
                _selectedEntry++;

                if (_selectedEntry >= _menuEntries.Count)
                    _selectedEntry = 0;
                SoundEngine.PlaySound("scrollmenu");
            }

            if (p2Controls["Confirm", false]) 
            {
                OnSelectEntry(_selectedEntry);
                bool b = game.GameScreen.ScreenControls["Confirm", false];
                SoundEngine.PlaySound("acceptmenu");
            }
            if (p2Controls["Cancel", false] || p2Controls["Exit", false])
            {
                ExitMenu();
                bool b = game.GameScreen.ScreenControls["Cancel", false];
                SoundEngine.PlaySound("backmenu");
            }
        }

        public override void Shutdown()
        {
            // Leaving this screen also stops the game screen's current music.
            game.GameScreen.StopCurrentMusic();
            base.Shutdown();
        }

        /// <summary>
        /// Render
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Render(GameTime gameTime)
        {
            DrawDarkOverlay();

            base.Render(gameTime);

            // remove the text that is on the main menu behind this one
            if (overlay == null)
            {
                RenderMainTitleText(gameTime);
            }
        }

        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 drawPos = Vector2.Zero;
            Vector2 shadowPos = Vector2.Zero;

            drawPos.Y = titlePosition.Y;
            drawPos.X = titlePosition.X;

            // set up string renderer
            float offsetX = 0;
            Color fontColour = UIDefines.MenuTitleColor;
            Color shadowColour = Color.DarkRed;
            float fontScale = GameFonts.TitleFontScale;

            for (int i = 0; i < gameTitle.Length; i++)
            {
                // Each letter gets its own alpha, and its shadow uses the same one.
                fontColour.A = (byte)charFades[i];
                shadowColour.A = fontColour.A;

                drawPos.X = titlePosition.X + offsetX;

                // draw the shadow
                shadowPos.X = drawPos.X - 2;
                shadowPos.Y = drawPos.Y + 2;
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), shadowPos, shadowColour, 0,
                    origin, fontScale, SpriteEffects.None, 0);

                // draw the character
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), drawPos, fontColour, 0,
                    origin, fontScale, SpriteEffects.None, 0);

                // increment offsetX by the width of this last drawn character
                Vector2 curDim = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
                // The next letter's offset is the scaled width of the whole prefix drawn so far,
                // not a sum of single-letter widths, so letter spacing matches drawing the full
                // string. For example, after "In" offsetX is the width of "In" times fontScale.
                offsetX = curDim.X * fontScale;
            }
        }
    }
}
