/*
 * Steers a rocket toward a character. Each update it turns the sprite's Roll a fixed step toward
 * the target, rebuilds the travel direction from that angle and moves along it. A flight timer
 * drives a warning beep that speeds up, and it also triggers a self-destruct. Launch must run
 * first, since it resets the timers, stores the target and seeds lastTargetDir. Rocket.Update
 * calls MissileUpdate each frame, and MissileUpdate asks TargetPosition where to aim; when the
 * target is gone or abandoned, TargetPosition aims ahead along the last known bearing instead.
 */
using Microsoft.Xna.Framework;
using Wimbledon;


namespace Invasion
{
    public class HomingRocket : Rocket
    {
        #region Constants
        /// <summary>
        /// Character being chased; when it is null or dead, TargetPosition falls back to
        /// lastTargetDir.
        /// </summary>
        public BipedalCharacter target;

        /// <summary>
        /// Unit direction toward the target from the last update in which it was tracked, seeded
        /// from the launch direction.
        /// </summary>
        private Vector2 lastTargetDir;
        /// <summary>
        /// Flight time summed from TimeDelta; the rocket explodes once this passes explodeLimit,
        /// which the constructor sets to 200.
        /// </summary>
        protected float explodeCounter;
        protected float explodeLimit;
        protected float beepCounter;
        /// <summary>
        /// While HomingDelayTimer is below this, the rocket flies straight; zero or less skips the
        /// delay entirely.
        /// </summary>
        public float HomingActivateDelayTime;
        private float HomingDelayTimer;

        public bool GiveUpEasy { get; set; } //If true, the missile stops tracking its target once it has been in flight for a while. This is mostly for AI with homing missiles.
        #endregion

        /// <summary>
        /// Roll step per unit of TimeDelta; with RocketSpeed 1 and TimeDelta 1 the rocket turns
        /// 2.75 per update.
        /// </summary>
        protected float TurningSpeed { get { return 2.75f * RocketSpeed; } }
        #region Methods

        /*
         *  This is the constructor for this class. It takes in a reference to a fire
         * system to be updated elsewhere.
         */

        public HomingRocket(ref FireballParticleSystem fireSystem, ref ProjectileTrailParticleSystem smokeSystem, ref FireTrailParticleSystem rocketSystem, BipedalCharacter c)
            : base(ref fireSystem, ref smokeSystem, ref rocketSystem, c)
        {
            explodeLimit = 200;
            GiveUpEasy = false;
        }




        /*
         *  This is the main launch method for a homing rocket. It takes in the position of a launcher, the launchers bearings, and
         * the character to track. A rocket will be spawned with the received paramaters.
         */
        public override void Launch(Vector3 startPos, Vector3 startDir, BipedalCharacter targetCharacter, float speed)
        {
            base.Launch(startPos, startDir, targetCharacter, speed);
            HomingDelayTimer = 0;
            explodeCounter = 0;
            tile.Roll = 0;
            target = targetCharacter;

            if (character.FaceRight)
            {
                tile.CurAnim = 3;
            }
            else
            {
                tile.CurAnim = 2;
            }
            lastTargetDir.X = startDir.X;
            lastTargetDir.Y = startDir.Y;
            lastTargetDir.Normalize();
            // Seeds the beep timer with Gus.NextInt between 0 and explodeLimit minus
            // explodeCounter, which is 200 here because explodeCounter was just zeroed.
            beepCounter = Gus.NextInt(0, (int)(explodeLimit - explodeCounter));

        }

        /*
         *  This method seeks a target for the rocket.
         */
        public virtual Vector2 TargetPosition()
        {
            bool condition = (target != null && !target.IsDead);
            if (condition)
            {
                // With GiveUpEasy set, tracking stops once explodeCounter exceeds 50.
                condition = !GiveUpEasy || !(explodeCounter > 50);
            }
            if (condition)
            {
                 lastTargetDir.X = target.CentrePos.X - pos.X;
                 lastTargetDir.Y = target.CentrePos.Y - pos.Y;
                lastTargetDir.Normalize();
                return target.CentrePos;
                
            }
            // Without a target, aim 100 units ahead along lastTargetDir so the rocket keeps
            // turning toward the last known bearing; for example pos (10,20) with lastTargetDir
            // (0.6,0.8) gives (70,100).
            Vector2 emptyTarget = Vector2.Zero;
            emptyTarget.X = pos.X + lastTargetDir.X * 100;
            emptyTarget.Y = pos.Y + lastTargetDir.Y * 100;

            return emptyTarget;
        }




        /*
         *  This is called in the update method along with particle effects.
         */

        public override void MissileUpdate()
        {
            if (!hasExploded)
            {
                beepCounter += character.ObjectLayer.TimeDelta * 12;

                // The beep interval shrinks as flight time rises but is floored at 40: at
                // explodeCounter 0 it is 200, needing about 16.7 time units at 12 per unit; from
                // explodeCounter 160 on it stays 40, about 3.3 units.
                int beepPoint = (int)(explodeLimit - explodeCounter);
                if (beepPoint < 40)
                {
                    beepPoint = 40;
                }
                if (beepCounter > beepPoint)
                {
                    // Rockets fired by a BasicHero run the timer silently.
                    if (character  is BasicHero == false)
                    {
                        SoundEngine.PlaySound("mineclick");
                    }
                    beepCounter = 0;
                }

                explodeCounter += character.ObjectLayer.TimeDelta;
                if (explodeCounter > explodeLimit)
                {
                    // Returning right after exploding keeps the rocket from moving further this
                    // update.
                    Explode();
                    return;
                }

            }
            // Delay phase: move straight along dir and set Roll to the heading in degrees within 0
            // to 360; for example dir (0,-1) gives atan2 of -π/2, shifted to 3π/2, which becomes
            // 270.
            if (HomingDelayTimer < HomingActivateDelayTime && HomingActivateDelayTime > 0)
            {
                pos += dir * missileSpeed * character.ObjectLayer.TimeDelta;
                double radians = System.Math.Atan2(dir.Y, dir.X);
                if (radians < 0)
                {
                    radians += 2 * System.Math.PI;
                }
                radians *= 180 / System.Math.PI;
                tile.Roll = (float)radians;
                HomingDelayTimer += character.ObjectLayer.TimeDelta;
                return;
            }
            Vector2 pos2D = Vector2.Zero;
            pos2D.X = pos.X;
            pos2D.Y = pos.Y;
            Vector2 targetPos = TargetPosition();
            Vector2 targetDir = targetPos - pos2D;
            targetDir.Normalize();
            // The sign of the dot product between the target direction and a perpendicular of this
            // rotated axis picks the turn. +1 or -1 rotates Roll by TurningSpeed times TimeDelta.
            // 0, when the target lies exactly on the axis line ahead or behind, leaves Roll
            // unchanged.
            Vector2 axis = MathFunctions.RotateFromOrigin(-Vector2.UnitX, Vector2.Zero, tile.Roll);
            Vector2 axisPerp = Vector2.Zero;
            axisPerp.Y = -axis.X;
            axisPerp.X = axis.Y;
            float orientation = Vector2.Dot(targetDir, axisPerp);
            int scale = (orientation == 0) ? 0 : orientation > 0 ? 1 : -1;
            tile.Roll += TurningSpeed * scale * character.ObjectLayer.TimeDelta;
            // Rebuilding dir from the new Roll makes movement follow the sprite's angle; dir.Z is
            // left as it was.
            axis = MathFunctions.RotateFromOrigin(Vector2.UnitX, Vector2.Zero, tile.Roll);
            dir.X = axis.X;
            dir.Y = axis.Y;
            pos += dir * missileSpeed * character.ObjectLayer.TimeDelta;
            pos2D.X = pos.X;
            pos2D.Y = pos.Y;
            tile.Pos = pos2D;
        }

        public override Vector3 calcSmokePos()
        {
            Vector2 relOffset = Vector2.Zero;
            // Uses the facing captured at launch, not the firer's current facing, then rotates the
            // offset around pos by Roll so the smoke stays at the tail as the rocket turns; Z
            // comes out zero.
            if (initialFaceRight)
            {
                relOffset.Y = pos.Y + 1;
                relOffset.X = pos.X;
            }
            else
            {
                relOffset.Y = pos.Y - 2;
                relOffset.X = pos.X - 7;
            }
            Vector2 center = Vector2.Zero;
            center.X = pos.X;
            center.Y = pos.Y;
            relOffset = MathFunctions.RotateFromOrigin(relOffset, center, tile.Roll);
            Vector3 smokeOffset = Vector3.Zero;
            smokeOffset.X = relOffset.X;
            smokeOffset.Y = relOffset.Y;
            return smokeOffset;

        }

        #endregion
    }
}
