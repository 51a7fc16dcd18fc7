/*
 * Orbits four particle balls around a hero and spends one ball for each absorbed hit. Activate
 * lights every ball and resets the orbit phase. Update is called each frame: it advances the
 * phase, places each lit ball on a circle around the hero's centre and counts down the hit
 * cooldown. TakeHit puts out the first lit ball and starts that cooldown, and later hits are
 * ignored while it runs. When no ball is lit and no cooldown is running, Update switches the
 * shield off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Wimbledon.Render;
using Wimbledon.Data;

namespace Invasion
{
    public class BarrierShield
    {    
        /// <summary>
        /// Cooldown length after a hit, compared with the sum of TimeDelta values added in Update.
        /// </summary>
        protected const float hitLimit = 50f;

        protected ObjectLayer objectLayer { get { return owner.ObjectLayer; } }

        protected bool isActive;
        public bool IsActive { get { return isActive; } }

        List<Barrierball> balls;

        protected bool receivingHit;
        protected Vector2 dist = new Vector2(32f);

        BasicHero owner;

        protected float counter;
        protected float hitCounter;

        public BarrierShield(BasicHero ownerCharacter)
        {
            owner = ownerCharacter;
            balls = new List<Barrierball>();
            isActive = false;
            receivingHit = false;

            int limit = 4;

            for (int i = 0; i < limit; i++)
            {
                // objectLayer reads through owner, so owner must be assigned before this loop.
                balls.Add(new Barrierball(objectLayer));
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < balls.Count; i++)
            {
                balls[i].Dispose();
            }
        }

        public void Activate()
        {
            isActive = true;
            counter = 0f;
            foreach (Barrierball b in balls)
            {
                b.Activate();
            }
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public void TakeHit()
        {
            if (receivingHit) return;

            foreach (Barrierball b in balls)
            {
                if (b.IsActive)
                {
                    b.Deactivate();
                    receivingHit = true;
                    return;
                }
            }
        }

        public void Update()
        {
            if (!isActive) return;

            if (receivingHit)
            {
                hitCounter += objectLayer.TimeDelta;
                if (hitCounter > hitLimit)
                {
                    hitCounter = 0f;
                    receivingHit = false;
                }
            }
            
            bool hasActive = false;
            int index = 0;
            counter += objectLayer.TimeDelta * 0.1f;
            // Slot spacing, so four balls sit π/2 apart. Dark balls keep their slots, so the balls
            // that remain are not re-spaced.
            float angle = MathHelper.TwoPi / balls.Count;
            foreach (Barrierball b in balls)
            {
                index ++;
                if (b.IsActive)
                {
                    hasActive = true;
                    b.Pos = owner.CentrePos;

                    double inputAngle = counter + angle * index;

                    b.Pos += dist * new Vector2((float)Math.Sin(inputAngle), (float)Math.Cos(inputAngle));
                }
            }

            // Waiting for the cooldown keeps the shield on briefly after the hit that removed the
            // last ball.
            if (!hasActive && !receivingHit)
            {
                Deactivate();
            }
        }
    }
}
