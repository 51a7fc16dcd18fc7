/*
 * Runs the title menu. It starts the intro cue, turns sound effects off and lists entries that
 * depend on trial mode and on whether a game is in progress. Choosing an entry opens an overlay
 * screen (help, settings, difficulty or end of trial), returns to the game or exits, and exiting
 * in trial mode can first show the end-trial screen. Each update handles a pending request for the
 * end-trial screen, drops trial-only entries once trial mode ends and cycles a fade on each title
 * letter. Shutdown stops the cue and restores sound effects and background music.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        private const string gameTitle = "Invasion";

        // Font fade effect
        private float[] charFades;
        private int[] fadeModifiers;

        private Vector2 titleMetrics;
        private Vector2 titlePosition;
        private int iFadeTime;
        private int iFadeIndex;
		private bool b2PModeEnabled;

		protected Cue menuSong;
        /// <summary>
        /// Shared by all instances, so Parasitus.WasTrial is recorded only at the first render of
        /// any main menu.
        /// </summary>
        protected static bool HasCheckedTrial = false;
		/// <summary>
		/// Trial state at construction; Update compares it with the current state to notice that
		/// trial mode has ended.
		/// </summary>
		protected bool bWasTrial;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen(Parasitus game, bool CanCloseMenu) : base(game, null)
        {
			menuSong = SoundEngine.GetCue("inva_intro");
			menuSong.Play();

			// Sound effects stay off until Shutdown turns them back on.
			SoundEngine.DisableSoundEffects();

			bWasTrial = Guide.IsTrialMode;
            string oneplayertext = (Guide.IsTrialMode) ? "Trial Game" : "1P Game";
            MenuEntries.Add(new MenuEntry(oneplayertext, (int)MenuResponses.OnePlayerGame));
			b2PModeEnabled = false;
            MenuEntries.Add(new MenuEntry("Controls / Help", (int)MenuResponses.Help));
            MenuEntries.Add(new MenuEntry("Settings", (int)MenuResponses.Settings));
            if (Guide.IsTrialMode) {
				MenuEntries.Add(new MenuEntry("Buy Full Game", (int)MenuResponses.BuyFullGame));
			}
			// Return to Game is listed only when a game mode is active, so entry positions vary;
			// this is why the Buy Full Game entry is later found by Index.
			if (game.GameScreen.GameMode != GameMode.None) {
				MenuEntries.Add(new MenuEntry("Return to Game", (int)MenuResponses.ReturnToGame));
			}
            MenuEntries.Add(new MenuEntry("Exit", (int)MenuResponses.Exit));

            LeftBorder = 100.0f;
            canCloseMenu = CanCloseMenu;
            iFadeTime = 0;
            iFadeIndex = 0;
            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];
            for (int i = 0; i < charFades.Length; ++i) {
                charFades[i] = 0;
                fadeModifiers[i] = 0;
            }

            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;

            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;
            titlePosition.Y = titleSafeArea.Y + 100;
            titlePosition.X = titleSafeArea.X + (titleSafeArea.Width / 2) - (titleMetrics.X / 2.0f);

            InputHelper.InputTime = 30;

            drawOverlay = true;
        }

        /// <summary>
        /// Responds to user menu selection.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            // Help, Settings and the game-start paths open an overlay only when none is showing,
            // so selecting again while one is open does nothing.
            switch ((MenuResponses)entryIndex) {
                case MenuResponses.OnePlayerGame:
                    Start1PGame();
                    break;
                case MenuResponses.HandycapGame:
                    Start2PGame();
                    break;
                case MenuResponses.Help:
                    if (overlay == null) 
                        overlay = new ChooseHelpScreen(game, false, this);
                    break;
                // History and Credits have no screen here; selecting them does nothing.
                case MenuResponses.History:
                    if (overlay == null) 
                        return;
                    break;
                case MenuResponses.Settings:
                    if (overlay == null) 
                        overlay = new SettingsScreen(game, true, this);
                    break;
				case MenuResponses.BuyFullGame:
					if (Guide.IsTrialMode) {
						OpenEndTrial(false);
					}
					break;
				case MenuResponses.ReturnToGame:
					ExitMenu();
					break;
                case MenuResponses.Credits:
                    if (overlay == null) 
                        return;
                    break;
                // Exit and any unlisted value take the exit path.
                default:
					CheckTrialThenExitGame();
                    break;
            }
        }

		public void CheckTrialThenExitGame()
		{
			// In trial mode, exiting shows the end-trial screen with bIsExit true until
			// Parasitus.HasSeenNagScreen is set; otherwise the game exits at once.
			if (Guide.IsTrialMode && !Parasitus.HasSeenNagScreen) {
				OpenEndTrial(true);
			}
			else {
				game.Exit();
			}
		}

		public void OpenEndTrial(bool bIsExit)
		{
			// Unlike the other overlays, an open one is shut down and replaced here, so the
			// end-trial screen can interrupt help or settings.
			if (overlay != null) {
				overlay.Shutdown();
			}

			overlay = new EndTrialScreen(game, false, this, bIsExit);
		}

        /// <summary>
        /// Starts the 1 player game.
        /// </summary>
        public void Start1PGame()
        {
            game.GameScreen.Is2PlayerGame = false;

            // Quickly fix the single player controls if player device is a keyboard
			if (game.GameScreen.ScreenControls.PlayerDevice == PlayerDevice.Keyboard) {
				// With a keyboard, the player 1 and player 2 indices are swapped and the screen
				// controls switch to Player1MenuControls.
				PlayerIndex tempIndex = InputHelper.Player1Index;
				InputHelper.Player1Index = InputHelper.Player2Index;
				InputHelper.Player2Index = tempIndex;
				game.GameScreen.ScreenControls = game.GameScreen.Player1MenuControls;
            }

			if (overlay == null) {
				overlay = new ChooseDifficultyScreen(game, false, this);
			}
        }

        /// <summary>
        /// Starts a 2 player game.
        /// </summary>
        public void Start2PGame()
        {
            game.GameScreen.Is2PlayerGame = true;

			if (overlay == null) {
				overlay = new ChooseDifficultyScreen(game, false, this);
			}
        }

        public override GameState Update(GameTime gameTime)
        {
			if (Parasitus.OpenTrialScreen) {
				OpenEndTrial(false);
				Parasitus.OpenTrialScreen = false; // Only open it one time
			}

			if (InputHelper.NumDevicesConnected == 1 && b2PModeEnabled) {
				MenuEntries.RemoveAt(1);
				b2PModeEnabled = false;
			}

			// When trial mode ends while the menu is open, entry 0 is relabelled and the Buy Full
			// Game entry is removed by its Index; bWasTrial is cleared first so this runs once.
			if (!Guide.IsTrialMode && bWasTrial) {
				bWasTrial = false;
				
				MenuEntries[0].Text = "1P Game";

				int numDevices = InputHelper.NumDevicesConnected;

				for (int i = 0; i < MenuEntries.Count; ++i) {
					if (MenuEntries[i].Index == (int)MenuResponses.BuyFullGame) {
						MenuEntries.RemoveAt(i);
						break;
					}
				}
			}

            // Mess with title to make it cool
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;
            // This is the same letter fade as the game-over title, except that a step above 5
            // wraps to -4. With 8 letters, each one is visited every 800 ms, so its step runs 1 to
            // 5 to fade in, then -4 up to 0 to fade out, and repeats.
            if (iFadeTime >= 100) {
                // Less FPS
                iFadeTime = 0;
                int ii = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[ii] += 1;
                if (fadeModifiers[ii] > 5)
                    fadeModifiers[ii] = -4;
                iFadeIndex += 1;
            }

            for (int i = 0; i < charFades.Length; ++i) {
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0f, 255.0f);
            }

            return base.Update(gameTime);
        }

        public override void Shutdown()
        {
			// The cue is stopped immediately, and sound effects and background music are restored
			// before the base shutdown.
			menuSong.Stop(AudioStopOptions.Immediate);
			game.GameScreen.StopCurrentMusic();

			SoundEngine.EnableSoundEffects();
			SoundEngine.PlayBGM();

			base.Shutdown();
        }

		public override void Render(GameTime gameTime)
		{
			if (!HasCheckedTrial) {
				Parasitus.WasTrial = Guide.IsTrialMode;
				HasCheckedTrial = true;
			}

			game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			DrawDarkOverlay();

			base.Render(gameTime);

			// Draw it last
			if (overlay == null) {
				// The title is hidden while an overlay is open.
				RenderMainTitleText(gameTime);
			}

			game.SpriteBatch.End();
		}

		private void RenderMainTitleText(GameTime gameTime)
		{
			Vector2 origin = Vector2.Zero;
			Vector2 position = Vector2.Zero;
			Vector2 offset = Vector2.Zero; // for a drop shadow
			Vector2 measurement = Vector2.Zero;
			position.Y = titlePosition.Y;
			position.X = titlePosition.X;
			float scale = GameFonts.TitleFontScale;

			float totalX = 0;

			Color color = UIDefines.MenuTitleColor;
			Color dropShadow = UIDefines.MenuTitleShadow;
            for (int i = 0; i < gameTitle.Length; ++i) {
				color.A = (byte)charFades[i];
				dropShadow.A = color.A;
				// Letters are placed at the scaled width of the prefix before them, with a shadow
				// drawn first, 2 left and 2 down.
				position.X = titlePosition.X + totalX;
                offset.X = position.X - 2;
                offset.Y = position.Y + 2;
				game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), offset, dropShadow, 0.0f,
					origin, scale, SpriteEffects.None, 0.0f);
				game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), position, color, 0.0f, origin,
					scale, SpriteEffects.None, 0.0f);
				measurement = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
				totalX = measurement.X * scale;
			}
		}
	}
}
