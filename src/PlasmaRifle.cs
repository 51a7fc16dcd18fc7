/*
 * Fires a stream of plasma bullets for as long as Fire is held by an owner that must be an
 * InvasionTrooper, since the code casts to that type without checking. StartAttack handles a
 * press: on the first frame it resets the fire timer, picks a shooting animation and launches one
 * bullet; on later calls it only re-syncs the animation with the aim direction. Update adds
 * timeDelta to counter and launches another bullet each time counter passes fireSpeed, and it ends
 * the attack when Fire is released or the trooper is burned out. LaunchBullet turns facing, aim,
 * crouch, wall and airborne state into a spawn point and velocity for the shared Bullets pool,
 * which both Update and UpdateInactive advance every call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;

namespace Invasion
{
    public class PlasmaRifle : Weapon
    {
        #region Fields
        /// <summary>
        /// Refire threshold for counter, in the units of timeDelta; a bullet fires on the first
        /// Update where counter exceeds 10, and counter then resets to 0. For example, with a
        /// timeDelta of 1, a bullet fires every 11 updates.
        /// </summary>
        protected const float fireSpeed = 10f;
        protected float counter;
        protected Bullets bullets;
        protected Vector2 flameDev;
        #endregion

        protected int fireMode;

        /// <summary>
        /// Returns 1 only when the attack begins from attackState 0 while the owner is airborne;
        /// every other case returns 4.
        /// </summary>
        public override int FinalAttackState
        {
            get
            {
                if (attackState == 0 && owner.isAirborne) return 1;
                else return 4;

            }
        }

        #region Constructor
        public PlasmaRifle(BipedalCharacter ownerCharacter)
            : base(ownerCharacter)
        {
            InitParticles();
            counter = 0;                      
        }
        #endregion

        public void Dispose()
        {
        }

        protected void InitParticles()
        {
            // The one bullet pool for this weapon is created here and every LaunchBullet call
            // reuses it.
            bullets = new Bullets(owner, 10, "", 1f, true, 3);
        }

        public override bool CanAttack(ButtonPress press)
        {
            // While crouching, holding Left or Right blocks the attack; in every other case
            // attacking is allowed.
            if (owner.States.Contains(CharacterStates.Crouching))
            {
                if (owner.Controls["Left", true] ||
                    owner.Controls["Right", true]) return false;
            }

            return true;
        }

        protected void SetFlameDirection()
        {
            bool bFaceRight = owner.FaceRight;
            bool bDown = attackState == 3;
            if (bDown) bFaceRight = owner.FaceRight;
        }

        #region Overridden
        protected override void StartAttack(ButtonPress press)
        {
            // Get our Character
            InvasionTrooper trooper = (InvasionTrooper)owner;
            
            // isAttacking is false only on the first call of a press; Update clears it again when
            // Fire is released or the trooper burns out.
            if (!isAttacking) //1st Frame of attack hasn't passed through yet
            {
                counter = 0;

                // By default, don't play animation
                int iAnim = -1;

                // Set animation depending on current animation state
                if (trooper.IsAnim(InvasionTrooper.anim_Stand)) iAnim = InvasionTrooper.anim_Shoot;
                // Each test that matches overwrites iAnim, so the last matching test decides; -1
                // leaves the current animation as it is.
                if (trooper.IsAnim(InvasionTrooper.anim_Run)) iAnim = InvasionTrooper.anim_RunShoot;
                if (trooper.IsAnim(InvasionTrooper.anim_Jump)) iAnim = InvasionTrooper.anim_Jump;
                if (trooper.IsAnim(InvasionTrooper.anim_Crawl) && !trooper.AimUp) iAnim = InvasionTrooper.anim_DuckShoot;
                if (trooper.IsAnim(InvasionTrooper.anim_ShootUpTrans))
                    iAnim = InvasionTrooper.anim_ShootStraightUp;


                float fRecoil = 2f;
                Vector2 vBulletOffset = new Vector2(12f, -20f);
                if (trooper.IsAnim(InvasionTrooper.anim_RunShootUp))
                    vBulletOffset.X += 16f;

                // ***Enforce R->L rule***
                if(!trooper.FaceRight)
                    vBulletOffset.X *= (-1);

                Vector3 vImpulse = new Vector3(owner.FaceRight ? fRecoil : -fRecoil, -3f, 0);
                if (press == ButtonPress.InAir)
                {
                    vImpulse.X *= 2.5f;
                    vImpulse.Y = 0;
                    vBulletOffset.Y += 8;
                }

                isAttacking = true;
                

                // The bullet is launched even while the jet pack is active; only the animation
                // change is skipped.
                if ( iAnim != -1 && !owner.JetPackActivated)
                    trooper.SetAnimation(iAnim);
                LaunchBullet();
                
            }
            else
            {
                // Reset Anim if they've started shooting when loading their weapon
                if (owner.JetPackActivated) return;
                if (owner.IsAnim(InvasionTrooper.anim_ShootStraightUp) && trooper.AimUp)             // On the way UP
                    owner.SetAnimation(InvasionTrooper.anim_StandShootUp);

                // Because && binds tighter than ||, the crawl animation always switches to
                // DuckShoot, while DuckShootUp switches only when the trooper is not aiming up.
                if (trooper.IsAnim(InvasionTrooper.anim_Crawl) ||
                    trooper.IsAnim(InvasionTrooper.anim_DuckShootUp) && !trooper.AimUp)           // On the way DOWN
                    owner.SetAnimation(InvasionTrooper.anim_DuckShoot);
                // An empty States set with no straight-up aim means a plain standing stance, so
                // the shooting animation is restored during continuous fire.
                if( owner.States.Count == 0 &&
                    !owner.IsAnim(InvasionTrooper.anim_Shoot) &&
                    !trooper.AimStraightUp)
                    // Continuous firing
                    owner.SetAnimation(InvasionTrooper.anim_Shoot);    
            }    
        }

        protected void LaunchBullet()
        {
            InvasionTrooper trooper = (InvasionTrooper)owner;
            // Example: facing right, standing and aiming level gives CentrePos + (8, -12) with
            // velocity (4, 0). Crouching adds 8 to Y and being airborne adds 6.
            Vector2 vBulletPos = owner.CentrePos;
            float fBulletOffsetX = 8;
            // Straight-up aim removes the horizontal offset and raises the muzzle 16, so together
            // with the -12 below the bullet starts 28 above the centre (36 if AimUp is also set).
            if (trooper.AimStraightUp) { fBulletOffsetX = 0; vBulletPos.Y -= 16; }
            else if (trooper.States.Contains(CharacterStates.OnWall)) fBulletOffsetX = 12;

            // Lower when crouching
            if (trooper.States.Contains(CharacterStates.Crouching)) vBulletPos.Y += 8;
            vBulletPos.X += owner.FaceRight ? fBulletOffsetX : -fBulletOffsetX;
            // Y Factor
            vBulletPos.Y -= 12;
            if (trooper.AimUp) vBulletPos.Y -= 8;
            if (trooper.isAirborne) vBulletPos.Y += 6;

            float fInitSpeed = 4f;
            Vector2 vInitVelocity = new Vector2(owner.FaceRight ? fInitSpeed : -fInitSpeed, 0);
            if (trooper.AimUp)
            {
                if (trooper.States.Contains(CharacterStates.OnWall)) vInitVelocity.X *= 1.5f;
                // Halves both components to make a diagonal shot; for example, on a wall the X
                // speed becomes 4 × 1.5 = 6, so the velocity is (3, -2) when facing right.
                vInitVelocity = new Vector2(vInitVelocity.X / 2, -Math.Abs(fInitSpeed) / 2);
            }
            // Straight-up aim replaces any earlier velocity with (0, -4).
            if (trooper.AimStraightUp)
                vInitVelocity = new Vector2(0, -Math.Abs(fInitSpeed));
            
            bullets.Launch(vBulletPos, vInitVelocity);
        }
        public override void Update()
        {
            // Update particles
            bullets.Update();
            
            // Return unless we are attacking
            if (!isAttacking) return;

            // The timer resets to 0 instead of subtracting fireSpeed, so any time past the
            // threshold is dropped at each shot.
            counter += timeDelta;

            //If we've hit our Cooldown time
            if (counter >  fireSpeed)
            {
                counter = 0;
               
                LaunchBullet();
            }

            // If fire button released, discontinue firing mode
            if (!owner.Controls["Fire", true] ||
                ((InvasionTrooper)owner).IsBurnedOut)
                isAttacking = false;

            // Add on top of base class updating
            base.Update();
        }

        /// <summary>
        /// Advances the bullet pool without firing or touching the attack state.
        /// </summary>
        public override void UpdateInactive()
        {
            bullets.Update();
        }
        #endregion

        protected void CheckFlame()
        {

        }
    }
}
