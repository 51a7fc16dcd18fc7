/*
 * Two-legged enemy base that joins a BipedalCharacter body to an EnemyAI. It tracks the direction
 * and distance to the closest hero, fades in when activated, blocks each player at most once per
 * attack, drops one pickup, and slows its animation during bullet time. Each Update runs hero
 * contact damage, then fade-in, then, only while active, the hero refresh, the AI's independent
 * update, the gated AI update, bullet time and the base update. Subclasses must assign ai before
 * Update, SetActive or TakeDamage run, because those call it without a null check.
 */
using System;

using System.Xml.Linq;

using Microsoft.Xna.Framework;

using Wimbledon;

namespace Invasion
{
	public abstract class BipedalEnemy : BipedalCharacter, Enemy
	{
		protected float contactDamage = 2f;

		protected EnemyAI ai;
		protected XElement node;
		protected RectangleF tileRect;
		protected Vector2 dirFromHero;
		protected float distFromHero;
		protected float collDamage;

		protected bool isUnflinching;
		/// <summary>
		/// One flag per player. Player1 uses index 1 and any other device uses index 0;
		/// FinishAttack clears both flags.
		/// </summary>
		protected bool[] hasBeenBlocked;

		protected bool fadingIn;

		protected bool hasAddedPickup;
		protected string pickupName;

		public BipedalCharacter Character
		{
			get
			{
				return this;
			}
		}

		public bool IsUnflinching
		{
			get
			{
				return isUnflinching;
			}
		}

		public RectangleF TileRect
		{
			get
			{
				return tileRect;
			}
		}

		/// <summary>
		/// Being dead is not enough: the enemy counts as destroyed only once it has also faded out
		/// completely.
		/// </summary>
		public override bool totallyDestroyed
		{
			get
			{
				return completelyFaded && isDead;
			}
		}

		public float DistFromHero
		{
			get
			{
				return distFromHero;
			}
		}

		public Vector2 DirFromHero
		{
			get
			{
				return dirFromHero;
			}
		}

		/// <summary>
		/// Bosses are identified by the unflinching flag, so IsBoss and IsUnflinching always agree.
		/// </summary>
		public bool IsBoss
		{
			get
			{
				return isUnflinching;
			}
		}

		public String PickupName
		{
			get
			{
				return pickupName;
			}
			set
			{
				pickupName = value;
			}
		}

		#region hero distance methods

		public bool isFacingHero
		{
			get
			{
				// Compares the sign of dirFromHero.X with the facing direction; an X of exactly 0
				// counts as not facing.
				return ((dirFromHero.X > 0 && faceRight) || (dirFromHero.X < 0 && !faceRight));
			}

		}

		public float HorizontalDistanceFromHero
		{
			get
			{
				return Math.Abs(dirFromHero.X);
			}
		}

		public float VerticalDistanceFromHero
		{
			get
			{
				return Math.Abs(dirFromHero.Y);
			}
		}

		/// <summary>
		/// Out of range whenever the enemy faces away. For example, dirFromHero.X = -30 while
		/// facing left with distance 40 gives true; the same value while facing right gives false.
		/// </summary>
		public bool WithinHorizontalDistanceFromHero(float distance)
		{
			if(!isFacingHero)
			{
				return false;
			}

			return (Math.Abs(dirFromHero.X) < distance);
		}

		#endregion

		public EnemyAI AI
		{
			get
			{
				return ai;
			}
		}

		public BipedalEnemy(ObjectLayer objectLayer, int maximumHealth, int enemyLevel) : base(objectLayer, maximumHealth)
		{
			this.level = enemyLevel;
			invinTime = 1.0f;
			completelyFaded = false;
			isUnflinching = false;
			useFire = false;
			hasBeenBlocked = new bool[2];
			takingDamageLimit = 10;
			hasBeenBlocked[0] = hasBeenBlocked[1] = false;
			fadingIn = false;
			pickupName = "";
			collDamage = 10f;
		}

		public void RecalculateTileRect()
		{
			// Takes the tile's rect and moves it so that it sits at Pos offset back by the body
			// mask's deviation.
			tileRect = tile.Rect;
			tileRect.Pos = Pos - bodyMask.Deviation;
		}

		protected virtual void SetDifficultyParams()
		{
		}

		protected override void CompletelyFaded()
		{
			// Lets the AI hold the enemy in its faded state until it allows the fade to finish.
			if(ai.CanCompletelyFade())
			{
				base.CompletelyFaded();
			}
		}

		public virtual void SetBossAnxietyBGM()
		{
			SoundEngine.SetBGM("para_anxiety");
			SoundEngine.PlayBGM();
		}

		public virtual void SetBossBattleBGM()
		{
			SoundEngine.SetBGM("para_danceatdawn");
			SoundEngine.PlayBGM();
		}

		#region attack methods

		public virtual void CheckAttack(TerrainObject coll, float strength)
		{
			// Casts the collider's owner to BasicHero. Only hero colliders may reach this method.
			PlayerDevice pd = ((BasicHero)coll.OwnerCharacter).PlayerDevice;
			int pdIndex = pd == PlayerDevice.Player1 ? 1 : 0;

			// Once a player has blocked, later hits on that player are ignored until FinishAttack
			// resets the flag.
			if(hasBeenBlocked[pdIndex])
			{
				return;
			}

			if(((BasicHero)coll.OwnerCharacter).TryBlock(CentrePos, strength))
			{
				hasBeenBlocked[pdIndex] = true;
			}
			else
			{
				coll.OwnerCharacter.TakeDamage(this, strength, true);
			}
		}

		public void ResetAI()
		{
			ai.ResetAI();
		}

		public virtual void FinishAttack()
		{
			hasBeenBlocked[0] = hasBeenBlocked[1] = false;
		}

		#endregion

		public static void FreeStatics()
		{
		}

		public virtual BipedalCharacter ClosestHero()
		{
			Hero closestHero = null;
			// Refreshes distFromHero and dirFromHero through the owner's ref parameters as a side
			// effect.
			distFromHero = owner.DistFromClosestHero(CentrePos, ref dirFromHero, ref closestHero);
			return (BipedalCharacter)closestHero;
		}

		public override void SetVariables()
		{
			base.SetVariables();

			if(ai != null)
			{
				ai.SetVariables();
			}

		}

		protected override void OnInitialFade()
		{
			AddPickup();

			base.OnInitialFade();
		}

		protected void AddPickup()
		{
			// The pickup drops at most once, and an empty pickupName means no drop.
			if(hasAddedPickup)
				return;

			if(pickupName != "")
			{
				hasAddedPickup = true;
				ObjectLayer.PickupLayer.AddPickup(CentrePos, pickupName);
			}
		}

		public virtual void SetInActive()
		{
			isActive = false;
			tile.Visible = false;
		}

		public virtual void SetActive()
		{
			// Calling it on an enemy that is already active does nothing, so the AI reset and the
			// fade restart happen once per activation.
			if(IsActive)
			{
				return;
			}

			ai.ResetAI();

			tile.Visible = true;
			IsActive = true;

			fadingIn = true;
			fade = 0;

			// Starts from fully transparent black, and HandleFadeIn raises it from there.
			tile.SetVertColour(-1, new Color(0, 0, 0, 0));
		}

		public virtual void HandleFadeIn()
		{
			if(!fadingIn)
			{
				return;
			}

			// Fades in three times faster than fadeSpeed alone. With fadeSpeed 5 and timeDelta 1,
			// fade gains 15 per call and passes 255 after 18 calls, which ends the fade and
			// activates the AI.
			fade += fadeSpeed * timeDelta * 3;

			if(fade > 255)
			{
				fade = 255;
				fadingIn = false;

				ai.SetActive();
			}
			else if(fade < 100)
			{
				Vector3 particlePos = new Vector3(CentrePos, 0);

				particlePos.Y += rectMask.Dimensions.Y/2;

				for(int i = 0; i < 2; i++)
				{
					particlePos.X = CentrePos.X + Gus.NextInt(-4, 5);
				}
			}

			byte fd = (byte)fade;
			// All four channels share one byte, so the tile goes from transparent black to opaque
			// white.
			tile.SetVertColour(-1, new Color(fd, fd, fd, fd));
		}

		protected override void SetMaskCat()
		{
			bodyMask.TerrainObject.CollisionCategory = CollisionCategory.Enemy;
		}

		protected override void RecoverFromDamage()
		{
			if(ai.CanFlinch)
			{
				ai.ResetAI();
			}

			base.RecoverFromDamage();
		}

		#region collision

		protected virtual void CheckHeroCollision()
		{
			// Dead or inactive enemies deal no contact damage.
			if(isDead || !isActive)
				return;

			foreach(Hero h in ObjectLayer.Heroes)
			{
				if(h is InvasionTrooper && h.Character.IsColliding(MainRect))
				{
					// Touching this enemy hurts only troopers, by contactDamage (2), not by
					// collDamage.
					h.TakeDamage(this, contactDamage, true);
				}
			}
		}

		#endregion

		public override void Update()
		{
			CheckHeroCollision();

			HandleFadeIn();

			if(!isActive)
			{
				return;
			}

			// Refreshing the hero data before the AI runs means both AI updates see this frame's
			// distance and direction.
			ClosestHero();

			// send events to Enemy AI
			ai.IndependentUpdate();

			if(CanUpdateAI())
			{
				ai.Update();
			}

			HandleBulletTime();

			base.Update();
		}

		protected virtual void HandleBulletTime()
		{
			if(tile == null)
			{
				return;
			}

			// A frozen enemy takes priority over bullet time, and the animation stops completely.
			if(ObjectLayer.FreezeEnemy)
			{
				tile.AnimMul = 0.0f;
				return;
			}

			if(ObjectLayer.BulletTime)
			{
				tile.AnimMul = 0.5f;
			}
			else
			{
				tile.AnimMul = 1.0f;
			}
		}

		public virtual bool CanUpdateAI()
		{
			// The AI is paused while the enemy fades in, is frozen, is knocked down or standing
			// up, or is dead. While taking damage it is paused too, except for unflinching
			// enemies, which keep acting.
			return (!fadingIn && !isFrozen && (!takingDamage || isUnflinching) && (!fallenDown && !standingUp) && !isDead);
		}

		protected override void SetTakeDamageAnim()
		{
			if(!ai.CanFlinch || isUnflinching)
			{
				return;
			}

			// The take-damage animations come in pairs: the base index is used when dirFromHero.X
			// is 0 or less, and base + 1 when it is positive.
			bool faceLeft = this.dirFromHero.X > 0;

			if(!thrownBack)
			{
				tile.SetAnimation(takeDamageAnim + (faceLeft ? 1 : 0));
			}
			else
			{
				SetAnimation(fallDownAnim);
			}
		}

		public override bool TakeDamage(IGiver giver, float damage, bool stun)
		{
			// Damage is refused while inactive or fading in, when the AI vetoes it, or when the
			// enemy is off screen. A false result means no damage was applied.
			if(!isActive || fadingIn)
				return false;

			if(!ai.CheckCanTakeDamage())
			{
				return false;
			}

			if(ObjectLayer.IsOutsideScreen(Rect.MainRect))
			{
				return false;
			}

			return base.TakeDamage(giver, damage, stun);
		}

		protected override void SetFall()
		{
			// Falling is not started for an enemy that is dead, taking damage or already airborne.
			if(isDead || takingDamage || isAirborne)
			{
				return;
			}
			
			base.SetFall();
		}

		public virtual void CheckCollision(float strength)
		{
			// Tests this enemy's rect mask against heroes and passes any hit hero's collider to
			// CheckAttack.
			TerrainObject coll = terrain.IsCollidingWithHero(rectMask.TerrainObject);

			if(coll != null)
			{
				CheckAttack(coll, strength);
			}
		}
	}
}
