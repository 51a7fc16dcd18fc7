using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Plays the game: the scene, its ObjectLayer and camera, the heroes, the menus shown over it
    /// (title, main/pause menu, stage clear, game over, buy prompt) and the flow from stage to
    /// stage.
    /// </summary>
    public class GameScreen
    {
        #region Fields

        /// <summary>
        /// How long the title shows before the main menu opens, unless a key skips it.
        /// </summary>
        private const float splashTime = 3000;

        /// <summary>
        /// Stages played by the Ninja while the trooper is not unlocked (their events take the
        /// first hero for a Ninja, and the tutorial teaches the sword's combos, block and wall
        /// jump); every other stage is played by the InvasionTrooper.
        /// </summary>
        private static readonly string[] ninjaStages = { "Tutorial", "Temple", "NinjaWoods" };
        /// <summary>
        /// Stages the trooper rides on the bike from the start: the intro, until IntroScrollEvent's
        /// bomb knocks him off, and the ending, until the alien ship falls. Every other stage
        /// starts on foot.
        /// </summary>
        private static readonly string[] bikeStages = { "CutsceneIntro", "CutsceneEnding" };

        /// <summary>
        /// The world pixels the game camera sees, stretched over the back buffer (twice over at
        /// 1280x720).
        /// </summary>
        private static readonly Vector2 viewSize = new Vector2(640, 360);

        /// <summary>
        /// The middle of the title's white tile (384x256 from the world origin), where the camera
        /// starts; a level's map moves it onto the heroes.
        /// </summary>
        private static readonly Vector2 titleCentre = new Vector2(192, 128);

        /// <summary>
        /// ChangeStage is static (events and enemies call it), so it reaches the running screen
        /// through this.
        /// </summary>
        private static GameScreen current;

        private Parasitus game;
        private Camera camera;
        private GameState state;
        private float stateTime;
        private TitleScreen titleScreen;
        private TutorialScreen tutorialScreen;

        /// <summary>
        /// The menu open over the game, if any; it takes the screen controls.
        /// </summary>
        private MenuScreen menu;

        /// <summary>
        /// A stage change asked for during an update, carried out at the start of the next one.
        /// </summary>
        private string pendingStage;
        private bool pendingSave;

        /// <summary>
        /// The stage to play once the stage clear screen is done.
        /// </summary>
        private string clearedNextStage;

        #endregion

        #region Properties

        public GameStage CurrentStage { get; private set; }
        public GameMode GameMode { get; private set; }
        public bool Is2PlayerGame { get; set; }
        public ObjectLayer ObjectLayer { get; private set; }
        public GameControls Player1MenuControls { get; private set; }
        public GameControls Player2MenuControls { get; private set; }
        public SaveGameSystem SaveGameSystem { get; private set; }
        public SceneManager SceneManger { get; private set; }
        public GameControls ScreenControls { get; set; }

        /// <summary>
        /// The state of play: Splash (title), Started (menus, no game running) or MainGame.
        /// </summary>
        public GameState State
        {
            get { return state; }
        }

        /// <summary>
        /// The menu open over the game, or null.
        /// </summary>
        public MenuScreen Menu
        {
            get { return menu; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Builds the scene and the menu controls, then starts in the given state: Splash shows
        /// the title; a StartupOverride in the configuration goes straight into its stage.
        /// </summary>
        public GameScreen(Parasitus game, GameState startupState)
        {
            this.game = game;
            current = this;

            SceneManger = new SceneManager(game.GraphicsDevice);
            camera = new Camera(new Vector3(titleCentre, 1), new Vector3(titleCentre, 0), (int)viewSize.X, (int)viewSize.Y);
            ObjectLayer = new ObjectLayer(SceneManger, Vector3.Zero, camera, 1, "ObjectLayer");
            ObjectLayer.EventInterpreter = new ParaEventInterpreter();
            ObjectLayer.EventAssembly = typeof(Parasitus).Assembly;
            SceneManger.AddLayer(ObjectLayer);

            Player1MenuControls = CreateMenuControls(PlayerDevice.Device1);
            Player2MenuControls = CreateMenuControls(PlayerDevice.Device2);
            ScreenControls = Player1MenuControls;
            SaveGameSystem = new SaveGameSystem(game);
            GameMode = GameMode.None;

            if (GameConfig.sStartupStage != "")
            {
                GameStage stage = GameConfig.GetStageByName(GameConfig.sStartupStage);
                StartGame();
                if (GameConfig.sStartupLevelFile != "")
                {
                    LoadStage(stage, StringHelper.Home + "Stages\\" + GameConfig.sStartupLevelFile, GameConfig.vStartupSpawn);
                }
                else
                {
                    LoadStage(stage);
                }
            }
            else if (startupState == GameState.Splash)
            {
                state = GameState.Splash;
                titleScreen = new TitleScreen(this);
            }
            else
            {
                OpenMainMenu();
            }
        }

        private GameControls CreateMenuControls(PlayerDevice device)
        {
            GameControls controls = new GameControls(device, ObjectLayer);
            controls.AddInput("Up", Keys.Up, GamePadKeys.DPadUp);
            controls.AddInput("Down", Keys.Down, GamePadKeys.DPadDown);
            controls.AddInput("Left", Keys.Left, GamePadKeys.DPadLeft);
            controls.AddInput("Right", Keys.Right, GamePadKeys.DPadRight);
            controls.AddInput("Confirm", Keys.Enter, GamePadKeys.A);
            controls.AddInput("Cancel", Keys.Escape, GamePadKeys.B);
            controls.AddInput("Start", Keys.Escape, GamePadKeys.Start);
            controls.AddInput("Back", Keys.Back, GamePadKeys.Start);
            return controls;
        }

        #endregion

        #region Menu side

        /// <summary>
        /// Starts a new game for the current mode: the save for it is reset, then the tutorial
        /// level is played when Parasitus.EnableTutorialMode is set, else the new game stage.
        /// </summary>
        public virtual void StartNewGame()
        {
            SaveGameSystem.NewGame();
            StartGame();
            if (Parasitus.EnableTutorialMode)
            {
                LoadStage(GameConfig.GetStageByName("Tutorial"));
                tutorialScreen = new TutorialScreen(game);
                SceneManger.AddLayer(tutorialScreen);
            }
            else
            {
                LoadStage(GameConfig.GetStageByName(GameConfig.sNewGameStage));
            }
        }

        /// <summary>
        /// Continues from the save: the first stage not yet cleared, with the saved lives and
        /// weapons. On a retry after game over the stage being played restarts instead.
        /// </summary>
        public virtual void ContinueGame(bool retry)
        {
            GameStage stage = retry ? CurrentStage : SaveGameSystem.GetStartStage();
            StartGame();
            LoadStage(stage);
            SaveGameSystem.ApplySaveGame();
        }

        /// <summary>
        /// Starts the game at a stage picked from the stage select, with the saved lives and
        /// weapons.
        /// </summary>
        public void StartStage(GameStage stage)
        {
            StartGame();
            LoadStage(stage);
            SaveGameSystem.ApplySaveGame();
        }

        /// <summary>
        /// Quits the running game after game over and goes back to the main menu.
        /// </summary>
        public virtual void GameOver()
        {
            CloseMenu();
            EndGame();
            OpenMainMenu();
        }

        /// <summary>
        /// Closes the buy prompt once the game has been bought; play goes on.
        /// </summary>
        public virtual void CloseBuyGameScreen()
        {
            CloseMenu();
        }

        /// <summary>
        /// Silences the stage music behind the menus.
        /// </summary>
        public virtual void StopCurrentMusic()
        {
            SoundEngine.PauseBGM();
        }

        private void OpenMainMenu()
        {
            state = GameState.Started;
            menu = new MainMenuScreen(game, GameMode != GameMode.None);
        }

        /// <summary>
        /// Shuts down the open menu and every menu opened from it.
        /// </summary>
        private void CloseMenu()
        {
            if (menu != null)
            {
                menu.Shutdown();
                menu = null;
            }
        }

        #endregion

        #region Stage flow

        /// <summary>
        /// Moves play to the named stage after a stage clear screen and a save.
        /// </summary>
        public static void ChangeStage(string stage)
        {
            ChangeStage(stage, true);
        }

        /// <summary>
        /// Moves play to the named stage, with the stage clear screen and a save when save is
        /// set. "gotomainmenu" ends the game and "gotobuygamescreen" opens the buy prompt. The
        /// change happens at the start of the next update, outside the scene's own update.
        /// </summary>
        public static void ChangeStage(string stage, bool save)
        {
            current.pendingStage = stage;
            current.pendingSave = save;
        }

        /// <summary>
        /// Called by the stage clear screen once its results have shown: saves the progress, then
        /// plays the next stage.
        /// </summary>
        public virtual void StageOverCheckScores()
        {
            if (menu is StageClearScreen)
            {
                CloseMenu();
                SaveGameSystem.SaveGame();
                LoadStage(GameConfig.GetStageByName(clearedNextStage));
            }
        }

        private void RunStageChange(string stage, bool save)
        {
            if (stage == "gotomainmenu")
            {
                CloseMenu();
                EndGame();
                OpenMainMenu();
            }
            else if (stage == "gotobuygamescreen")
            {
                // The event asking for it keeps asking while the game runs under the prompt.
                if (!(menu is BuyGameScreen))
                {
                    CloseMenu();
                    menu = new BuyGameScreen(game);
                }
            }
            else if (save)
            {
                CloseMenu();
                clearedNextStage = stage;
                menu = new StageClearScreen(game, stage);
            }
            else
            {
                CloseMenu();
                LoadStage(GameConfig.GetStageByName(stage));
            }
        }

        /// <summary>
        /// Closes the menus and starts play with fresh heroes; the title goes.
        /// </summary>
        private void StartGame()
        {
            CloseMenu();
            RemoveHeroes();
            GameMode = Is2PlayerGame ? GameMode.TwoPlayer : GameMode.OnePlayer;
            state = GameState.MainGame;
            if (titleScreen != null)
            {
                titleScreen.Remove();
                titleScreen = null;
            }
        }

        /// <summary>
        /// Leaves the running game: the heroes and the tutorial go, the menus take over.
        /// </summary>
        private void EndGame()
        {
            RemoveHeroes();
            // The level stays in the background, still.
            ObjectLayer.IsActive = false;
            if (tutorialScreen != null)
            {
                SceneManger.RemoveAndDisposeLayer(tutorialScreen);
                tutorialScreen = null;
            }
            Parasitus.EnableTutorialMode = false;
            GameMode = GameMode.None;
        }

        private void LoadStage(GameStage stage)
        {
            int level = Array.FindIndex(stage.MapNameList,
                name => name.Equals(stage.DefaultLevel, StringComparison.OrdinalIgnoreCase));
            LoadStage(stage, stage.MapList[level], stage.GetLevelSpawn(stage.DefaultLevel));
        }

        /// <summary>
        /// Plays a level of the stage: the map is loaded with the heroes at its spawn. The heroes
        /// are made again when the stage wants the other hero; lives and score carry over.
        /// </summary>
        private void LoadStage(GameStage stage, string levelFile, Vector2 spawn)
        {
            if (tutorialScreen != null && stage.Name != "Tutorial")
            {
                SceneManger.RemoveAndDisposeLayer(tutorialScreen);
                tutorialScreen = null;
            }

            CurrentStage = stage;
            state = GameState.MainGame;
            ObjectLayer.IsActive = true;
            bool trooper = Parasitus.UnlockedTrooper ? Parasitus.Player1IsTrooper
                                                     : Array.IndexOf(ninjaStages, stage.Name) < 0;

            // The heroes come first: the level's events look them up as the map loads.
            int players = Is2PlayerGame ? 2 : 1;
            bool sameHeroes = ObjectLayer.Heroes.Count == players && (ObjectLayer.Heroes[0].Character is InvasionTrooper) == trooper;
            if (!sameHeroes)
            {
                CreateHeroes(trooper);
            }
            ObjectLayer.SetCurrentMap(spawn, levelFile, true);
            if (sameHeroes)
            {
                foreach (Hero hero in ObjectLayer.Heroes)
                {
                    ((BasicHero)hero.Character).SwitchSceneCleanup();
                }
            }
            ObjectLayer.SetHeroAtSpawn();
            InvasionTrooper rider = ObjectLayer.Heroes[0].Character as InvasionTrooper;
            if (rider != null && Array.IndexOf(bikeStages, stage.Name) >= 0)
            {
                rider.ActivateBike();
            }
            else if (rider != null && rider.BikeActivated)
            {
                rider.DeactivateBike();
            }
        }

        private void CreateHeroes(bool player1IsTrooper)
        {
            int[] lives = { 3, 3 };
            int[] scores = { 0, 0 };
            for (int i = 0; i < ObjectLayer.Heroes.Count && i < 2; i++)
            {
                lives[i] = ((BasicHero)ObjectLayer.Heroes[i].Character).Lives;
                scores[i] = ((BasicHero)ObjectLayer.Heroes[i].Character).Score;
            }
            RemoveHeroes();

            bool player2IsTrooper = Parasitus.UnlockedTrooper ? Parasitus.Player2IsTrooper : player1IsTrooper;
            CreateHero(player1IsTrooper, PlayerDevice.Device1, lives[0], scores[0]);
            if (Is2PlayerGame)
            {
                CreateHero(player2IsTrooper, PlayerDevice.Device2, lives[1], scores[1]);
            }
        }

        private void CreateHero(bool trooper, PlayerDevice device, int lives, int score)
        {
            BasicHero hero;
            if (trooper)
            {
                hero = new InvasionTrooper(ObjectLayer, 5, device, false);
            }
            else
            {
                hero = new Ninja(ObjectLayer, 15, device, false);
            }
            hero.Lives = lives;
            hero.Score = score;
            ObjectLayer.AddCharacter(hero);
        }

        private void RemoveHeroes()
        {
            foreach (Hero player in ObjectLayer.Heroes.ToArray())
            {
                BasicHero hero = (BasicHero)player.Character;
                hero.NewSceneCleanup();
                // A hero that faded with no life left has already been let go by the layer.
                if (ObjectLayer.Characters.Remove(hero))
                {
                    hero.Dispose();
                }
            }
            ObjectLayer.Heroes.Clear();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// One frame: a pending stage change, the menu over the game (which takes the input), the
        /// title or the game underneath. The scene and its conversation stand still under the pause
        /// menu only.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalMilliseconds * GameConfig.fTimeMultiplier;
            stateTime += timeDelta;

            if (pendingStage != null)
            {
                string stage = pendingStage;
                pendingStage = null;
                RunStageChange(stage, pendingSave);
            }

            bool paused = false;
            if (menu != null)
            {
                paused = GameMode != GameMode.None && menu is MainMenuScreen;
                if (menu.Update(gameTime) == GameState.MainGame)
                {
                    menu = null;
                }
            }
            else if (state == GameState.Splash)
            {
                if (stateTime > splashTime || ScreenControls["Confirm", false] || ScreenControls["Start", false])
                {
                    OpenMainMenu();
                }
            }
            else if (state == GameState.MainGame)
            {
                UpdateGame();
            }

            if (titleScreen != null)
            {
                titleScreen.Update();
            }
            if (paused)
            {
                return;
            }
            Conversation.Update(timeDelta);
            if (!Conversation.PausesGame)
            {
                SceneManger.Update(timeDelta);
                camera.Update(timeDelta);
            }
        }

        /// <summary>
        /// Play without a menu: the HUDs follow their heroes; Start opens the pause menu (Back
        /// leaves the tutorial instead); once every hero has died with no life left the game is
        /// over.
        /// </summary>
        private void UpdateGame()
        {
            foreach (Hero hero in ObjectLayer.Heroes)
            {
                ((BasicHero)hero.Character).UpdateHud();
            }

            if (tutorialScreen != null && ScreenControls["Back", false])
            {
                tutorialScreen.CloseTutorial();
            }
            else if (ScreenControls["Start", false])
            {
                StopCurrentMusic();
                menu = new MainMenuScreen(game, true);
            }
            else if (ObjectLayer.Heroes.TrueForAll(hero => hero.Character.totallyDestroyed))
            {
                // Every hero has faded away with no life left to revive on.
                menu = new GameOverScreen(game);
            }
        }

        /// <summary>
        /// Draws the scene and the conversation's line, then the menu over them.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            SceneManger.Draw();
            game.SpriteBatch.Begin();
            Conversation.Draw(game.SpriteBatch, GameFonts.MenuSpriteFont);
            game.SpriteBatch.End();
            if (menu != null)
            {
                menu.Render(gameTime);
            }
        }

        #endregion
    }
}
