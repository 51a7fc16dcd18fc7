/*
 * A one-shot fire burst tied to an owning character. Trigger places it, adds 4 particles and
 * applies area damage once. Each Update while it is active then emits a ring of 8 particles that
 * moves outward, until launchCounter passes flameLife; after that it can be triggered again. The
 * particle layer must be added to the scene with AddToScene to show, and Dispose removes and
 * disposes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Linq;
using Wimbledon;

namespace Invasion
{
    public class Explosion
    {
        /// <summary>
        /// Counted in launchCounter units. With TimeDelta 1 and a multiplier of 1 the counter grows
        /// by 0.2 per update, so a burst lasts about 50 updates.
        /// </summary>
        protected const int flameLife = 10;
        protected FireballParticleSystem fire;
        protected Vector3 pos;
        /// <summary>
        /// A 96x96 damage area, re-centred on pos at each trigger.
        /// </summary>
        protected RectangleF explosionMask;
        protected bool isActive;
        protected bool hasExploded;
        private float launchCounter;
        protected BipedalCharacter owner;
        /// <summary>
        /// When true, Trigger shows the fire but deals no damage.
        /// </summary>
        private bool harmless;

        public Vector3 Pos
        {
            get
            {
                return pos;
            }
        }

        public FireballParticleSystem Fire
        {
            get
            {
                return fire;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        public bool HasExploded
        {
            get
            {
                return hasExploded;
            }
        }

        public bool Harmless
        {
            get
            {
                return harmless;
            }
            set
            {
                harmless = value;
            }
        }

        public bool DisableGravity
        {
            get;
            set;
        }

        public Explosion(BipedalCharacter ownerGun)
        {
            isActive = false;
            fire = new FireballParticleSystem(ownerGun.SceneManager, Vector3.Zero, ownerGun.ObjectLayer.LayerCamera, 2, "Fireball_Coat", "");
            // Halves the configured particle duration.
            fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks / 2);
            owner = ownerGun;
            explosionMask = new RectangleF(0, 0, 96, 96);
            fire.Reinitialize();
            DisableGravity = false;
            fire.AutoAdding = false;
        }

        public void Dispose()
        {
            owner.SceneManager.RemoveAndDisposeLayer(fire);
        }

        public void AddToScene()
        {
            owner.SceneManager.AddLayer(fire);
        }

        public void RemoveFromScene()
        {
            owner.SceneManager.RemoveLayer(fire);
        }

        public void Trigger(Vector3 startPos)
        {
            // A second trigger during a burst is ignored and does not restart it.
            if (isActive)
            {
                return;
            }
            hasExploded = true;
            launchCounter = 0;
            isActive = true;
            pos = startPos;
            int amt = 4;
            int i;
            for (i = 0; i < amt; i++)
            {
                fire.AddParticle(pos, Vector3.Zero);
            }
            // Damage is applied once, at the moment of the trigger, not on each update.
            CheckDamage();
        }

        protected void CheckBounds()
        {
        }

        public void Update(float speed)
        {
            if (!isActive)
            {
                return;
            }

            CheckBounds();
            HandleExploded(speed);
        }

        public void Update()
        {
            Update(1);
        }

        public void HandleExploded(float mul)
        {
            if (!hasExploded)
            {
                return;
            }

            Vector3 offset = new Vector3();
            // launchCounter sets both the remaining life and the ring's radius.
            launchCounter += owner.ObjectLayer.TimeDelta * 0.2f * mul;
            int iterations = 360;
            int increment = 45;
            // n steps through 0, 45, and so on up to 315, giving eight evenly spaced offsets of
            // length 6.
            for (int n = 0; n < iterations; n += increment)
            {
                offset = new Vector3(MathFunctions.RotateFromOrigin(Vector2.UnitY, Vector2.Zero, n), 0) * 6;
                int amt = 1;
                int i;
                for (i = 0; i < amt; i++)
                {
                    // Particles sit at 6 times launchCounter from the centre, so at launchCounter
                    // 5 the ring is 30 units out, and each particle is also given its offset as
                    // velocity.
                    fire.AddParticle(pos + offset * launchCounter, offset);
                }
            }
            if (launchCounter > flameLife)
            {
                hasExploded = false;
                isActive = false;
            }
        }

        protected void CheckDamage()
        {
            if (harmless)
            {
                return;
            }
            hasExploded = true;
            launchCounter = 0;
            // Centres the mask on pos: a pos of (200, 100) gives a corner at (152, 52).
            explosionMask.X = pos.X - explosionMask.Width / 2;
            explosionMask.Y = pos.Y - explosionMask.Height / 2;
            List<TerrainObject> enemyDamaged = owner.Terrain.IsCollidingWithEnemies(explosionMask);
            foreach (TerrainObject to in enemyDamaged)
            {
                BipedalCharacter enemy = to.OwnerCharacter;
                // Enemies that are already down are skipped. Each enemy still standing takes 5
                // damage without stun.
                if (!enemy.IsDown)
                {
                    enemy.ForceTakeDamage(owner, 5, false);                    
                }
            }

            Character heroDamaged = owner.Terrain.IsCollidingWithHero(explosionMask);
            if (heroDamaged != null)
            {
                // The hero takes the same 5 damage, but with stun.
                heroDamaged.ForceTakeDamage(owner, 5, true);
            }
        }
    }
}
