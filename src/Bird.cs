/*
 * A flying enemy that keeps one animation tile for the whole type and gives each bird its own tile
 * cloned from it. The shared tile is loaded from XML on the first LoadTile and cleared by
 * FreeStatics, so the next LoadTile loads it again. Movement decisions belong to BirdAI. Bird adds
 * a short sideways drift after it takes damage from a giver, and on death it rolls, sinks, sheds
 * blood at intervals and drops a pickup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;

namespace Invasion
{
    public class Bird : BipedalEnemy
    {
        /// <summary>
        /// Adds up timeDelta only while dying, to space out blood bursts; Destroy resets it.
        /// </summary>
        protected float counter;

        /// <summary>
        /// Shared by every bird; null until the first LoadTile and again after FreeStatics.
        /// </summary>
        protected static Tile baseTile;

        protected bool pushedBack;
        protected float pushBackCounter;
        /// <summary>
        /// Either +1 or -1; it sets the sign of the drift applied in Update.
        /// </summary>
        protected float pushBackSpeed;

        protected float initSoundCounter;
        /// <summary>
        /// Random delay before initiatedSound is set, so birds created together do not reach it on
        /// the same tick.
        /// </summary>
        protected float initSoundTime;
        protected bool initiatedSound;

        protected override float iceResistance
        {
            get
            {
                return 0;
            }
        }

        public Bird(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // This replaces whatever maximum the base derived from maximumHealth, so every bird
            // starts with 3 health.
            health = maxHealth = 3;
            ai = new BirdAI(this, "");
            ignoreGravity = true;
            fadeSpeed = 4;
            // LoadTile must run before the next line, because LoadTile is what assigns bodyMask.
            LoadTile();
            bodyMask.TerrainObject.IsActive = false;
            initiatedSound = false;
            pushedBack = false;
            pushBackCounter = 0;
            
            initSoundCounter = 0;
            initSoundTime = Gus.NextInt(0, 200);
        }

        public override bool CanUpdateAI()
        {
            return true;
        }

        public void LoadTile()
        {
            // Only the first bird reads the XML; every later bird skips to cloning the cached
            // tile.
            if (baseTile == null)
            {
                string path = StringHelper.Home + "Characters\\\\Enemies\\\\bird.xml";
                node = WimbledonGlobal.GetRootNode(path);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                baseTile.CurrentAnimation.FrameLengthMultiplier(0.75f);
                baseTile.CurrentAnimation.Frames[1].AnimLength *= 2;
                // Animation 1 is rebuilt as a mirror of animation 0, after the speed change and
                // the doubled length of frame 1.
                FrameAnimation.SetMirrorAnimation(baseTile.Animations[1], baseTile.Animations[0]);
                baseTile.Animations[0].AddDeviation(new Vector2(-4, 0));
                // Every even-index animation gets a further -8 offset, so animation 0 ends up with
                // both the -4 and the -8.
                for (int i = 0; i < baseTile.Animations.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        baseTile.Animations[i].AddDeviation(new Vector2(-8, 0));
                    }
                }
            }

            standardMaskInfo = new RectMaskInfo(new Vector2(20, 30), new Vector2(12, 14));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions);
            tile = new Tile(charLayer);
            // A per-instance clone, so each bird's Roll and frame state stay separate from every
            // other bird's.
            tile.CloneInfo(baseTile);
            tile.Origin = new Vector3(38, 36, 0);
            
            SetMaskCat();

            charLayer.AddTile(tile);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override void Destroy()
        {
            base.Destroy();
            counter = 0;
            pushedBack = false;
            AddPickup();
            if (FaceRight)
            {
                // Right-facing birds roll by subtracting in HandleDeath, so their roll starts at
                // 360 and counts down.
                tile.Roll = 360;
            }
            SoundEngine.PlaySound("batdie");
        }

        protected override void HandleDeath()
        {
            // Runs only once Destroy has marked the bird dead.
            if (!isDead)
            {
                return;
            }

            counter += timeDelta;

            base.HandleDeath();

            Vector2 bloodPos = CentrePos;
            tile.Animate = false;
            bloodPos.Y -= 16; 
            PosY += timeDelta * 2;
            float rotCoeff = timeDelta * 5;
            if (FaceRight)
            {
                tile.Roll -= rotCoeff;
            }
            else
            {
                tile.Roll += rotCoeff;
            }

            // Blood comes each time counter passes 2. With timeDelta 1 the counter reads 1, 2, 3,
            // so there is a burst every third tick.
            if (counter > 2)
            {
                LaunchBlood(1, bloodPos, 0, 1, 0, 1, 0.25f);
                counter = 0;
            }

            Die(bloodPos, Vector2.Zero);
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            bool hasTakenDamage = base.TakeDamage(giver, damage, stun);

            if (hasTakenDamage)
            {
                // Knockback needs a giver, but the AI is told about the damage even when giver is
                // null.
                if (giver != null)
                {
                    pushedBack = true;
                    pushBackCounter = 0;
                    // A bird facing left is pushed toward +X and one facing right toward -X, which
                    // is always away from its facing.
                    if (!FaceRight)
                    {
                        pushBackSpeed = 1;
                    }
                    else
                    {
                        pushBackSpeed = -1;
                    }
                }
                (ai as BirdAI).FromTakeDamage();
            }

            return hasTakenDamage;
        }

        public override void Update()
        {
            initSoundCounter += timeDelta;

            if (initSoundCounter > initSoundTime && !initiatedSound)
            {
                initiatedSound = true;
            }

            if (pushedBack)
            {
                pushBackCounter += timeDelta;
                PosX += pushBackSpeed * timeDelta * 3;
                // With timeDelta 1 the drift ends on the 21st tick, after about 63 units.
                if (pushBackCounter > 20)
                {
                    pushedBack = false;
                    pushBackCounter = 0;
                }
            }
            // Knockback is applied before the base update runs.
            base.Update();
        }
    }
}
