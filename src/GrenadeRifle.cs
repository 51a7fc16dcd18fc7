/*
 * A trooper weapon that fires a cluster grenade with a short burst of launch flame. StartAttack
 * picks a firing animation from the trooper's current one and, when no grenade from the cluster is
 * still active, calls LaunchBullet. LaunchBullet derives the muzzle offset and launch velocity
 * from aim and stance. Update moves the grenades every frame, gives off flame particles at the
 * muzzle for a short time after a launch, and ends the attack when Fire is released or the trooper
 * is burned out. UpdateInactive keeps grenades already in flight moving.
 */
using System;
using Microsoft.Xna.Framework;

using Wimbledon;

namespace Invasion
{
    public class GrenadeRifle : Weapon
    {
        /// <summary>
        /// Returns 1 when attackState is 0 and the owner is airborne; returns 4 in every other
        /// case.
        /// </summary>
        public override int FinalAttackState
        {
            get
            {
                if (attackState == 0 && owner.isAirborne == true)
                    return 1;
                else
                    return 4;
            }
        }

        /// <summary>
        /// How long, in timeDelta units counted by counter, flame particles keep coming after a
        /// launch.
        /// </summary>
        protected const float fireSpeed             = 10f;

        protected float counter;
        protected FireballParticleSystem fireTrailSystem;

        protected Vector2 flameDev;

        protected int fireMode;
        protected ClusterGrenade grenade;

        /// <summary>
        /// Saved by LaunchBullet so that Update can place the flame particles at the same point the
        /// grenade left from.
        /// </summary>
        protected Vector2 firingOffset;

        protected bool bAddLaunchFlames;

        public GrenadeRifle(BipedalCharacter ownerCharacter)
            : base(ownerCharacter)
        {
            // Creates the grenade pool and flame system before any attack can use them.
            InitParticles();
            counter = 0;
            continuousBurn = false;
        }

        public void Dispose()
        {
            grenade.Dispose();
            grenade = null;
        }

        protected void InitParticles()
        {
            grenade = new ClusterGrenade(OwnerCharacter);

            // The existing particle system is reused, and the Contains check keeps the layer from
            // being added to the scene twice.
            if (fireTrailSystem == null)
            {
                fireTrailSystem = new FireballParticleSystem(
                    owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Fireball_Fire", "");
                fireTrailSystem.AutoAdding = false;
            }

            if (!owner.SceneManager.Layers.Contains(fireTrailSystem))
                owner.SceneManager.AddLayer(fireTrailSystem);
        }
        
        /// <summary>
        /// Firing is refused only while crouching and holding Left or Right; in every other case it
        /// is allowed.
        /// </summary>
        public override bool CanAttack(ButtonPress press)
        {
            if (owner.States.Contains((int)InvasionState.Crouching))
            {
                if (owner.Controls["Left"] || owner.Controls["Right"])
                    return false;
            }

            return true;
        }

        protected void SetFlameDirection()
        {
        }

        protected override void StartAttack(ButtonPress press)
        {
            // The cast requires the owner to be an InvasionTrooper; any other owner type throws
            // InvalidCastException here.
            InvasionTrooper trooper = (InvasionTrooper)owner; // store as InvasionTrooper

            if (!isAttacking)
            {
                counter = 0;

                int animation = -1;

                // These checks run in order and a later match replaces an earlier one; for
                // example, CrouchShot maps to DiagDownShot.
                if (trooper.IsAnim((int)AnimState.Idle))
                    animation = (int)AnimState.DiagUpShot;

                if (trooper.IsAnim((int)AnimState.Jump))
                    animation = (int)AnimState.JumpShot;

                if (trooper.IsAnim((int)AnimState.CrouchFire))
                    animation = (int)AnimState.CrouchFire;   

                if (trooper.IsAnim((int)AnimState.CrouchMove) &&
                    !trooper.AimUp)
                        animation = (int)AnimState.Downshot;   

                if (trooper.IsAnim((int)AnimState.CrouchShot))
                    animation = (int)AnimState.DiagDownShot;   

                float shotPower = 2;
                Vector2 shotDev = new Vector2(12, -20);

                if (trooper.IsAnim((int)AnimState.Run))
                    shotDev.X += 16;  
                
                if (!trooper.FaceRight)
                    shotDev.X *= -1;

                Vector3 flameDev = new Vector3((owner.FaceRight ? shotPower : -shotPower), -3, 0);

                if (press == ButtonPress.DownHeld)
                {
                    flameDev.X *= 2.5f;
                    flameDev.Y = 0;
                    shotDev.Y += 8;
                }

                isAttacking = true;

                // A value of -1 means no animation matched. While the jetpack is on, the current
                // animation is kept.
                if (animation != -1 && !owner.JetPackActivated)
                    trooper.SetAnimation(animation);

                // A new cluster is launched only once every grenade from the last one is inactive,
                // so holding Fire cannot relaunch mid-flight.
                if (!grenade.AreGrenadesActive())
                {
                    counter = 0;
                    LaunchBullet();
                }
            }
            else
            {
                // While the attack continues, the firing animation is changed to follow aim
                // changes, unless the jetpack is on.
                if (owner.JetPackActivated)
                    return;

                if (owner.IsAnim((int)AnimState.DiagDownShot) && trooper.AimUp)
                    owner.SetAnimation((int)AnimState.UpShot);

                // Because && binds tighter than ||, CrouchMove alone is enough here, and the AimUp
                // condition applies only to CrouchProne.
                if (trooper.IsAnim((int)AnimState.CrouchMove) ||
                    trooper.IsAnim((int)AnimState.CrouchProne) &&
                    !trooper.AimUp)
                    owner.SetAnimation((int)AnimState.Downshot);

                if (owner.States.Count == 0 && 
                    !owner.IsAnim((int)AnimState.DiagUpShot) &&
                    !trooper.AimStraightUp)
                    owner.SetAnimation((int)AnimState.DiagUpShot);
            }
        }

        /// <summary>
        /// Builds the muzzle offset and launch vector. Facing right and standing, the offset is (8,
        /// -12) and the vector is (4, 0) * 1.47 = (5.88, 0). Aiming up while Unstable, X becomes 6,
        /// the vector becomes (3, -2), and after scaling it is (4.41, -2.94). Aiming straight up,
        /// the offset X is 0 and the vector is (0, -5.88).
        /// </summary>
        protected void LaunchBullet()
        {
            InvasionTrooper trooper = (InvasionTrooper)owner;
            Vector2 center = owner.CentrePos;
            firingOffset = Vector2.Zero;

            float xMod = 8;

            if (trooper.AimStraightUp)
            {
                xMod = 0;
                firingOffset.Y -= 16;
            }

            if(trooper.States.Contains((int)InvasionState.Crouching))
                firingOffset.Y += 8;

            // Unstable sets xMod to 12 even after aiming straight up has set it to 0.
            if (trooper.States.Contains((int)InvasionState.Unstable))
                xMod = 12;

            firingOffset.X += (owner.FaceRight ? xMod : -xMod);
            firingOffset.Y -= 12;

            if (trooper.AimUp)
                firingOffset.Y -= 8;

            if (trooper.isAirborne)
                firingOffset.Y += 6;
            //launch initial grenade
            float grenadeModifier = 4;
            Vector2 grenadeModifierHorizontal = new Vector2(grenadeModifier * (owner.FaceRight ? 1 : -1), 0);

            if (trooper.AimUp)
            {
                if (trooper.States.Contains((int)InvasionState.Unstable))
                {      //if jumping
                    grenadeModifierHorizontal.X *= 1.5f;
                }

                // Aiming up halves the horizontal push and adds an upward push of half the
                // modifier.
                grenadeModifierHorizontal = new Vector2(grenadeModifierHorizontal.X / 2, -Math.Abs(grenadeModifier) / 2);
            }

            if (trooper.AimStraightUp)
            {       //if aiming straight up, just give it a decent nudge straight up
                // Aiming straight up replaces whatever the AimUp branch produced.
                grenadeModifierHorizontal = new Vector2(0, -Math.Abs(grenadeModifier));
            }
            grenadeModifierHorizontal *= 1.47f;

            grenade.Launch(center + firingOffset, grenadeModifierHorizontal);

            // Starts the flame burst that Update keeps up until counter reaches fireSpeed.
            bAddLaunchFlames = true;
        }

        public override void Update()
        {
            // Grenades are updated before the isAttacking check, so they keep flying after the
            // attack ends.
            grenade.Update(timeDelta);
            
            if (!isAttacking)
                return;

            counter += timeDelta;

            if (bAddLaunchFlames)
            {
                // One particle is added on each Update until counter reaches fireSpeed. After that
                // the burst stops until the next launch.
                if (counter < fireSpeed)
                {
                    Vector3 flameLaunch = Vector3.Zero;

                    flameLaunch.X = owner.CentrePos.X + firingOffset.X;
                    flameLaunch.Y = owner.CentrePos.Y + firingOffset.Y;

                    Vector3 flameDirection;

                    // The flame points opposite to the way the owner faces.
                    if (owner.FaceRight)
                        flameDirection = new Vector3(-1, 0, 0);
                    else
                        flameDirection = new Vector3(1, 0, 0);

                    fireTrailSystem.AddParticle(flameLaunch, flameDirection);
                    
                }
                else
                {
                    bAddLaunchFlames = false;
                }
            }

            // The attack stops as soon as Fire is released or the trooper is burned out; the next
            // StartAttack resets counter.
            if (!owner.Controls["Fire"] || ((InvasionTrooper)owner).IsBurnedOut == true)
                isAttacking = false;

            base.Update();
        }

        public override void UpdateInactive()
        {
            grenade.Update(timeDelta);
        }

        protected void CheckFlame()
        {
        }
    }
}
