/*
 * Tests the hero weapon rules in two ways: unit cases build weapons on a trooper created without
 * its constructor, with private fields set by reflection, and played cases load a real scene,
 * write a small XML map with a floor and props, place a hero and step whole frames. Field, Set and
 * Get reach private fields anywhere up a type's base chain. Play must run before Run, EnemyNear or
 * the played assertions, because it fills the scene and layer fields that they read. The
 * GameConfig collection keeps these tests from running in parallel with others in that collection,
 * which matters because they share the one game and static settings such as GameDifficulty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The weapon rules every hero weapon rests on. The trooper is made without running its
    /// constructor (which needs a whole scene), so only the fields these rules read are set.
    /// The played cases put a real hero on a level's floor (y 200) with the real weapons.
    /// </summary>
    [Collection("GameConfig")]
    public class WeaponTests
    {
        /// <summary>
        /// A rifle in the way the game's rifles are written: StartAttack fires on the first frame
        /// and Update ends the attack when Fire is let go (here: when released is set).
        /// </summary>
        class TestRifle : Weapon
        {
            /// <summary>
            /// allowed gates CanAttack; a test sets released to mark Fire as let go, which Update
            /// then turns into the end of the attack.
            /// </summary>
            public bool allowed = true, released;
            /// <summary>
            /// Counts StartAttack calls, so a test can see how many times an attack really began.
            /// </summary>
            public int starts;

            public TestRifle(BasicHero owner, bool burn) : base(owner)
            {
                // The flag the fuel theory varies: with it on, firing is expected to drain heat,
                // and with it off the fuel is expected to stay as it was.
                continuousBurn = burn;
            }

            public override bool CanAttack(ButtonPress press)
            {
                // Both checks must pass, so allowed set to false refuses the attack even when the
                // base would allow it.
                return allowed && base.CanAttack(press);
            }

            protected override void StartAttack(ButtonPress press)
            {
                starts++;
                isAttacking = true;
            }

            public override void Update()
            {
                // Clears the attack before base.Update runs, and the held-fire test expects
                // AttackState to be back at 0 after that one Update.
                if (isAttacking && released)
                    isAttacking = false;
                base.Update();
            }
        }

        /// <summary>
        /// A synced weapon with the sword's four attack animations and last combo step; the
        /// owner here has no tile to follow.
        /// </summary>
        class TestBlade : SyncedWeapon
        {
            public TestBlade(BasicHero owner) : base(owner)
            {
                // AttackAnim is expected to index this array, going 0 to 3 as the combo moves from
                // step 1 to step 4.
                attackAnims = new int[] { 18, 20, 22, 24 };
            }

            public override int FinalAttackState { get { return 3; } }

            /// <summary>
            /// Left empty because the blank trooper these tests use has no tile or mask to update.
            /// </summary>
            public override void UpdateTile()
            {
            }

            protected override void UpdateMask()
            {
            }

            protected override float FindFinalStrength()
            {
                return 1;
            }
        }

        static T Blank<T>()
        {
            // No constructor runs, so every field stays zero or null until a test sets it.
            return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        }

        static FieldInfo Field(Type t, string name)
        {
            // Walks up the base types because GetField on a derived type does not return private
            // fields declared in its base classes.
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            // Reached only when no type in the chain declares the field, so a renamed field makes
            // the test fail loudly.
            throw new MissingFieldException(name);
        }

        static void Set(object o, string name, object value)
        {
            Field(o.GetType(), name).SetValue(o, value);
        }

        static InvasionTrooper Trooper(float timeDelta = 1f)
        {
            InvasionTrooper trooper = Blank<InvasionTrooper>();
            // timeDelta is the only field set here; cases that depend on elapsed time pass 16 or
            // 350 instead of 1.
            trooper.timeDelta = timeDelta;
            return trooper;
        }

        #region Play harness

        /// <summary>
        /// Both are null until Play runs, and each call to Play replaces them with a fresh scene.
        /// </summary>
        SceneManager scene;
        ObjectLayer layer;

        /// <summary>
        /// The trooper (or ninja) on a 4000 wide floor at y 200, standing at x 300.
        /// </summary>
        BasicHero Play(bool trooper, string props = "")
        {
            scene = new SceneManager(TestDevice.Graphics);
            layer = new ObjectLayer(scene, Vector3.Zero, TestDevice.ScreenCamera(), 1, "ObjectLayer");
            // The layer gets the game's event interpreter and assembly before any map is loaded
            // into it.
            layer.EventInterpreter = new ParaEventInterpreter();
            layer.EventAssembly = typeof(Parasitus).Assembly;
            scene.AddLayer(layer);
            BasicHero hero = trooper ? new InvasionTrooper(layer, 5, PlayerDevice.Device1, false) : new Ninja(layer, 15, PlayerDevice.Device1, false);
            layer.AddCharacter(hero);
            // A GUID keeps each map file name unique, so repeated or overlapping runs never read
            // each other's maps.
            string file = Path.Combine(Path.GetTempPath(), "InvasionWeapons" + Guid.NewGuid() + ".xml");
            // The floor spans x 0 to 4000 with its top at y 200 and is 64 thick; any props are
            // placed inside the Map element.
            File.WriteAllText(file, "<Map Name=\"Play\" MinPoint=\"320,0\" MaxPoint=\"3000,0\">" +
                "<Terrain Name=\"Floor\" X=\"0\" Y=\"200\" W=\"4000\" H=\"64\" />" + props + "</Map>");
            // Puts the hero at x 300 on the floor's top edge.
            layer.SetCurrentMap(new Vector2(300, 200), file, true);
            // Turns on invulnerability with an endless invincibility time, so enemies in the
            // played cases cannot hurt the hero.
            typeof(BipedalCharacter).GetField("invulnerable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, true);
            typeof(BipedalCharacter).GetField("invinTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, float.MaxValue);
            // Ten frames let the hero and the map settle before a test acts.
            Run(10);
            return hero;
        }

        void Run(int frames)
        {
            // Each step advances the scene by one fixed frame length.
            for (int i = 0; i < frames; i++)
                scene.Update(SceneManager.MillisecondsPerFrame);
        }

        /// <summary>
        /// A level prop that places one awake enemy of the named EnemyType at x, above the floor.
        /// </summary>
        static string Enemy(string type, float x)
        {
            // The name joins type and x, for example "Zombie600", so two enemies of the same type
            // at different x get distinct names.
            return "<Prop Name=\"" + type + x + "\" X=\"" + x + "\" Y=\"100\" Type=\"AddEnemy\"><Param>" + type +
                "</Param><Param>1</Param><Param>1</Param><Param>false</Param><Param></Param></Prop>";
        }

        BipedalEnemy EnemyNear(float x)
        {
            // Picks the enemy whose x is nearest; First throws when the layer holds no enemy at
            // all.
            return layer.Characters.OfType<BipedalEnemy>().OrderBy(e => Math.Abs(e.PosX - x)).First();
        }

        static object Get(object o, string name)
        {
            return Field(o.GetType(), name).GetValue(o);
        }

        #endregion

        [Fact]
        public void AClusterGrenadeSplitsIntoUpToFourOnItsFirstBounce()
        {
            InvasionTrooper hero = (InvasionTrooper)Play(true);
            ClusterGrenade cluster = (ClusterGrenade)Get(Get(hero, "grenadeRifle"), "grenade");
            Grenade[] grenades = (Grenade[])Get(cluster, "grenades");

            // Thrown into the floor, the main grenade bounces on its first step and splits; a
            // split into four is the only one that reaches the last grenade of the pool.
            for (int i = 0; i < 60 && !grenades[4].IsActive; i++)
            {
                // Launched 4 pixels above the floor and moving down 4, the grenade reaches the
                // floor within its first update; the loop throws again, up to 60 times, until a
                // split activates grenades[4].
                cluster.Launch(new Vector2(500, 196), new Vector2(0, 4));
                cluster.Update(1);
                Assert.True(grenades[0].HasBounced);
            }
            Assert.True(grenades[4].IsActive);
        }

        [Fact]
        public void AnEnemysRocketExplodesOnAWallBetweenItAndTheHero()
        {
            // The wall covers x 380 to 396 and y 80 to 200, standing between the hero at x 300 and
            // the sentry at x 470.
            Play(true, "<Terrain Name=\"Wall\" X=\"380\" Y=\"80\" W=\"16\" H=\"120\" />" + Enemy("BazookaSentry", 470));
            BipedalEnemy sentry = EnemyNear(470);
            Rocket rocket = (Rocket)Get(sentry.AI, "rocket");

            float least = float.MaxValue;
            for (int i = 0; i < 900 && !rocket.HasExploded; i++)
            {
                Run(1);
                // Only positions while the rocket is active count, so the least x shows how far
                // left it flew before it stopped.
                if (rocket.IsActive)
                    least = Math.Min(least, rocket.Pos.X);
            }
            Assert.True(rocket.HasExploded);
            // A least x between 370 and 400 means the rocket stopped at the wall and never reached
            // the hero.
            Assert.InRange(least, 370f, 400f);
        }

        [Fact]
        public void AMirvBombletsBlastHurtsACharacterListedAfterTheGround()
        {
            BasicHero hero = Play(true, Enemy("Zombie", 600));
            BipedalEnemy zombie = EnemyNear(600);
            // Gives the zombie time to drop from y 100 onto the floor before its health is read.
            Run(30);
            float health = zombie.Health;
            FireballParticleSystem fire = new FireballParticleSystem(scene, Vector3.Zero, layer.LayerCamera, 2, "Fireball_Fire", "");
            MirvRocket.Bomblet bomblet = new MirvRocket.Bomblet(fire, hero);

            // The bomblet falls onto the floor just left of the zombie, well inside its blast.
            bomblet.Launch(new Vector3(zombie.MainRect.X - 20, 190, 0), new Vector3(0, 10, 0));
            bomblet.Update();

            Assert.True(bomblet.HasExploded);
            // Either result counts, since the blast may take health away or kill the zombie
            // outright.
            Assert.True(zombie.Health < health || zombie.IsDead);
        }

        [Fact]
        public void RocketBurstsHomeOnlyOnEnemiesInRangeAtTheirLaunch()
        {
            // The trooper faces right: one zombie in front of him, one behind.
            InvasionTrooper hero = (InvasionTrooper)Play(true, Enemy("Zombie", 550) + Enemy("Zombie", 150));
            BipedalEnemy near = EnemyNear(550), next = EnemyNear(150);
            // Weapon code 1 is the rocket rifle, as the swap theory below also shows.
            hero.SwitchPrimaryWeaponTo(1);
            Weapon rifle = hero.MainWeapon;
            InputKey fire = hero.Controls.Keys("Fire");
            // A first press and release fires the first burst at the zombie in front.
            fire.FeedInput();
            Run(1);
            fire.UnfeedInput();
            Run(1);

            // The first target walks out of range and the other comes round in front.
            near.Pos = new Vector2(2900, near.PosY);
            // The second zombie moves to x 420, in front of the hero, while the first goes far off
            // to x 2900.
            next.Pos = new Vector2(420, next.PosY);
            fire.FeedInput();
            Run(1);

            Rocket[] rockets = (Rocket[])Get(rifle, "rockets");
            // Rockets 3 to 5 are the second burst of three, and every one of them must home on the
            // zombie now in range.
            Assert.All(rockets.Skip(3).Take(3), r => Assert.Same(next, ((HomingRocket)r).target));
        }

        [Fact]
        public void ASwordLoadsOverAFrameInTheSheetsLastRowAndColumn()
        {
            BasicHero ninja = Play(false);
            Frame frame = ninja.Tile.Animations[1].Frames[0];
            // Moves the frame into the sheet's bottom-right corner, so building the sword reads a
            // frame at the texture's edge.
            frame.TextureCoordinate = new Vector2(ninja.Tile.Texture.Width - frame.Width, ninja.Tile.Texture.Height - frame.Height);

            Sword sword = new Sword(ninja);

            Assert.NotNull(Get(sword, "SwordEdges"));
        }

        [Fact]
        public void AttackStartsOnlyWhenCanAttackAllows()
        {
            TestRifle rifle = new TestRifle(Trooper(), true);
            rifle.allowed = false;
            rifle.Attack(ButtonPress.Normal);
            Assert.Equal(0, rifle.starts);
            Assert.False(rifle.IsAttacking);

            rifle.allowed = true;
            rifle.Attack(ButtonPress.Normal);
            Assert.Equal(1, rifle.starts);
            Assert.True(rifle.IsAttacking);
        }

        [Fact]
        public void HeldFireIsOneStepUntilTheAttackEnds()
        {
            // Ten presses and updates give ten starts, yet AttackState stays at 1 for as long as
            // the attack lasts.
            TestRifle rifle = new TestRifle(Trooper(16f), true);
            for (int i = 0; i < 10; i++)
            {
                rifle.Attack(ButtonPress.Normal);
                rifle.Update();
            }
            Assert.Equal(10, rifle.starts);
            Assert.Equal(1, rifle.AttackState);

            rifle.released = true;
            rifle.Update();
            Assert.False(rifle.IsAttacking);
            Assert.Equal(0, rifle.AttackState);
        }

        [Fact]
        public void EachSwordPressIsTheNextComboStep()
        {
            TestBlade blade = new TestBlade(Trooper());
            for (int step = 1; step <= 4; step++)
            {
                blade.Attack(ButtonPress.Normal);
                Assert.Equal(step, blade.AttackState);
                Assert.Equal(step - 1, blade.AttackAnim);
                Assert.True(blade.IsAttacking);
            }
            Assert.True(blade.InFinishingAttack);

            // The combo is full: a fifth press is refused.
            blade.Attack(ButtonPress.Normal);
            Assert.Equal(4, blade.AttackState);

            // Finish and one Update are expected to reset the combo to state 0.
            blade.Finish();
            blade.Update();
            Assert.Equal(0, blade.AttackState);
            Assert.False(blade.InFinishingAttack);
        }

        [Fact]
        public void MaxChargeFillsTheHeatGauge()
        {
            InvasionTrooper trooper = Trooper();
            // Any starting fuel, 12 here, is expected to become 100 after PowerUp.
            trooper.Fuel = 12;
            new TestRifle(trooper, true).PowerUp();
            Assert.Equal(100f, trooper.Fuel);
        }

        [Theory]
        [InlineData(0, typeof(PlasmaRifle))]
        [InlineData(1, typeof(RocketRifle))]
        [InlineData(2, typeof(FlakRifle))]
        [InlineData(3, typeof(GrenadeRifle))]
        public void SwitchingToAWeaponCodeSwapsTheSlots(int code, Type expected)
        {
            InvasionTrooper trooper = Trooper();
            Weapon plasma = Blank<PlasmaRifle>(), rocket = Blank<RocketRifle>();
            Set(trooper, "plasmaRifle", plasma);
            Set(trooper, "rocketRifle", rocket);
            Set(trooper, "flakRifle", Blank<FlakRifle>());
            Set(trooper, "grenadeRifle", Blank<GrenadeRifle>());
            Set(trooper, "weapon", plasma);
            Set(trooper, "secondaryWeapon", rocket);

            trooper.SwitchPrimaryWeaponTo(code);

            Assert.IsType(expected, trooper.MainWeapon);
            Assert.Equal(code, trooper.WeaponIndex);
            Assert.NotSame(trooper.MainWeapon, trooper.SecondaryWeapon);
            // The rocket rifle stays secondary unless it became the main weapon, which happens for
            // code 1; then the plasma rifle is the secondary one.
            Assert.IsType(code == 1 ? typeof(PlasmaRifle) : typeof(RocketRifle), trooper.SecondaryWeapon);

            // After a swap, the chosen weapon is expected to be in the secondary slot.
            trooper.SwitchWeapon();
            Assert.IsType(expected, trooper.SecondaryWeapon);
        }

        [Theory]
        [InlineData(true, 80f, 10f, false)]
        [InlineData(false, 80f, 80f, false)]
        [InlineData(true, 5f, 0f, true)]
        public void FiringDrainsHeatOnlyForContinuousBurn(bool burn, float fuel, float expected, bool burnedOut)
        {
            // Difficulty is shared static state, so it is set to a known value before fuel is
            // measured.
            Parasitus.GameDifficulty = Difficulty.Normal;
            InvasionTrooper trooper = Trooper(350f);
            TestRifle rifle = new TestRifle(trooper, burn);
            Set(trooper, "weapon", rifle);
            trooper.Fuel = fuel;
            rifle.Attack(ButtonPress.Normal);

            // HandleFuel is private and is called through reflection; with timeDelta 350 a burning
            // rifle takes 80 down to 10, and 5 down to 0 with the trooper burned out.
            MethodInfo handleFuel = typeof(InvasionTrooper).GetMethod("HandleFuel", BindingFlags.Instance | BindingFlags.NonPublic);
            handleFuel.Invoke(trooper, null);

            // Compared to 3 decimal places.
            Assert.Equal(expected, trooper.Fuel, 3);
            Assert.Equal(burnedOut, trooper.IsBurnedOut);
        }

        [Theory]
        [InlineData(false, 0f, false, "")]
        [InlineData(true, 858f, true, "RESPAWN IN 1")]
        [InlineData(true, 2001f, true, "RESPAWN IN 3")]
        [InlineData(true, -5f, true, "RESPAWN IN 0")]
        public void RespawnCounterShowsWhileWaiting(bool waiting, float countdown, bool visible, string text)
        {
            InvasionTrooper trooper = Trooper();
            Set(trooper, "bRevive2PCountdownSet", waiting);
            Set(trooper, "fRevive2PCountdown", countdown);
            // No texture or font is passed; only Update's visibility and text are checked.
            RespawnCounter2P counter = new RespawnCounter2P(null, "", Microsoft.Xna.Framework.Vector2.Zero, trooper);

            counter.Update();

            // A countdown of 858 is expected to show 1, 2001 to show 3 and -5 to show 0, and the
            // counter is hidden when no countdown is set.
            Assert.Equal(visible, counter.Visible);
            if (visible)
                Assert.Equal(text, counter.Text);
        }
    }
}
