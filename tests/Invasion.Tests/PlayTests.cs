/*
 * Plays whole-game scenarios on one scene and object layer that the constructor builds for each
 * test. A test places a hero with Play, or loads a generated level with PlayLevel, and then steps
 * the scene one frame at a time with Run. It feeds input keys the way a player's pad would.
 * Enemies come from the private factory that the AddEnemy event uses, reached by reflection, and
 * private fields are set by reflection so the hero cannot be hurt. Each test checks an outcome
 * such as a death, an AI state, a weapon or a position, within a fixed budget of frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The game played as a player would: a real hero on the tutorial room's floor (y 200, the
    /// camera on 320), against the real enemies and pickups.
    /// </summary>
    [Collection("GameConfig")]
    public class PlayTests
    {
        /// <summary>
        /// xUnit creates a new PlayTests instance for every test, so each test gets its own scene
        /// and layer and no state carries over between tests.
        /// </summary>
        readonly SceneManager scene;
        readonly ObjectLayer layer;

        /// <summary>
        /// The camera sits at z 1 looking at z 0, centred on (640, 360) with a 1280 by 720 view.
        /// The event interpreter and assembly are set on the layer before it joins the scene, so
        /// every map loaded later already has them.
        /// </summary>
        public PlayTests()
        {
            scene = new SceneManager(TestDevice.Graphics);
            Camera camera = new Camera(new Vector3(640, 360, 1), new Vector3(640, 360, 0), 1280, 720);
            layer = new ObjectLayer(scene, Vector3.Zero, camera, 1, "ObjectLayer");
            layer.EventInterpreter = new ParaEventInterpreter();
            layer.EventAssembly = typeof(Parasitus).Assembly;
            scene.AddLayer(layer);
        }

        #region Harness

        /// <summary>
        /// The trooper (or ninja) standing on the floor at x.
        /// </summary>
        BasicHero Play(bool trooper, float x)
        {
            // The hero is added to the layer before SetCurrentMap runs. The map load then places
            // it at (x, 200), the floor's height.
            BasicHero hero = trooper ? new InvasionTrooper(layer, 5, PlayerDevice.Device1, false) : new Ninja(layer, 15, PlayerDevice.Device1, false);
            layer.AddCharacter(hero);
            layer.SetCurrentMap(new Vector2(x, 200), StringHelper.Home + @"Stages\Tutorial\Tutorial.xml", true);
            return hero;
        }

        /// <summary>
        /// The until check runs before each step, so a condition that already holds costs no
        /// frames. If the frame budget runs out first, Run returns quietly and the caller's
        /// assertion reports the failure.
        /// </summary>
        void Run(int frames, Func<bool> until = null)
        {
            for (int i = 0; i < frames && (until == null || !until()); i++)
                scene.Update(SceneManager.MillisecondsPerFrame);
        }

        /// <summary>
        /// An enemy of the named EnemyType at pos, awake, as AddEnemyEvent makes it.
        /// </summary>
        BipedalEnemy AddEnemy(string type, Vector2 pos)
        {
            // The enum is looked up by its name and parsed from the string argument, so an unknown
            // type name makes Enum.Parse throw.
            Type enemyType = typeof(AddEnemyEvent).Assembly.GetType("Invasion.EnemyType");
            MethodInfo create = typeof(AddEnemyEvent).GetMethod("CreateEnemy", BindingFlags.NonPublic | BindingFlags.Static);
            BipedalEnemy enemy = (BipedalEnemy)create.Invoke(null, new object[] { Enum.Parse(enemyType, type), layer, 1 });
            // The position is set only after the enemy has been added to the layer.
            layer.AddCharacter(enemy);
            enemy.Pos = pos;
            return enemy;
        }

        /// <summary>
        /// Loads a level with a floor at y 200 and the given props, the hero spawned at x.
        /// </summary>
        void PlayLevel(float x, string props)
        {
            // A fresh GUID in the file name keeps the files of different calls from colliding.
            string file = Path.Combine(Path.GetTempPath(), "InvasionLevel" + Guid.NewGuid() + ".xml");
            // The floor is 4000 wide starting at x 0, with its top at y 200 and a depth of 64. The
            // props string goes straight inside the Map element, so it must be well-formed XML.
            File.WriteAllText(file, "<Map Name=\"Play\" MinPoint=\"320,0\" MaxPoint=\"3000,0\">" +
                "<Terrain Name=\"Floor\" X=\"0\" Y=\"200\" W=\"4000\" H=\"64\" />" + props + "</Map>");
            layer.SetCurrentMap(new Vector2(x, 200), file, true);
        }

        /// <summary>
        /// Setting the timer to float.MaxValue, as well as the flag, keeps the immunity from
        /// running out during even the longest frame budgets below.
        /// </summary>
        static void MakeInvulnerable(BasicHero hero)
        {
            typeof(BipedalCharacter).GetField("invulnerable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, true);
            typeof(BipedalCharacter).GetField("invinTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, float.MaxValue);
        }

        /// <summary>
        /// A bare IGiver that has only a rectangle, so the hero can be hit without a real enemy.
        /// </summary>
        class Hitter : IGiver
        {
            public RectangleF MainRect { get; set; }
        }

        #endregion

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AHerosAttackKillsAZombie(bool trooper)
        {
            BasicHero hero = Play(trooper, 300);
            // The 10 frames let the hero settle before FaceRight is read to decide which side the
            // enemy goes on.
            Run(10);
            // The zombie goes 80 ahead if the hero faces right, otherwise to 180. It starts at y
            // 100, above the floor.
            BipedalEnemy zombie = AddEnemy("Zombie", new Vector2(hero.FaceRight ? 380 : 180, 100));
            MakeInvulnerable(hero);

            // Fire is pressed and never released in this test.
            hero.Controls.Keys("Fire").FeedInput();
            Run(900, () => zombie.IsDead);
            Assert.True(zombie.IsDead);
        }

        [Fact]
        public void TheTroopersStartingRifleKillsASentryThatALevelPlaces()
        {
            BasicHero hero = Play(true, 300);
            MakeInvulnerable(hero);
            Run(10);
            // The level replaces the tutorial map and respawns the hero at 300. The sentry is
            // placed 120 ahead on the side the hero faces.
            PlayLevel(300, "<Prop Name=\"Guard\" X=\"" + (hero.FaceRight ? 420 : 180) + "\" Y=\"100\" Type=\"AddEnemy\">" +
                "<Param>Sentry</Param><Param>1</Param><Param>1</Param><Param>false</Param><Param></Param></Prop>");
            Run(10);
            // Single fails if the level placed no sentry or more than one.
            Sentry sentry = layer.Characters.OfType<Sentry>().Single();

            hero.Controls.Keys("Fire").FeedInput();
            Run(900, () => sentry.IsDead);
            Assert.True(sentry.IsDead);
        }

        [Fact]
        public void TheNinjaJumpingAtTheRoomsWallSlidesDownIt()
        {
            // At x 60 the ninja stands close to the room's left wall, and it then holds Left and
            // Jump together.
            BasicHero hero = Play(false, 60);
            MakeInvulnerable(hero);
            Run(10);
            hero.Controls.Keys("Left").FeedInput();
            hero.Controls.Keys("Jump").FeedInput();
            // 5 is the wall-slide state.
            Run(120, () => hero.States.Contains(5));
            Assert.Contains(5, hero.States);
        }

        [Fact]
        public void TheNinjasPlainPressesRunTheSwordComboPastItsSecondStep()
        {
            BasicHero ninja = Play(false, 300);
            MakeInvulnerable(ninja);
            Run(10);
            // The sword is read from the hero's private weapon field so its combo step can be
            // watched frame by frame.
            Weapon sword = (Weapon)typeof(BasicHero).GetField("weapon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ninja);
            InputKey fire = ninja.Controls.Keys("Fire");

            int furthest = 0;
            // Fire goes down on frames 0, 6, 12 and so on, and up on frames 3, 9, 15, so each
            // press lasts 3 frames. That gives up to 40 presses in 240 frames. The loop stops as
            // soon as step 3 is seen, and the maximum is kept because the step falls back between
            // presses.
            for (int i = 0; i < 240 && furthest < 3; i++)
            {
                if (i % 6 == 0)
                    fire.FeedInput();
                else if (i % 6 == 3)
                    fire.UnfeedInput();
                Run(1);
                furthest = Math.Max(furthest, sword.AttackState);
            }
            Assert.Equal(3, furthest);
        }

        [Theory]
        [InlineData("Barrier")]
        [InlineData("BulletTime")]
        [InlineData("ExtraLife")]
        [InlineData("FlakRifle")]
        [InlineData("GrenadeRifle")]
        [InlineData("RocketRifle")]
        [InlineData("PlasmaRifle")]
        [InlineData("Jetpack")]
        [InlineData("MaxCharge")]
        [InlineData("Turbo")]
        public void EachPickupDoesWhatItsClassSays(string name)
        {
            InvasionTrooper hero = (InvasionTrooper)Play(true, 300);
            Run(10);
            if (name == "PlasmaRifle")
                hero.SetMainWeapon(2);
            // Lives are read before the pickup so the ExtraLife case can compare against them.
            int lives = hero.Lives;
            // The pickup is dropped on the hero's centre so it is collected straight away. The
            // empty check after 2 frames shows it was consumed.
            layer.PickupLayer.AddPickup(hero.CentrePos, name);
            Run(2);
            Assert.Empty(layer.PickupLayer.Pickups);

            switch (name)
            {
                case "Barrier":
                    // A 1-damage hit from a rectangle at the origin. Health that stays at its
                    // maximum shows the barrier absorbed the hit.
                    hero.TakeDamage(new Hitter { MainRect = new RectangleF(0, 0, 1, 1) }, 1, false);
                    Assert.Equal(hero.MaxHealth, hero.Health);
                    break;
                case "BulletTime": Assert.True(layer.BulletTime); break;
                case "ExtraLife": Assert.Equal(lives + 1, hero.Lives); break;
                case "FlakRifle": Assert.IsType<FlakRifle>(hero.MainWeapon); break;
                case "GrenadeRifle": Assert.IsType<GrenadeRifle>(hero.MainWeapon); break;
                case "RocketRifle": Assert.IsType<RocketRifle>(hero.MainWeapon); break;
                case "PlasmaRifle": Assert.IsType<PlasmaRifle>(hero.MainWeapon); break;
                case "Jetpack": Assert.True(hero.JetPackActivated); break;
                case "MaxCharge": Assert.Equal(BasicHero.ChargeLevelLimit, hero.ChargeLevel); break;
                case "Turbo":
                    // Turbo runs half as fast again as the 2 a frame of Variables\Trooper\running.txt.
                    float x = hero.PosX;
                    hero.Controls.Keys("Right").FeedInput();
                    Run(20);
                    // 3 a frame over 20 frames gives 60. The precision of 0 compares the two
                    // values rounded to whole units.
                    Assert.Equal(60f, hero.PosX - x, 0);
                    break;
            }
        }

        /// <summary>
        /// Each enemy AI, against a trooper 94 to the left (the rushing ghoul waits just off the
        /// screen's right edge), reaches a state in which it attacks.
        /// </summary>
        [Theory]
        [InlineData("Zombie", 360, 100, 1)]
        [InlineData("Ghoul", 360, 100, 1)]
        [InlineData("RushingGhoul", 965, 100, 1)]
        [InlineData("Shepherd", 360, 100, 1)]
        [InlineData("ShieldKnight", 360, 100, 1)]
        [InlineData("Sentry", 360, 100, 1)]
        [InlineData("GrenadeSentry", 360, 100, 1)]
        [InlineData("MachineGunner", 360, 100, 1)]
        [InlineData("BazookaSentry", 360, 100, 1)]
        [InlineData("Runner", 360, 100, 1)]
        [InlineData("Turret", 360, 100, 2)]
        [InlineData("Bird", 360, 100, 2)]
        [InlineData("Cypher", 360, 100, 1)]
        [InlineData("Rodan", 360, 100, 6)]
        [InlineData("Frank", 360, 100, 2, 3, 4)]
        [InlineData("Praxus", 360, 100, 2)]
        [InlineData("Bateman", 360, -30, 2, 3, 4)]
        public void EachEnemyAIAttacksAHeroInRange(string type, float x, float y, params int[] attackStates)
        {
            // The enemy is added after the map has loaded and starts above the floor. Bateman
            // starts at y -30, higher still.
            BasicHero hero = Play(true, 300);
            MakeInvulnerable(hero);
            BipedalEnemy enemy = AddEnemy(type, new Vector2(x, y));

            // AI.State is compared against the listed attack states for each type. The test stops
            // at the first frame in which any of them is reached.
            Run(1800, () => attackStates.Contains(enemy.AI.State));
            Assert.Contains(enemy.AI.State, attackStates);
            // Walkers stay on the floor; a bird's swoop may dip to the ground.
            if (!(enemy is Bird))
                Assert.InRange(enemy.MainRect.Y2, 0f, 201f);
        }

        [Fact]
        public void TheLeviathanIsAStatueUntilHitThenWakesToFight()
        {
            BasicHero hero = Play(true, 300);
            MakeInvulnerable(hero);
            BipedalEnemy leviathan = AddEnemy("Leviathan", new Vector2(360, 40));
            // 100 frames with the hero nearby still leave the statue asleep, so closeness alone
            // does not wake it.
            Run(100);
            Assert.Equal(LeviathanAI.LeviathanAIStates.Statue, leviathan.AI.State);

            // The false result shows that the statue took no damage, yet this hit is what starts
            // the wake towards PatrolStrike.
            Assert.False(leviathan.TakeDamage(hero, 1, false));
            Run(900, () => leviathan.AI.State == LeviathanAI.LeviathanAIStates.PatrolStrike);
            Assert.Equal(LeviathanAI.LeviathanAIStates.PatrolStrike, leviathan.AI.State);
        }

        [Fact]
        public void AnEnemyPropSpawnsItsQuotaOneAtATimeAsleepUntilTheCameraNears()
        {
            // The hero starts at 100, and the prop sits at 2400, well beyond the 1280-wide view,
            // so the first zombie spawns asleep and hidden.
            BasicHero hero = Play(true, 100);
            PlayLevel(100, "<Prop Name=\"Pair\" X=\"2400\" Y=\"100\" Type=\"AddEnemy\"><Param>Zombie</Param><Param>1</Param>" +
                "<Param>2</Param><Param>false</Param><Param></Param></Prop>");
            // Dead zombies are filtered out, so a destroyed one no longer counts towards the
            // single live zombie.
            Func<Zombie[]> zombies = () => layer.Characters.OfType<Zombie>().Where(z => !z.IsDead).ToArray();

            Run(2);
            Zombie first = Assert.Single(zombies());
            Assert.False(first.IsActive);
            Assert.False(first.Tile.Visible);

            // The camera is moved to within reach of the prop and its controls are unlocked, and
            // that is what wakes the first zombie.
            layer.LayerCamera.PosX = 2000;
            layer.LayerCamera.LockedControls = false;
            Run(2);
            Assert.True(first.IsActive);
            // The second zombie only appears after the first is gone, which shows the prop
            // releases its quota one at a time.
            first.Destroy();
            Run(2);
            Zombie second = Assert.Single(zombies());
            Assert.NotSame(first, second);
            Run(2);
            second.Destroy();
            Run(2);
            Assert.Empty(zombies());
            // Each death counts for the hero, whatever the weapon.
            Assert.Equal(2, hero.EnemiesKilled);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AKilledHeroFadesOutAndIsRevivedStandingOnTheFloor(bool trooper)
        {
            BasicHero hero = Play(trooper, 300);
            Run(10);
            // After 10 frames the hero's bottom edge rests on the floor's top at 200.
            Assert.Equal(200f, hero.MainRect.Y2, 0);

            hero.Destroy();
            // The loop waits up to 600 frames for the fade-out and the revival, then allows 10
            // more frames for the hero to land before checking.
            Run(600, () => !hero.IsDead);
            Assert.False(hero.IsDead);
            Run(10);
            Assert.True(hero.OnGround);
            Assert.Equal(200f, hero.MainRect.Y2, 0);
        }

        [Fact]
        public void AHeroInLimboUnderAControlLockHasItsControlsWhenItReappears()
        {
            // The heroes are built by hand rather than through Play because there are two of them
            // on separate pads, and Is2Player must be set before the map loads.
            BasicHero hero = new Ninja(layer, 15, PlayerDevice.Device1, false);
            BasicHero other = new InvasionTrooper(layer, 5, PlayerDevice.Device2, false);
            layer.AddCharacter(hero);
            layer.AddCharacter(other);
            layer.Is2Player = true;
            layer.SetCurrentMap(new Vector2(300, 200), StringHelper.Home + @"Stages\Tutorial\Tutorial.xml", true);
            Run(10);

            // The other hero is in the air, so the hero stays in limbo until it lands.
            other.PosY -= 100;
            // Controls are locked, the hero is sent into limbo through the private SetLimbo, and
            // the lock is lifted one frame later while the hero is still hidden. The test checks
            // that the unlock is not lost when the hero reappears.
            layer.LockHeroControls();
            typeof(BasicHero).GetMethod("SetLimbo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hero, null);
            Run(1);
            layer.UnlockHeroControls();
            Run(120, () => hero.Tile.Visible);
            Assert.True(hero.Tile.Visible);
            Run(2);
            Assert.True(hero.Controls.Enable);
        }

        [Fact]
        public void TheNinjasPortraitFadesOutOnceAfterTheConversation()
        {
            // The fade-in and the conversation are each given 300 frames to finish before the
            // controls are checked.
            Ninja ninja = (Ninja)Play(false, 300);
            Run(10);
            // As the temple's opening does: the portrait fades in, a conversation runs and ends.
            ninja.InitializeFloatHead(-1);
            Run(300);
            Conversation.StartConversation(-1, false);
            Run(300);
            Assert.True(ninja.Controls.Enable);

            // A script then takes the controls: the spent portrait leaves them alone.
            ninja.Controls.Enable = false;
            // Another 300 frames with controls disabled show that the finished portrait does not
            // switch them back on.
            Run(300);
            Assert.False(ninja.Controls.Enable);
        }
    }
}
