/*
 * Shows a modal menu when the trial ends, offering to buy the game or quit. The constructor stops
 * vibration on all four controllers, disables every hero's controls and hands menu control to a
 * signed-in gamer who is allowed to purchase. Each Update advances a millisecond counter that
 * holds off input for 1.5 seconds. As soon as the game is no longer in trial mode, Update restores
 * the hero controls and closes the screen. Choosing yes opens the Marketplace through
 * OpenMarketplace, and choosing no exits the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Wimbledon;

namespace Invasion
{
    public class BuyGameScreen : MenuScreen
    {
        #region Fields

        protected const string trialText = "Trial Finished - Purchase the full game?";
        /// <summary>
        /// Elapsed milliseconds since the screen opened; CheckInput ignores all input until this
        /// reaches 1500.
        /// </summary>
        protected float counter;

        protected Vector2          titlePosition;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public BuyGameScreen(Parasitus game)
            : base(game)
        {
            // XNA supports four controller indices, so this stops rumble on each of them while the
            // prompt is showing.
            for (int i = 0; i < 4; ++i)
            {
                GamePad.SetVibration((PlayerIndex)i, 0, 0);
            }

            counter = 0;
            canCloseMenu = false;

            MenuEntries.Add(new MenuEntry("yes :)", (int)ScreenMenuOption.Yes));
            MenuEntries.Add(new MenuEntry("no :(", (int)ScreenMenuOption.No));

            Vector2 measureString;

            measureString = GameFonts.TitleSpriteFont.MeasureString(trialText);
            measureString.X = measureString.X * GameFonts.TitleFontScaleVec.X;
            measureString.Y = measureString.Y * GameFonts.TitleFontScaleVec.Y;

            Rectangle titleSafeArea = game.GameScreen.SceneManger.Graphics.Viewport.TitleSafeArea;

            titlePosition.X = (HudScale.ViewportWidth * 0.5f) - (measureString.X * 0.5f);
            titlePosition.Y = (HudScale.ViewportHeight * 0.4f) - (measureString.Y * 0.5f);

            drawOverlay = true;

            // Heroes stay frozen until Update sees the game is no longer in trial mode and
            // re-enables them.
            for (int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; ++i)
            {
                game.GameScreen.ObjectLayer.Heroes[i].Controls.Enable = false;
            }

            AssignMenuControlToPurchaser();
        }

        void RenderText(GameTime gameTime) 
        {
            Rectangle viewport = game.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 textPosition = new Vector2(
                viewport.Center.X,
                viewport.Center.Y);

            // Fixed pixel offsets from the title-safe centre place the text left of and above
            // centre, whatever its measured width.
            textPosition.X -= 512;
            textPosition.Y -= 96;

            game.SpriteBatch.DrawString(
                GameFonts.MenuSpriteFont,
                trialText,
                textPosition,
                UIDefines.MenuTitleColor,
                0,
                Vector2.Zero,
                GameFonts.TitleFontScale,
                SpriteEffects.None,
                0);

        }

        protected override void CheckInput()
        {
            // Swallows input for the first 1.5 seconds, so a button held at the moment the trial
            // ended does not pick an entry.
            if (counter < 1500)
                return;

            base.CheckInput();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override GameState Update(GameTime gameTime)
        {
            // A tick is 100 nanoseconds, so ticks times 0.0001 gives milliseconds; a 60 Hz frame
            // of about 166,667 ticks adds about 16.7.
            counter += gameTime.ElapsedGameTime.Ticks * 0.0001f;

            // Trial mode clears after a successful purchase, which returns the game to play;
            // base.Update still runs on this frame.
            if (!Guide.IsTrialMode)
            {
                for (int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; ++i)
                {
                    game.GameScreen.ObjectLayer.Heroes[i].Controls.Enable = true;
                }

                game.GameScreen.CloseBuyGameScreen();
            }

            return base.Update(gameTime);
        }

        /// <summary>
        /// Draws a label and its whole-number value for each hero; val needs at least one entry per
        /// hero, and each value is drawn 256 scaled units right of its label.
        /// </summary>
        protected void CharText(string text, float[] val, Vector2 pos)
        {
            for (int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; ++i)
            {
                // pos is reassigned on each pass, so the offsets add up: with a scale of 1, hero 1
                // is 384 right of the start and hero 2 a further 768 beyond that.
                pos.X = pos.X + i * 384 * GameFonts.MenuFontScale;

                game.SpriteBatch.DrawString(
                    GameFonts.MenuSpriteFont,
                    text,
                    pos,
                    UIDefines.MenuItemColor,
                    0,
                    Vector2.Zero,
                    GameFonts.MenuFontScale,
                    SpriteEffects.None,
                    0);

                Vector2 textVal = pos;
                textVal.X += 256 * GameFonts.MenuFontScale;

                game.SpriteBatch.DrawString(
                    GameFonts.MenuSpriteFont,
                    " x " + ((int)val[i]),
                    textVal,
                    UIDefines.MenuItemColor,
                    0,
                    Vector2.Zero,
                    GameFonts.MenuFontScale,
                    SpriteEffects.None,
                    0);
            }
        }

        public void OpenMarketplace() 
        {
            if (Guide.IsTrialMode)
            {
                {
                    // Uses the gamer signed in on the controller that currently drives the menu.
                    SignedInGamer gamer = Gamer.SignedInGamers[game.GameScreen.ScreenControls.PlayerIndex];

                    if (gamer != null)
                    {
                        // A signed-in gamer without purchase privilege gets neither the
                        // Marketplace nor a message.
                        if (gamer.Privileges.AllowPurchaseContent == true)
                        {
                            Parasitus.IsShowingBuy = true;
                            Guide.ShowMarketplace(game.GameScreen.ScreenControls.PlayerIndex);
                        }
                    }
                    else
                    {
                        // No gamer is signed in on this controller, so the box explains the
                        // requirement; once it is dismissed, menu control is handed again to a
                        // gamer who can purchase.
                        string[] buttons = { "Ok" };

                        Guide.BeginShowMessageBox( "Invasion", "To purchase the game you must use the controller that is signed in with the Xbox Live account you wish to purchase the game on.", buttons, 0, MessageBoxIcon.None,
                            asyncResult =>
                            {
                                Guide.EndShowMessageBox(asyncResult);

                                AssignMenuControlToPurchaser();
                            },
                            null);
                    }
                }
            }
        }

        private void AssignMenuControlToPurchaser() 
        {
            // Picks the first signed-in gamer allowed to purchase whose controller matches player
            // 1's or player 2's menu controls; if none match, ScreenControls is left as it is.
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
            { 
                SignedInGamer gamer = Gamer.SignedInGamers[i];

                if (gamer.Privileges.AllowPurchaseContent == true)
                {
                    PlayerIndex playerIndex = gamer.PlayerIndex;
                    if (game.GameScreen.Player1MenuControls.PlayerIndex == playerIndex)
                    {
                        game.GameScreen.ScreenControls = game.GameScreen.Player1MenuControls;
                        break;
                    }
                    else if (game.GameScreen.Player2MenuControls.PlayerIndex == playerIndex)
                    {
                        game.GameScreen.ScreenControls = game.GameScreen.Player2MenuControls;
                        break;
                    }
                }
            }
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch(entryIndex)
            {
                // Outside trial mode the purchase has already happened, so yes just closes the
                // screen.
                case (int)ScreenMenuOption.Yes:
                    if (Guide.IsTrialMode) 
                    {
                        OpenMarketplace();
                    }
                    else 
                    {
                        game.GameScreen.CloseBuyGameScreen();
                    }
                    break;
                case (int)ScreenMenuOption.No:
                    // Declining the purchase ends the game.
                    game.Exit();
                    break;
            }
        }
        public override void Render(GameTime gameTime)
        {
            // The overlay, the entries and the trial text share one batch; Immediate mode draws
            // them in call order, so the overlay stays beneath the text.
            game.SpriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend);

            DrawDarkOverlay();

            // Draw each menu entry in turn.
            base.Render(gameTime);
            RenderText(gameTime);

            game.SpriteBatch.End();
        }
        #endregion
    }
}
