/*
 * A state machine that flies a bird through Patrol, Chase and Swoop. Update applies a flap-driven
 * vertical hover on every tick and then runs the handler for the current state. Patrol drifts
 * sideways near a remembered start point until the hero comes close. Chase re-aims every 20 time
 * units at a random point around the closest hero, and after more than 8 re-aims within 180 units
 * it switches to Swoop. Swoop waits, dashes in a straight line testing for hero hits, then goes
 * back to Chase. Damage or a reset during a swoop also sends the bird back to Chase.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Wimbledon;

namespace Invasion
{
    public class BirdAI : EnemyAI
    {
        public class BirdAIStates : IAIStates
        {
            public const int Patrol = 0;
            public const int Chase = 1;
            public const int Swoop = 2;
        }

        /// <summary>
        /// One timer shared by every state and reseeded on each transition. iterations counts Chase
        /// re-aims.
        /// </summary>
        protected float counter;
        protected float iterations;

        protected float hoverSpeed;
        protected Vector2 direction;
        /// <summary>
        /// Vertical reference for the Patrol hover band in HandleHover; unset until the first
        /// patrol tick.
        /// </summary>
        protected Vector2 origPos;
        protected bool hasSetPos;

        public BirdAI(BipedalEnemy ownerCharacter, string variablePath)
            : base(ownerCharacter, variablePath)
        {
            state = BirdAIStates.Patrol;
            // A random start, so birds created together turn and re-animate at different moments.
            counter = Gus.NextInt(0, 40);
            hasSetPos = false;
            hoverSpeed = 1 + Gus.NextInt(-9, 10) * 0.04f;
        }

        public override void SetActive()
        {
            SetChase();
        }

        public override void ResetAI()
        {
            // Randomising the frame and the frame counter keeps reset birds from flapping in step.
            tile.CurrentAnimation.CurFrame = Gus.NextInt(0, 3);
            tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, 50);
            if (state == BirdAIStates.Swoop)
            {
                SetChase();
            }
        }

        public override void SetVariables()
        {
           
        }

        public override void Update()
        {
            // Hover runs in every state, before the state's own movement.
            HandleHover();
            switch (state)
            {
                case BirdAIStates.Patrol:
                    HandlePatrol();
                    break;
                case BirdAIStates.Chase:
                    HandleChase();
                    break;
                case BirdAIStates.Swoop:
                    HandleSwoop();
                    break;
            }
        }



        protected void HandlePatrol()
        {
            // origPos is taken on the first patrol tick only, so the hover stays near it.
            if (!hasSetPos)
            {
                origPos = Pos;
                hasSetPos = true;
            }
            // The bird moves 1 unit per timeDelta in the direction it faces.
            float mul = timeDelta;
            if (!FaceRight)
            {
                mul *= -1;
            }
            PosX += mul;
            counter += timeDelta;
            if (counter > 50)
            {
                counter = 0;
                tile.SetAnimation(FaceRight ? 0 : 1);
            }

            // Chase begins only when the hero is within 128 units and less than 80 units away
            // vertically.
            if (distFromHero < 128 && Math.Abs(dirFromHero.Y) < 80)
            {
                SetChase();
            }
        }

        protected void SetChase()
        {
            state = BirdAIStates.Chase;
            // Because this can start above 20, the first re-aim in HandleChase may come on the
            // very next tick.
            counter = Gus.NextInt(0, 30);
            iterations = 0;
            FindDirection();
        }

        protected void FindDirection()
        {
            Vector2 pos = ClosestHero().CentrePos;
            int rand = 5;
            float posMul = 32;
            // Each axis gets a random whole step times 32. A draw of (2, -3) aims 64 units right
            // of and 96 units off the hero's centre.
            pos += new Vector2(Gus.NextInt(-rand, rand + 1), Gus.NextInt(-rand, rand + 1)) * posMul;

            direction = pos - character.CentrePos;
            direction.Normalize();

            tile.SetAnimation(dirFromHero.X > 0 ? 1 : 0);
        }

        protected void HandleChase()
        {
            counter += timeDelta;
            if (counter > 20)
            {
                FindDirection();
                counter = 0;
                iterations++;
                // A swoop needs more than 8 re-aims and a hero within 180 at the moment of a
                // re-aim. Otherwise the check repeats at each later re-aim.
                if (iterations > 8 && distFromHero < 180)
                {
                    SetSwoop();
                }
            }

            float mul = 2 * timeDelta;
            if (!character.IsTakingDamage)
            {
                // Flight toward the target pauses while the character is taking damage, but the
                // upward drift and the oscillation below still apply.
                Pos += direction * mul;
            }
            PosY -= timeDelta * 0.65f;
            Oscillate(0.01f, 0.2f);
            //Will fly to hero
        }

        protected void Oscillate(float freq, float amp)
        {
            // Adds a small circular offset of radius amp whose phase follows
            // TimeHelper.GetRandTicks.
            Pos += new Vector2((float) Math.Sin(TimeHelper.GetRandTicks * freq) * amp, (float)Math.Cos(TimeHelper.GetRandTicks * freq) * amp);
        }

        protected void HandleHover()
        {
            float time = timeDelta * 2;
            // Flap strength ranges from 0.5 to 1.5.
            float flapStrength = 1 + (float)Math.Sin(TimeHelper.GetRandTicks * 0.004f) * 0.5f;
            // The step shrinks as the current frame's AnimCounter nears that frame's AnimLength.
            time *= 1 - (tile.CurrentAnimation.AnimCounter / tile.CurrentFrame.AnimLength);

            float diff = origPos.Y - PosY;

            // In Patrol only, once PosY is more than 24 above origPos.Y the up-frame increase is
            // skipped, and once it is more than 24 below the down-frame decrease is skipped. This
            // keeps the bird within about 24 units of origPos.Y. Other states have no band.
            bool goingUp = state == BirdAIStates.Patrol && diff < -24;
            bool goingDown = state == BirdAIStates.Patrol && diff > 24;

            if (tile.CurrentAnimation.CurFrame == 1)
            {
                // "Down" frame
                if (!goingDown)
                {
                    // Only the down frame is scaled by flapStrength, so the net vertical drift
                    // changes over time.
                    PosY -= time * flapStrength;
                }
            }
            else
            {
                // "Up" frame
                if (!goingUp)
                {
                    PosY += time;
                }
            }
        }

        public void FromTakeDamage()
        {
            // Bird.TakeDamage calls this, so a hit breaks off a swoop.
            if (state == BirdAIStates.Swoop)
            {
                SetChase();
            }
        }

        protected void SetSwoop()
        {
            state = BirdAIStates.Swoop;
            // Aims straight at the hero's centre, without the random offset FindDirection uses.
            direction = ClosestHero().CentrePos - character.CentrePos;
            direction.Normalize();

            tile.SetAnimation(dirFromHero.X > 0 ? 1 : 0);
            // The dash starts once counter passes 40, so a random start of 0 to 20 gives a wind-up
            // of 20 to 40 time units.
            counter = Gus.NextInt(0, 20);
            SoundEngine.PlaySound("batsqueal");
        }

        protected void HandleSwoop()
        {
            float mul = timeDelta * 4;
            counter += timeDelta;

            // Between 40 and 80 the bird moves 4 units per timeDelta and checks its mask against
            // the hero on every tick.
            if (counter > 40)
            {
                Pos += mul * direction;
                Character col = terrain.IsCollidingWithHero(rectMask.MainRect);
                if (col != null)
                {
                    character.CheckAttack(col.Rect, 4);
                }
            }

            if (counter > 80)
            {
                // FinishAttack comes before SetChase, which reseeds counter and re-aims.
                character.FinishAttack();
                SetChase();
            }
        }
    }
}
