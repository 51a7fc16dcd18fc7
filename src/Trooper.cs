/*
 * Defines a hero character that shoots a plasma rifle and can be driven by a player or by AI. Its
 * constructor loads the sprite, which also sets up the collision masks and adjusts frame timing
 * and offsets. It then reads movement values from files, sets health to 1, and attaches the
 * weapon, plus a HUD only when a player drives it. Animation ids come in pairs: the even id faces
 * left and the next odd id faces right. The run, flip, stand and death code rely on this layout.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    public class Trooper : BasicHero
    {
        /// <summary>
        /// Each id is the left-facing animation; adding 1 gives the right-facing one, as SetRunAnim
        /// and LoadTile use.
        /// </summary>
        public const int anim_Stand = 0;
        public const int anim_StandShootUp = 28;
        public const int anim_Run = 4;
        public const int anim_RunShoot = 6;
        public const int anim_RunShootUp = 8;
        public const int anim_Jump = 10;
        public const int anim_JumpShoot = 12;
        public const int anim_JumpShootUp = 14;
        public const int anim_Fall = 16;
        public const int anim_FallShoot = 18;
        public const int anim_Flip = 20;
        public const int anim_WallJump = 22;
        public const int anim_Crawl = 32;
        public const int anim_Shoot = 26;
        public const int anim_DuckShootUp = 30;
        public const int anim_ShootDuck = 34;
        public const int anim_StandIncline = 36;
        public const int anim_StandInclineShootUp = 38;
        public const int anim_ShootIncline = 40;
        public const int anim_TakeDamage = 44;
        public const int anim_Die = 46;
        public const int anim_RideBike = 48;

        protected bool aimUp;
        public bool AimUp
        {
            get { return aimUp; }
            set { aimUp = value; }
        }
        protected override float iceResistance
        {
            get
            {
                return 10.0f;
            }
        }

        /// <summary>
        /// True only for the three firing animations checked below; CheckRun uses it so that moving
        /// does not cut a shot short.
        /// </summary>
        public bool IsAttackAnim
        {
            get
            {
                if (IsAnim(anim_StandShootUp))
                    return true;
                if (IsAnim(anim_Shoot))
                    return true;
                if (IsAnim(anim_JumpShoot))
                    return true;
                
                return false;
            }
        }

        protected override void CheckRun()
        {
            if (IsAttackAnim)
                return;

            base.CheckRun();
        }

        public Trooper(ObjectLayer objectLayer, int maximumHealth, PlayerDevice playerDevice, bool isArtificialIntelligence)
            : base(objectLayer, maximumHealth, playerDevice, isArtificialIntelligence)
        {
            LoadTile();
            this.SetVariables();
            // Runs after SetVariables, so health and maximum health end at 1 whatever the base
            // class or files set.
            this.health = this.maxHealth = 1.0f;
            blocking = new Block(this, 0);
            tile.Origin = new Vector3(44.0f, 44.0f, 0.0f);
            SetMaskCat();
            SetInnerAnims(anim_Stand, anim_Run, anim_Jump, anim_Fall, anim_Crawl, anim_WallJump, anim_Flip, anim_TakeDamage);

            weapon = new PlasmaRifle(this);
            // Only a player-driven hero gets a HUD; AI instances have none.
            if (!isAI)
            {
                hud = new HeroHud(this);
            }
        }

        public override bool TakeDamage(Wimbledon.IGiver giver, float damage, bool stun)
        {
            // The stun flag is always replaced with false, so this hero is never stunned by hits.
            return base.TakeDamage(giver, damage, false);
        }

        public override void KillSounds()
        {
 	        this.weapon.NewSceneCleanup();
        }

        public override void NewSceneCleanup()
        {
            this.weapon.NewSceneCleanup();
        }

        public override void SetVariables()
        {
            jumping.Inverse = true;
            // Running values are read into a temporary counter only to copy its target speed. The
            // base call comes last, after jumping and running are set.
            string dir = StringHelper.Home + "Variables\\Trooper\\";
            jumping.SetVariablesFromFile(dir + "jumping.txt");
            CounterVariable running = new CounterVariable();
            running.SetVariablesFromFile(dir + "running.txt");
            runningSpeed = running.TargetSpeed;
            base.SetVariables(); 
        }

        protected virtual void LoadTile()
        {
            string dir = StringHelper.Home + "Characters\\Hero\\";
            if (playerDevice == Wimbledon.PlayerDevice.IPhoneCam)
                dir += "hero.xml";
            else
                dir += "hero.xml";

            XElement root = WimbledonGlobal.GetRootNode(dir);

            // The tile must be imported before FixFrames, which indexes its animations directly.
            tile = new Tile(charLayer);
            tile.Import(root);

            CreateMasks();

            FixFrames();

            charLayer.AddTile(tile);
            AddEffects();

            this.LoadTrails(5, 4);

            if (!IsAI)
            {
                // Id 1 is the right-facing stand, so a player-driven hero starts facing right.
                tile.SetAnimation(1);
            }
        }

        protected void FixFrames()
        {
            // Index 47 is the right-facing death animation; its last frame gets a length of 1000.
            tile.Animations[47].LastFrame.AnimLength = 1000;
            float frameMult = 0.75f;
            
            // Indices 5, 7 and 9 are the right-facing run, run-shoot and run-shoot-up animations:
            // their frames are shortened to 75 percent and shifted 4 units left.
            tile.Animations[5].FrameLengthMultiplier(frameMult);
            tile.Animations[7].FrameLengthMultiplier(frameMult);
            tile.Animations[9].FrameLengthMultiplier(frameMult);

            Vector2 dev = new Vector2(-4.0f, 0.0f);
            tile.Animations[5].AddDeviation(dev);
            tile.Animations[7].AddDeviation(dev);
            tile.Animations[9].AddDeviation(dev);

            dev = new Vector2(-7.0f, 8.0f);
            // Right-facing jump (11) and fall (17) share one shift of 7 left and 8 down.
            tile.Animations[11].AddDeviation(dev);
            tile.Animations[17].AddDeviation(dev);

            // Right-facing wall jump: frames twice as long and the final frame dropped.
            FrameAnimation anim = tile.Animations[23];
            anim.FrameLengthMultiplier(2.0f);
            anim.Frames.Remove(anim.LastFrame);
            anim.AddDeviation(new Vector2(-4.0f, 0.0f));

            SetMirrorFrames(new Vector2(-6.0f, 0.0f), 0);
        }

        protected void CreateMasks()
        {
            standardMaskInfo = new RectMaskInfo(new Vector2(34.0f, 54.0f), new Vector2(12.0f, 34.0f));
            crawlMaskInfo = new RectMaskInfo(new Vector2(32.0f, 64.0f), new Vector2(12.0f, 24.0f));
            wallSlideMaskInfo = new RectMaskInfo(new Vector2(34.0f, 0.0f), new Vector2(12.0f, 24.0f));
            // The body mask starts with the standing shape; the crawl and wall-slide shapes are
            // stored for later swaps.
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
        }

        protected bool AimUpPressed()
        {
            // With relative shoulder buttons, the shoulder on the side the hero faces aims up;
            // otherwise only the right shoulder does.
            if (relativeShoulderButtons)
            {
                return (this.FaceRight && controls["RightShoulder", true]) || (!this.FaceRight && controls["LeftShoulder", true]); 
            }
            return controls["RightShoulder", true];
        }

        public override void AttachToVehicle(Vehicle vehicle)
        {
            this.AttachVehicle(vehicle, new Vector2(4.0f, -36.0f));
            
        }

        public override void Update()
        {
            base.Update();

            // Roll is built up only by HandleFlip, so any rotation left over once the flip ends is
            // cleared here.
            if (tile.Roll != 0 && !IsAnim(flipAnim))
                tile.Roll = 0.0f;
        }

        public override void HandleControls()
        {
            // Controls are ignored while riding a vehicle.
            if (AttachedToVehicle)
                return;

            base.HandleControls();
        }

        public override void CheckStand()
        {
            // Only acts when no state is active and the hero is neither hurt nor dead.
            if (states.Count == 0 && !takingDamage && !isDead)
            {
                states.Remove(wallSlide);
                // Go back to standing when not aiming and not already standing, or when aim is
                // released during the shoot-up pose. Exceptions: a shot whose weapon is still
                // attacking, the first two shoot frames, and an unfinished shoot-up.
                if ((!IsAnim(anim_Stand) && !aimUp) || (IsAnim(anim_StandShootUp) && !aimUp))
                {
                    if ((!IsAnim(anim_Shoot)) || (IsAnim(anim_Shoot) && !weapon.IsAttacking))
                    {
                        if (IsAnim(anim_Shoot) && tile.CurrentAnimation.CurFrame < 2)
                            return;
                        else if (IsAnim(anim_StandShootUp) && !tile.CurrentAnimation.Finished)
                        {
                        }
                        else
                            this.SetAnimation(anim_Stand);
                    }
                }
                // Holding aim switches to the shoot-up pose once, without restarting it each
                // frame.
                if ((!IsAnim(anim_StandShootUp)) && aimUp)
                {
                    this.SetAnimation(anim_StandShootUp);
                }
            }
        }

        protected override void HandleFlip()
        {
            base.HandleFlip();

            // The roll turns toward the facing side by 30 per unit of time delta, for example 15
            // when the delta is 0.5.
            float rotSpeed = 30.0f * timeDelta;
            tile.Roll += this.FaceRight ? rotSpeed : -rotSpeed;
        }

        protected override void SetRunAnim(bool runRight)
        {
            // An even current id means left-facing and an odd one right-facing.
            int curAnimMod = tile.CurAnim % 2;

            bool sameDirection = (curAnimMod == 0 && !runRight) || (curAnimMod == 1 && runRight);
            // Covers ids from the left run (4) to the right run-shoot-up (9).
            bool isRunningAnim = tile.CurAnim >= anim_Run && tile.CurAnim <= anim_RunShootUp + 1;

            // When running on in the same direction, run and run-shoot-up are kept instead of
            // being restarted.
            if (sameDirection)
            {
                if (isRunningAnim)
                {
                    if (IsAnim(anim_RunShootUp) || IsAnim(anim_Run))
                        return;
                }
            }

            // Any other case restarts the run in the wanted direction: id 5 for right, 4 for left.
            tile.SetAnimation(runRight ? anim_Run + 1 : anim_Run);
        }


        public override void Destroy()
        {
            base.Destroy();
            tile.Roll = 0.0f;
            this.SetAnimation(anim_Die);
            // Records when death happened in ticks, with falling and jumping cleared. Gravity is
            // turned back on so the body settles.
            deadTime = TimeHelper.GetTotalTicks;
            states.Remove(falling);
            states.Remove(State.Jump);
            controls.Enable = false;
            this.MaskIgnoreGravity = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            ((PlasmaRifle)weapon).Dispose();
        }

        public override void CompletelyKill()
        {
            // Does the same cleanup as Destroy but plays no death animation; instead it removes
            // the tile from its layer and deactivates the hero.
            this.states.Remove(falling);
            this.states.Remove(State.Jump);
            this.controls.Enable = false;
            this.MaskIgnoreGravity = false;
            this.ObjectLayer.TileLayer.RemoveTile(tile);
            isActive = false;
        }
    }
}
