/*
 * Each test gets a new scene from the constructor. It puts Walkers or a TestHero on the object
 * layer and advances the scene with Run, one update per step. Then it checks position, states,
 * health or layer membership. Walker exposes protected state and counts flinches, Hitter is a
 * damage giver that has only a rectangle, and Coin records who collected it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// BipedalCharacter and Pickup on a small terrain: a floor at y 200 and a wall at x 300.
    /// Time runs one unit per update.
    /// </summary>
    public class CharacterTests
    {
        const float FloorY = 200f;
        const float WallX = 300f;

        /// <summary>
        /// A 16x32 body at Pos (its picture drawn 4 left of and 8 above it), a one-frame tile, and
        /// test hooks.
        /// </summary>
        class Walker : BipedalCharacter
        {
            /// <summary>
            /// Counts SetTakeDamageAnim calls, so a test can tell whether a hit made the walker
            /// flinch.
            /// </summary>
            public int DamageAnims;

            public Walker(ObjectLayer layer, bool withTile) : base(layer, 10)
            {
                // The tests rely on this 16x32 size: resting on the floor puts Pos.Y at 200 - 32 =
                // 168, and stopping at the wall puts Pos.X at 300 - 16 = 284.
                bodyMask = new RectangularMask(this, new Vector2(4, 8), new Vector2(16, 32), 100);
                // The damage tests wait Run(31), one update past this window, before the next hit
                // is expected to land.
                invinTime = 30;
                jumping.SetVariablesFromFile(StringHelper.Home + @"Variables\Trooper\jumping.txt");
                runningSpeed = 2;
                SetVariables();
                // Only the death-fade test asks for a tile; it gets two one-frame animations that
                // differ only in a flag set on the second.
                if (withTile)
                {
                    tile = new Tile(charLayer, MediaManager.WhiteTexture, new Rectangle(0, 0, 1, 1), Vector2.Zero);
                    for (int i = 0; i < 2; i++)
                    {
                        FrameAnimation anim = new FrameAnimation(0, false);
                        anim.AddFrame(new Frame(MediaManager.WhiteTexture, Vector2.Zero, Vector2.One, Vector2.Zero, 50, i == 1, false));
                        tile.AddAnimation(anim);
                    }
                    charLayer.AddTile(tile);
                }
            }

            public List<int> StateSet { get { return states; } }
            public bool Frozen { get { return isFrozen; } }
            public void Jump(float leap) { leapSpeed = leap; StartJump(); }
            /// <summary>
            /// The frozen test runs 21 updates after lifting the freeze, one past this value, and
            /// expects the thaw by then.
            /// </summary>
            protected override float iceResistance { get { return 20; } }
            protected override void SetTakeDamageAnim() { DamageAnims++; }
        }

        class Hitter : IGiver
        {
            public RectangleF MainRect { get; set; }
        }

        class Coin : Pickup
        {
            public int Collections;
            public BipedalCharacter By;

            public Coin(Vector2 pos, ObjectLayer layer) : base(pos, layer, new Vector2(96, 0), new Vector2(14, 17)) { }

            protected override void OnCollect(BipedalCharacter hero) { Collections++; By = hero; }
        }

        class TestHero : Walker, Hero
        {
            /// <summary>
            /// The Hero members return fixed values, and no tile is made.
            /// </summary>
            public TestHero(ObjectLayer layer) : base(layer, false) { isHero = true; }
            public BipedalCharacter Character { get { return this; } }
            public GameControls Controls { get { return null; } }
            public int EnemiesKilled { get { return 0; } }
            public int FullCharges { get { return 0; } }
            public int Lives { get { return 1; } }
            public PlayerDevice PlayerDevice { get { return PlayerDevice.Keyboard; } }
        }

        readonly SceneManager scene;
        readonly ObjectLayer layer;

        public CharacterTests()
        {
            scene = new SceneManager(TestDevice.Graphics);
            Camera camera = new Camera(new Vector3(400, 240, 0), new Vector3(400, 240, 0), 800, 480);
            layer = new ObjectLayer(scene, Vector3.Zero, camera, 1, "Objects");
            scene.AddLayer(layer);
            layer.Terrain.Gravity = 0.5f;
            layer.Terrain.MaxGravity = 8f;
            // The floor spans x 0 to 600 from y 200 down; the wall covers x 300 to 340 from the
            // top down to the floor's top.
            AddStatic(new Vector2(0, FloorY), new Vector2(600, 40));
            AddStatic(new Vector2(WallX, 0), new Vector2(40, FloorY));
        }

        void AddStatic(Vector2 pos, Vector2 size)
        {
            RectangleTerrain rect = new RectangleTerrain(0, size);
            rect.IsStatic = true;
            rect.Pos = pos;
            layer.Terrain.AddCollisionObject(rect);
        }

        Walker Place(Vector2 pos, bool withTile = false)
        {
            Walker walker = new Walker(layer, withTile);
            walker.Pos = pos;
            walker.IsActive = true;
            layer.AddCharacter(walker);
            return walker;
        }

        void Run(int updates)
        {
            for (int i = 0; i < updates; i++)
            {
                scene.Update(SceneManager.MillisecondsPerFrame);
            }
        }

        /// <summary>
        /// Standing on the floor: the body's bottom (Pos.Y + 32) is the floor top.
        /// </summary>
        Walker Standing(float x = 100f)
        {
            // Three updates run before the walker is returned, so it has settled on the floor
            // before a test acts.
            Walker walker = Place(new Vector2(x, FloorY - 32));
            Run(3);
            return walker;
        }

        [Fact]
        public void FallsUnderGravityAndLandsOnTheFloor()
        {
            // The walker starts 108 pixels above its resting y of 168 and gets 62 updates in all
            // to land.
            Walker walker = Place(new Vector2(100, 60));
            Run(2);
            Assert.Contains(State.Fall, walker.StateSet);
            Assert.True(walker.isAirborne);

            Run(60);
            Assert.DoesNotContain(State.Fall, walker.StateSet);
            Assert.True(walker.OnGround);
            Assert.Equal(FloorY - 32, walker.PosY, 1);
        }

        [Theory]
        [InlineData(2f)]
        [InlineData(-2f)]
        public void WalksBothWaysWithItsBody(float step)
        {
            Walker walker = Standing();
            for (int i = 0; i < 20; i++)
            {
                // Pos is moved directly rather than by running, and the test then checks that the
                // body mask follows it.
                walker.PosX += step;
                Run(1);
            }
            Assert.Equal(100 + 20 * step, walker.PosX, 1);
            Assert.Equal(walker.PosX, walker.BodyMask.Pos.X, 1);
            Assert.True(walker.OnGround);
        }

        [Fact]
        public void StopsAtAWall()
        {
            // Starting at x 260, thirty steps of 3 would reach 350, past the wall at 300, so the
            // wall must hold the walker's right edge at 300.
            Walker walker = Standing(260);
            for (int i = 0; i < 30; i++)
            {
                walker.PosX += 3;
                Run(1);
            }
            Assert.True(walker.Collision.Right);
            Assert.True(walker.MainRect.X2 <= WallX + 0.5f);
            Assert.Equal(WallX - 16, walker.PosX, 0);
        }

        [Fact]
        public void JumpsRisesToThePeakFallsAndLands()
        {
            Walker walker = Standing();
            float ground = walker.PosY;
            walker.Jump(1f);
            Run(1);
            Assert.Contains(State.Jump, walker.StateSet);
            Assert.True(walker.PosY < ground);

            float top = walker.PosY;
            bool fell = false;
            // The loop is capped at 120 updates and stops at the first one that finds the walker
            // on the ground.
            for (int i = 0; i < 120 && !walker.OnGround; i++)
            {
                Run(1);
                top = System.Math.Min(top, walker.PosY);
                fell |= walker.StateSet.Contains(State.Fall);
            }
            // The state list is expected to be empty one update after touchdown.
            Run(1);
            Assert.True(fell);
            Assert.True(ground - top > 40, "the jump rose " + (ground - top));
            Assert.Empty(walker.StateSet);
            Assert.Equal(ground, walker.PosY, 1);
            Assert.True(walker.PosX > 120, "the leap carries it sideways");
        }

        [Fact]
        public void TakesDamageThenIsInvulnerableForItsWindow()
        {
            Walker walker = Standing();
            Hitter hitter = new Hitter { MainRect = new RectangleF(60, 160, 8, 8) };

            // 10 - 3 leaves 7; a second hit inside the invulnerable window is refused, but
            // ForceTakeDamage still takes 1, leaving 6.
            Assert.True(walker.TakeDamage(hitter, 3, true));
            Assert.Equal(7, walker.Health);
            Assert.True(walker.IsTakingDamage);
            Assert.Equal(1, walker.DamageAnims);

            Assert.False(walker.TakeDamage(hitter, 3, true));
            walker.ForceTakeDamage(hitter, 1, false);
            Assert.Equal(6, walker.Health);

            Run(31);
            Assert.False(walker.Invulnerable);
            Assert.False(walker.IsTakingDamage);
            Assert.True(walker.TakeDamage(hitter, 1, false));
        }

        [Fact]
        public void ThrownBackAwayFromTheGiver()
        {
            Walker walker = Standing();
            // The hitter spans x 60 to 68, left of the walker's 100 to 116, so being thrown back
            // must move it right, past x 110.
            walker.TakeDamage(new Hitter { MainRect = new RectangleF(60, 160, 8, 8) }, 1, false);
            walker.ThrowBack();
            Run(40);
            Assert.True(walker.PosX > 110);
            Assert.False(walker.IsThrownBack);
        }

        [Fact]
        public void FrozenEnemyTakesDamageWithoutFlinchingAndThaws()
        {
            Walker walker = Standing();
            // One update is enough for the walker to become frozen. While frozen, a hit of 2 takes
            // health from 10 to 8 without a flinch.
            layer.FreezeEnemy = true;
            Run(1);
            Assert.True(walker.Frozen);

            Assert.True(walker.TakeDamage(new Hitter(), 2, true));
            Assert.Equal(8, walker.Health);
            Assert.False(walker.IsTakingDamage);
            Assert.Equal(0, walker.DamageAnims);

            layer.FreezeEnemy = false;
            Run(21);
            Assert.False(walker.Frozen);
        }

        [Fact]
        public void DiesAtZeroHealthAndLeavesTheTerrain()
        {
            Walker walker = Standing();
            // 4 and then 6 add up to the full 10. The second hit comes only after the invulnerable
            // window has passed, and a dead walker refuses any further hit.
            walker.TakeDamage(new Hitter(), 4, true);
            Run(31);
            Assert.True(walker.TakeDamage(new Hitter(), 6, true));

            Assert.True(walker.IsDead);
            Assert.Equal(0, walker.Health);
            Assert.False(walker.TakeDamage(new Hitter(), 1, true));
            // One more update removes the body from the terrain and clears its states.
            Run(1);
            Assert.DoesNotContain(walker.BodyMask.TerrainObject, layer.Terrain.CollisionObjects);
            Assert.Empty(walker.StateSet);
        }

        [Fact]
        public void DeathFadeDarkensThenFadesOutThenTheLayerDropsIt()
        {
            // The walker starts 8 pixels above its resting y and has a tile whose vertex colours
            // can show the fade. ForceTakeDamage with a null giver and 10 damage kills it from
            // full health.
            Walker walker = Place(new Vector2(100, FloorY - 40), true);
            Run(2);
            walker.ForceTakeDamage(null, 10, false);
            Run(2);
            Assert.Contains(walker, layer.Characters);
            Assert.NotEqual(Color.White, walker.Tile.VertColors[0]);

            // After 250 more updates the walker is totally destroyed and gone from the layer, and
            // its tile is gone from the tile layer.
            Run(250);
            Assert.True(walker.totallyDestroyed);
            Assert.DoesNotContain(walker, layer.Characters);
            Assert.DoesNotContain(walker.Tile, layer.TileLayer.Tiles);
        }

        [Fact]
        public void PickupIsCollectedOnceByTheHeroTouchingIt()
        {
            // The hero is added without Place, so IsActive is never set on it.
            TestHero hero = new TestHero(layer);
            hero.Pos = new Vector2(100, FloorY - 40);
            layer.AddCharacter(hero);
            Coin near = new Coin(new Vector2(110, FloorY - 20), layer);
            Coin far = new Coin(new Vector2(250, FloorY - 20), layer);
            Run(2);

            // The near coin is updated twice but must count only one collection; the far coin sits
            // 150 pixels right of the hero and is never touched.
            near.Update();
            near.Update();
            far.Update();
            Assert.Equal(1, near.Collections);
            Assert.Same(hero, near.By);
            Assert.True(near.IsCollected);
            Assert.Equal(0, far.Collections);
        }
    }
}
