/*
 * Boss enemy driven by RodanAI. It never flinches, takes its health from the game difficulty and
 * owns a fire particle system shared by two Hexplosions. Destroy freezes the death pose and turns
 * off collision and gravity. Die then moves the body by hand, updates the explosions and plays an
 * explosion sound at intervals. When the fade completes the game moves to the "Factory" stage.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using Wimbledon;

namespace Invasion
{
	public class Rodan : BipedalEnemy
	{
		#region variables

		protected Cue burningCue;
		/// <summary>
		/// Static and shared by every Rodan. It is imported once and cloned for each instance;
		/// FreeStatics clears it so that the next load imports it again.
		/// </summary>
		protected static Tile baseTile;
		protected FireParticleSystem fire;
		protected float deathCounter;
		protected override float iceResistance
		{
			get
			{
				return 60;
			}
		}

		protected Hexplosion[] hexplosions;
		#endregion

		#region constructor & destructors

		public Rodan (ObjectLayer objectLayer, int maximumHealth, int enemyLevel) : base(objectLayer, maximumHealth, enemyLevel)
		{
			// Whatever maximumHealth was passed, health is replaced here by 50 on Easy, 90 on
			// Hard, and 70 on any other difficulty.
			float health = 70;

			if(Parasitus.GameDifficulty == Difficulty.Easy)
			{
				health = 50;
			}

			if(Parasitus.GameDifficulty == Difficulty.Hard)
			{
				health = 90;
			}

			base.health = base.maxHealth = health;

			level = enemyLevel;
			hexplosions = new Hexplosion[2];
			LoadTile();

			// one off states
			isUnflinching = true;

			// particle system
			fire = new FireParticleSystem(SceneManager, Vector3.Zero, camera, 3, "RodanDeathFire");
			SceneManager.AddLayer(fire);
			// Halves the fire particles' duration.
			fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks/2);

			fire.AutoAdding = false;

			ai = new RodanAI(this, "");

			for(int i = 0; i < hexplosions.Length; i++)
			{
				// The two explosions share the fire system and the same (8,12) offset; the last
				// argument is 0 and 20.
				hexplosions[i] = new Hexplosion(fire, this, new Vector2(8, 12), 20*i);
			}
			
			SetVariables();

			SetBossAnxietyBGM();
		}
		
		public override void Dispose()
		{	
			SceneManager.RemoveAndDisposeLayer(fire);
			base.Dispose();
		}
		
		protected override void CompletelyFaded()
		{
			// The stage change is requested before the base fade, which the AI may still hold
			// back.
			GameScreen.ChangeStage("Factory");
			base.CompletelyFaded();
		}
		
		#endregion

		#region updates

		public override void Update()
		{
			base.Update();
		}

		public override void SetVariables()
		{
			jumping.Inverse = true;
			String varFolder = StringHelper.Home + @"Variables\Rodan\";
			jumping.SetVariablesFromFile(varFolder + @"jumping.txt");
			base.SetVariables();
		}

		#endregion

		#region miscellaneous events

		protected override void SetFreeze()
		{				
			base.SetFreeze();
		}

		protected override void SetTakeDamageAnim()
		{
			//no flinch
		}

		#endregion

		#region load methods

		protected void LoadTile()		
		{
			String rodanPath = StringHelper.Home + @"Characters\\Enemies\\" + @"rodan.xml";
			if(baseTile == null)
			{
				node = WimbledonGlobal.GetRootNode(rodanPath);
				baseTile = new Tile(charLayer);
				baseTile.Import(node);

				// The first frame of animation 7 lasts five times longer.
				baseTile.Animations[7].Frames[0].AnimLength *= 5;

				// Animations are paired even/odd, with each odd one set as the mirror of the even
				// one before it. The even ones are then shifted 8 units left, and animation 16 is
				// shifted a further 48 units right.
				for(int i = 0; i < baseTile.Animations.Count; i += 2)
				{
					FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
				}

				for(int i = 0; i < baseTile.Animations.Count; i += 2)
				{
					baseTile.Animations[i].AddDeviation(new Vector2(-8, 0));
				}

				baseTile.Animations[16].AddDeviation(new Vector2(48, 0));
			}

			tile = new Tile(charLayer);

			tile.CloneInfo(baseTile);

			// The standing mask sits at (32,0) and measures 12x38; the crawling mask sits at
			// (40,8) and measures 12x24.
			standardMaskInfo = new RectMaskInfo(new Vector2(8 + 24, 0), new Vector2(12, 38));
			crawlMaskInfo = new RectMaskInfo(new Vector2(16 + 24, 8), new Vector2(12, 24));

			bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);

			SetMaskCat();

			tile.CurAnim = 1;

			charLayer.AddTile(tile);

			SetAnimation(0);
		}

		#endregion

		public static void FreeStatics()
		{
			baseTile = null;
		}

		protected override void HandleInvulnerability()
		{
			if(!invulnerable)
			{
				return;
			}

			invinCounter++;

			// Red stays at 255 while green and blue follow |cos(invinCounter*50°)|, which gives a
			// red pulse. For example, counter 1 gives about 164. When invinCounter reaches
			// invinTime the colour returns to white and the counter resets. Alpha is kept from the
			// first vertex.
			byte g = (byte)(Math.Abs(Math.Cos((MathHelper.ToRadians(invinCounter * 50)))) * 255);

			if(invinCounter >= invinTime)
			{
				invulnerable = false;
				g = 255;
				invinCounter = 0;
			}

			this.tile.SetVertColour(-1, new Color(255, (int)g, (int)g, (int)this.tile.VertColors[0].A));
		}

		public override bool TakeDamage(IGiver giver, float damage, bool stun)
		{
			// While the AI reports Invincible, every hit is refused before the base checks run.
			if(((RodanAI)ai).Invincible)
			{
				return false;
			}

			return base.TakeDamage(giver, damage, stun);
		}

		public override void ThrowBack()
		{
		}

		protected override void RecoverFromDamage()
		{
			// Only clears the damage flag, skipping BipedalEnemy's AI reset and the base recovery.
			takingDamage = false;
		}

		public override void Destroy()
		{
			base.Destroy();

			// Freezes the body on frame 0 of animation 12 and turns off its collision. With
			// gravity ignored, Die moves it by hand starting from jumpSpeed -3.
			states.Clear();
			this.tile.CurrentAnimation.CurFrame = 0;
			SetAnimation(12);
			this.tile.Update(0);
			this.tile.Animate = false;

			jumpSpeed = -3;
			IgnoreGravity = true;
			this.rectMask.TerrainObject.IsActive = false;

			((RodanAI)ai).DisableEffects();
			SoundEngine.PauseBGM();
		}

		public override void Die(Vector2 dev, Vector2 rand)
		{
			// jumpSpeed rises from -3 by 0.05 per time unit and is capped at 4, so the body first
			// moves up, then falls. At timeDelta 1 it reaches 0 after 60 calls. The body also
			// drifts one unit per time unit in the direction it faces.
			jumpSpeed += timeDelta * 0.05f;

			if(jumpSpeed > 4)
			{
				jumpSpeed = 4;
			}

			PosY += timeDelta * jumpSpeed;
			float td = timeDelta;


			PosX += (faceRight ? td : -td);
			
			foreach(Hexplosion he in hexplosions)
			{
				he.Update(timeDelta);
			}

			deathCounter += timeDelta;

			// Plays an explosion sound each time more than 20 time units have built up.
			if(deathCounter > 20)
			{
				deathCounter = 0;
				SoundEngine.PlaySound("GrenadeLauncherExplosion");
			}

			base.Die(dev, rand);
		}

	}
}
