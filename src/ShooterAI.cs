/*
 * Drives an enemy that runs onto the screen, fires a burst of shots, waits, and then either runs
 * in again or retreats. Update sends each frame to one handler per state. The Set methods change
 * the state, choose an animation and reset the shared counter and limit, and the Handle methods
 * advance them. The counter means something different in each state: distance walked while running
 * in, time since a shot while shooting, elapsed wait while waiting, and time off screen while
 * running out. The AI owns its Bullets: IndependentUpdate moves them, DisableEffects deactivates
 * them and Dispose releases them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class ShooterAI : EnemyAI
    {
        /// <summary>
        /// These are plain int constants so they can be compared directly with the inherited state
        /// value in Update's switch.
        /// </summary>
        public class ShooterAIStates
        {
            public const int RunningIn = 0;
            public const int Shooting = 1;
            public const int Waiting = 2;
            public const int RunningOut = 3;
        }

        /// <summary>
        /// Set in the constructor when PowerLevel is 1. When true, later waits end in SetRunOut (a
        /// retreat) instead of SetRunIn.
        /// </summary>
        protected bool shootAndLeave;

        protected int walkLimit;
        protected int waitTime;
        protected int shotsToFire;

        protected int runAnim;
        protected int shootAnim;
        protected int waitAnim;

        protected float runSpeed;
        protected float counter;
        /// <summary>
        /// This is a distance threshold while running in and a time threshold while running out.
        /// </summary>
        protected float limit;
        protected int shotsFired;

        protected bool hasShot;
        protected bool isAwake;

        /// <summary>
        /// Stays false until the first wait times out. That first timeout always leads to shooting,
        /// never to running.
        /// </summary>
        protected bool initialShot;

        /// <summary>
        /// These offsets place the shot relative to the character's centre: 28 units ahead in the
        /// facing direction and -20 on Y.
        /// </summary>
        protected float xShotDev;
        protected float yShotDev;

        protected Bullets bullets;

        public ShooterAI(BipedalEnemy ownerCharacter, int runningAnim, int shootingAnim, int waitingAnim, string variablePath)
            : base(ownerCharacter, variablePath)
        {
            runAnim = runningAnim;
            shootAnim = shootingAnim;
            waitAnim = waitingAnim;

            shootAndLeave = character.PowerLevel == 1;

            isAwake = false;

            xShotDev = 28;
            yShotDev = -20;
            // InitBullets is virtual and is called from the base constructor chain here. An
            // override therefore runs before a subclass constructor's own body, and cannot use
            // fields that body sets.
            InitBullets();
        }

        public override void Dispose()
        {
            if (bullets != null)
                bullets.Dispose();

            base.Dispose();
        }

        protected virtual void InitBullets()
        {
            bullets = new Bullets(character, 6, @"Effects\\enemybulletsmall.xml", 1, false, 2);
        }

        public override void SetVariables()
        {
            // Values are read by position: 0 = walk limit, 1 = wait time, 2 = shots per burst, 3 =
            // run speed (an invariant-culture float). A file with fewer than four entries throws.
            List<string> vars = StringHelper.GetVariables(varPath);

            walkLimit = Convert.ToInt32(vars[0]);
            waitTime = Convert.ToInt32(vars[1]);
            shotsToFire = Convert.ToInt32(vars[2]);
            runSpeed = float.Parse(vars[3], CultureInfo.InvariantCulture.NumberFormat);
        }

        public override void ResetAI()
        {
            // An unflinching character that is taking damage keeps its current state.
            if (character.IsUnflinching && character.IsTakingDamage)
                return;

            // An inactive character is marked awake, so HandleRunIn and HandleWait will not hold
            // it back until it appears on screen.
            if (!character.IsActive)
                isAwake = true;

            SetRunIn();
        }

        protected virtual void LaunchShot()
        {
            Vector2 shotPos = character.CentrePos;
            shotPos.X += FaceRight ? xShotDev : -xShotDev;
            shotPos.Y += yShotDev;
            // The base shot moves 1.75 units horizontally in the facing direction. The offset
            // keeps only the vertical part of the normalised direction from the hero, scaled by
            // 2.5. For example, (3,4) normalises to (0.6,0.8), becomes (0,0.8), and ends as
            // (0,2.0).
            float normShotSpeed = 1.75f;
            Vector2 velocity = new Vector2(FaceRight ? normShotSpeed : -normShotSpeed, 0);
            Vector2 offsetVelocity = dirFromHero;
            offsetVelocity.Normalize();
            offsetVelocity.X = 0;
            offsetVelocity = offsetVelocity * 2.5f;
            bullets.Launch(shotPos, velocity, offsetVelocity);
        }

        protected virtual void UpdateShot() //Use this for independent bullet updates
        {
            bullets.Update();
        }

        public override bool CanCompletelyFade()
        {
            return base.CanCompletelyFade();
        }

        protected virtual void SetRunIn()
        {
            ClosestHero();

            // On these maps the shooter skips running and shoots from where it stands. Mountain2
            // is matched case-insensitively, but the BikeEscape prefix is case-sensitive.
            if (objectLayer.CurrentMap.Name.Equals("Mountain2", StringComparison.CurrentCultureIgnoreCase) || objectLayer.CurrentMap.Name.StartsWith("BikeEscape"))
            {
                SetShoot();
                return;
            }

            state = ShooterAIStates.RunningIn;
            // Each animation index is paired with the next one. SetRunOut chooses the opposite
            // member of the pair from this method.
            tile.SetAnimation(dirFromHero.X > 0 ? runAnim + 1 : runAnim);
            counter = 0;

            // The run distance is random, between a quarter of walkLimit and walkLimit. For
            // example, walkLimit 200 gives 50 to 200.
            limit = Gus.NextInt(walkLimit / 4, walkLimit);
        }

        protected void SetRunOut()
        {
            // Only Heroes[0] is checked. If that hero's jet pack is active, the enemy shoots
            // instead of retreating.
            if (((BasicHero)objectLayer.Heroes[0].Character).JetPackActivated)
            {
                SetShoot();
                return;
            }
            ClosestHero();
            state = ShooterAIStates.RunningOut;
            tile.SetAnimation(dirFromHero.X > 0 ? runAnim : runAnim + 1);
            // Integer division sets the retreat range. For example, walkLimit 180 gives a range of
            // 20 to 45.
            limit = Gus.NextInt(walkLimit / 9, walkLimit / 4);
            counter = 0;

        }

        protected virtual void SetShoot()
        {
            state = ShooterAIStates.Shooting;
            tile.SetAnimation(dirFromHero.X > 0 ? shootAnim + 1 : shootAnim);
            shotsFired = 0;
            counter = 0;
            hasShot = false;
        }

        protected virtual void SetWait()
        {
            ClosestHero();
            state = ShooterAIStates.Waiting;
            tile.SetAnimation(dirFromHero.X > 0 ? waitAnim + 1 : waitAnim);
            character.RecalculateTileRect();
            // The counter starts at a random value up to half of waitTime, so the wait lasts
            // between half and all of waitTime.
            counter = Gus.NextInt(0, waitTime / 2);

        }

        protected virtual void HandleRunIn()
        {
            bool outside = objectLayer.IsOutsideScreen(character.Rect.MainRect);

            // A sleeping shooter stays still until its rect is on screen. It moves on the same
            // frame it wakes.
            if (!isAwake)
            {
                if (!outside)
                    isAwake = true;
                else
                    return;
            }

            float speed = runSpeed * timeDelta;
            // Off screen it moves four times as fast, and that distance does not count toward the
            // limit.
            if (outside)
                speed *= 4;

            if (!FaceRight)
                speed *= -1;

            Pos += this.WalkDir * speed;

            if (!outside)
            {
                counter += timeDelta * runSpeed * WalkDir.X;

                if (counter > limit)
                {
                    // Shooting starts only once the shooter is past the camera edge behind it.
                    // Otherwise it keeps walking even though the limit has been passed.
                    bool screenLeft = FaceRight ? PosX > camera.TopLeftPos.X : PosX < camera.BottomRightPos.X;

                    List<TerrainObject> tops = objectLayer.Terrain.IsCollidingWithEnemies(rectMask.MainRect);

                    // If the shooter overlaps another enemy's body, it starts running in again
                    // with a fresh random limit.
                    if (tops.Count > 0 && tops[0].OwnerCharacter != character)
                    {
                        SetRunIn();
                        return;
                    }

                    if (screenLeft)
                    {
                        SetShoot();
                    }
                }
            }
        }

        protected virtual void HandleShoot()
        {
            bool outside = objectLayer.IsOutsideScreen(character.Rect.MainRect);

            // There is no return after SetRunIn, so the shot checks below still run on this frame.
            if (outside)
            {
                tile.Animate = true;
                SetRunIn();
            }

            // A shot fires when the shoot animation finishes. The animation is then rewound and
            // paused until the counter passes waitTime, and after that it plays again to fire the
            // next shot. Once shotsFired reaches shotsToFire, the shooter moves to Waiting.
            if (tile.CurrentAnimation.Finished && !hasShot)
            {
                LaunchShot();
                counter += timeDelta;
                shotsFired++;
                hasShot = true;

                if (shotsFired >= shotsToFire)
                {
                    SetWait();
                    return;
                }
                else
                {
                    tile.CurrentAnimation.Reset();
                    tile.Animate = false;
                }

            }

            if (hasShot)
            {
                counter += timeDelta;

                if (counter > waitTime)
                {
                    tile.Animate = true;
                    hasShot = false;
                }
            }
        }

        protected virtual void HandleWait()
        {
            // This check uses TileRect, whereas the other handlers test Rect.MainRect.
            if (!isAwake && objectLayer.IsOutsideScreen(character.TileRect))
                return;

            isAwake = true;

            counter += timeDelta;

            if (counter > waitTime)
            {
                if (!initialShot)
                {
                    SetShoot();
                    initialShot = true;
                }
                else
                {
                    if (shootAndLeave)
                    {
                        SetRunOut();
                    }
                    else
                        SetRunIn();
                }
            }
        }

        protected void HandleRunOut()
        {
            bool outside = objectLayer.IsOutsideScreen(character.Rect.MainRect);

            // While off screen, the retreat counts time until it reaches the limit and then runs
            // in again. On screen, touching a wall on the side it faces turns it back into running
            // in.
            if (outside)
            {
                counter += timeDelta;

                if (counter > limit)
                    SetRunIn();
            }
            else
            {
                if (rectMask.Collisions.Left && !FaceRight)
                    SetRunIn();

                if (rectMask.Collisions.Right && FaceRight)
                    SetRunIn();
            }

            float speed = runSpeed * timeDelta;

            if (!FaceRight)
                speed *= -1;

            Pos += this.WalkDir * speed;
        }

        public override void DisableEffects()
        {
            if (bullets != null)
                bullets.DeactivateAll();

            base.DisableEffects();
        }

        public override void IndependentUpdate()
        {
            // Bullets advance here, separately from the state machine in Update.
            UpdateShot();
        }

        public override void Update()
        {
            switch (state)
            {
                case ShooterAIStates.RunningIn:
                    HandleRunIn();
                    break;

                case ShooterAIStates.RunningOut:
                    HandleRunOut();
                    break;

                case ShooterAIStates.Shooting:
                    HandleShoot();
                    break;

                case ShooterAIStates.Waiting:
                    HandleWait();
                    break;

                // Any unrecognised state value does nothing.
                default:
                    return;
            }
        }
    }
}
