/*
 * Runs a turret as a three-state loop of rest, turning to aim, and shooting, with the bullet pool
 * updated every frame whatever the state. Rest waits until the hero first comes within sight
 * horizontally, then for a randomised time. SetFindTarget then fixes an aim direction and a target
 * roll and starts a move sound. The turn ends within 2 degrees and SetShooting begins, and after
 * numShots shots SetRest starts over. Tuning comes from SetVariables, and counter and limit are
 * shared by the rest and shooting phases.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace Invasion
{
    public class TurretAI : EnemyAI
    {
        public class TurretStates
        {
            public const int Rest = 0;
            public const int FindingTarget = 1;
            public const int Shooting = 2;
        }

        protected Turret turret { get { return (Turret)character; } }
        private Bullets bullets;
        protected float exRollDev = 45.0f;
        private Vector2 dir;
        private Cue movingCue;

        private float turnSpeed, waitTime, shootTime, numShots, sight;
        private float targetRoll, counter;
        private int shotCounter;
        private float limit;
        private bool awakened;

        public TurretAI(BipedalEnemy ownerCharacter)
            : base(ownerCharacter, StringHelper.Home + "Variables\\Turret\\TurretAI.txt")
        {
            bullets = new Bullets(character, 12, "Effects\\\\enemybulletsmall.xml", 1.5f, false, 3);
            bullets.MuzzleEnabled = false;
        }

        public override void ResetAI()
        {

        }

        public override void SetVariables()
        {
            // The lines must come in the order turn speed, wait time, shoot time, shot count,
            // sight; all but the first go through Convert.ToInt32, so a decimal there throws
            // FormatException.
            List<string> vars = StringHelper.GetVariables(varPath);
            turnSpeed = Convert.ToSingle(vars[0]);
            waitTime = Convert.ToInt32(vars[1]);
            shootTime = Convert.ToInt32(vars[2]);
            numShots = Convert.ToInt32(vars[3]);
            sight = Convert.ToInt32(vars[4]);
        }

        public override void DisableEffects()
        {
            bullets.DeactivateAll();
            base.DisableEffects();
        }

        public override void Dispose()
        {
            bullets.Dispose();
            if (movingCue != null)
            {
                movingCue.Dispose();
            }
            base.Dispose();
        }

        public override void Update()
        {
            bullets.Update();
            switch (state)
            {
                case TurretStates.Rest:
                    HandleRest();
                    break;
                case TurretStates.FindingTarget:
                    HandleFindTarget();
                    break;
                case TurretStates.Shooting:
                    HandleShooting();
                    break;
            }
        }

        protected void SetRest()
        {
            state = TurretStates.Rest;
            counter = 0.0f;
            // With waitTime 60 the rest lasts 60 plus NextInt(0, 30) units.
            limit = waitTime + Gus.NextInt(0, (int)waitTime / 2);
        }

        protected void SetFindTarget()
        {
            dir = dirFromHero;
            // If RotFromVector gives 30, the roll is -30 - 180 + 360 = 150, or 195 for an external
            // turret. dir is normalised after this and is the fixed direction for every shot in
            // the volley, even if the hero moves.
            targetRoll = -MathFunctions.RotFromVector(dir);
            targetRoll -= 180;
            if (turret.IsExternal)
            {
                targetRoll += exRollDev;
            }
            targetRoll += 360;
            dir.Normalize();

            state = TurretStates.FindingTarget;

            // The previous cue is stopped first so that move sounds do not stack.
            if (movingCue != null)
            {
                movingCue.Stop(AudioStopOptions.Immediate);
            }
            movingCue = SoundEngine.GetCue("turretmove");
            movingCue.Play();
        }

        protected void SetShooting()
        {
            state = TurretStates.Shooting;
            counter = 0.0f;
            limit = shootTime;
            shotCounter = 0;
        }

        protected void HandleRest()
        {
            if (!awakened)
            {
                // awakened latches, so once the hero has come within sight the turret keeps
                // cycling even after the hero leaves. Before the first SetRest, counter and limit
                // are both zero, so the update that wakes it goes straight to aiming when
                // timeDelta is positive.
                if(Math.Abs(dirFromHero.X) < sight)
                {
                    awakened = true;
                }
                else
                {
                    return;
                }
            }
            counter += timeDelta;

            if (counter > limit)
            {
                SetFindTarget();
            }
        }

        protected void HandleFindTarget()
        {
            float rollDiff = Math.Abs(tile.Roll - targetRoll);
            // The turn counts as done within 2 degrees. The step is turnSpeed per unit of time, so
            // a step of 4 or more could overshoot.
            if (rollDiff < 2)
            {
                // movingCue was set by SetFindTarget on entering this state.
                movingCue.Stop(AudioStopOptions.Immediate);
                SetShooting();
            }
            else
            {
                float rotSpeed = timeDelta * turnSpeed;
                if (tile.Roll < targetRoll)
                {
                    tile.Roll += rotSpeed;
                }
                if(tile.Roll > targetRoll)
                {
                    tile.Roll -= rotSpeed;
                }
            }
        }

        protected void HandleShooting()
        {
            counter += timeDelta;
            Vector2 launchPos = turret.CentrePos;
            if (turret.IsExternal)
            {
                launchPos = tile.Centre;
            }

            Vector2 offset = new Vector2(-rectMask.Dimensions.X / 2, 0.0f);
            // This places the muzzle at the barrel's end, which is half the mask width along the
            // current roll, minus the external offset for an external tile.
            offset = MathFunctions.RotateFromOrigin(offset, Vector2.Zero, tile.Roll - (turret.IsExternal ? exRollDev : 0));
            // Shots wait while the mask is off screen, but counter keeps growing, so the next shot
            // fires as soon as the turret is back on screen. With shootTime 20 and numShots 3, a
            // volley takes just over 60 time units on screen.
            if (counter > limit && !objectLayer.IsOutsideScreen(rectMask.MainRect))
            {
                bullets.Launch(launchPos + offset, dir);
                shotCounter++;
                counter = 0.0f;
                if (shotCounter >= numShots)
                {
                    SetRest();
                }
            }
        }
    }
}
