/*
 * Tests level loading and scripted level events against one game instance that every test in the
 * class shares. The Screen property builds the game on first use, with a unique temporary save
 * folder, runs one frame and records where the title tile lands on screen. Play starts a stage and
 * moves to a level, and Run advances whole 60 Hz frames, optionally stopping early on a condition.
 * Player input is set through InputHelper before frames run, and the showing conversation is
 * closed by asking for an id with no lines. Because the game is static, whatever one test leaves
 * on the screen is what the next one finds until it calls Play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// Every stage's level files, loaded through the real game's object layer with its event
    /// interpreter and event classes, and the scripted events driven through their own levels.
    /// </summary>
    [Collection("GameConfig")]
    public class LevelTests
    {
        /// <summary>
        /// Guards the one-time creation in Screen so that only one game is ever built, even if two
        /// tests reach it at once.
        /// </summary>
        static readonly object sync = new object();
        static Parasitus game;

        /// <summary>
        /// Where the middle of the title's white tile (192, 128) is drawn on the back buffer while
        /// the title shows.
        /// </summary>
        static Vector2 titleOnScreen;
        /// <summary>
        /// Each update gets a total time of zero and an elapsed time of 1000 / 60 ≈ 16.67 ms, so
        /// every Run iteration is exactly one 60 Hz frame.
        /// </summary>
        static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000 / 60.0));

        static GameScreen Screen
        {
            get
            {
                lock (sync)
                {
                    if (game == null)
                    {
                        // Set before the game is constructed; the Guid gives each test run a
                        // folder name of its own.
                        Parasitus.SaveFolder = Path.Combine(Path.GetTempPath(), "InvasionLevelTests" + Guid.NewGuid());
                        game = new Parasitus();
                        // The frame is run so the title is showing before its position is read;
                        // titleOnScreen is computed only here, on first creation.
                        game.RunOneFrame();
                        // The camera's view matrix maps the world point to back-buffer
                        // coordinates, which the camera test compares with half the back buffer.
                        titleOnScreen = Vector2.Transform(new Vector2(192, 128), game.GameScreen.ObjectLayer.LayerCamera.View);
                    }
                    return game.GameScreen;
                }
            }
        }

        static ObjectLayer Layer
        {
            get { return Screen.ObjectLayer; }
        }

        static BipedalCharacter Hero
        {
            // The tests expect at least one hero to exist once a stage has been started.
            get { return Layer.Heroes[0].Character; }
        }

        /// <summary>
        /// Every (stage, level) pair of the shipped configuration.
        /// </summary>
        public static IEnumerable<object[]> Levels()
        {
            // The configuration is read from the Content folder beside the test binaries, so the
            // file has to be copied to the output.
            XElement config = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content", "InvasionConfig.xml")).Root;
            // One theory row is produced per Level element under each Stage, as (stage name, level
            // name); a missing Name attribute becomes null through the explicit string cast.
            return config.Elements("Stage").SelectMany(stage => stage.Elements("Level").Select(level =>
                new object[] { (string)stage.Attribute("Name"), (string)level.Attribute("Name") }));
        }

        /// <summary>
        /// Starts the stage as the stage select does, at its default level (the heroes it wants
        /// are made), then moves to the level asked for, at its spawn.
        /// </summary>
        static Map Play(string stageName, string level)
        {
            GameScreen screen = Screen;
            GameStage stage = GameConfig.GetStageByName(stageName);
            screen.StartStage(stage);
            // StartStage has already loaded the default level, so it is only reloaded for another
            // level; the name is compared without regard to case.
            if (!level.Equals(stage.DefaultLevel, StringComparison.OrdinalIgnoreCase))
            {
                Load(stage, level);
            }
            // Any conversation the level opened at once is closed, so each test starts with no
            // message showing.
            EndConversation();
            return Layer.CurrentMap;
        }

        static void Load(GameStage stage, string level)
        {
            // Unlike the comparison in Play, this match is case-sensitive; an unknown name gives
            // -1, and MapList[-1] then throws.
            int index = Array.IndexOf(stage.MapNameList, level);
            // Passing true makes the switch happen at once (MapTests shows that false defers it to
            // the next update), so CurrentMap is the new map on return.
            Layer.SetCurrentMap(stage.GetLevelSpawn(level), stage.MapList[index], true);
        }

        static void Run(int frames, Func<bool> until = null)
        {
            // The condition is checked before each frame, so a condition that is already true runs
            // no frames, and at most frames updates run.
            for (int i = 0; i < frames && (until == null || !until()); i++)
            {
                // As the game's tick does: finished sounds give their voices back.
                FrameworkDispatcher.Update();
                Screen.Update(frame);
            }
        }

        /// <summary>
        /// Conversation ids with no lines expire at once: this ends the one showing.
        /// </summary>
        static void EndConversation()
        {
            Conversation.StartConversation(-1, false);
        }

        static void AssertConversation(int id)
        {
            Assert.Equal("Conversation " + id + ", line 1.", Conversation.Message);
        }

        /// <summary>
        /// How far the first hero moves while the player holds the Right key for 30 frames.
        /// </summary>
        static float WalkRight()
        {
            float x = Hero.PosX;
            // The Right key is held for 30 frames and then released; the release matters because
            // the input state would otherwise carry into later tests on the shared game.
            InputHelper.Update(new KeyboardState(Keys.Right));
            Run(30);
            InputHelper.Update(new KeyboardState());
            // A positive result means the hero has control and moved right.
            return Hero.PosX - x;
        }

        static int EventCount(Map map)
        {
            // Map keeps its events in a private list, which is read by reflection; if that field
            // were renamed, GetField would return null and the test would throw.
            FieldInfo events = typeof(Map).GetField("events", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((List<Event>)events.GetValue(map)).Count;
        }

        [Theory]
        [MemberData(nameof(Levels))]
        public void EveryLevelLoadsWithItsEventsAndProps(string stageName, string level)
        {
            // A known stage is started first so the heroes and layer exist, and then each level is
            // loaded straight from its own stage, without that stage's start.
            Play("CityEntrance", "CityEntrance");
            GameStage stage = GameConfig.GetStageByName(stageName);
            Load(stage, level);
            Map map = Layer.CurrentMap;

            Assert.Equal(level, map.Name);
            XElement file = WimbledonGlobal.GetRootNode(map.File);
            // Each Event and each Prop element in the file becomes one entry in the map's event
            // list, so the two counts must add up.
            Assert.Equal(file.Elements("Event").Count() + file.Elements("Prop").Count(), EventCount(map));
            Assert.True(map.MinPoint.X <= map.MaxPoint.X);
            Assert.Contains(map.LayerList, l => l is TileLayer && ((TileLayer)l).Tiles.Count > 0);
            // The camera's 640x360 view keeps the floor in its lower half.
            float floor = (float)file.Elements("Terrain").First(t => (string)t.Attribute("Name") == "Floor").Attribute("Y");
            // The floor's Y must lie between 60 and 170 above the camera's Y.
            Assert.InRange(floor - Layer.LayerCamera.PosY, 60, 170);

            // Across the stages, every pickup the interpreter lets through and each hazard and
            // blockade prop is placed.
            string[] placed = GameConfig.aStages.SelectMany(s => s.MapList)
                .SelectMany(f => WimbledonGlobal.GetRootNode(f).Elements("Prop"))
                .Select(p => (string)p.Attribute("Type") == "AddPickup" ? p.Element("Param").Value.ToLowerInvariant() : (string)p.Attribute("Type"))
                .ToArray();
            // xUnit's Subset takes the superset first, so every name in the listed set must appear
            // among the placed props.
            Assert.Subset(new HashSet<string>(placed), new HashSet<string> { "barrier", "extralife", "flakrifle", "grenaderifle",
                "jetpack", "maxcharge", "plasmarifle", "rocketrifle", "turbo", "AddHazard", "AddActiveHazard", "AddActiveBlockade" });
        }

        [Fact]
        public void TheGameCameraSees640By360WithTheTitleInTheMiddle()
        {
            Assert.Equal(new Vector2(640, 360), Screen.ObjectLayer.LayerCamera.Perspective);
            // With the camera at its default place, the title tile's centre must land exactly at
            // the middle of the back buffer.
            Assert.Equal(WimbledonSettings.Display.BackBufferDimensions / 2, titleOnScreen);
        }

        [Fact]
        public void TheIntroIsRiddenInViewOfTheCamera()
        {
            // The camera is moved far off first, so a pass shows that the intro brought the camera
            // to the hero rather than starting near it.
            Screen.ObjectLayer.LayerCamera.PosX = 5000;
            Play("CutsceneIntro", "IntroScroll");
            Run(2);
            Assert.True(((InvasionTrooper)Hero).BikeActivated);
            Assert.False(Layer.IsOutsideScreen(Hero.MainRect));
        }

        [Fact]
        public void LongBridgeLeadsToTheTownRuinsPastXMinus152()
        {
            Play("CityEscape", "LongBridge");
            Run(5);
            Assert.Equal("CityEscape", Screen.CurrentStage.Name);

            // -200 lies past the -152 boundary in the test name; two frames are enough for the
            // stage to switch to TownRuins at HangarRuins.
            Hero.PosX = -200;
            Run(2);
            Assert.Equal("TownRuins", Screen.CurrentStage.Name);
            Assert.Equal("HangarRuins", Layer.CurrentMap.Name);
        }

        [Fact]
        public void Subterranean2StartsConversation29ByTheEntrance()
        {
            Play("Factory", "Subterranean2");
            Run(2);
            AssertConversation(29);
        }

        [Fact]
        public void SubterraneanHomesick4PutsTheHeroOnTheBikeAndLoadsBikeEscape1()
        {
            Play("Factory", "SubterraneanHomesick4");
            Hero.PosX = 440;
            // The hero is put at 440 to set off the event, and up to 300 frames run until its
            // conversation shows.
            Run(300, () => Conversation.MessageShown);
            AssertConversation(2);
            Assert.True(((InvasionTrooper)Hero).BikeActivated);
            // Once the hero rides the bike, the standing bike tile is hidden.
            Assert.False(((Tile)Layer.CurrentMap.FindObject("CycleHero")).Visible);

            EndConversation();
            Run(120, () => Layer.CurrentMap.Name == "BikeEscape1");
            Assert.Equal("BikeEscape1", Layer.CurrentMap.Name);
            Assert.Equal(new Vector2(-500, 256), Layer.SpawnPoint);
        }

        [Fact]
        public void BikeEscapeAreasFollowEachOtherThroughTheirNextAreaProps()
        {
            Play("Factory", "SubterraneanHomesick4");
            ((InvasionTrooper)Hero).ActivateBike(true);
            Load(GameConfig.GetStageByName("Factory"), "BikeEscape1");
            Run(2);
            // The position 5310 puts the hero at the level's NextArea prop.
            Hero.PosX = 5310;
            Run(2);
            Assert.Equal("BikeEscape2", Layer.CurrentMap.Name);
        }

        [Fact]
        public void SewerBattleShutsTheBarriersThenCallsUpFrank()
        {
            Map map = Play("Sewer", "SewerBattle");
            Run(2);
            Assert.False(((TerrainObject)map.FindObject("Barrier1")).IsActive);

            Hero.PosX = 1420;
            Run(30, () => Conversation.MessageShown);
            AssertConversation(22);
            Assert.True(((TerrainObject)map.FindObject("Barrier2")).IsActive);
            // Once the barriers shut, the Barrier1 tile sits at Y 424.
            Assert.Equal(424, ((Tile)map.FindObject("Barrier1Tile")).PosY);

            EndConversation();
            Run(2);
            Assert.Contains(Layer.Characters, c => c is Frank);
            // Frank is fought: the hero has his controls back.
            Assert.True(WalkRight() > 0);
        }

        [Fact]
        public void Temple1PansToTheLevelsLeftEndWithCaptionsThenConversation14()
        {
            Map map = Play("Temple", "Temple1");
            Assert.IsType<Ninja>(Hero);
            Run(120, () => Conversation.MessageShown);
            AssertConversation(14);
            // The camera has been panned to the left of the map's MinPoint, and the cinematic mode
            // is off once the conversation shows.
            Assert.True(Layer.LayerCamera.PosX < map.MinPoint.X);
            Assert.False(Layer.CinematicsOn);
        }

        [Fact]
        public void TipTreeOverTipsTheTreeAfterFiveHits()
        {
            Map map = Play("ForestCycle", "TipTreeOver");
            Hero.PosX = 460;
            Run(3);
            AssertConversation(25);
            EndConversation();

            // The hero takes up his plasma rifle and holds fire at the tree ahead.
            ((InvasionTrooper)Hero).SwitchPrimaryWeaponTo(TrooperWeaponID.PLASMARIFLE);
            // S is held as the fire key until the tree has rolled 90 degrees, or for at most 300
            // frames, and is then released.
            InputHelper.Update(new KeyboardState(Keys.S));
            Run(300, () => ((Tile)map.FindObject("Tree")).Roll >= 90);
            InputHelper.Update(new KeyboardState());
            Assert.Equal(90, ((Tile)map.FindObject("Tree")).Roll);
            Assert.False(Layer.HeroControlLocked);
        }

        [Fact]
        public void ForestCycleCrashDropsTheBikeOnTheRunners()
        {
            Map map = Play("ForestCycle", "ForestCycleCrash");
            // The level must hold exactly two runners flagged IsRetard, which the crash is
            // expected to kill.
            Runner[] runners = Layer.Characters.OfType<Runner>().Where(r => r.IsRetard).ToArray();
            Assert.Equal(2, runners.Length);
            Hero.PosX = 1200;
            Run(3);
            AssertConversation(8);

            EndConversation();
            Run(200, () => Conversation.MessageShown);
            AssertConversation(20);
            Assert.True(map.FindLayer("CrashedCycle").Visible);
            Assert.All(runners, r => Assert.True(r.IsDead));
            // After the crash the hero walks on.
            EndConversation();
            Assert.True(WalkRight() > 0);
        }

        /// <summary>
        /// Exposes the pieces' starting speeds.
        /// </summary>
        class Pieces : BikeExplosion
        {
            /// <summary>
            /// The shared layer and the crash level's CycleTile are passed to the base class;
            /// Speeds exposes the protected limbSpeeds array.
            /// </summary>
            public Pieces(Map map) : base(Layer, map, (Tile)map.FindObject("CycleTile")) { }
            public VectorRect[] Speeds { get { return limbSpeeds; } }
        }

        [Fact]
        public void ABikeExplosionThrowsItsPiecesAtTheSizeItIsGiven()
        {
            Pieces pieces = new Pieces(Play("ForestCycle", "ForestCycleCrash"));
            // Big blasts throw at up to 9 sideways and 6 to 10 up, small ones at up to 5 and 4 to 7.
            for (int i = 0; i < 20; i++)
            {
                // Even passes use a big blast and odd passes a small one; negative Y speeds throw
                // the pieces upward.
                bool big = i % 2 == 0;
                pieces.Activate(big);
                Assert.All(pieces.Speeds, s => Assert.InRange(s.X, big ? -9 : -5, big ? 9 : 5));
                Assert.All(pieces.Speeds, s => Assert.InRange(s.Y, big ? -10 : -7, big ? -6 : -4));
            }
        }

        [Fact]
        public void HangarBattleWalksTheHeroInAndShutsTheDoor()
        {
            Map map = Play("Hangar", "HangarBattle");
            Run(400, () => Conversation.MessageShown);
            AssertConversation(23);
            // The hero was walked past X 640 before the conversation appeared.
            Assert.True(Hero.PosX > 640);
            Assert.True(((TerrainObject)map.FindObject("Barrier")).IsActive);
            Assert.Contains(Layer.Characters, c => c is BatemanSnake);
        }

        [Fact]
        public void HangarChaseSendsATrialCopyToTheBuyScreen()
        {
            Play("Hangar", "HangarChase");
            Hero.PosX = 560;
            // Up to 600 frames run, stopping as soon as the buy screen is the active menu.
            Run(600, () => Screen.Menu is BuyGameScreen);
            Assert.IsType<BuyGameScreen>(Screen.Menu);
        }

        [Fact]
        public void MountainCityShipKnocksTheBoxesLoose()
        {
            Map map = Play("Mountain", "MountainCity");
            Hero.PosX = 200;
            Run(3);
            AssertConversation(21);
            EndConversation();

            Hero.PosX = 880;
            // Frames run until the first box tile's roll leaves zero, which marks the ship's
            // knock.
            Run(60, () => ((TileLayer)map.FindLayer("BoxLayer")).Tiles[0].Roll != 0);
            Assert.True(map.FindLayer("ShipLayer").Visible);
            Assert.NotEqual(0, ((TileLayer)map.FindLayer("BoxLayer")).Tiles[0].Roll);
        }

        [Fact]
        public void HangarRuinsLeviathanWakesToFightWhereItStands()
        {
            Play("TownRuins", "HangarRuins");
            Run(2);
            Leviathan leviathan = Layer.Characters.OfType<Leviathan>().Single();
            float standing = leviathan.PosX;
            // The camera is unlocked and centred on the Leviathan, and one point of damage wakes
            // it; after 600 frames it must still be within 320, half the 640 view, of where it
            // stood.
            Layer.LayerCamera.PosX = standing;
            Layer.LayerCamera.LockedControls = false;
            leviathan.TakeDamage(Hero, 1, false);
            Run(600);
            Assert.InRange(leviathan.PosX, standing - 320, standing + 320);
        }

        [Fact]
        public void SpaceTripEndsAtTheMainMenu()
        {
            Play("CutsceneEnding", "spacetrip");
            Run(200, () => Conversation.MessageShown);
            AssertConversation(32);

            EndConversation();
            Run(3);
            Assert.IsType<MainMenuScreen>(Screen.Menu);
        }

        [Fact]
        public void BikeEscape4BringsOnTheBikeBossWhoseFallOpensTheWayToTheSewer()
        {
            Play("Factory", "SubterraneanHomesick4");
            ((InvasionTrooper)Hero).ActivateBike(true);
            Load(GameConfig.GetStageByName("Factory"), "BikeEscape4");
            Map map = Layer.CurrentMap;
            // BikeBoss is internal to the game.
            BipedalEnemy boss = Layer.Characters.OfType<BipedalEnemy>().Single(c => c.GetType().Name == "BikeBoss");
            Run(400, () => Conversation.MessageShown);
            AssertConversation(26);
            // The blockade layer has been raised to Y -64 or higher by the time the boss's
            // conversation shows.
            Assert.True(map.FindLayer("Blockade").PosY <= -64);

            EndConversation();
            // The boss's mask is off the terrain (it flies through the doors) but shots find it.
            Assert.Contains(boss.BodyMask.TerrainObject, Layer.Terrain.IsCollidingWithEnemies(boss.BodyMask.MainRect));
            // 90 damage is expected to bring the boss down, since conversation 28 and the open
            // barriers must follow.
            boss.TakeDamage(Hero, 90, false);
            Run(400, () => Conversation.MessageShown);
            AssertConversation(28);
            Assert.False(map.FindObject("Barrier1").IsActive);
            Assert.False(map.FindObject("Barrier2").IsActive);

            EndConversation();
            Run(400, () => Screen.Menu is StageClearScreen);
            // With the stage cleared, the blockade layer is back below Y 0.
            Assert.True(map.FindLayer("Blockade").PosY > 0);
            Assert.IsType<StageClearScreen>(Screen.Menu);
        }

        [Fact]
        public void CutsceneEndingIsRiddenAgainstTheAlienShipWhoseFallLeadsToTheSpaceTrip()
        {
            Play("CutsceneEnding", "CutsceneEnding");
            Assert.True(((InvasionTrooper)Hero).BikeActivated);
            AlienShip ship = Layer.Characters.OfType<AlienShip>().Single();

            // The ship rises to fight (conversation 4). The player holds fire and steers the bike
            // to keep its shots (10 above its centre) level with the first launcher.
            Run(600, () => Conversation.MessageShown);
            AssertConversation(4);
            EndConversation();
            ShipSegmentMask launcher = ship.RocketMask[0];
            Run(1500, () =>
            {
                // Y grows downward, so a positive aim means the shots pass below the launcher; for
                // example, a hero centre at 200 and a launcher centre at 180 give an aim of 10,
                // which is more than 4, so the key is Up.
                float aim = Hero.CentrePos.Y - 10 - launcher.Rect.MainRect.Centre.Y;
                // Within ±4 no steering key is held; S, the fire key, is pressed on every frame.
                Keys steer = aim > 4 ? Keys.Up : aim < -4 ? Keys.Down : Keys.None;
                InputHelper.Update(new KeyboardState(Keys.S, steer));
                return launcher.IsDestroyed;
            });
            InputHelper.Update(new KeyboardState());
            Assert.True(launcher.IsDestroyed);

            // The ship is destroyed directly instead of being shot down, since only the ending
            // that follows is under test.
            ship.Destroy();
            Run(2);
            AssertConversation(30);
            EndConversation();
            Run(3);
            Assert.Equal("spacetrip", Layer.CurrentMap.Name);
            Assert.False(((InvasionTrooper)Hero).BikeActivated);
            Assert.DoesNotContain(ship, Layer.Characters);
        }
    }
}
