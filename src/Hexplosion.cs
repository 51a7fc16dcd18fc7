/*
 * Drives a repeating burst of fire around a character. Each Update advances a timer and picks a
 * fresh jittered spot near the owner while the timer is at zero. Fire is emitted there once the
 * start delay has passed, and the timer resets after duration more units so the next cycle moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    public class Hexplosion : Entity3D
    {
        protected ParticleSystem fire;
        protected float duration = 10.0f;
        protected float counter;
        protected float startDev;
        public Vector2 PlaceDev = Vector2.Zero;
        protected Vector2 spread;
        protected BipedalCharacter owner;

        protected Vector3 topLeft = new Vector3(-1, -1, 0);
        protected Vector3 topRight = new Vector3(1, -1, 0);
        protected Vector3 botRight = new Vector3(1, 1, 0);
        protected Vector3 botLeft = new Vector3(-1, 1, 0);

        public Hexplosion(ParticleSystem particles, BipedalCharacter ownerCharacter, Vector2 explodeSpread, float start)
        {
            this.owner = ownerCharacter;
            FindPos();
            this.startDev = start;
            this.spread = explodeSpread;
            fire = particles;
            float scale = 10.0f;
            this.topLeft = new Vector3(-scale, -scale, 0);
            this.topRight = new Vector3(scale, -scale, 0);
            this.botRight = new Vector3(scale, scale, 0);
            this.botLeft = new Vector3(-scale, scale, 0);
        }

        /// <summary>
        /// The position is the owner's centre plus PlaceDev, plus a random integer offset from
        /// Gus.NextInt between -spread and spread on each axis, with spread truncated to int.
        /// </summary>
        protected void FindPos()
        {
            this.Pos = new Vector3(owner.CentrePos + PlaceDev, 0.0f);
            this.Pos += new Vector3(Gus.NextInt((int)-spread.X, (int)spread.X), Gus.NextInt((int)-spread.Y, (int)spread.Y), 0.0f);
        }

        public void Update(float timeDelta)
        {
            // Zero marks a new cycle; if timeDelta is zero the counter stays there and a new spot
            // is drawn on every call.
            if (counter == 0)
                FindPos();
            counter += timeDelta;
            if (counter > startDev)
            {
                AddFire();
            }
            // With startDev 2 and duration 10, fire is added on each update from counter above 2
            // through the update that passes 12, which also fires before the reset.
            if (counter > duration + startDev)
            {
                counter = 0;
            }
        }

        protected void AddFire()
        {
            fire.AddParticle(Pos, topLeft);
            fire.AddParticle(Pos, topRight);
            fire.AddParticle(Pos, botLeft);
            fire.AddParticle(Pos, botRight);
        }
    }
}
