/*
 * Fires bursts of homing rockets from a fixed pool of twelve. StartAttack picks a shooting
 * animation and calls LaunchRocket only when no attack is in progress. LaunchRocket works out the
 * launch point and velocity from the aim, refreshes the target list with FindTargets and launches
 * idle rockets, giving each the next target from NextTarget. Update and UpdateInactive both
 * advance every rocket, so rockets in flight keep moving whether or not the weapon is attacking.
 * The three trail particle systems are static and shared by every instance; InitParticles creates
 * them once and FreeStatics disposes them.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Invasion
{
    public class RocketRifle : Weapon
    {
        protected const float fireSpeed = 10f;
        /// <summary>
        /// Size of the rocket pool; a launch can only use rockets that are not already active.
        /// </summary>
        protected const int maxRocketsActive = 12;
        protected const int numBurstRockets = 3;
        protected const float rocketSpeed = 1.65f;
        protected float counter;
        protected Rocket[] rockets;
        protected Vector2 flameDev;
        protected static FireballParticleSystem fireTrailSystem;
        protected static ProjectileTrailParticleSystem smokeTrailSystem;
        protected static FireTrailParticleSystem rocketTrailSystem;
        protected List<HomingTarget> targetList;

        /// <summary>
        /// Gives 1 only for attack state 0 while airborne; any other attack state, or being on the
        /// ground, gives 4.
        /// </summary>
        public override int FinalAttackState
        {
            get
            {
                if (attackState != 0 || !owner.isAirborne)
                {
                    return 4;
                }
                return 1;
            }
        }

        /// <summary>
        /// A value of 0 fires one rocket per launch and 1 fires up to numBurstRockets; any other
        /// value fills every idle rocket, since LaunchRocket only breaks for 0 and 1.
        /// </summary>
        protected int fireMode = 1;
        
        public RocketRifle(BipedalCharacter ownerCharacter)
            : base(ownerCharacter)
        {
            // The particle systems must exist before the rockets are built, because each rocket
            // receives them by reference.
            InitParticles();

            counter = 0f;
            rockets = new Rocket[maxRocketsActive];
            for (int i = 0; i < maxRocketsActive; i++)
            {
                HomingRocket newRocket = new HomingRocket(ref fireTrailSystem, ref smokeTrailSystem,ref rocketTrailSystem,owner);
                newRocket.HomingActivateDelayTime = 15.151515f;
                newRocket.IsFromTubeLauncher = false;

                rockets[i] = newRocket;
            }

            targetList = new List<HomingTarget>();

            continuousBurn = false;
        }

        public void Dispose()
        {
        }
        /// <summary>
        /// Disposes the shared systems and sets them to null, so the next InitParticles call
        /// rebuilds them.
        /// </summary>
        public static void FreeStatics()
        {
            if (fireTrailSystem != null)
            {
                fireTrailSystem.Dispose();
                fireTrailSystem = null;
            }
            if (smokeTrailSystem != null)
            {
                smokeTrailSystem.Dispose();
                smokeTrailSystem = null;
            }
            if (rocketTrailSystem != null)
            {
                rocketTrailSystem.Dispose();
                rocketTrailSystem = null;
            }
        }

        protected void InitParticles()
        {
            if (fireTrailSystem == null)
            {
                fireTrailSystem = new FireballParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2,
                    "Fireball_Fire", "");
                fireTrailSystem.AutoAdding = false;
            }
            // A system that already exists is still added to the layers of any scene manager that
            // lacks it, so a rifle made for such a scene registers it there.
            if (!owner.SceneManager.Layers.Contains(fireTrailSystem))
            {
                owner.SceneManager.AddLayer(fireTrailSystem);
            }

            if (smokeTrailSystem == null)
            {
                smokeTrailSystem = new ProjectileTrailParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 3,
                    "Rocket_Smoke");
                smokeTrailSystem.AutoAdding = false;
            }
            if (!owner.SceneManager.Layers.Contains(smokeTrailSystem))
            {
                owner.SceneManager.AddLayer(smokeTrailSystem);
            }

            if (rocketTrailSystem == null)
            {
                rocketTrailSystem = new FireTrailParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Rocket_Fire");
                rocketTrailSystem.AutoAdding = false;
            }
            if (!owner.SceneManager.Layers.Contains(rocketTrailSystem))
            {
                owner.SceneManager.AddLayer(rocketTrailSystem);
            }
        }

        public override bool CanAttack(ButtonPress press)
        {
            // While the owner crouches, holding Left or Right blocks firing.
            if (owner.States.Contains(CharacterStates.Crouching))
            {
                if (owner.Controls["Left"] || owner.Controls["Right"])
                {
                    return false;
                }
            }
            return true;
        }

        protected void SetFlameDirection()
        {
            bool flameRight = owner.FaceRight;
            bool isWalkAttack = attackState == 3;

            if (isWalkAttack)
            {
                flameRight = !owner.FaceRight;
            }
        }

        protected override void StartAttack(ButtonPress press)
        {
            InvasionTrooper trooper = (InvasionTrooper)owner;

            // Update clears isAttacking when Fire is released or the trooper is burned out, so
            // holding Fire yields a single launch.
            if (!isAttacking)
            {
                counter = 0f;
                int anim = -1;
                // These checks are not chained, so a later match wins; if none matches, anim stays
                // -1 and the current animation is kept.
                if (trooper.IsAnim(InvasionTrooper.anim_Stand))
                {
                    anim = InvasionTrooper.anim_Shoot;
                }
                if (trooper.IsAnim(InvasionTrooper.anim_Run))
                {
                    anim = InvasionTrooper.anim_RunShoot;
                }
                if (trooper.IsAnim(InvasionTrooper.anim_Jump))
                {
                    anim = InvasionTrooper.anim_JumpShoot;
                }
                if (trooper.IsAnim(InvasionTrooper.anim_Crawl) && !trooper.AimUp)
                {
                    anim = InvasionTrooper.anim_DuckShoot;
                }
                if (trooper.IsAnim(InvasionTrooper.anim_ShootUpTrans))
                {
                    anim = InvasionTrooper.anim_ShootStraightUp;
                }
                float spawnSideOffset = 2f;
                Vector2 spawnOffset = new Vector2(12f, -20f);
                if (trooper.IsAnim(InvasionTrooper.anim_RunShootUp))
                {
                    spawnOffset.X += 16f;
                }
                if (!trooper.FaceRight)
                {
                    spawnOffset.X *= -1f;
                }

                Vector3 bulletDir = new Vector3(owner.FaceRight ? spawnSideOffset : -spawnSideOffset, -3f, 0f);

                if (press == ButtonPress.Down)
                {
                    bulletDir.X *= 2.5f;
                    bulletDir.Y = 0f;
                    spawnOffset.Y += 8f;
                }

                isAttacking = true;
                if (anim != -1)
                {
                    trooper.SetAnimation(anim);
                }

                LaunchRocket();
            }
            else
            {
                // While Fire stays held, the shooting animation is kept in line with the current
                // aim and crouch.
                if (owner.IsAnim(InvasionTrooper.anim_ShootStraightUp) && trooper.AimUp)
                {
                    owner.SetAnimation(InvasionTrooper.anim_StandShootUp);
                }
                if (trooper.IsAnim(InvasionTrooper.anim_Crawl) || (trooper.IsAnim(InvasionTrooper.anim_DuckShootUp) && !trooper.AimUp))
                {
                    owner.SetAnimation(InvasionTrooper.anim_DuckShoot);
                }
                if (owner.States.Count == 0 && !owner.IsAnim(InvasionTrooper.anim_Shoot) && !trooper.AimStraightUp)
                {
                    owner.SetAnimation(InvasionTrooper.anim_Shoot);
                }
            }
        }

        protected void LaunchRocket()
        {
            InvasionTrooper trooper = (InvasionTrooper)owner;
            // Example, facing right and standing with neither aim flag set: the rocket starts at
            // CentrePos + (8, -12) with velocity (4, 0). AimStraightUp alone gives CentrePos + (0,
            // -28) and velocity (0, -4), and crouching lowers the start by 8.
            Vector2 rocketLaunchPos = owner.CentrePos;
            float rocketLauncherOffX = 8f;

            if (trooper.AimStraightUp)
            {
                rocketLauncherOffX = 0f;
                rocketLaunchPos.Y -= 16f;
            }
            if (trooper.States.Contains(CharacterStates.Crouching))
            {
                rocketLaunchPos.Y += 8f;
            }

            rocketLaunchPos.X += owner.FaceRight ? rocketLauncherOffX : -rocketLauncherOffX;
            rocketLaunchPos.Y -= 12f;
            
            if (trooper.AimUp)
            {
                rocketLaunchPos.Y -= 8f;
            }
            float deviation = 4f;
            Vector2 rocketVel = new Vector2(owner.FaceRight ? deviation : -deviation, 0f);
            // Aiming up halves the horizontal speed and adds an upward -2, so facing right gives
            // (2, -2), or (3, -2) when States contains 2; AimStraightUp below replaces this.
            if (trooper.AimUp)
            {
                if (trooper.States.Contains(2))
                {
                    rocketVel.X = rocketVel.X * 1.5f;
                }

                rocketVel = new Vector2(rocketVel.X / 2f, -Math.Abs(deviation) / 2f);
            }
            if (trooper.AimStraightUp)
            {
                rocketVel = new Vector2(0f, -Math.Abs(deviation));
            }

            // FindTargets refills targetList, so only characters in range at this launch are
            // handed out by NextTarget.
            FindTargets();
            int rocketsFired = 0;
            // Scans the pool for idle rockets; with fewer idle rockets than the burst size, fewer
            // are fired.
            for (int i = 0; i < maxRocketsActive; i++)
            {
                if (!rockets[i].IsActive)
                {
                    BipedalCharacter target = NextTarget();

                    Vector3 rocketPos = Vector3.Zero;
                    rocketPos.X = rocketLaunchPos.X;
                    rocketPos.Y = rocketLaunchPos.Y;

                    Vector2 newVel = rocketVel;

                    Vector3 newVelV3 = Vector3.Zero;
                    // In each burst the first rocket flies along rocketVel, and the second and
                    // third are rotated by 15 and -15 around the origin, giving a three-way
                    // spread.
                    if (rocketsFired % numBurstRockets == 1)
                    {
                        newVel = MathFunctions.RotateFromOrigin(rocketVel, Vector2.Zero, 15f);
                    }
                    else if (rocketsFired % numBurstRockets == 2)
                    {
                        newVel = MathFunctions.RotateFromOrigin(rocketVel, Vector2.Zero, -15f);
                    }
                    newVelV3.X = newVel.X;
                    newVelV3.Y = newVel.Y;
                    
                    rockets[i].Launch(rocketPos, newVelV3, target, rocketSpeed);
                    rocketsFired++;

                    // Every rocket launched takes 15 from the trooper's fuel, so a full burst
                    // costs 45.
                    float fuel = trooper.Fuel;
                    fuel -= 15f;
                    trooper.Fuel = fuel;
					if (fireMode == 0)
					{
						break;
					}
					else if (fireMode == 1 && rocketsFired >= numBurstRockets)
					{
						break;
					}
				}
			}
		}

        public override void Update()
        {
            // Rockets advance before the early return, so they keep flying when no attack is in
            // progress.
            UpdateRockets();

            if (!isAttacking)
            {
                return;
            }
            
            // counter restarts at 0 with each new attack and grows by timeDelta while the attack
            // lasts.
            counter += timeDelta;

            if (!owner.Controls["Fire"] || ((InvasionTrooper)owner).IsBurnedOut)
            {
                isAttacking = false;    
            }
            
            base.Update();
        }
        public override void UpdateInactive()
        {
            UpdateRockets();
        }
        protected void UpdateRockets()
        {
            Map currentMap = owner.ObjectLayer.CurrentMap;
            // Rockets explode once they pass the map bounds widened by half the camera perspective
            // on every side.
            Vector2 outerMapMaxPoint = currentMap.MaxPoint + owner.ObjectLayer.LayerCamera.Perspective / 2f;
            Vector2 outerMapMinPoint = currentMap.MinPoint - owner.ObjectLayer.LayerCamera.Perspective / 2f;
            HomingRocket r = null;
            for (int i = 0; i < maxRocketsActive; i++)
            {
                r = (HomingRocket)rockets[i];
                if (r.IsActive)
                {
                    if (r.Pos.X > outerMapMaxPoint.X || r.Pos.Y > outerMapMaxPoint.Y || 
                        r.Pos.X < outerMapMinPoint.X || r.Pos.Y < outerMapMinPoint.Y)
                    {
                        r.Explode();
                    }
                    // A rocket whose target died before the rocket exploded is given the next
                    // target from the list built at the last launch.
                    if (r.target != null)
                    {
                        if (r.target.IsDead && !r.HasExploded)
                        {
                            r.target = NextTarget();
                        }
                    }
                }
                // Every rocket in the pool is updated, whether active or not.
                rockets[i].Update();
            }
        }
        protected void CheckFlame()
        {

        }
        /// <summary>
        /// Targets are handed out farthest first and removed as used, but the last one is never
        /// removed, so extra rockets all share it; an empty list gives null. Example: distances 300
        /// and 120 yield 300, then 120, then 120 again.
        /// </summary>
        protected BipedalCharacter NextTarget()
        {
            if (targetList.Count == 0)
            {
                return null;
            }
            else if (targetList.Count == 1)
            {
                return targetList[0].character;
            }
            else
            {
                BipedalCharacter toReturn = targetList[0].character;
                targetList.RemoveAt(0);
                return toReturn;
            }
        }
        protected void FindTargets()
        {
            InvasionTrooper trooper = (InvasionTrooper)owner;

            Vector2 posVec = Vector2.Zero;
            float distance = 0f;
            targetList.Clear();
            foreach (BipedalCharacter t in owner.ObjectLayer.Characters)
            {
                // Heroes and inactive characters are skipped, and only characters within the
                // camera's PersWidth of the owner's centre count.
                if (!(t is Hero) && t.IsActive)
                {
                    posVec = t.CentrePos - OwnerCharacter.CentrePos;
                    distance = posVec.Length();
                    if (distance <= owner.ObjectLayer.LayerCamera.PersWidth)
                    {
                        HomingTarget target;
                        target.character = t;
                        target.distance = distance;
                        // Aiming straight up accepts targets on either side; otherwise only those
                        // strictly on the facing side qualify, so a character at the same X is
                        // left out.
                        if (trooper.AimStraightUp)
                        {
                            targetList.Add(target);
                        }
                        else if (owner.FaceRight && posVec.X > 0f)
                        {
                            targetList.Add(target);
                        }
                        else if (!owner.FaceRight && posVec.X < 0f)
                        {
                            targetList.Add(target);
                        }
                    }
                }
            }
            // Sorts by descending distance (tgt2 compared to tgt1), which puts the farthest target
            // first for NextTarget.
            targetList.Sort(
                delegate(HomingTarget tgt1, HomingTarget tgt2)
                {
                    return tgt2.distance.CompareTo(tgt1.distance);
                }
            );
        }
        /// <summary>
        /// Pairs a candidate with its distance so sorting does not recompute it; FindTargets fills
        /// both fields before adding it.
        /// </summary>
        public struct HomingTarget
        {
            public BipedalCharacter character;
            public float distance;
        }
    }
}
