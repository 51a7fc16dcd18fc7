/*
 * Scripts the opening sequence, in which a homing bomb destroys the hero's bike after a timed
 * conversation. A counter advances while no conversation is running. At 10 it starts conversation
 * 7, and at 25 it releases the bomb. The bomb particle layer chases the hero until it is within 10
 * units. It then triggers a harmless enlarged explosion, takes away the hero's bike and shows a
 * bike tile that drifts away. The beam layers move as in the other beam events, with a right turn
 * point of 500.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class IntroScrollEvent : Event
    {
        protected bool movingRight = true;
        protected CustomParticleSystem p1;
        protected CustomParticleSystem p2;
        protected CustomParticleSystem bomb;
        protected Explosion explosion;
        /// <summary>
        /// Hidden until the bomb hits. Its Visible flag also marks that the hit has happened.
        /// </summary>
        protected Tile bikeTile;
        protected Map map;
        protected float soundCounter;
        protected bool enabledBomb;
        protected bool startedConversation;
        /// <summary>
        /// Set at the bomb hit so the bomb cannot be re-armed afterwards.
        /// </summary>
        protected bool deactivatedBike;
        /// <summary>
        /// Seconds that have passed while no conversation is showing. It drives the conversation
        /// and bomb timing.
        /// </summary>
        protected float counter;

        public IntroScrollEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            map = sourceMap;
            p1 = (CustomParticleSystem)map.FindLayer("InvaderBeam1");
            p2 = (CustomParticleSystem)map.FindLayer("InvaderBeamFire1");
            TileLayer bike = (TileLayer)map.FindLayer("Bike");
            bomb = (CustomParticleSystem)map.FindLayer("ParticleSystem5");

            // Starts the bomb 32 units left of the camera's left edge, at the camera's Y.
            bomb.PosX = camera.TopLeftPos.X - 32;
            bomb.PosY = camera.PosY;

            bikeTile = bike.Tiles[0];
            bikeTile.Visible = false;

            explosion = new Explosion(owner.Heroes[0].Character);
            explosion.AddToScene();
            // Makes the explosion's fire end much larger than default. Harmless keeps it from
            // damaging anything.
            explosion.Fire.Settings.MaxEndSize *= 5f;
            explosion.Fire.Settings.MinEndSize *= 3f;
            explosion.Harmless = true;

        }

        protected void HandleSound()
        {
            float x = p1.PosX + (camera.PosX - camera.PersWidth / 2) * p1.Parallax.X;
            if (x > camera.TopLeftPos.X && x < camera.BottomRightPos.X)
            {
                soundCounter += timeDelta;

                if (soundCounter > CityEntranceWarEvent.SoundLimit)
                {
                    SoundEngine.PlaySound("laserpulse");
                    soundCounter = 0;
                }
            }
        }

        public override void Undo()
        {
            // Releases the explosion before the base undo runs.
            explosion.Dispose();
            base.Undo();
        }

        public override void Update()
        {
            HandleSound();

            float speed = timeDelta * 6;
            if (!movingRight)
            {
                speed *= -1;
            }

            explosion.Update(10f);

            // The counter stalls while a conversation is open, so the 10 and 25 marks count only
            // time with no dialogue.
            if (Conversation.Expired || Conversation.Message == null)
            {
                counter += timeDelta;
            }

            if (counter > 10 && !startedConversation)
            {
                Conversation.StartConversation(7, false);
                startedConversation = true;
            }

            // Runs every frame until the bike tile appears and keeps the hero's controls locked
            // after conversation 7. The bomb hit unlocks them.
            if (Conversation.Expired && !bikeTile.Visible)
            {
                owner.LockHeroControls();
            }

            if (counter > 25 && !deactivatedBike)
            {
                enabledBomb = true;
            }

            if (enabledBomb && !bikeTile.Visible)
            {
                // Moves the bomb 20 times timeDelta per frame straight at the hero's centre. It
                // also points particle gravity the same way, so the trail streams toward the hero.
                Vector2 vecToHero = owner.Heroes[0].Character.CentrePos - bomb.Pos;
                vecToHero.Normalize();

                float bombSpeed = timeDelta * 20f;
                bomb.Pos += bombSpeed * vecToHero;

                bomb.Settings.Gravity = new Vector3(vecToHero * 200, 0);

                float dist = Vector2.Distance(bomb.Pos, owner.Heroes[0].Character.CentrePos);
                // Inside 10 units the hit runs once. Showing the bike tile stops both this branch
                // and the control lock above from running again.
                if (Math.Abs(dist) < 10f)
                {
                    explosion.Trigger(new Vector3(owner.Heroes[0].Character.CentrePos, 0));

                    ((InvasionTrooper)owner.Heroes[0]).DeactivateBike();
                    SoundEngine.PlaySound("GrenadeLauncherExplosion");

                    deactivatedBike = true;
                    bikeTile.Visible = true;
                    bomb.AutoAdding = false;
                    owner.UnlockHeroControls();
                    // The bike tile starts where the hero stood and then drifts from there.
                    bikeTile.Pos = owner.Heroes[0].Character.Pos;
                }
            }

            if (bikeTile.Visible)
            {
                // Steady drift of (12, 4) times 2 times timeDelta, plus small sine wobbles in roll
                // and position.
                bikeTile.Pos += new Vector2(12f, 4f) * timeDelta * 2f;
                bikeTile.Roll += (float)Math.Sin((TimeHelper.GetRandTicks + 8) * 0.007f) * 0.2f;
                bikeTile.Pos += Vector2.One * (float)Math.Sin(TimeHelper.GetRandTicks * 0.007f) * 0.2f;
            }

            p1.PosX += speed;
            p2.PosX += speed;

            // The beams turn back at 500 here rather than 1124.
            if (movingRight && p1.PosX + speed > 500)
            {
                movingRight = false;
            }
            if (!movingRight && p1.PosX + speed < -128)
            {
                movingRight = true;
            }

        }
    }
}
