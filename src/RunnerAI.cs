/*
 * Drives a Runner on top of ShooterAI, adding a Kamikaze state that runs, flickers and explodes
 * and a Gunner state that fires from a fixed spot. The constructor configures shots and bullets
 * for gunners, then ResetAI picks the starting state: kamikaze first, then gunner, otherwise the
 * base. Each Update advances the explosion, runs the handler for the current extra state and then
 * the base update. When a living hero comes within 64 units horizontally, a gunner drops gunner
 * mode and switches to a two-shot run out.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Wimbledon;

namespace Invasion {
    public class RunnerAI : ShooterAI {
        #region Subsidary Classes

        public class RunnerAIStates : ShooterAI.ShooterAIStates {
            /// <summary>
            /// These extend the base state numbers; the shown values 4 and 5 have to stay clear of
            /// the base ones.
            /// </summary>
            public const int Kamikaze = 4, Gunner = 5;
        }

        #endregion

        #region Fields

        private float explodeCounter;
        protected bool blownLoad, isRed, isGunner;

        protected Explosion explosion;

        protected bool isKamikaze = true;

        #endregion

        #region Properties

        protected Runner Runner { get { return (Runner) character; } }

        public bool IsGunner { get { return isGunner; } }

        public override bool CanFlinch { get { return false; } }

        #endregion

        #region Methods

        public RunnerAI(BipedalEnemy owner, bool doKamikaze, bool isGunnerAI) :
            base(owner, Runner.anim_Run, Runner.anim_Shoot, Runner.anim_Wait, StringHelper.Home + @"Variables\Runner\ShooterAI.txt") {

            isKamikaze = doKamikaze;
            this.isGunner = isGunnerAI;

            // The explosion exists only for kamikazes, and Update and Dispose both check it for
            // null.
            if (isKamikaze) {
                explosion = new Explosion(character);
                explosion.AddToScene();
            }

            if (isGunner) {
                shootAndLeave = false;
                initialShot = true;
                // Gunners fire 30 shots from one spot instead of shooting and leaving, and they
                // get their own bullet pool.
                shotsToFire = 30;
                xShotDev = 40f;
                InitBullets();
                character.RecalculateTileRect();
            }

            ResetAI();
        }

        override public void Dispose() {
            if (explosion != null) { explosion.Dispose(); }
            
            base.Dispose();
        }

        protected override void InitBullets() {
            // Disposes any existing pool before it is replaced, since this can run again from the
            // constructor after a pool already exists.
            if (bullets != null) {
                bullets.Dispose();
            }

            if (isGunner) {
                bullets = new Bullets(character, 40, 
                    @"Effects\\enemybulletsmall.xml", 1f, true,
                    2);
            } else {
                base.InitBullets();
            }
        }

        protected override void LaunchShot() {
            if (isGunner) {
                // The shot starts at the centre, xShotDev + 6 (46 by default) towards the facing
                // side and yShotDev + 2 down, and flies horizontally at speed 3. For example,
                // facing left from centre (100, 50) it starts at x 54.
                Vector2 position = character.CentrePos;

                float xChange = xShotDev + 6f;
                position.X += FaceRight ? xChange : -xChange;

                position.Y += yShotDev + 2f;

                float speed = 3f;
                Vector2 speedVector = new Vector2(FaceRight ?  speed : -speed, 0f);
                bullets.Launch(position, speedVector);
            } else {
                base.LaunchShot();
            }
        }

        protected override void SetWait() {
            if (isGunner) {
                // A gunner waits where it stands, with only the state and counter reset.
                state = RunnerAIStates.Waiting;
                counter = 0f;
            } else {
                base.SetWait();
            }
        }

        protected override void SetRunIn() {
            if (isGunner) {
                SetGunner();
            } else {
                base.SetRunIn();
            }
        }

        override public void ResetAI() {
            if (isKamikaze) {
                SetKamikaze();
            } else if (isGunner) {
                SetGunner();
            } else {
                base.ResetAI();
            }
        }

        override public void Update() {
            if (explosion != null) {
                explosion.Update();

                // Blood is launched every frame the explosion is active, whatever the AI state.
                if (explosion.IsActive) {
                    character.LaunchBlood(1f, character.CentrePos);
                }
            }

            if (state == RunnerAIStates.Kamikaze) {
                HandleKamikaze();
            }
            if (state == RunnerAIStates.Gunner) {
                HandleGunner();
            }

            base.Update();
        }

        protected void SetGunner() {
            // Set up animation.
            state = RunnerAIStates.Gunner;
            bool canFaceRight = true;
            if (objectLayer.CurrentMap != null) {
                // This uses the same spawn point facing rule as the Runner Pos setter, so the
                // animation matches the turret side.
                canFaceRight = objectLayer.SpawnPoint.X > PosX;
            }
            tile.SetAnimation(canFaceRight ? Runner.anim_Gunner + 1 : Runner.anim_Gunner);

            counter = 0f;
            shotsFired = 0;
        }

        override protected void HandleWait() {
            // Clearing isGunner makes LaunchShot, SetWait and SetRunIn take their base paths from
            // then on.
            if (!objectLayer.HerosDead && Math.Abs(dirFromHero.X) < 64f) {
                isGunner = false;
                shootAndLeave = true;
                shotsToFire = 2;
                SetRunOut();
                return;
            }
 	        base.HandleWait();
        }

        protected void HandleGunner() {
            // Off screen the counter does not advance, so the firing timing pauses.
            if (objectLayer.IsOutsideScreen(character.TileRect)) {
                return;
            }

            if (!objectLayer.HerosDead && Math.Abs(dirFromHero.X) < 64f) {
                isGunner = false;
                shootAndLeave = true;
                shotsToFire = 2;
                SetRunOut();
            }

            // Update behaviour.
            counter += timeDelta;
            // The first shot waits until counter reaches 20. After that, a shot fires each time
            // counter exceeds 10, and counter resets after every shot.
            if (shotsFired == 0 && counter < 20f) {
                return;
            }

            if (counter > 10f) {
                if (shotsFired >= shotsToFire) {
                    SetWait();    
                }

                LaunchShot();
                counter = 0f;
                shotsFired++;
            }
        }

        protected void SetKamikaze() {
            ClosestHero();
            counter = 0f;
            tile.SetAnimation(dirFromHero.X > 0f ? runAnim + 1 : runAnim);
            // The fuse length is drawn from Gus.NextInt with walkLimit × 1.5 and × 2.5 as bounds;
            // walkLimit 100 gives bounds 150 and 250.
            limit = Gus.NextInt((int)(walkLimit * 1.5f), (int)(walkLimit * 2.5f));
            state = RunnerAIStates.Kamikaze;
        }

        protected void HandleKamikaze() {
            // Movement.
            counter += timeDelta;
            float distance = runSpeed * timeDelta;
            if (!FaceRight) {
                distance *= -1f;
            }
            // Movement stops once the load has blown.
            if (!blownLoad) {
                Pos += WalkDir * distance;
            }

            // Body flicker.
            float timeToExplode = this.limit - counter;
            explodeCounter += timeDelta * 5f;
            if (explodeCounter > timeToExplode) {
                isRed = !isRed;
                if (isRed) {
                    tile.SetVertColour(-1, new Color(255, 32, 32));
                } else {
                    tile.SetVertColour(-1, new Color(255, 255, 255));
                }
                explodeCounter = 0f;
            }

            // Explode on contact with a hero.
            if (objectLayer.Terrain.IsCollidingWithHero(character.Rect.MainRect) != null) {
                // Hero contact sets counter past the limit, so the check just below sets off the
                // explosion in the same call.
                TriggerExplosion();
            }

            // Big boom.
            if (counter > limit && !blownLoad) {
                explosion.Trigger(new Vector3(character.CentrePos, 0f));
                // blownLoad makes the trigger happen only once.
                blownLoad = true;
                Runner.Explode();
            }
        }

        public void TriggerExplosion() {
            // Setting counter to limit + 1 makes the counter > limit test true on the next
            // HandleKamikaze.
            counter = limit + 1f;
        }

        #endregion
    }
}
