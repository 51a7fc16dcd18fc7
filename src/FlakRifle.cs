/*
 * Wraps a FlakBlast as a Weapon. StartAttack picks a firing animation for the trooper and fires.
 * Update keeps calling FireBlast while Fire is held, which only has an effect once the blast has
 * finished its cycle. Each shot costs the trooper 15 fuel, and the attack ends when Fire is
 * released or the trooper reports IsBurnedOut. A muzzle-flash tile on the additive layer is placed
 * and rotated for each shot and hidden about 3 time units later. The blast also updates while the
 * weapon is inactive, so a shot in flight still completes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class FlakRifle : Weapon
    {
        protected const float fireSpeed = 10f;

        /// <summary>
        /// Returns 1 when the first attack state is begun while airborne; in every other case it
        /// returns 4.
        /// </summary>
        public override int FinalAttackState
        {
            get
            {
                if (attackState == 0 && owner.isAirborne) return 1;
                return 4;
            }
        }

        protected float counter;

        /// <summary>
        /// The flash tile is created once, hidden, and reused for every shot; Dispose removes it
        /// from the additive layer.
        /// </summary>
        protected Wimbledon.Tile muzzle;
        protected float muzzleCounter;

        protected int fireMode;

		protected FlakBlast blast;

        public FlakRifle(BipedalCharacter ownerCharacter)
            : base(ownerCharacter)
        {
            counter = 0f;


            blast = new FlakBlast(ownerCharacter);


            continuousBurn = false;

            // 46 is the flash width; FireBlast shifts a mirrored flash left by the same amount.
            Texture2D tex = owner.SceneManager.Media.CreateTexture2DFromFile("muzzleflash.png");
            muzzle = new Tile(owner.ObjectLayer.AdditiveLayer,
                tex, new Rectangle(0, 0, 46, 32), Vector2.Zero,
                new Vector3(0, 18, 0), Vector2.One, Vector3.Zero, false, false);
            owner.ObjectLayer.AdditiveLayer.AddTile(muzzle);
            muzzle.Visible = false;
        }

        public void Dispose()
        {
			if (blast != null)
			{
				blast.Dispose();
				blast = null;
			}
			owner.ObjectLayer.AdditiveLayer.RemoveTile(muzzle);
        }

        public override bool CanAttack(Wimbledon.ButtonPress press)
        {
            // While crouching, holding Left or Right blocks the attack; every other case allows
            // it.
            if (owner.States.Contains((int)Wimbledon.Character.StateEnum.Crouching))
            {
                if (owner.Controls["Left", true] || owner.Controls["Right", true]) return false;
            }

            return true;
        }

        protected override void StartAttack(Wimbledon.ButtonPress press)
        {
            // Assumes the owner is an InvasionTrooper; for any other owner type trooper is null and
            // this throws.
            InvasionTrooper trooper = owner as InvasionTrooper;

            if (!isAttacking)
            {

                counter = 0;

                // The last matching check wins, so the order of these tests matters. -1 means the
                // current animation is kept.
                int nextAnim = -1;
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.Stand))
                    nextAnim = (int)InvasionTrooper.CharacterAnims.StandToBlastUp;
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.Jump))
                    nextAnim = (int)InvasionTrooper.CharacterAnims.JumpToStandToBlastUp;
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.JumpPeak))
                    nextAnim = (int)InvasionTrooper.CharacterAnims.JumpPeakToStandToBlastUp;
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.Run) && !trooper.AimUp)
                    nextAnim = (int)InvasionTrooper.CharacterAnims.RunToShootForward;
				if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.Crouch))
                    nextAnim = (int)InvasionTrooper.CharacterAnims.CrouchToShootForward;

                float muzzleX = 2.0f;

                Vector2 muzzlePos = new Vector2(12f, -20f);
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.RunShootForward)) muzzlePos.X += 16f;
                if (!owner.FaceRight) muzzlePos.X *= -1f;

                Vector3 msl = new Vector3((owner.FaceRight ? muzzleX : -muzzleX), -3f, 0);

                if (press == Wimbledon.ButtonPress.Pressed)
                {
                    msl.X *= 2.5f;
                    msl.Y = 0;

                    muzzlePos.Y += 8;
                }

                isAttacking = true;

                if (nextAnim != -1) trooper.SetAnimation(nextAnim);
                FireBlast();
            }
            else
            {
                // On a repeated call during an attack, nothing fires here; the animation is only
                // steered to match the current aim and movement.
                if (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.CrouchToShootForward) && trooper.AimUp)
                {
                    owner.SetAnimation((int)InvasionTrooper.CharacterAnims.BlastUp);
                }
                if ((trooper.IsAnim((int)InvasionTrooper.CharacterAnims.Run)
                    || (trooper.IsAnim((int)InvasionTrooper.CharacterAnims.RunToBlastUp) && !trooper.AimUp)))
                {
                    owner.SetAnimation((int)InvasionTrooper.CharacterAnims.RunToShootForward);
                }
                if ((owner.States.Count == 0 && !trooper.IsAnim((int)InvasionTrooper.CharacterAnims.StandToBlastUp))
                    && !trooper.AimStraightUp)
                {
                    owner.SetAnimation((int)InvasionTrooper.CharacterAnims.StandToBlastUp);
                }
            }
        }

        protected void FireBlast()
        {
            // Nothing fires while the blast is still active, so holding Fire gives one shot per
            // full blast cycle.
            if (blast == null)
                return;

            if (blast.IsActive)
                return;

            InvasionTrooper trooper = owner as InvasionTrooper;

            float ownerFuel = trooper.Fuel;

            // From the centre, the origin moves 8 toward the facing side and 12 up. Aiming
            // straight up drops the side offset and adds 16 more up, crouching moves it 8 down,
            // and AimUp raises it another 8.
            Vector2 bulletPos = owner.CentrePos;

            float xOffset = 8;
            if (trooper.AimStraightUp)
            {
                xOffset = 0;
                bulletPos.Y -= 16;
            }
            if (trooper.States.Contains((int)Wimbledon.Character.StateEnum.Crouching)) bulletPos.Y += 8;

            bulletPos.X += (owner.FaceRight ? xOffset : -xOffset);
            bulletPos.Y -= 12;
            if (trooper.AimUp) bulletPos.Y -= 8;

            float blastSpeedX = 4;
            Vector2 blastSpeed = new Vector2((owner.FaceRight ? blastSpeedX : -blastSpeedX), 0);

            // Facing right, AimUp gives (2, -2), or (3, -2) when jumping because X is first raised
            // to 6. Aiming straight up gives (0, -4) and overrides both.
            if (trooper.AimUp)
            {
                if (trooper.States.Contains((int)Wimbledon.Character.StateEnum.Jumping))
                    blastSpeed.X *= 1.5f;
                // Next split up the vector
                blastSpeed = new Vector2(blastSpeed.X / 2, -System.Math.Abs(blastSpeedX) / 2);
            }

            if (trooper.AimStraightUp)
            {
                blastSpeed = new Vector2(0, -System.Math.Abs(blastSpeedX));
            }

            blast.Fire(bulletPos, blastSpeed);
            
			// Each shot takes 15 from the trooper's fuel, written back through the Fuel property.
			ownerFuel -= 15f;
            trooper.Fuel = ownerFuel;

            muzzleCounter = 0f;
            muzzle.Visible = true;
            muzzle.Pos = bulletPos;
            muzzle.PosY -= 16;
            // Diagonal shots tilt the flash by 45 or -45, vertical ones by -90, and horizontal
            // ones not at all. A left-moving flash is then shifted 46 left and mirrored.
            if ((System.Math.Abs(blastSpeed.Y) > 0) && (System.Math.Abs(blastSpeed.X) > 0))
            {
                if (blastSpeed.X < 0)
                {
                    muzzle.Roll = 45;
                    muzzle.PosX += 16;
                    muzzle.PosY -= 32;
                }
                else
                    muzzle.Roll = -45;
            }
            else if (blastSpeed.X == 0)
            {
                if (!owner.FaceRight) muzzle.PosX += 3;
                muzzle.Roll = -90;
            }
            else
            {
                muzzle.Roll = 0;
            }

            if (blastSpeed.X < 0)
            {
                muzzle.PosX -= 46;
                muzzle.MirrorHorizontal = true;
            }
            else
            {
                muzzle.MirrorHorizontal = false;
            }
        }


        public override void Update()
        {
            // muzzleCounter is reset when a shot fires, so the flash shows for a little over 3
            // units of TimeDelta.
            muzzleCounter += owner.ObjectLayer.TimeDelta;
            if (muzzle.Visible && muzzleCounter > 3.0f)
            {
                muzzleCounter = 0f;
                muzzle.Visible = false;
            }


            // The blast updates before the isAttacking check, so it keeps moving and cooling down
            // after the button is released.
            if (blast != null)
            {
                blast.Update();
            }

            if (!isAttacking)
                return;

            counter += timeDelta;

            if (owner.Controls["Fire", true])
            {
                FireBlast();
            }

            // Releasing Fire or burning out ends the attack; StartAttack must run again to resume
            // it.
            if (!owner.Controls["Fire", true] || (owner as InvasionTrooper).IsBurnedOut)
            {
                isAttacking = false;
            }

            base.Update();
        }

		public override void UpdateInactive()
		{
			// Called while the weapon is not in use; the blast still advances, so its shot and
			// cooldown complete.
			base.UpdateInactive();

			if (blast != null)
			{
				blast.Update();
			}
		}
    }
}
