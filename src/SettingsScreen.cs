/*
 * Runs several settings pages inside one menu screen. switchPage rebuilds MenuEntries, the title
 * and the starting selection for a page, then records it in settingsPage. OnSelectEntry sends the
 * chosen index to that page's select method, which may change WimbledonSettings, save through
 * SaveGameSystem and switch back to Main. A VSync change also resets the graphics device with a
 * new presentation interval. The title is drawn one character at a time, and Update cycles each
 * character's alpha to make it shimmer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class SettingsScreen : MenuScreen
    {
        enum SettingsPage
        {
            Main,
            Rumble,
            ClearData,
            VSync,
        }       

        private SettingsPage settingsPage;

        private string gameTitle = "Settings";
        /// <summary>
        /// Per-character alpha values (0–255) and per-character step sizes, kept the same length as
        /// gameTitle by setTitleText, because Update and RenderMainTitleText index them by
        /// character.
        /// </summary>
        private float[] charFades;
        private int[] fadeModifiers;
        /// <summary>
        /// Milliseconds gathered toward the next 100 ms fade tick, and a counter that picks which
        /// character each tick adjusts.
        /// </summary>
        private int iFadeTime;
        private int iFadeIndex;
        private Vector2 titleMetrics;

        private bool b2PModeEnabled = false;

        private Vector2 titlePosition;

        public SettingsScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent)
            : base(game, parent)
        {
            LeftBorder = 100f;

            canCloseMenu = CanCloseMenu;


            // Custom input time for this menu
            InputHelper.InputTime = 30;

            // Builds the Main page and sets the title, fade arrays and title position before the
            // first Update or Render reads them.
            switchPage(SettingsPage.Main);
        }

        void setTitleText(string text)
        {
            gameTitle = text;

            // A new title restarts the fade, so every character begins fully transparent.
            iFadeTime = 0;
            iFadeIndex = 0;

            charFades = new float[gameTitle.Length];
            fadeModifiers = new int[gameTitle.Length];

            for (int i = 0; i < charFades.Length; i++)
            {
                charFades[i] = 0;
                fadeModifiers[i] = 0;
            }

            Rectangle titleSafe = game.GraphicsDevice.Viewport.TitleSafeArea;
            titleMetrics = GameFonts.TitleSpriteFont.MeasureString(gameTitle);

            // Scales the measured size by the title font scale so the centring below uses the
            // drawn width.
            titleMetrics.X *= GameFonts.TitleFontScaleVec.X;
            titleMetrics.Y *= GameFonts.TitleFontScaleVec.Y;


            titlePosition.Y = titleSafe.Y + 100;
            // Places the title 100 pixels below the top of the title-safe area and centres it
            // horizontally; for example, a safe area with X 64 and width 1152 and a 300-wide title
            // give 64 + 576 - 150 = 490.
            titlePosition.X = titleSafe.X + titleSafe.Width / 2 - titleMetrics.X / 2;
        }

        void switchPage(SettingsPage page)
        {
            switch (page)
            {
                case SettingsPage.Main:
                    initMainPage();
                    break;
                case SettingsPage.ClearData:
                    initClearDataPage();
                    break;
                case SettingsPage.Rumble:
                    initRumblePage();
                    break;
                case SettingsPage.VSync:
                    initVSyncPage();
                    break;
            }

            // Recorded after the page is built, so OnSelectEntry sends the next selection to this
            // page's handler.
            settingsPage = page;
        }

        void initMainPage()
        {
            setTitleText("Settings");

            MenuEntries.Clear();
            MenuEntries.Add(new MenuEntry("Rumble Settings", 0));
            MenuEntries.Add(new MenuEntry("Graphics Settings", 1));
            MenuEntries.Add(new MenuEntry("Clear Save Data", 2));
            MenuEntries.Add(new MenuEntry("Back", 3));

            // The Main page always opens with the first entry selected, whatever page it came back
            // from.
            _selectedEntry = 0;
        }

        void selectMainPage(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0 :
                    switchPage(SettingsPage.Rumble);
                    break;
                case 1:
                    switchPage(SettingsPage.VSync);
                    break;
                case 2:
                    switchPage(SettingsPage.ClearData);
                    break;
                case 3:
                    ExitMenu();
                    break;
            }
        }

        void initRumblePage()
        {
            setTitleText("Settings");

            MenuEntries.Clear();
            MenuEntries.Add(new MenuEntry("Rumble On", 0));
            MenuEntries.Add(new MenuEntry("Rumble Off", 1));
            MenuEntries.Add(new MenuEntry("Back", 2));

            // Starts the cursor on the entry that matches the current rumble setting.
            _selectedEntry = WimbledonSettings.Input.Rumble ? 0 : 1;
        }

        void selectRumblePage(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0 :
                    WimbledonSettings.Input.Rumble = true;
                    // The setting is saved straight away; Back returns without saving.
                    game.GameScreen.SaveGameSystem.SaveSettings();
                    switchPage(SettingsPage.Main);
                    break;
                case 1:
                    WimbledonSettings.Input.Rumble = false;
                    game.GameScreen.SaveGameSystem.SaveSettings();
                    switchPage(SettingsPage.Main);
                    break;

                case 2:
                    switchPage(SettingsPage.Main);
                    break;
            }
        }

        void initClearDataPage()
        {
            setTitleText("Clear Saved Data?");

            MenuEntries.Clear();
            MenuEntries.Add(new MenuEntry("Yes - Clear ALL save games and unlocks!", 0));
            MenuEntries.Add(new MenuEntry("No - Cancel", 1));

            // Starts the cursor on "No", so confirming at once cancels instead of clearing data.
            _selectedEntry = 1;
        }

        void selectClearDataPage(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0 :
                    game.GameScreen.SaveGameSystem.ClearSavedData();
                    switchPage(SettingsPage.Main);
                    break;
                case 1:
                    switchPage(SettingsPage.Main);
                    break;
            }
        }

        void initVSyncPage()
        {
            setTitleText("Graphics Options");

            MenuEntries.Clear();
            MenuEntries.Add(new MenuEntry("Vertical Sync On", 0));
            MenuEntries.Add(new MenuEntry("Vertical Sync Off", 1));
            MenuEntries.Add(new MenuEntry("Back", 2));

            // Starts the cursor on the entry that matches the current VSync setting.
            _selectedEntry = WimbledonSettings.Display.VSync ? 0 : 1;
        }

        void selectVSyncPage(int entryIndex)
        {
            // The old value is kept so that choosing Back, or choosing the value already set,
            // skips saving and the device reset.
            bool bVsyncOld = WimbledonSettings.Display.VSync;

            switch (entryIndex)
            {
                case 0 :
                    WimbledonSettings.Display.VSync = true;
                    switchPage(SettingsPage.Main);
                    break;
                case 1 :
                    WimbledonSettings.Display.VSync = false;
                    switchPage(SettingsPage.Main);
                    break;

                case 2:
                    switchPage(SettingsPage.Main);
                    break;
            }

            //OK, it's changed, so let's apply the change
            if (bVsyncOld != WimbledonSettings.Display.VSync)
            {
                // One means presenting waits for each vertical retrace, and Immediate presents
                // without waiting; the device is reset with the changed parameters to apply it.
                game.GameScreen.SaveGameSystem.SaveSettings();
                PresentationParameters param = game.GraphicsDevice.PresentationParameters;
                if (WimbledonSettings.Display.VSync)
                    param.PresentationInterval = PresentInterval.One;
                else
                    param.PresentationInterval = PresentInterval.Immediate;

                game.GraphicsDevice.Reset(param);
            }
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Sends the selection to the handler for the page that was showing when the entry was
            // chosen.
            switch (settingsPage)
            {
                case SettingsPage.Main:
                    selectMainPage(entryIndex);
                    break;
                case SettingsPage.Rumble:
                    selectRumblePage(entryIndex);
                    break;
                case SettingsPage.ClearData:
                    selectClearDataPage(entryIndex);
                    break;
                case SettingsPage.VSync:
                    selectVSyncPage(entryIndex);
                    break;
            }
        }

        public override GameState Update(GameTime gameTime)
        {
            // Each 100 ms tick moves on to the next character in turn and raises its step by 1;
            // after 5 the step wraps to -4, so each step cycles through -4..5. For "Settings" (8
            // characters), each character's step changes once every 800 ms.
            iFadeTime += gameTime.ElapsedGameTime.Milliseconds;

            if (iFadeTime >= 100)
            {
                // Resetting to 0 drops any time past 100 ms, so ticks happen no faster than the
                // frame timing allows.
                iFadeTime = 0;

                // Go through each char, cycling their fades
                int iIndex = (iFadeIndex++) % fadeModifiers.Length;

                // Adjust fade for this character
                fadeModifiers[iIndex]++;
                if (fadeModifiers[iIndex] > 5)
                    fadeModifiers[iIndex] = -4;
            }

            // Adjust color
            for (int i = 0; i < charFades.Length; i++)
            {
                // The step is added every frame and the result clamped, so a positive step
                // brightens a character toward 255 and a negative one fades it toward 0.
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

            // The title is drawn only while no overlay is set, and it is drawn after the base
            // menu.
            if (overlay == null)
            {
                RenderMainTitleText(gameTime);
            }
        }

        private void RenderMainTitleText(GameTime gameTime)
        {
            Vector2 vOrigin = Vector2.Zero;
            Vector2 vPosition = Vector2.Zero;
            Vector2 vShadow = Vector2.Zero;

            vPosition.Y = titlePosition.Y;
            vPosition.X = titlePosition.X;

            float fSoFar = 0;
            Color textColour = UIDefines.MenuTitleColor;
            Color shadowColour = UIDefines.MenuTitleShadow;

            float fScale = GameFonts.TitleFontScale;
            for (int i = 0; i < gameTitle.Length; i++)
            {
                // The clamp in Update keeps the float alpha within byte range, and the shadow
                // shares the text alpha so both fade together.
                textColour.A = (byte)charFades[i];
                shadowColour.A = textColour.A;

                vPosition.X = titlePosition.X + fSoFar;

                // Draws the shadow 2 pixels left and 2 pixels down, before the main text, so the
                // text covers it.
                vShadow.X = vPosition.X - 2;
                vShadow.Y = vPosition.Y + 2;

                // Text Shadow First, then main text drawn on top
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont,
                                            gameTitle[i].ToString(),
                                            vShadow,
                                            shadowColour,
                                            0.0f,
                                            vOrigin,
                                            fScale,
                                            SpriteEffects.None,
                                            0.0f);
                game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont,
                                            gameTitle[i].ToString(),
                                            vPosition,
                                            textColour,
                                            0.0f,
                                            vOrigin,
                                            fScale,
                                            SpriteEffects.None,
                                            0.0f);

                // Each character's X position comes from measuring the whole prefix up to and
                // including it, so spacing matches the width the font gives that prefix, scaled by
                // fScale.
                Vector2 vSize = GameFonts.TitleSpriteFont.MeasureString(gameTitle.Substring(0, i + 1));

                fSoFar = vSize.X * fScale;
            }
        }
    }
}
