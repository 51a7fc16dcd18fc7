/*
 * Every test drives one shared Parasitus. The Game property builds it under a lock and records the
 * splash state on first use, and each test first returns to the main menu through AtMainMenu
 * because menu and stage state carries over from the test before. Press feeds InputHelper a
 * released state and then one key, and updates only the game screen for one frame. Select presses
 * Down until the innermost menu shows the wanted label and then presses Enter, finding that menu
 * through TopMenu and its selected label through Selected, both by reflection on private fields.
 * Tests that switch trial mode off turn it back on in finally. The save-file tests use their own
 * fresh temp folders.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The game host, its menus and stage flow, driven through the real Parasitus with keyboard
    /// states fed to InputHelper; and the save files the menus rest on.
    /// </summary>
    [Collection("GameConfig")]
    public class MenuTests
    {
        /// <summary>
        /// The lock makes sure only one Parasitus is built, even if Game is first read from more
        /// than one thread.
        /// </summary>
        static readonly object sync = new object();
        /// <summary>
        /// Set once and shared by every test in the class, so one test's menus, stage and saves are
        /// still there when the next test starts.
        /// </summary>
        static Parasitus game;

        // What the splash showed, seen once as the game starts.
        static GameState stateAtStart, stateAfterSkip;
        static bool heartAtStart;
        static Type menuAfterSkip;
        /// <summary>
        /// A fixed step with zero total time and one 60 Hz frame elapsed (1000 / 60 ≈ 16.67 ms),
        /// passed to every screen update.
        /// </summary>
        static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000 / 60.0));

        /// <summary>
        /// One game for the class, run for one frame so its device, content and screen exist.
        /// </summary>
        static Parasitus Game
        {
            get
            {
                lock (sync)
                {
                    if (game == null)
                    {
                        // Set before the constructor runs, so the game saves into a new, empty
                        // temp folder and each run starts with no save files.
                        Parasitus.SaveFolder = Path.Combine(Path.GetTempPath(), "InvasionTests" + Guid.NewGuid());
                        game = new Parasitus();
                        game.RunOneFrame();

                        // The splash only exists on the first frame after construction, so it is
                        // recorded here for the splash test, whichever test happens to build the
                        // game first.
                        stateAtStart = game.GameScreen.State;
                        heartAtStart = game.GameScreen.SceneManger.FindLayer("Heart", false) != null;
                        // Press uses the static field assigned just above rather than this
                        // property, so calling it inside the getter does not re-enter the lock or
                        // build a second game.
                        Press(Keys.Enter);
                        stateAfterSkip = game.GameScreen.State;
                        // If no menu is open after the skip, this stays null and the splash test
                        // fails on it.
                        menuAfterSkip = game.GameScreen.Menu?.GetType();
                    }
                    return game;
                }
            }
        }

        static GameScreen Screen
        {
            get { return Game.GameScreen; }
        }

        /// <summary>
        /// Releases every key for a frame, then presses the key for one frame of the game screen.
        /// </summary>
        static void Press(Keys key)
        {
            // The all-released state goes in first, so two presses of the same key in a row reach
            // the game as separate key changes.
            InputHelper.Update(new KeyboardState());
            // A nonzero InputTime makes the menus ignore the press, as
            // InputIsIgnoredWhileTheDelayRuns shows, so it is cleared before every simulated
            // press.
            InputHelper.InputTime = 0;
            InputHelper.Update(new KeyboardState(key));
            // Only the game screen is updated, so one Press is exactly one frame of menu and stage
            // logic with the fixed step.
            game.GameScreen.Update(frame);
        }

        /// <summary>
        /// Back at the main menu with no game running, whatever the last test left.
        /// </summary>
        static MainMenuScreen AtMainMenu()
        {
            GameScreen screen = Screen;
            // ChangeStage is static and takes effect on the next screen update, hence the Update
            // below. With false the change skips the stage-clear screen that a plain ChangeStage
            // shows in StageClearSavesThenPlaysTheNextStage.
            GameScreen.ChangeStage("gotomainmenu", false);
            screen.Update(frame);
            // Assert.IsType returns the cast menu, or fails the calling test if any other menu is
            // up.
            return Assert.IsType<MainMenuScreen>(Screen.Menu);
        }

        static void Select(string label)
        {
            // The guard caps the search at 20 Down presses, so a missing label cannot loop
            // forever. Enter is still pressed on whatever is selected, and the test's later
            // asserts catch the wrong choice.
            int guard = 0;
            // The count check keeps Selected from indexing an empty entry list. TopMenu is read
            // again on each pass because a press can change which menu is innermost.
            while (!(TopMenu().MenuEntries.Count > 0 && Selected(TopMenu()) == label) && guard++ < 20)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        /// <summary>
        /// The innermost open menu (each menu's overlay field holds the next one).
        /// </summary>
        static MenuScreen TopMenu()
        {
            MenuScreen menu = Screen.Menu;
            // The private field is looked up on the base Screen type, because reflection on a
            // derived type does not return private fields declared in its base classes.
            var field = typeof(Invasion.Screen).GetField("overlay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The pattern fails on null or on a non-menu overlay, so the loop ends at the deepest
            // open menu.
            while (field.GetValue(menu) is MenuScreen child)
                menu = child;
            return menu;
        }

        static string Selected(MenuScreen menu)
        {
            var field = typeof(MenuScreen).GetField("_selectedEntry", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // _selectedEntry is an index into MenuEntries. The entry's Text is the label that
            // Select compares against.
            return menu.MenuEntries[(int)field.GetValue(menu)].Text;
        }

        #region Jobs

        [Fact]
        public void SplashShowsTheTitleThenTheMainMenu()
        {
            // Reading Game builds the game here if no earlier test did, which fills in the start
            // fields checked below.
            Assert.NotNull(Game);
            Assert.Equal(GameState.Splash, stateAtStart);
            Assert.True(heartAtStart);

            // Confirm skips the title.
            Assert.Equal(GameState.Started, stateAfterSkip);
            Assert.Equal(typeof(MainMenuScreen), menuAfterSkip);
            // A main menu with no running game behind it has no Return to Game entry, unlike the
            // pause menu in the next test.
            Assert.DoesNotContain(AtMainMenu().MenuEntries, e => e.Index == (int)MenuResponses.ReturnToGame);
        }

        [Fact]
        public void NewGameRunsFromTheMenusIntoTheFirstStage()
        {
            AtMainMenu();
            Select("Trial Game");
            Assert.IsType<ChooseDifficultyScreen>(TopMenu());
            Select("Easy");
            // The difficulty is stored statically on Parasitus as soon as it is chosen, before the
            // stage loads.
            Assert.Equal(Difficulty.Easy, Parasitus.GameDifficulty);
            // With a save from an earlier game the continue screen comes first.
            if (TopMenu() is ContinueScreen)
                Select("New Game");
            else
                Select("Skip Tutorial");

            // Picking the last option closes every menu and loads GameConfig.sNewGameStage with a
            // single hero.
            Assert.Null(Screen.Menu);
            Assert.Equal(GameState.MainGame, Screen.State);
            Assert.Equal(GameConfig.sNewGameStage, Screen.CurrentStage.Name);
            Assert.Single(Screen.ObjectLayer.Heroes);
        }

        [Fact]
        public void StartDuringPlayOpensThePauseMenuAndCancelReturnsToTheGame()
        {
            AtMainMenu();
            // StartNewGame skips the menus and puts a running game behind them, so Escape opens
            // the pause menu instead of doing nothing.
            Screen.StartNewGame();
            Press(Keys.Escape);
            MainMenuScreen pause = Assert.IsType<MainMenuScreen>(Screen.Menu);
            Assert.Contains(pause.MenuEntries, e => e.Index == (int)MenuResponses.ReturnToGame);

            // With a game behind it, a second Escape closes the pause menu, which the bare main
            // menu refuses in TheMainMenuCannotBeCancelledWithoutAGameBehindIt.
            Press(Keys.Escape);
            Assert.Null(Screen.Menu);
            Assert.Equal(GameState.MainGame, Screen.State);

            // A conversation stands still under the pause menu: the Enter that picks Return to
            // Game moves it on no line.
            Conversation.StartConversation(0, false);
            Press(Keys.Escape);
            Select("Return to Game");
            Assert.Null(Screen.Menu);
            // The message is still the first line, so the Enter used to pick Return to Game did
            // not advance the conversation.
            Assert.Equal("Conversation 0, line 1.", Conversation.Message);
        }

        [Fact]
        public void StageClearSavesThenPlaysTheNextStage()
        {
            AtMainMenu();
            Screen.StartNewGame();
            GameScreen.ChangeStage("CityEntrance", false);
            Screen.Update(frame);
            Assert.Equal("CityEntrance", Screen.CurrentStage.Name);

            // Without false, the change during play opens StageClearScreen first.
            // StageOverCheckScores then finishes it by saving the unlock and loading Hangar.
            GameScreen.ChangeStage("Hangar");
            Screen.Update(frame);
            Assert.IsType<StageClearScreen>(Screen.Menu);
            Screen.StageOverCheckScores();

            Assert.Null(Screen.Menu);
            Assert.Equal("Hangar", Screen.CurrentStage.Name);
            // The stage just cleared, CityEntrance, is the one marked unlocked, and unlocks.sav is
            // written into the temp SaveFolder.
            Assert.True(Screen.SaveGameSystem.IsStageUnlocked("CityEntrance"));
            Assert.True(File.Exists(Path.Combine(Parasitus.SaveFolder, "unlocks.sav")));
        }

        [Fact]
        public void ContinueResumesAtTheFirstStageNotCleared()
        {
            AtMainMenu();
            Screen.StartNewGame();
            // Moving to the new-game stage's NextStage clears the first stage, so the save
            // afterward lists it as cleared.
            GameScreen.ChangeStage(Screen.CurrentStage.NextStage);
            Screen.Update(frame);
            Screen.StageOverCheckScores();

            AtMainMenu();
            Select("Trial Game");
            Select("Easy");
            Assert.IsType<ContinueScreen>(TopMenu());
            // Continue resumes at the new-game stage's NextStage, the first stage not yet cleared.
            Select("Continue Game");

            Assert.Equal(GameState.MainGame, Screen.State);
            Assert.Equal(GameConfig.GetStageByName(GameConfig.sNewGameStage).NextStage, Screen.CurrentStage.Name);
        }

        [Fact]
        public void SettingsAreSavedForTheNextRunAndClearSaveDataDeletesTheGames()
        {
            AtMainMenu();
            Screen.StartNewGame();
            AtMainMenu();
            Select("Settings");
            Select("Rumble Settings");
            Select("Rumble Off");
            Select("Clear Save Data");
            Select("Yes - Clear ALL save games and unlocks!");
            Assert.IsType<SettingsScreen>(TopMenu());
            // Rumble is set back on in memory, so the read below can only leave it off if the file
            // holds the Rumble Off choice.
            WimbledonSettings.Input.Rumble = true;

            // What the next run reads from the save folder.
            SaveGame settings = new SaveGame("settings.sav", 1, SaveGameVersion.SETTINGS_1_0);
            settings.ReadSave(new StorageContainer(Parasitus.SaveFolder));
            Assert.False(WimbledonSettings.Input.Rumble);
            // Rumble is restored for later tests, which rely on its default being on.
            WimbledonSettings.Input.Rumble = true;
            Assert.False(File.Exists(Path.Combine(Parasitus.SaveFolder, "savgam_1p.sav")));
            Assert.False(Screen.SaveGameSystem.HasOnePlayerSave);
        }

        [Fact]
        public void TutorialPlaysItsLevelUntilBackLeavesForTheFirstStage()
        {
            AtMainMenu();
            // With no saves, no ContinueScreen comes up, and the difficulty choice leads straight
            // to the tutorial prompt.
            Screen.SaveGameSystem.ClearSavedData();
            Select("Trial Game");
            Select("Normal");
            Select("Play Tutorial");
            Assert.Equal("Tutorial", Screen.CurrentStage.Name);
            Assert.NotNull(Screen.SceneManger.FindLayer("Tutorial", false));

            // Back during the tutorial leaves the stage. The extra Update applies the stage
            // change, which opens StageClearScreen.
            Press(Keys.Back);
            Screen.Update(frame);
            Assert.IsType<StageClearScreen>(Screen.Menu);
            Screen.StageOverCheckScores();
            // Finishing the tutorial goes to CutsceneIntro, removes the tutorial layer and turns
            // tutorial mode off.
            Assert.Equal("CutsceneIntro", Screen.CurrentStage.Name);
            Assert.Null(Screen.SceneManger.FindLayer("Tutorial", false));
            Assert.False(Parasitus.EnableTutorialMode);
        }

        /// <summary>
        /// Kills the hero with one life left and runs until it has revived or the game is over.
        /// </summary>
        static void LoseTheLastLife(BasicHero hero)
        {
            // One life left makes this death the last. Damage of ten times MaxHealth makes sure it
            // kills.
            hero.Lives = 1;
            hero.ForceTakeDamage(null, hero.MaxHealth * 10, false);
            // At most 2000 frames, about 33 s of game time at 1/60 s each. The loop stops as soon
            // as the hero revives or a menu such as GameOverScreen opens.
            for (int i = 0; i < 2000 && hero.IsDead && Screen.Menu == null; i++)
                Screen.Update(frame);
        }

        [Fact]
        public void TheLastLifeRevivesInTrialElseGameOverRetriesWithFreshLives()
        {
            AtMainMenu();
            Screen.StartNewGame();
            GameScreen.ChangeStage("CityEntrance", false);
            Screen.Update(frame);
            Conversation.StartConversation(-1, false);
            BasicHero hero = (BasicHero)Screen.ObjectLayer.Heroes[0].Character;
            LoseTheLastLife(hero);
            // In trial mode, which these tests run in by default, losing the last life revives the
            // hero and opens no menu.
            Assert.False(hero.IsDead);
            Assert.Null(Screen.Menu);

            // With trial mode off, the last life ends in GameOverScreen. The finally block puts
            // trial mode back for the other tests.
            Guide.SetTrialModeForTest(false);
            try
            {
                LoseTheLastLife(hero);
                GameOverScreen over = Assert.IsType<GameOverScreen>(Screen.Menu);
                Assert.Equal(new[] { "Retry", "Quit" }, over.MenuEntries.ConvertAll(e => e.Text));

                string stage = Screen.CurrentStage.Name;
                // ContinueGame(true) is the Retry path. It closes the menu, restarts the same
                // stage and gives a hero with 3 lives, read again below from ObjectLayer.
                Screen.ContinueGame(true);
                Assert.Null(Screen.Menu);
                Assert.Equal(stage, Screen.CurrentStage.Name);
                Assert.Equal(3, ((BasicHero)Screen.ObjectLayer.Heroes[0].Character).Lives);
            }
            finally
            {
                Guide.SetTrialModeForTest(true);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void SelectionWrapsBothWaysAndCancelGoesBackToTheParent()
        {
            AtMainMenu();
            Select("Controls / Help");
            MenuScreen help = TopMenu();
            Assert.IsType<ChooseHelpScreen>(help);

            // Controls is the first entry, so Up wraps to the last entry, Back, and Down wraps
            // forward to Controls again.
            Assert.Equal("Controls", Selected(help));
            Press(Keys.Up);
            Assert.Equal("Back", Selected(help));
            Press(Keys.Down);
            Assert.Equal("Controls", Selected(help));

            // Escape closes only the child menu and leaves its parent open.
            Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(TopMenu());
        }

        [Fact]
        public void TheMainMenuCannotBeCancelledWithoutAGameBehindIt()
        {
            AtMainMenu();
            Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(Screen.Menu);
        }

        [Fact]
        public void InputIsIgnoredWhileTheDelayRuns()
        {
            MainMenuScreen menu = AtMainMenu();
            string before = Selected(menu);

            InputHelper.Update(new KeyboardState());
            // A nonzero InputTime stands for a running input delay. The Down press under it must
            // leave the selection unchanged.
            InputHelper.InputTime = 10;
            InputHelper.Update(new KeyboardState(Keys.Down));
            Screen.Update(frame);

            Assert.Equal(before, Selected(menu));
        }

        [Fact]
        public void TrialMenuOffersBuyingAndShowsTheNagScreenOnceOnExit()
        {
            // The flag is cleared first so that Exit in the trial menu has to open the nag screen
            // and set the flag.
            Parasitus.HasSeenNagScreen = false;
            MainMenuScreen menu = AtMainMenu();
            Assert.Equal("Trial Game", menu.MenuEntries[0].Text);
            Assert.Contains(menu.MenuEntries, e => e.Text == "Buy Full Game");

            Select("Exit");
            Assert.IsType<EndTrialScreen>(TopMenu());
            Assert.True(Parasitus.HasSeenNagScreen);
        }

        [Fact]
        public void BoughtGameHasNoTrialLabels()
        {
            Guide.SetTrialModeForTest(false);
            try
            {
                MainMenuScreen menu = AtMainMenu();
                Assert.Equal("1P Game", menu.MenuEntries[0].Text);
                Assert.DoesNotContain(menu.MenuEntries, e => e.Text == "Buy Full Game");
            }
            finally
            {
                Guide.SetTrialModeForTest(true);
            }
        }

        [Theory]
        [InlineData("gotomainmenu", typeof(MainMenuScreen))]
        [InlineData("gotobuygamescreen", typeof(BuyGameScreen))]
        public void PseudoStagesOpenTheirScreens(string stage, Type screen)
        {
            AtMainMenu();
            Screen.StartNewGame();
            GameScreen.ChangeStage(stage, false);
            Screen.Update(frame);

            Assert.IsType(screen, Screen.Menu);
            // gotomainmenu ends the game and leaves GameMode.None, while gotobuygamescreen keeps
            // the one-player game behind the buy prompt.
            Assert.Equal(stage == "gotomainmenu" ? GameMode.None : GameMode.OnePlayer, Screen.GameMode);
        }

        [Fact]
        public void TrialEndKeepsOneBuyPromptWhileItsEventKeepsAsking()
        {
            AtMainMenu();
            Screen.StartNewGame();
            GameScreen.ChangeStage("gotobuygamescreen");
            Screen.Update(frame);
            MenuScreen prompt = Assert.IsType<BuyGameScreen>(Screen.Menu);

            GameScreen.ChangeStage("gotobuygamescreen");
            Screen.Update(frame);
            // Assert.Same checks reference equality: a repeated request while the prompt is open
            // reuses it and does not stack a second one.
            Assert.Same(prompt, Screen.Menu);
        }

        #endregion

        #region Save files

        static StorageContainer TempContainer()
        {
            // Each call gives a new, unique folder, so the save tests see neither each other's
            // files nor the shared game's.
            return new StorageContainer(Path.Combine(Path.GetTempPath(), "InvasionSave" + Guid.NewGuid()));
        }

        [Fact]
        public void SaveFileRoundTrips()
        {
            StorageContainer container = TempContainer();
            SaveGame save = new SaveGame("savgam_1p.sav", 1, SaveGameVersion.VERSION_1_0);
            save.playerData[0].numLives = 7;
            save.playerData[0].primaryWeapon = 1;
            save.gameDifficulty = 2;
            save.stagesUnlocked.Add("CityEntrance");
            save.stagesUnlocked.Add("Hangar");
            save.WriteSave(container);

            // A separate SaveGame object reads the file back, so every value checked below must
            // have come from disk.
            SaveGame read = new SaveGame("savgam_1p.sav", 1, SaveGameVersion.VERSION_1_0);
            read.ReadSave(container);

            Assert.True(read.Exists);
            Assert.Equal(7, read.playerData[0].numLives);
            Assert.Equal(1, read.playerData[0].primaryWeapon);
            Assert.Equal(2, read.gameDifficulty);
            Assert.Equal(new[] { "CityEntrance", "Hangar" }, read.stagesUnlocked);
        }

        [Theory]
        [InlineData(SaveGameVersion.UNLOCKS_1_0)]
        [InlineData(SaveGameVersion.SETTINGS_1_0)]
        public void UnlocksAndSettingsRoundTrip(byte version)
        {
            StorageContainer container = TempContainer();
            SaveGame save = new SaveGame("file.sav", 1, version);
            save.stagesUnlocked.Add("Hangar");
            save.rumbleOn = false;
            save.vsyncOn = false;
            save.WriteSave(container);

            SaveGame read = new SaveGame("file.sav", 1, version);
            read.ReadSave(container);

            Assert.True(read.Exists);
            bool settings = version == SaveGameVersion.SETTINGS_1_0;
            // The unlocks format keeps the stage list but not rumble, which reads back as true.
            // The settings format keeps Rumble Off and reads back no stages.
            Assert.Equal(settings ? new string[0] : new[] { "Hangar" }, read.stagesUnlocked);
            Assert.Equal(!settings, read.rumbleOn);
            // Reading also copies rumble into WimbledonSettings, so the globals, vsync included,
            // are reset to on afterward.
            Assert.Equal(!settings, WimbledonSettings.Input.Rumble);
            WimbledonSettings.Input.Rumble = true;
            WimbledonSettings.Display.VSync = true;
        }

        [Theory]
        [InlineData(new byte[] { 0x12, 0x34, 0x01 })]            // not this game's id
        [InlineData(new byte[] { 0xC4, 0xE3, 0x01, 0x01 })]      // cut short after the version
        public void CorruptOrShortSaveResets(byte[] contents)
        {
            StorageContainer container = TempContainer();
            // The raw bytes are written directly, standing in for a damaged or foreign file in the
            // save slot.
            using (Stream stream = container.OpenFile("savgam_1p.sav", FileMode.Create))
                stream.Write(contents, 0, contents.Length);

            SaveGame read = new SaveGame("savgam_1p.sav", 1, SaveGameVersion.VERSION_1_0);
            read.stagesUnlocked.Add("Hangar");
            read.ReadSave(container);

            // A failed read leaves Exists false and resets the player data, here putting lives
            // back to 3.
            Assert.False(read.Exists);
            Assert.Equal(3, read.playerData[0].numLives);
        }

        #endregion
    }
}
