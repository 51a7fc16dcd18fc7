/*
 * A menu shown when the trial ends. It draws a dark overlay and a full-screen image scaled from
 * 768x480 to the back buffer. It offers Buy Game plus either Quit or Return, depending on isExit.
 * While the game is in trial mode, Buy Game opens the marketplace through Guide. Once trial mode
 * is off, Update relabels that entry "Return to Game", and choosing it closes the parent's child
 * menu. The screen also keeps a fade value for each letter of the title, and one letter's fade
 * step advances every 100 ms.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Linq;
using Wimbledon;

namespace Invasion
{
    public class EndTrialScreen : MenuScreen
    {
        /// <summary>
        /// Used for the per-letter fade arrays and as the message box caption.
        /// </summary>
        private const string gameTitle = "Invasion";

        /// <summary>
        /// Alpha for each title letter, kept between 0 and 255.
        /// </summary>
        private float[] charFades;
        /// <summary>
        /// The amount added to each letter's alpha on every frame; it cycles through positive and
        /// negative values.
        /// </summary>
        private int[] fadeModifiers;
        private Vector2 titleMetrics;
        private Vector2 titlePosition;
        private Vector2 scale;

        private Texture2D tex;

        /// <summary>
        /// Milliseconds since the last fade-step change; iFadeIndex picks the next letter in turn.
        /// </summary>
        int iFadeTime;
        int iFadeIndex;
        bool b2PModeEnabled;
        bool isFirstPlayer;
        bool bIsExitGame;

        protected GameControls p2Controls;

        public EndTrialScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent, bool isExit)
            : base(game, parent)
        {
            Parasitus.HasSeenNagScreen = true;
            tex = game.GameScreen.SceneManger.Media.CreateTexture2DFromFile("endtriaalparasitus.png");

            bIsExitGame = isExit;

            // Entry ids 0, 1 and 2 match the cases in OnSelectEntry. Quit and Return are never
            // both added.
            MenuEntries.Add(new MenuEntry("Buy Game", 0));          
            if (bIsExitGame)
            {
                MenuEntries.Add(new MenuEntry("Quit", 1));
            }
            else
            {
                MenuEntries.Add(new MenuEntry("Return", 2));
            }

            LeftBorder = 100;
            this.canCloseMenu = CanCloseMenu;
            iFadeTime = 0;
            iFadeIndex = 0;
            // One slot per letter, so 8 slots for "Invasion".
            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];
            int i;
            for (i = 0; i < charFades.Length; i++)
            {
                charFades[i] = 0;
                fadeModifiers[i] = 0;
            }
             
            _menuSpriteFont = GameFonts.TitleSpriteFont;

            Microsoft.Xna.Framework.Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;
            titlePosition.Y = titleSafeArea.Y + 100;
            // Centres the scaled title in the title-safe area. For example, a safe area at X 0
            // with width 768 and a title 300 wide gives X = 0 + 384 - 150 = 234.
            titlePosition.X = titleSafeArea.X + (titleSafeArea.Width / 2) - titleMetrics.X / 2;

            InputHelper.InputTime = 30;
            _position.X -= 64;
            _position.Y += 64;

            // Scales the 768x480 artwork to the back buffer; a 1280x720 buffer gives about (1.667,
            // 1.5).
            scale = WimbledonSettings.Display.BackBufferDimensions / new Vector2(768, 480);
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                    // The same entry buys while in trial mode and returns to the game once the
                    // game is no longer a trial.
                    if (Guide.IsTrialMode)
                    {
                        OpenMarketplace();
                    }
                    else
                    {
                        parent.KillChildMenu();
                    }
                    break;
                case 1:
                    // Quits only in the exit variant of the screen.
                    if (bIsExitGame)
                    {
                        game.Exit();
                    }
                    break;
                case 2:
                    ExitMenu();
                    break;
            }
        }

        public void OpenMarketplace()
        {
            if (Guide.IsTrialMode)
            {               
                // The signed-in gamer on the controlling player's index; null means no one is
                // signed in on that controller.
                SignedInGamer gamer = Gamer.SignedInGamers[game.GameScreen.ScreenControls.PlayerIndex];

                if (gamer != null)
                {
                    // A gamer without purchase privileges gets no marketplace and no message.
                    if (gamer.Privileges.AllowPurchaseContent)
                    {
                        Parasitus.IsShowingBuy = true;
                        Guide.ShowMarketplace(game.GameScreen.ScreenControls.PlayerIndex);
                    }
                }
                else
                {
                    string[] Buttons = { "Ok" };
                    // Shown without blocking. The callback closes the box and resets the
                    // controller bindings, so the buyer can pick up the right controller.
                    Guide.BeginShowMessageBox(gameTitle, "To purchase the game you must use the controller that is signed in with the Xbox Live account you wish to purchase the game on.", Buttons, 0, MessageBoxIcon.None, (result) =>
                    {
                        Guide.EndShowMessageBox(result); 
                        Wimbledon.InputHelper.ResetControllerIndexBindings();
                        return;
                    }, null);
                }
            }
        }

        public override GameState Update(GameTime gameTime)
        {
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;

            if (iFadeTime >= 100)
            {
                iFadeTime = 0;
                // Every 100 ms one letter's step goes up by one, in turn. The step runs 1 to 5,
                // then wraps to -4 and climbs back through -3 to 0. With 8 letters, each letter is
                // visited every 800 ms.
                int index = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[index]++;
                if (fadeModifiers[index] > 5)
                {
                    fadeModifiers[index] = -4;
                }
                iFadeIndex++;
            }

            int i;
            for (i = 0; i < charFades.Length; i++)
            {
                // Positive steps brighten a letter and negative steps dim it; the clamp stops at
                // fully clear or fully opaque.
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0, 255);
            }

            // Comparing the label makes this change happen once.
            if (!Guide.IsTrialMode && !MenuEntries[0].Text.Equals("Return to Game"))
            {
                MenuEntries[0].Text = "Return to Game";
                if (!bIsExitGame)
                {
                    // In the Return variant, the second entry (Return) goes, since Buy Game now
                    // returns. The Quit variant keeps Quit.
                    MenuEntries.RemoveAt(1);
                }
            }
            return base.Update(gameTime);

        }

        public override void Shutdown()
        {            
            // Music is stopped before the base shutdown.
            game.GameScreen.StopCurrentMusic();
            base.Shutdown();
        }

        public override void Render(GameTime gameTime)
        {         
            DrawDarkOverlay();
            // Draws only the 768x480 region of the texture, scaled to the screen.
            game.SpriteBatch.Draw(tex, Vector2.Zero, new Rectangle(0, 0, 768, 480), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            base.Render(gameTime);
        }

        /// <summary>
        /// Draws each title letter twice: a shadow offset by (-2, +2), then the letter, both using
        /// the letter's current fade alpha. The next letter's X comes from measuring the title up
        /// to and including this letter, so spacing follows the font's own advances.
        /// </summary>
        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 zero = Vector2.Zero;
            Vector2 curPos = zero;
            Vector2 shadowPos = Vector2.Zero;
            curPos.Y = titlePosition.Y;
            curPos.X = titlePosition.X;

            float xAdvance = 0;
            Color baseColor = UIDefines.MenuTitleColor;
            Color shadowColor = UIDefines.MenuTitleShadow;
            float scale = GameFonts.TitleFontScale;

            int i;
            for (i = 0; i < gameTitle.Length; i++)
            {
                baseColor.A = (byte)charFades[i];
                shadowColor.A = baseColor.A;

                curPos.X = titlePosition.X + xAdvance;
                shadowPos.X = curPos.X - 2;
                shadowPos.Y = curPos.Y + 2;

                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), shadowPos, shadowColor, 0, zero, scale, SpriteEffects.None, 0);
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), curPos, baseColor, 0, zero, scale, SpriteEffects.None, 0);

                Vector2 currentLength = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
                xAdvance = currentLength.X * scale;
            }
        }
    }
}
