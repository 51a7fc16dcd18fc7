using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The game: sets up the 1280x720 window, the configuration, sound, fonts and the game
    /// screen, then runs a frame at a time. Also holds the flags the menus and heroes share.
    /// </summary>
    public class Parasitus : Game
    {
        #region Fields

        private GraphicsDeviceManager graphics;

        #endregion

        #region Shared state

        public static Difficulty GameDifficulty { get; set; }
        public static bool Player1IsTrooper { get; set; }
        public static bool Player2IsTrooper { get; set; }
        public static bool UnlockedTrooper { get; set; }
        public static bool KilledMountainWorm { get; private set; }
        public static bool KilledTowerWorm { get; private set; }
        public static int CurrentUnlockedCombo { get; set; }
        public static bool EnableTutorialMode { get; set; }

        /// <summary>
        /// Asks the main menu to open the end-of-trial screen once.
        /// </summary>
        public static bool OpenTrialScreen { get; set; }
        public static bool HasSeenNagScreen { get; set; }
        public static bool WasTrial { get; set; }
        public static bool IsShowingBuy { get; set; }

        /// <summary>
        /// Folder of the save files (the storage container's folder).
        /// </summary>
        public static string SaveFolder { get; set; }

        public GameScreen GameScreen { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }

        #endregion

        #region Initialization

        static Parasitus()
        {
            GameDifficulty = Difficulty.Normal;
            CurrentUnlockedCombo = RifleCombos.NoCombo;
            // Made if missing: a new user may have no local application data folder yet.
            SaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), "Invasion");
        }

        public Parasitus()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = (int)WimbledonSettings.Display.BackBufferDimensions.X;
            graphics.PreferredBackBufferHeight = (int)WimbledonSettings.Display.BackBufferDimensions.Y;
            graphics.SynchronizeWithVerticalRetrace = WimbledonSettings.Display.VSync;
            Content.RootDirectory = "Content";
            IsFixedTimeStep = true;
        }

        protected override void Initialize()
        {
            GameConfig.Initialise();
            SoundEngine.Initialise();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            GameFonts.Load(Content);
            GameScreen = new GameScreen(this, GameConfig.GetStartupState());
            GameScreen.SceneManger.CaptionFont = GameFonts.MenuSpriteFont;

            // The saves and settings are read once at start, so the saved settings hold from the
            // first menu; v-sync is applied again with the saved value.
            RequestStorageDeviceAsync(GameScreen.SaveGameSystem.AsyncReadSaveGames, false);
            graphics.SynchronizeWithVerticalRetrace = WimbledonSettings.Display.VSync;
            graphics.ApplyChanges();
        }

        #endregion

        /// <summary>
        /// Hands a storage container over the save folder to the callback at once; there is no
        /// device to choose here, so forcePrompt changes nothing.
        /// </summary>
        public virtual void RequestStorageDeviceAsync(StorageReadyCallback callback, bool forcePrompt)
        {
            using (StorageContainer container = new StorageContainer(SaveFolder))
            {
                callback(container);
            }
        }

        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            InputHelper.Update();
            SoundEngine.Update();
            GameScreen.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            GameScreen.Draw(gameTime);
            base.Draw(gameTime);
        }

        #endregion
    }
}
