/*
 * A continue menu that draws the game title one letter at a time, with each letter fading in and
 * out on its own cycle. The constructor builds the entries, leaving out Stage Select in trial
 * mode, and centres the title in the safe area. Update advances the fades, and Render draws them
 * unless a sub-menu overlay is open. Choosing an entry continues the game, starts a new game,
 * opens the stage select overlay or leaves the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;
namespace Invasion
{
    public class ContinueScreen : MenuScreen
    {
        const string gameTitle = "Invasion";
        /// <summary>
        /// Alpha for each title letter, from 0 to 255; fadeModifiers holds each letter's change per
        /// Update.
        /// </summary>
        float[] charFades;
        int[] fadeModifiers;
        Vector2 titleMetrics;
        Vector2 titlePosition;
        /// <summary>
        /// iFadeTime gathers elapsed milliseconds; iFadeIndex counts steps and picks which letter
        /// changes next.
        /// </summary>
        int iFadeTime, iFadeIndex;
        bool b2PModeEnabled;

        public ContinueScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent, bool b2Player)
            : base(game, parent)
        {
            b2PModeEnabled = b2Player;
            // Each entry carries its CBMenuEntries id rather than its position, which
            // OnSelectEntry casts and switches on.
            MenuEntries.Add(new MenuEntry("Continue Game", (int)CBMenuEntries.Continue));
            MenuEntries.Add(new MenuEntry("New Game", (int)CBMenuEntries.NewGame));
            if (!Guide.IsTrialMode)
                MenuEntries.Add(new MenuEntry("Stage Select", (int)CBMenuEntries.StageSelect));
            MenuEntries.Add(new MenuEntry("Back", (int)CBMenuEntries.Back));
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
            Rectangle safeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;
            titlePosition.Y = safeArea.Y + 100;
            // Centres the scaled title width horizontally and places it 100 pixels below the top
            // of the safe area.
            titlePosition.X = safeArea.X + safeArea.Width / 2 - titleMetrics.X / 2;
            InputHelper.InputTime = 30;
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Entries whose id is below Back's play the start sound.
            if (entryIndex < (int)CBMenuEntries.Back)
            {
                SoundEngine.PlaySound("startgame");
            }
            switch ((CBMenuEntries)entryIndex)
            {
                case CBMenuEntries.Continue:
                    game.GameScreen.ContinueGame(false);
                    break;
                case CBMenuEntries.NewGame:
                    game.GameScreen.StartNewGame();
                    break;
                case CBMenuEntries.StageSelect:
                    if (!Guide.IsTrialMode)
                    {
                        // Only one overlay at a time; selecting again while it is open does
                        // nothing.
                        if (overlay == null) overlay = new TestMenuScreen(game, false, this);
                    }
                    else
                        this.ExitMenu();
                    break;
                case CBMenuEntries.Back:
                    ExitMenu();
                    break;
                   
            }
        }
        public override GameState Update(GameTime gameTime)
        {
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;
            // Every 100 ms one letter's modifier steps up, taking letters in turn. With 8 letters,
            // each one is stepped every 800 ms. Milliseconds past 100 are dropped when the timer
            // resets.
            if (iFadeTime >= 100)
            {
                iFadeTime = 0;
                int index = iFadeIndex % fadeModifiers.Length;
                fadeModifiers[index]++;
                // A letter's modifier climbs from 1 to 5, jumps to -4 and climbs back through 0,
                // giving a ten-step cycle of fading in and then out.
                if (fadeModifiers[index] > 5)
                    fadeModifiers[index] = -4;
                iFadeIndex++;

            }
            for (int i = 0; i < charFades.Length; i++)
            {
                // The change is applied on each Update, so fade speed follows the update rate. At
                // +5, a letter goes from 0 to 255 in 51 updates.
                charFades[i] += fadeModifiers[i];
                charFades[i] = MathHelper.Clamp(charFades[i], 0, 255);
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
            // The title is drawn only when no overlay is open, so it does not show over a
            // sub-menu.
            if (overlay == null)
            {
                RenderMainTitleText(gameTime);
            }
        }
        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 charPos = Vector2.Zero;
            Vector2 shadowPos = Vector2.Zero;
            charPos.Y = titlePosition.Y;
            charPos.X = titlePosition.X;
            float xPos = 0.0f;
            Color fadeColour = UIDefines.MenuTitleColor;
            Color shadowColour = UIDefines.MenuTitleShadow;
            float fontScale = GameFonts.TitleFontScale;
            for (int i = 0; i < gameTitle.Length; i++)
            {
                // The clamp in Update keeps this value within a byte.
                fadeColour.A = (byte)charFades[i];
                shadowColour.A = fadeColour.A;
                charPos.X = titlePosition.X + xPos;
                // The shadow is drawn first, 2 left and 2 down, so the letter covers it.
                shadowPos.X = charPos.X - 2.0f;
                shadowPos.Y = charPos.Y + 2.0f;
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), shadowPos, shadowColour, 0.0f, origin,
                        fontScale, SpriteEffects.None, 0.0f);
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, gameTitle[i].ToString(), charPos, fadeColour, 0.0f, origin,
                        fontScale, SpriteEffects.None, 0.0f);
                // The next letter starts at the scaled width of the whole prefix rather than a sum
                // of single-letter widths, so the font's spacing between letters is kept.
                Vector2 size = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));
                xPos = size.X * fontScale;
            }
        }
    }
}
