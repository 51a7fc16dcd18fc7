using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop for a hazard that goes off on a timer, such as a geyser or a falling charge:
    /// first after startTime, then every interval (time units; an interval of 0 goes off once).
    /// Each blast hurts heroes within its radius, shakes the screen when its magnitude is above
    /// 0 (a big shake above 1), bursts into fire when it burns, and kills enemies in reach when it
    /// destroys.
    /// </summary>
    public class ActiveHazardEvent : Event
    {
        protected const int burstParticles = 20;

        protected Vector2 pos;
        protected float radius;
        protected float strength;
        protected float interval;
        protected float magnitude;
        protected bool stun;
        protected bool destroys;
        protected FireParticleSystem fire;

        protected float counter;
        protected float nextBlast;

        public ActiveHazardEvent(Vector2 pos, float radius, float strength, float startTime, float interval, float magnitude, bool stun, bool burns, bool destroys, ObjectLayer objectLayer, string name)
            : base(objectLayer, name)
        {
            this.pos = pos;
            this.radius = radius;
            this.strength = strength;
            this.interval = interval;
            this.magnitude = magnitude;
            this.stun = stun;
            this.destroys = destroys;
            nextBlast = startTime;

            if (burns)
            {
                fire = new FireParticleSystem(objectLayer.SceneManager, Vector3.Zero, objectLayer.LayerCamera, 2, name + "Fire");
                fire.AutoAdding = false;
                objectLayer.SceneManager.AddLayer(fire);
            }
        }

        protected bool InReach(Character character)
        {
            return Vector2.Distance(character.CentrePos, pos) <= radius;
        }

        protected void Blast()
        {
            foreach (Hero hero in owner.Heroes)
            {
                if (!hero.IsDead && InReach(hero.Character))
                {
                    hero.TakeDamage(null, strength, stun);
                }
            }

            if (destroys)
            {
                foreach (Character character in owner.Characters.ToArray())
                {
                    if (character is BipedalEnemy && !character.IsDead && InReach(character))
                    {
                        ((BipedalEnemy)character).Destroy();
                    }
                }
            }

            if (magnitude > 0)
            {
                owner.ShakeScreen(magnitude > 1);
            }

            if (fire != null)
            {
                for (int i = 0; i < burstParticles; i++)
                {
                    Vector2 offset = new Vector2(Gus.NextInt((int)-radius, (int)radius + 1), Gus.NextInt((int)-radius, (int)radius + 1)) / 2;
                    fire.AddParticle(new Vector3(pos + offset, 0), Vector3.Zero);
                }
            }
        }

        public override void Update()
        {
            counter += timeDelta;
            if (counter < nextBlast)
            {
                return;
            }

            Blast();
            nextBlast += interval;
            isActive = interval > 0;
        }

        public override void Undo()
        {
            if (fire != null)
            {
                owner.SceneManager.RemoveAndDisposeLayer(fire);
                fire = null;
            }
            base.Undo();
        }
    }
}
