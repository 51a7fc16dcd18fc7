/*
 * Sets up a playable hero. It imports its sprite tile from an XML file, adjusts frame timings and
 * offsets, builds its collision boxes, reads jump and run tuning from text files and equips a
 * flamethrower. Each Update first advances any flame charge, then runs the base hero logic, then
 * clears sprite roll once the flip animation is no longer playing. The standing, running, jumping
 * and falling checks are overridden to hold the hero still while the weapon attacks or a charge is
 * moving. The Flame methods start special moves: a slowing forward charge, a flip jump at half
 * jump speed, an uppercut jump and a drop animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Linq;
using Wimbledon;

namespace Invasion
{
    public class Coat : BasicHero
    {
        /// <summary>
        /// Animation constants are even; FixFrames also edits index + 1, which FlameFlip selects as
        /// the right-facing variant of the flip.
        /// </summary>
        public const int anim_Stand = 0,
			anim_StandShootUp = 22,
            anim_Run = 2,
            anim_Duck = 4,
            anim_Jump = 8,
            anim_Fall = 10,
            anim_LongFall = 12,
            anim_WallJump = 14,
            anim_TakeDamage = 16,
            anim_Flip = 18,
            anim_Die = 20,
            anim_Charge = 22,
            anim_Uppercut = 24,
            anim_Drop = 26;

        public const int anim_Shoot = 0;

        protected bool aimUp;
        /// <summary>
        /// A charge starts at maxCharge and loses chargeAccel per unit of timeDelta; chargeSpeed
        /// holds the live value and is set in SetFlameCharge.
        /// </summary>
        protected float maxCharge, chargeSpeed, chargeAccel;

        protected override float iceResistance { get { return 10.0f; } }

        public Coat(ObjectLayer objectLayer, int maximumHealth, PlayerDevice playerDevice,
			bool isArtificialIntelligence) : base(objectLayer, maximumHealth, playerDevice, isArtificialIntelligence)
        {
			maxCharge = 3.0f;
			chargeAccel = (3.0f / 20.0f);
			
			// LoadTile creates the tile, so it has to run before the origin, mask category and
			// inner animations are set on it.
			LoadTile();
            SetVariables();

			tile.Origin = new Vector3(42, 62, 0);

			SetMaskCat();

			SetInnerAnims(anim_Stand, anim_Run, anim_Jump, anim_Fall, anim_Duck, anim_WallJump, anim_Flip, anim_TakeDamage);

			blocking = new Block(this, 0);

			if (!isAI) {
				hud = new HeroHud(this);
			}

			weapon = new Flamethrower(this);
        }

        public override void KillSounds()
        {
			weapon.NewSceneCleanup();
        }

        public override void NewSceneCleanup()
        {
            if (weapon != null) {
                weapon.NewSceneCleanup();
            }
        }

        public override void SetVariables()
        {
			// Tuning is read from the Trooper variable folder; of the run file only TargetSpeed is
			// kept, as runningSpeed, and the base settings run afterwards.
			jumping.Inverse = true;

			String variableDir = StringHelper.Home + "Variables\\Trooper\\";
			jumping.SetVariablesFromFile(variableDir + "jumping.txt");

			CounterVariable running = new CounterVariable();
			running.SetVariablesFromFile(variableDir + "running.txt");
			runningSpeed = running.TargetSpeed;

			base.SetVariables();
        }

		protected virtual void LoadTile()
		{
			String tileDir = StringHelper.Home + "Characters\\Hero\\";
			tileDir += "coat.xml";
			XElement root = WimbledonGlobal.GetRootNode(tileDir);
			tile = new Tile(charLayer);
			tile.Import(root);
			CreateMasks();
			FixFrames();
			charLayer.AddTile(tile);

			AddEffects();
		}

		protected void FixFrames()
		{
			// Fix the length on the die animation
			tile.Animations[anim_Die + 1].LastFrame.AnimLength = 1000;

			// Make the run animation go a bit faster
			float lengthMod = 0.75f;
			tile.Animations[anim_Run + 1].FrameLengthMultiplier(lengthMod);

			tile.Animations[anim_Flip + 1].FrameLengthMultiplier(1000);
			tile.Animations[anim_Flip + 1].AddDeviation(new Vector2(0, 0));

			// Jump and fall frames are shifted by (0, 4) and wall-jump frames by (0, -32), on the
			// + 1 variants only.
			tile.Animations[anim_Jump + 1].AddDeviation(new Vector2(0, 4));

			tile.Animations[anim_Fall + 1].AddDeviation(new Vector2(0, 4));

			tile.Animations[anim_WallJump + 1].AddDeviation(new Vector2(0, -32));

			SetMirrorFrames(new Vector2(-6, 0), anim_Stand);
		}

		protected void CreateMasks()
		{
			standardMaskInfo = new RectMaskInfo(new Vector2(34, 46), new Vector2(12, 42));
			crawlMaskInfo = new RectMaskInfo(new Vector2(32, 64), new Vector2(12, 24));
			wallSlideMaskInfo = new RectMaskInfo(new Vector2(34, 0), new Vector2(12, 36));

			bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
		}

		protected bool AimUpPressed()
		{
			// With relative shoulder buttons the shoulder on the facing side counts, e.g.
			// LeftShoulder when facing left; otherwise only RightShoulder does.
			if (relativeShoulderButtons) {
				return ((FaceRight && controls["RightShoulder", true]) || (!FaceRight && controls["LeftShoulder", true]));
			}

			return controls["RightShoulder", true];
		}

		public override void AttachToVehicle(Vehicle vehicle)
		{
			AttachVehicle(vehicle, new Vector2(4, -36));
		}

		public override void Update()
		{
            FlameCharge();

			base.Update();

			if (tile.Roll != 0 && !IsAnim(flipAnim)) {
				tile.Roll = 0;
			}
		}

		public override void HandleControls()
		{
			if (AttachedToVehicle) {
				return;
			}

			base.HandleControls();
		}

		public override void CheckStand()
		{
			// Standing logic runs only with no active states, no damage or death, and the weapon
			// short of its final attack state. Without aim up it returns to anim_Stand, unless it
			// is already standing while the weapon attacks or is still within the first two stand
			// frames; with aim up it switches to anim_StandShootUp.
			if (states.Count == 0 && (!takingDamage) && !isDead && this.weapon.AttackState != this.weapon.FinalAttackState) {
				states.Remove(CharacterState.Dashing);

				if (!IsAnim(anim_Stand) && !aimUp || IsAnim(anim_StandShootUp) && !aimUp) {
					if (!IsAnim(anim_Stand) || !weapon.IsAttacking) {
						if (IsAnim(anim_Stand) && tile.CurrentAnimation.CurFrame < 2) {
							return;
						}

						SetAnimation(anim_Stand);
						return;
					}
				}
				
				if (!IsAnim(anim_StandShootUp) && aimUp) {
					SetAnimation(anim_StandShootUp);
				}
			}
		}

        protected override void CheckRun()
        {
            // Run input is ignored while the weapon attacks or a charge is moving the hero.
            if (weapon.IsAttacking || states.Contains(CharacterState.Charging)) return;

            base.CheckRun();
        }

        protected override void HandleFlip()
        {
            base.HandleFlip();

            // Roll grows by 30 per unit of timeDelta toward the facing side, e.g. 30 per update at
            // timeDelta 1, until Update zeroes it after the flip.
            float roll = 30.0f * timeDelta;
            tile.Roll += FaceRight ? roll : -roll;
        }

		protected override void SetFall()
		{
			// While the weapon's AttackState is 4, the fall state is not entered.
			if (weapon.AttackState == 4) {
				return;
			}

			base.SetFall();
		}

        protected override bool CheckJumpInput()
        {
            if (weapon.IsAttacking || states.Contains(CharacterState.Charging)) return false;

			return base.CheckJumpInput();
        }

        public void FlameFlip()
        {
            tile.SetAnimation((FaceRight ? flipAnim + 1 : flipAnim));

            // The flip leaps sideways at flipSpeed; jumpSpeed is set after StartJump so half the
            // configured jump speed takes precedence.
            leapSpeed = FaceRight ? flipSpeed : -flipSpeed;
            StartJump();
            jumpSpeed = jumping.TargetSpeed * 0.50f;
        }

        public void FlameCharge()
        {
            if (!states.Contains(CharacterState.Charging)) return;

            // The hero moves before the speed drops, so at timeDelta 1 a charge covers 3.0 + 2.85
            // + 2.7 and so on. It ends when the speed falls below zero after about 21 updates, and
            // removing Charging lets running and jumping resume.
            PosX += (FaceRight ? chargeSpeed : -chargeSpeed) * timeDelta;
            chargeSpeed -= timeDelta * chargeAccel;
            if (chargeSpeed < 0f) states.Remove(CharacterState.Charging);
        }

        public void SetFlameCharge()
        {
			chargeSpeed = maxCharge;
            states.Add(CharacterState.Charging);
			this.SetAnimation(Coat.anim_Charge);
        }

        public void FlameUppercut()
        {
			this.SetAnimation(Coat.anim_Uppercut);
            leapSpeed = 0;
            StartJump();
        }

        public void FlameDrop()
        {
			this.SetAnimation(Coat.anim_Drop);
        }

		public override void Destroy()
		{
			base.Destroy();

			// Roll is cleared so the death animation starts upright; deadTime marks when death
			// began, and the hero drops clinging and sliding, loses input and falls under gravity
			// again.
			tile.Roll = 0;

			SetAnimation(Coat.anim_Die);
			deadTime = TimeHelper.GetTotalTicks;
			states.Remove(CharacterState.Clinging);
			states.Remove(CharacterState.Sliding);
			controls.Enable = false;
			this.MaskIgnoreGravity = false;
		}

		public override void CompletelyKill()
		{
			// Same cleanup as Destroy but without the death animation; the tile is then taken off
			// its layer and the hero is marked inactive.
			states.Remove(CharacterState.Clinging);
			states.Remove(CharacterState.Sliding);
			controls.Enable = false;
			this.MaskIgnoreGravity = false;
			this.ObjectLayer.TileLayer.RemoveTile(tile);
			isActive = false;
		}
    }
}
