using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The weapon rules every hero weapon rests on. The trooper is made without running its
    /// constructor (which needs a whole scene), so only the fields these rules read are set.
    /// </summary>
    public class WeaponTests
    {
        /// <summary>
        /// A rifle in the way the game's rifles are written: StartAttack fires on the first frame
        /// and Update ends the attack when Fire is let go (here: when released is set).
        /// </summary>
        class TestRifle : Weapon
        {
            public bool allowed = true, released;
            public int starts;

            public TestRifle(BasicHero owner, bool burn) : base(owner)
            {
                continuousBurn = burn;
            }

            public override bool CanAttack(ButtonPress press)
            {
                return allowed && base.CanAttack(press);
            }

            protected override void StartAttack(ButtonPress press)
            {
                starts++;
                isAttacking = true;
            }

            public override void Update()
            {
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
                attackAnims = new int[] { 18, 20, 22, 24 };
            }

            public override int FinalAttackState { get { return 3; } }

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
            return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }

        static void Set(object o, string name, object value)
        {
            Field(o.GetType(), name).SetValue(o, value);
        }

        static InvasionTrooper Trooper(float timeDelta = 1f)
        {
            InvasionTrooper trooper = Blank<InvasionTrooper>();
            trooper.timeDelta = timeDelta;
            return trooper;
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

            blade.Finish();
            blade.Update();
            Assert.Equal(0, blade.AttackState);
            Assert.False(blade.InFinishingAttack);
        }

        [Fact]
        public void MaxChargeFillsTheHeatGauge()
        {
            InvasionTrooper trooper = Trooper();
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
            Assert.IsType(code == 1 ? typeof(PlasmaRifle) : typeof(RocketRifle), trooper.SecondaryWeapon);

            trooper.SwitchWeapon();
            Assert.IsType(expected, trooper.SecondaryWeapon);
        }

        [Theory]
        [InlineData(true, 80f, 10f, false)]
        [InlineData(false, 80f, 80f, false)]
        [InlineData(true, 5f, 0f, true)]
        public void FiringDrainsHeatOnlyForContinuousBurn(bool burn, float fuel, float expected, bool burnedOut)
        {
            Parasitus.GameDifficulty = Difficulty.Normal;
            InvasionTrooper trooper = Trooper(350f);
            TestRifle rifle = new TestRifle(trooper, burn);
            Set(trooper, "weapon", rifle);
            trooper.Fuel = fuel;
            rifle.Attack(ButtonPress.Normal);

            MethodInfo handleFuel = typeof(InvasionTrooper).GetMethod("HandleFuel", BindingFlags.Instance | BindingFlags.NonPublic);
            handleFuel.Invoke(trooper, null);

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
            RespawnCounter2P counter = new RespawnCounter2P(null, "", Microsoft.Xna.Framework.Vector2.Zero, trooper);

            counter.Update();

            Assert.Equal(visible, counter.Visible);
            if (visible)
                Assert.Equal(text, counter.Text);
        }
    }
}
