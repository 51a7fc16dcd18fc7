/*
 * Drives one falling bomb projectile owned by a character, and the same bomb can be launched
 * again. Launch resets it and starts its particle trail. Update applies gravity each frame and
 * calls Explode when the bomb touches a hero or solid terrain. It then runs the explosion effect
 * until it ends and marks the bomb inactive, so Launch can reuse it. Explode checks a wider area
 * once and damages the hero found there.
 */
using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Bomb Shot
    /// Created for BikeBoss
    /// </summary>
    public class BombShot
    {

        #region Data

        /// <summary>
        /// The explosion is created once in the constructor and reused for every launch; BikeBoss
        /// also updates and triggers it directly.
        /// </summary>
        protected Explosion ex;
        public Explosion Explosion
        {
            get
            {
                return ex;
            }
        }

        protected Vector2 pos;
        protected Vector2 speed;

        protected BipedalCharacter owner;

        protected CustomParticleSystem particle;

        protected RectangleF mask;

        protected bool hasExploded;
        public bool HasExploded
        {
            get
            {
                return hasExploded;
            }
        }

        protected bool isActive;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }
        #endregion

        #region Setup

        public BombShot(BipedalCharacter ownerCharacter)
            : base()
        {
            owner = ownerCharacter;

            // Setup explosion prefab
            ex = new Explosion(owner);
            ex.AddToScene();
            ex.Harmless = true;
            // The fire effect is made half as long, and its end sizes twice as large, as the
            // explosion's own settings.
            ex.Fire.Settings.Duration = new TimeSpan(ex.Fire.Settings.Duration.Ticks / 2);
            ex.Fire.Settings.MaxEndSize *= 2;
            ex.Fire.Settings.MinEndSize *= 2;

            // Setup particle prefab
            particle = new CustomParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera,
                1, "bombshotparticle");
            particle.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\bikebomb.xml"));
            particle.Depth = 2;
            // The trail stays off until Launch and is switched off again in Explode.
            particle.AutoAdding = false;
            owner.SceneManager.AddLayer(particle);

            // Initialise main mask
            mask = new RectangleF(0, 0, 4, 4);
        }

        public void Dispose()
        {
            // Only the particle layer is removed here.
            owner.SceneManager.RemoveAndDisposeLayer(particle);
        }

        #endregion 

        public void Launch(Vector2 startPos)
        {
            // A bomb that is still falling or exploding ignores new launches.
            if (isActive)
            {
                return;
            }

            pos = startPos;

            particle.AutoAdding = true;
            hasExploded = false;
            speed = Vector2.Zero;

            // The mask is shrunk back to 4×4 because Explode leaves it at 48×48.
            mask.Width = mask.Height = 4;
            isActive = true;
        }

        #region Update

        public void Update()
        {
            if (!isActive)
            {
                return;
            }

            if (!hasExploded)
            {
                // Fall speed grows by 0.15 per unit of time, so with timeDelta 1 it reaches the
                // cap of 10 after about 67 frames.
                speed.Y += (0.15f * owner.timeDelta);
                // The fall speed holds at 10.
                if (speed.Y > 10)
                {
                    speed.Y = 10;
                }

                pos += (speed * owner.timeDelta);
                mask.X = pos.X- mask.Width / 2;
                mask.Y = pos.Y - mask.Height / 2;
                particle.Pos = pos;

                // A hero hit is checked first, and terrain is tested only when no hero overlaps;
                // either case explodes.
                Character c = owner.Terrain.IsCollidingWithHero(mask);
                if (c == null)
                {
                    if (owner.Terrain.IsCollidingWithRestNoNotSolid(mask) != null)
                    {
                        Explode();
                    }
                }
                else
                {
                    Explode();
                }
            }
            else
            {
                // The explosion is stepped with argument 2. When it finishes, the bomb becomes
                // inactive and can be launched again.
                ex.Update(2);
                if (!ex.IsActive)
                {
                    isActive = false;
                }
            }
        }

        #endregion
        
        #region Helper

        /// <summary>
        /// Explode this weapon 
        /// </summary>
        public void Explode()
        {
            hasExploded = true;

            particle.AutoAdding = false;
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
            ex.Trigger(new Vector3(pos, 0));

            // The damage check uses a 48×48 box centred on the bomb: at pos (100, 200) it spans x
            // 76 to 124 and y 176 to 224. Only the one character returned takes 4 damage with
            // stun.
            mask.Width = mask.Height = 48;
            mask.X = pos.X - mask.Width / 2;
            mask.Y = pos.Y - mask.Height / 2;
            Character c = owner.Terrain.IsCollidingWithHero(mask);
            if (c != null)
            {
                c.TakeDamage(owner, 4, true);
            }
        }

        #endregion
    }
}
