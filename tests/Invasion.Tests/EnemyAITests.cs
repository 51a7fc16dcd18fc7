/*
 * Builds small worlds by hand and steps enemies, the Leviathan and level events frame by frame to
 * check what they do. NewLayer gives a layer with a fixed camera, a time delta of 1 and a single
 * floor. TestHero and ProbeEnemy are minimal characters standing on that floor, and TestHero
 * counts damage calls instead of losing health. The Leviathan tests instead run a whole
 * SceneManager over the tutorial map and read private GameScreen fields by reflection. Event tests
 * call Run(1) directly and then count hits or check where the blockade's wall is.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The enemy AI base and the patrol-and-attack AI (through a bare enemy with blank
    /// animations), the Leviathan's fight and death, and the level prop events: pickups, hazards
    /// and blockades.
    /// </summary>
    public class EnemyAITests
    {
        #region Harness

        /// <summary>
        /// A 400 by 240 view on (0, 0)-(400, 240) and a floor along y 200 from x 0 to 200.
        /// </summary>
        static ObjectLayer NewLayer()
        {
            // Position and target are both the view's centre, (200, 120); half of 400 by 240 puts
            // the edges at x 0 and 400 and at y 0 and 240.
            Camera camera = new Camera(new Vector3(200, 120, 0), new Vector3(200, 120, 0), 400, 240);
            ObjectLayer layer = new ObjectLayer(new SceneManager(TestDevice.Graphics), Vector3.Zero, camera, 1, "Objects");
            // With a delta of 1, distances can be counted as speed times frames. For example,
            // speed 2 over 30 frames gives 60 pixels.
            layer.TimeDelta = 1;
            RectangleTerrain floor = new RectangleTerrain(0, new Vector2(200, 40));
            // The floor is 200 wide and 40 tall, with its top at y 200. Characters are placed so
            // their masks end there: a 38-tall hero at y 162 and the 32-tall probe enemy at y 168.
            floor.Pos = new Vector2(0, 200);
            layer.Terrain.AddCollisionObject(floor);
            return layer;
        }

        /// <summary>
        /// Gives fixed answers for the Hero members and feeds EnemiesKilled from Kills, which tests
        /// set by hand. TakeDamage only counts calls in Hits and never reaches the base, so the
        /// hero's health never changes.
        /// </summary>
        class TestHero : BipedalCharacter, Hero
        {
            public int Hits;
            public int Kills;

            public TestHero(ObjectLayer layer, float x)
                : base(layer, 10)
            {
                bodyMask = new RectangularMask(this, Vector2.Zero, new Vector2(12, 38));
                Pos = new Vector2(x, 162);
                // The constructor adds the hero to the layer, so constructing one is enough to put
                // it on the layer the enemies and events use.
                layer.AddCharacter(this);
            }

            public BipedalCharacter Character { get { return this; } }
            public GameControls Controls { get { return null; } }
            public int EnemiesKilled { get { return Kills; } }
            public int FullCharges { get { return 0; } }
            public int Lives { get { return 1; } }
            public PlayerDevice PlayerDevice { get { return PlayerDevice.Player1; } }

            public override bool TakeDamage(IGiver giver, float damage, bool stun)
            {
                Hits++;
                // Returning true reports the hit as taken; the hazard tests assert only on the
                // count.
                return true;
            }
        }

        /// <summary>
        /// A 16 by 32 enemy with eight one-frame animations and a patrol-and-attack AI: patrol 2,
        /// attack 4, step back 6.
        /// </summary>
        class ProbeEnemy : BipedalEnemy
        {
            public ProbeEnemy(ObjectLayer layer, float x, string variables)
                : base(layer, 10, 1)
            {
                tile = new Tile(charLayer);
                Texture2D texture = new Texture2D(TestDevice.Graphics, 1, 1);
                // Eight blank animations, each a single 16 by 32 frame of a 1 by 1 texture, so
                // animation indices 0 to 7 all exist without loading any art.
                for (int i = 0; i < 8; i++)
                {
                    FrameAnimation animation = new FrameAnimation(0, false);
                    animation.AddFrame(new Frame(texture, Vector2.Zero, new Vector2(16, 32), Vector2.Zero, 10, false, false));
                    tile.AddAnimation(animation);
                }
                bodyMask = new RectangularMask(this, Vector2.Zero, new Vector2(16, 32));
                Pos = new Vector2(x, 168);
                // Think does not go through the layer's update, so the enemy's own time delta is
                // set to 1 here.
                timeDelta = 1;
                // Created last, once the mask, position and animations are set; variables is the
                // path of a tuning file such as PatrolVariables writes.
                ai = new PatrolAndAttackAI(this, 2, 4, 0, 0, 6, variables);
            }

            /// <summary>
            /// One frame of thinking, as BipedalEnemy.Update runs it.
            /// </summary>
            public void Think()
            {
                ClosestHero();
                ai.IndependentUpdate();
                ai.Update();
            }
        }

        /// <summary>
        /// Patrol speed 2, attack within 24, step back 16, sight 100.
        /// </summary>
        static string PatrolVariables(int leg)
        {
            // GetTempFileName creates the file, and WriteAllLines then overwrites it with a
            // comment line and five values in the order the comment names. For example, leg 60
            // gives 2, 60, 24, 16 and 100.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "// speed, leg, attack, step back, sight", "2", leg.ToString(), "24", "16", "100" });
            return path;
        }

        #endregion

        #region Enemy AI

        [Fact]
        public void APatrolTurnsAtTheEndOfItsLegAndAtALedge()
        {
            ObjectLayer layer = NewLayer();
            ProbeEnemy enemy = new ProbeEnemy(layer, 100, PatrolVariables(60));
            // After ResetAI the enemy starts out facing left.
            enemy.AI.ResetAI();
            Assert.False(enemy.FaceRight);

            for (int i = 0; i < 30; i++)
                enemy.Think();
            // Speed 2 over 30 frames covers 60 pixels, from x 100 to 40, which is the whole leg;
            // it still faces left until the next Think turns it.
            Assert.Equal(40f, enemy.PosX, 3);
            Assert.False(enemy.FaceRight);
            enemy.Think();
            Assert.True(enemy.FaceRight);

            // With a long leg the floor's ends turn it: the probe 4 pixels ahead finds no ground
            // before its feet leave the floor (x 0 to 200).
            ProbeEnemy walker = new ProbeEnemy(layer, 100, PatrolVariables(1000));
            walker.AI.ResetAI();
            // The frame bound ends the loop if the turn never comes, so the assertion reports the
            // failure instead of the test hanging.
            for (int i = 0; i < 100 && !walker.FaceRight; i++)
                walker.Think();
            Assert.True(walker.FaceRight);
            // Walking left from x 100, it must turn with its left edge within 8 pixels of the
            // floor's start, which leaves room for the 2-pixel step.
            Assert.InRange(walker.PosX, 0f, 8f);
            for (int i = 0; i < 120 && walker.FaceRight; i++)
                walker.Think();
            Assert.False(walker.FaceRight);
            // X2 is the enemy's right edge, which must still be over the floor, at most 8 pixels
            // short of x 200.
            Assert.InRange(walker.MainRect.X2, 192f, 200f);
        }

        [Fact]
        public void AHeroInSightIsChargedAndStruckAndOneTooFarAwayIsGivenUp()
        {
            ObjectLayer layer = NewLayer();
            ProbeEnemy enemy = new ProbeEnemy(layer, 150, PatrolVariables(60));
            TestHero hero = new TestHero(layer, 60);
            enemy.AI.ResetAI();

            // A hero at x 60 against the enemy at x 150 is inside the sight of 100, so a single
            // Think moves the enemy from patrol to charge.
            enemy.Think();
            Assert.Equal(PatrolAndAttackAI.PatrolAndAttackStates.Charge, enemy.AI.State);

            // Charging closes the gap until it is under the attack range of 24 and the state
            // becomes Attack; 40 frames bound the wait.
            for (int i = 0; i < 40 && enemy.AI.State == PatrolAndAttackAI.PatrolAndAttackStates.Charge; i++)
                enemy.Think();
            Assert.Equal(PatrolAndAttackAI.PatrolAndAttackStates.Attack, enemy.AI.State);
            Assert.True(enemy.HorizontalDistanceFromHero < 24);

            // At x -600 the hero is far beyond sight, so after ResetAI one Think leaves the enemy
            // patrolling.
            hero.Pos = new Vector2(-600, 162);
            enemy.AI.ResetAI();
            enemy.Think();
            Assert.Equal(PatrolAndAttackAI.PatrolAndAttackStates.Patrol, enemy.AI.State);
        }

        #endregion

        #region Leviathan

        /// <summary>
        /// The Leviathan, counting its final fades.
        /// </summary>
        class CountingLeviathan : Leviathan
        {
            public int Fades;

            public CountingLeviathan(ObjectLayer layer)
                : base(layer, 80, 1)
            {
            }

            /// <summary>
            /// Counts each call but still runs the base behaviour, so the death plays out normally
            /// while the test counts fades.
            /// </summary>
            protected override void CompletelyFaded()
            {
                Fades++;
                base.CompletelyFaded();
            }
        }

        /// <summary>
        /// A trooper on the tutorial room's floor at x 300 and the Leviathan's statue at (x, 40).
        /// </summary>
        static CountingLeviathan LeviathanRoom(SceneManager scene, float x)
        {
            ObjectLayer layer = new ObjectLayer(scene, Vector3.Zero, TestDevice.ScreenCamera(), 1, "ObjectLayer");
            // The interpreter and the assembly holding Parasitus are set before SetCurrentMap
            // loads the map and its events.
            layer.EventInterpreter = new ParaEventInterpreter();
            layer.EventAssembly = typeof(Parasitus).Assembly;
            scene.AddLayer(layer);
            layer.AddCharacter(new InvasionTrooper(layer, 5, PlayerDevice.Device1, false));
            // The path is written with backslashes, which GetRootNode resolves on any platform, as
            // ConfigTests checks.
            layer.SetCurrentMap(new Vector2(300, 200), StringHelper.Home + @"Stages\Tutorial\Tutorial.xml", true);
            CountingLeviathan leviathan = new CountingLeviathan(layer);
            layer.AddCharacter(leviathan);
            leviathan.Pos = new Vector2(x, 40);
            return leviathan;
        }

        static void Run(SceneManager scene, int frames, Func<bool> until)
        {
            // The condition is checked before each step, so if it already holds no frame runs;
            // otherwise each step is one standard frame, up to the given count.
            for (int i = 0; i < frames && !until(); i++)
                scene.Update(SceneManager.MillisecondsPerFrame);
        }

        [Fact]
        public void TheWokenLeviathanLungesAtAFarHeroBeforeItsFirstSwing()
        {
            SceneManager scene = new SceneManager(TestDevice.Graphics);
            Leviathan leviathan = LeviathanRoom(scene, 700);
            // A 1-point hit from the closest hero is what wakes the Leviathan in this test.
            leviathan.TakeDamage(leviathan.ClosestHero(), 1, false);
            Run(scene, 900, () => leviathan.AI.State == LeviathanAI.LeviathanAIStates.PatrolStrike);
            // Records where it stands at the moment PatrolStrike begins, which can be up to 900
            // frames later.
            float x = leviathan.PosX;

            Run(scene, 600, () => leviathan.IsAnim(LeviathanAnimations.Swing));
            Assert.True(leviathan.IsAnim(LeviathanAnimations.Swing));
            // A move of more than 100 pixels between entering PatrolStrike and the first Swing
            // counts as the lunge; on failure the message shows the distance actually moved.
            Assert.True(Math.Abs(x - leviathan.PosX) > 100, "lunged " + (x - leviathan.PosX));
        }

        [Fact]
        public void TheDeadLeviathanFadesOutOnceAndAsksForTheMountainStage()
        {
            SceneManager scene = new SceneManager(TestDevice.Graphics);
            CountingLeviathan leviathan = LeviathanRoom(scene, 600);
            // The pending stage is private, so it is read by reflection on the same screen object
            // that current holds.
            FieldInfo pendingStage = typeof(GameScreen).GetField("pendingStage", BindingFlags.NonPublic | BindingFlags.Instance);
            // ChangeStage asks the game screen made last, whichever test's game that is.
            object screen = typeof(GameScreen).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            leviathan.Destroy();
            try
            {
                // Runs until the first completed fade, by which point the death must have
                // requested the Mountain stage.
                Run(scene, 900, () => leviathan.Fades > 0);
                Assert.Equal("Mountain", pendingStage.GetValue(screen));
            }
            finally
            {
                // Cleared even when an assertion throws, so the shared game screen does not carry
                // a stage change into later tests.
                pendingStage.SetValue(screen, null);
            }
            // Run stops as soon as Fades is above zero, so this checks that the frame which
            // finished the fade counted it exactly once.
            Assert.Equal(1, leviathan.Fades);
        }

        #endregion

        #region Pickups

        /// <summary>
        /// The mixed-case names show that matching ignores case, and an unknown name such as Worm
        /// gives null.
        /// </summary>
        [Theory]
        [InlineData("Barrier", typeof(BarrierPickup))]
        [InlineData("bullettime", typeof(BulletTimePickup))]
        [InlineData("EXTRALIFE", typeof(ExtraLifePickup))]
        [InlineData("FlakRifle", typeof(FlakRiflePickup))]
        [InlineData("GrenadeRifle", typeof(GrenadeRiflePickup))]
        [InlineData("Jetpack", typeof(JetpackPickup))]
        [InlineData("MaxCharge", typeof(MaxChargePickup))]
        [InlineData("PlasmaRifle", typeof(PlasmaRiflePickup))]
        [InlineData("RocketRifle", typeof(RocketRiflePickup))]
        [InlineData("Turbo", typeof(TurboPickup))]
        [InlineData("Worm", null)]
        public void APickupNameMakesItsPickup(string name, Type type)
        {
            ObjectLayer layer = NewLayer();
            new TestHero(layer, 100);
            Pickup pickup = AddPickupEvent.CreatePickup(new Vector2(50, 150), name, layer);
            // Compares the exact runtime type, so a subclass of the expected pickup would fail.
            Assert.Equal(type, pickup == null ? null : pickup.GetType());
        }

        [Fact]
        public void APickupPropPutsItsPickupOnTheLayerOnceAndLendsItsNamesToEnemyDrops()
        {
            ObjectLayer layer = NewLayer();
            AddPickupEvent prop = new AddPickupEvent(new Vector2(50, 150), layer, "Turbo", "Pickup1");

            // Both calls return false, and the layer still holds a single pickup afterwards, so a
            // repeated Run adds nothing.
            Assert.False(prop.Run(1));
            Assert.False(prop.Run(1));
            Assert.IsType<TurboPickup>(Assert.Single(layer.PickupLayer.Pickups));

            // Adding by name on the pickup layer yields the same kind of object CreatePickup
            // makes, appended after the Turbo pickup at index 1.
            layer.PickupLayer.AddPickup(new Vector2(80, 150), "MaxCharge");
            Assert.IsType<MaxChargePickup>(layer.PickupLayer.Pickups[1]);
        }

        #endregion

        #region Hazards and blockades

        [Fact]
        public void AHazardHurtsTheHeroesInsideItOnceEveryHalfSecond()
        {
            ObjectLayer layer = NewLayer();
            TestHero inside = new TestHero(layer, 100);
            TestHero outside = new TestHero(layer, 160);
            // The hazard spans x 90 to 130 and y 190 to 200, overlapping the feet of the hero at x
            // 100 and missing the hero at x 160.
            HazardEvent hazard = new HazardEvent(new Vector2(90, 190), new Vector2(40, 10), 2, layer, "Spikes");

            // The first Run hurts the hero inside at once.
            hazard.Run(1);
            Assert.Equal(1, inside.Hits);
            Assert.Equal(0, outside.Hits);

            // After the first hit, 30 more runs of time 1 give nothing and the 31st gives the
            // second hit, so the repeat gap spans 31 steps.
            for (int i = 0; i < 30; i++)
                hazard.Run(1);
            Assert.Equal(1, inside.Hits);
            hazard.Run(1);
            Assert.Equal(2, inside.Hits);
        }

        [Fact]
        public void AnActiveHazardGoesOffAtItsStartTimeThenEveryIntervalWithinItsRadius()
        {
            ObjectLayer layer = NewLayer();
            TestHero near = new TestHero(layer, 100);
            TestHero far = new TestHero(layer, 160);
            // The point (106, 181) is the near hero's centre: x 100 plus half of 12, and y 162
            // plus half of 38. The far hero's centre lies 60 away, beyond 24. Read together with
            // the asserts, 10 is the start time and 20 the interval.
            ActiveHazardEvent geyser = new ActiveHazardEvent(new Vector2(106, 181), 24, 3, 10, 20, 0, true, false, false, layer, "Geyser");

            for (int i = 0; i < 9; i++)
                geyser.Run(1);
            Assert.Equal(0, near.Hits);
            geyser.Run(1);
            Assert.Equal(1, near.Hits);
            Assert.Equal(0, far.Hits);

            for (int i = 0; i < 19; i++)
                geyser.Run(1);
            Assert.Equal(1, near.Hits);
            geyser.Run(1);
            Assert.Equal(2, near.Hits);
        }

        [Theory]
        [InlineData(false, 2)]
        [InlineData(true, 4)]
        public void ABlockadeShutsWhenOnScreenAndOpensAtItsKillQuota(bool twoPlayers, int quota)
        {
            ObjectLayer layer = NewLayer();
            layer.Is2Player = twoPlayers;
            TestHero hero = new TestHero(layer, 100);
            hero.Kills = 5;
            // The quotas sit in (2, 4), X for one player and Y for two, which matches the
            // InlineData pairs. Kills are counted from the hero's 5 at creation.
            BlockadeEvent gate = new BlockadeEvent(layer, new Vector2(300, -300), new Vector2(0, 10), new Vector2(2, 4), new Vector2(300, -56), "Gate");
            // The blockade's wall is the newest collision object on the layer, which Last picks
            // out.
            TerrainObject wall = layer.Terrain.CollisionObjects.Last();

            for (int i = 0; i < 40; i++)
                gate.Run(1);
            // Starting at y -300, after 40 runs the wall rests exactly at its closed position,
            // (300, -56).
            Assert.Equal(new Vector2(300, -56), wall.Pos);

            // One kill short of the quota leaves the wall shut.
            hero.Kills = 5 + quota - 1;
            for (int i = 0; i < 10; i++)
                gate.Run(1);
            Assert.Equal(new Vector2(300, -56), wall.Pos);

            hero.Kills = 5 + quota;
            // Loops while Run returns true, at most 40 times. Once the gate is open Run returns
            // false and the wall is gone from the collision objects.
            for (int i = 0; i < 40 && gate.Run(1); i++)
            {
            }
            Assert.False(gate.Run(1));
            Assert.DoesNotContain(wall, layer.Terrain.CollisionObjects);
        }

        #endregion
    }
}
