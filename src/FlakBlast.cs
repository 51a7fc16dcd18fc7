/*
 * Runs one flak shot at a time for a BipedalCharacter. Fire arms it with a start point and a
 * direction. Update, called every frame, then moves a hit rectangle along that direction, widens
 * it across the line of travel, sprays particles at the firing point and damages the enemies it
 * overlaps. The blast stays active for shotTime of accumulated TimeDelta, then idles 22 more
 * before Reset clears it, and Fire is ignored during that whole span. The particle system is built
 * once and added as a scene layer; Dispose takes it off the scene again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Invasion
{
	public class FlakBlast :IGiver
	{
        /// <summary>
        /// Hit-rectangle sizes at the start and end of the shot. Update lerps between them over
        /// shotTime, but only on the axis across the direction of travel.
        /// </summary>
        private const float startHeight = 16;
        private const float endHeight = 48;
        private const float startWidth = 16;
        private const float endWidth = 48;
        private const float shotTime = 11;
        private const float shotSpeed = 2.5f;

        private const float shotStrength = 1.5f;

        private enum FlakBlastType
        {
            Horizontal,
            Vertical,
            Diagonal
        };

        protected CustomParticleSystem flakBlastSystem;

		protected Vector2 pos;
		/// <summary>
		/// shotpos moves with the shot, while pos stays at the firing point, where particles are
		/// emitted and the camera-range test is made.
		/// </summary>
		protected Vector2 shotpos;

		protected Vector2 dir;

		protected Wimbledon.RectangleF rect;
		protected Wimbledon.RectangleTerrain mask;

		protected bool isActive;

		protected BipedalCharacter owner;

        public bool IsActive
        {
            get { return isActive; }
        }

        public RectangleF MainRect
        {
            get
            {
                return rect;
            }
        }

        public Vector2 Pos
        {
            get
            {
                return pos;
            }
        }

        private float counter;
        private FlakBlastType eBlastType;

		public FlakBlast(BipedalCharacter character)
		{
			owner = character;

			rect = new Wimbledon.RectangleF();

			InitParticles();

			Reset();
		}

        public void Dispose()
        {
            if (flakBlastSystem != null)
            {
                if (owner.SceneManager.Layers.Contains(flakBlastSystem))
                    owner.SceneManager.RemoveLayer(flakBlastSystem);
                flakBlastSystem.Dispose();
                flakBlastSystem = null;
            }
        }

        public static void FreeStatics()
        {
        }
        
        #region Graphics

		protected void InitParticles()
		{
			if (flakBlastSystem == null)
			{
                string effectsPath = StringHelper.Home + @"Effects\\";

                string filePath = effectsPath + "flakblast.xml";
                System.Xml.Linq.XElement node = WimbledonGlobal.GetRootNode(filePath);

                flakBlastSystem = new CustomParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, owner.Name + "FlakBlast");
				flakBlastSystem.Import(node);
				flakBlastSystem.Settings.TextureName = "whitetexture.png";
				flakBlastSystem.Reinitialize();
				flakBlastSystem.Depth = 2;
                flakBlastSystem.AutoAdding = false;
			}
			// This check runs even when the system already exists, so a second call re-adds a
			// system that was taken off the scene.
			if (!owner.SceneManager.Layers.Contains(flakBlastSystem))
			{
				owner.SceneManager.AddLayer(flakBlastSystem);
			}
		}

        #endregion

		public void Fire(Vector2 firePos, Vector2 fireDir)
		{
			// A call while a shot is in flight or cooling down does nothing, so holding fire
			// cannot restart the blast.
			if (!isActive)
			{
				pos = firePos;
                shotpos = firePos;

				dir = fireDir;

				isActive = true;

                SoundEngine.PlaySound("shotgunpump");

                // An axis-aligned shot gets particle gravity of 200 along its own direction. For
                // example, a shot of (0, -4) gets gravity (0, -200, 0).
                if (dir.X == 0)
                {
                    eBlastType = FlakBlastType.Vertical;
                    if (fireDir.Y > 0)
                        this.flakBlastSystem.Settings.Gravity = new Vector3(0, 200, 0);
                    else
                        this.flakBlastSystem.Settings.Gravity = new Vector3(0, -200, 0);
                }
                else if (dir.Y == 0)
                {
                    eBlastType = FlakBlastType.Horizontal;
                    if (fireDir.X > 0)
                        this.flakBlastSystem.Settings.Gravity = new Vector3(200, 0, 0); 
                    else
                        this.flakBlastSystem.Settings.Gravity = new Vector3(-200, 0, 0);
                }
                else
                {
                    eBlastType = FlakBlastType.Diagonal;
                    // For a diagonal shot, gravity starts at (1, 1) and is negated when firing
                    // right. After normalising and scaling it is about (-141, -141) for right
                    // shots and (141, 141) for left shots.
                    Vector3 grav = new Vector3(1, 1, 0);
                    if (fireDir.X > 0) grav *= -1;
                    grav.Normalize();
                    grav *= 200f;
                    this.flakBlastSystem.Settings.Gravity = grav;
                }
			}
		}

		public void Reset()
		{
			// Update and CheckCollision also call this, so a finished or off-screen shot returns
			// here with the rectangle shrunk back to 16 by 16.
			isActive = false;

			rect.Pos = Vector2.Zero;
            rect.Width = startWidth;
            rect.Height = startHeight;

            counter = 0;
            eBlastType = FlakBlastType.Horizontal;
        }

		public void Update()
		{
			if (!isActive)
                return;

            counter += owner.ObjectLayer.TimeDelta;

			if (counter < shotTime)
			{
                // With shotSpeed 2.5 and a shot of (4, 0), the rectangle centre moves 10 units per
                // unit of TimeDelta.
                shotpos += dir * owner.ObjectLayer.TimeDelta * shotSpeed;

                Vector3 pPos = Vector3.Zero;
                pPos.X = pos.X;
                pPos.Y = pos.Y;

                Vector3 speed = Vector3.Zero;
                speed.X = dir.X;
                speed.Y = dir.Y;
                speed *= 150.0f;
                speed.Y *= 10f;

                // AutoAdding is off on this system, so particles appear only here: 64 each frame
                // while the shot is live.
                for (int i = 0; i < 64; ++i)
                {
                    flakBlastSystem.AddParticle( pPos, speed);
                }

                // lv runs from 0 to just under 1. At counter 5.5, a horizontal shot is 32 high
                // (halfway from 16 to 48) and keeps width 16.
                float lv = counter / shotTime;

                rect.Pos = shotpos;
                if (eBlastType == FlakBlastType.Horizontal || eBlastType == FlakBlastType.Diagonal)
                    rect.Height = MathHelper.Lerp(startHeight, endHeight, lv);
                if(eBlastType == FlakBlastType.Vertical || eBlastType == FlakBlastType.Diagonal)
                    rect.Width = MathHelper.Lerp(startWidth, endWidth, lv);
                // rect.Pos was set to the shot centre, so these two lines move it to the top-left
                // corner.
                rect.X -= rect.Width / 2;
                rect.Y -= rect.Height / 2;

				CheckCollision();
			}
            else
            {
                // The 22-unit idle keeps isActive true, so a new Fire is refused until Reset runs.
                if (counter < (shotTime + 22))
                    return;

                Reset();
            }
		}

		public void CheckCollision()
		{
			// The shot is cancelled once its firing point is more than 384 horizontally or 240
			// vertically from the camera position.
			if (Math.Abs(owner.ObjectLayer.LayerCamera.PosX -  pos.X) > 384f || Math.Abs(owner.ObjectLayer.LayerCamera.PosY - pos.Y) > 240)
			{
				Reset();
				return;
			}

			// Every enemy overlapping the rectangle takes shotStrength damage on each frame it
			// overlaps, with this blast passed as the source.
			List<TerrainObject> list = owner.ObjectLayer.Terrain.IsCollidingWithEnemies(rect);
			foreach (TerrainObject to in list)
			{
                to.OwnerCharacter.TakeDamage(this, shotStrength, false);
			}
		}
	}
}
