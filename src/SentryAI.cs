/*
 * Shooting behaviour for the Sentry that adds Dive and StepBack states to ShooterAI. When shooting
 * would start with the hero within 128 units horizontally, the Sentry first rolls in its facing
 * direction and shoots once the roll animation ends. When a shooting phase would end with the hero
 * within 140 units, it steps back instead of waiting and shoots again after covering the limit.
 * Update runs the explosion, then the added states, then the base update.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
using System;

namespace Invasion
{
    public class SentryAI : ShooterAI
    {
        public class SentryAIStates : ShooterAIStates
        {
            /// <summary>
            /// These values continue the inherited state numbering.
            /// </summary>
            public const int Dive = 4;
            public const int StepBack = 5;
        }
        protected bool blownLoad;
        protected Explosion explosion;

        public override bool CanFlinch
        {
            get{return false;}
        }

        protected Sentry Sentry
        {
            get{return (Sentry)character;}
        }

        public SentryAI(BipedalEnemy owner) : base(owner, Sentry.anim_Walk, Sentry.anim_Shoot, Sentry.anim_Wait, StringHelper.Home + @"Variables\Sentry\ShooterAI.txt")
        {
            ResetAI();
            shootAndLeave = false;
        }

        public override void DisableEffects()
        {
            base.DisableEffects();
        }

        protected override void InitBullets()
        {
            bullets = new Bullets(character, 6, "Effects\\\\enemybulletsmall.xml", 1, true, 3);
            // These offsets position the shot origin relative to the character.
            this.xShotDev = 28;
            this.yShotDev = -16;
        }

        public override void Dispose()
        {
            if(explosion != null)
                explosion.Dispose();
            base.Dispose();
        }

        public override void Update()
        {
            if(explosion != null)
            {
                explosion.Update();
                if(explosion.IsActive)
                    character.LaunchBlood(1, character.CentrePos);
            }
            if(state == SentryAIStates.Dive)
                HandleDive();
            if(state == SentryAIStates.StepBack)
                HandleStepBack();
            base.Update();
        }

        protected void SetDive()
        {
            ClosestHero();
            // counter serves as the roll speed, starting at 4. HandleDive lowers it by 0.075 per
            // time unit and moves counter times timeDelta. For example, with a timeDelta of 1 the
            // first step is 3.925.
            counter = 4;
            character.SetAnimation(Sentry.anim_Roll);
            limit = Gus.NextInt((int)(walkLimit * 1.5f), (int)(walkLimit * 2.5f));
            state = SentryAIStates.Dive;
        }

        protected void HandleDive()
        {
            counter -= timeDelta * 0.075f;
            float change = counter * timeDelta;
            PosX += FaceRight ? change : -change;
            // SetShoot called from Dive skips the dive check, so the roll leads straight into
            // shooting.
            if(tile.CurrentAnimation.Finished)
                SetShoot();
        }

        protected override void CheckWalkLedge()
        {
            if(state == SentryAIStates.StepBack)
            {
                // The probe sits behind the character, 4 units beyond the body and just above its
                // bottom. walkCheck is true when terrain is there.
                float add = 4;
                float xPos = character.Rect.MainRect.X - walkCheckMask.Width - add;
                walkCheckMask.X = character.FaceRight ? xPos : (character.Rect.MainRect.X2 + add);
                walkCheckMask.Y = character.Rect.MainRect.Y2 - 4;
                walkCheck = character.Terrain.IsCollidingWithRest(walkCheckMask) != null;
            }
            else
                base.CheckWalkLedge();
        }

        protected void SetStepBack()
        {
            state = SentryAIStates.StepBack;
            tile.SetAnimation(character.DirFromHero.X > 0 ? Sentry.anim_ShootWalk + 1 : Sentry.anim_ShootWalk);
            // A random start inside the current frame.
            tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, tile.CurrentFrame.AnimLength);
            // The step distance begins from a random value between 0 and walkLimit/2.
            counter = Gus.NextInt(0, walkLimit / 2);
            limit = walkLimit;
            CheckWalkLedge();
        }

        protected override void SetWait()
        {
            // This applies only when leaving the Shooting state.
            if(state == SentryAIStates.Shooting && Math.Abs(dirFromHero.X) < 140)
            {
                SetStepBack();
                return;
            }
            base.SetWait();
        }

        protected override void SetShoot()
        {
            if(state != SentryAIStates.Dive && Math.Abs(dirFromHero.X) < 128)
            {
                SetDive();
                return;
            }
            state = SentryAIStates.Shooting;
            tile.SetAnimation(dirFromHero.X > 1 ? shootAnim + 1 : shootAnim);
            shotsFired = 0;
            counter = 0;
            hasShot = false;
        }

        protected void HandleStepBack()
        {
            // change points against the facing. The counter advances only while WalkDir.X is
            // nonzero, and the position moves only when walkCheck found ground behind.
            float change = timeDelta * (FaceRight ? -1 : 1);
            if(WalkDir.X != 0)
                counter += change;
            if(!walkCheck)
                change = 0;
            Pos += change * WalkDir;
            if(Math.Abs(counter) > limit)
            {
                counter = 0;
                SetShoot();
            }
        }

        public void TriggerExplosion()
        {
            // Setting the counter one past the limit is meant to make the limit checks end the
            // current phase early.
            counter = limit + 1;
        }
    }
}
