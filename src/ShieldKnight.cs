/*
 * Implements an axe-wielding enemy whose shield blocks hits from the side it faces; at level 2 it
 * also fires a sonic-boom projectile. Three tiles are drawn together: the body tile and a rear and
 * a front shield tile. While the shield is intact, Update copies the body's animation, frame and
 * transform onto both shield tiles and switches which one shows during the attack. TakeDamage
 * counts blocked hits against shieldHealth; at zero the front shield breaks loose and
 * HandleDestroyedShield tumbles it away. The nested AI drives the attack: SetAttack calls
 * StartProjectile, HandleAttack calls HandleSwipe on each update, and Update calls
 * HandleProjectile.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class ShieldKnight : BipedalEnemy
    {
        #region Fields
        protected const int anim_stand = 0;
        protected const int anim_walk = 2;
        protected const int anim_hurt = 4;
        protected const int anim_attack = 6;

        protected RectangleTerrain axeMask;
        protected static Tile baseTile;
        protected float axeStrength;
        /// <summary>
        /// Time since the last blocked hit, advanced by timeDelta in Update. A blocked hit only
        /// costs shield health when this exceeds 25, so a burst of hits within that window counts
        /// once. Starting at 50 lets the first block count at once.
        /// </summary>
        protected float shieldDamageCounter = 50;

        protected Tile rearShield;
        protected Tile frontShield;

        protected CustomParticleSystem sonicBoom;
        protected RectangleF sonicboomMask;
		protected Cue blockCue;

        protected bool launchedProj;
        protected bool shieldDestroyed;
        protected override float iceResistance
        {
            get { return 1; }
        }

        /// <summary>
        /// Blocked hits the shield takes before breaking: 1 by default and 2 on Normal. On Hard it
        /// is never decreased, so the shield never breaks.
        /// </summary>
        protected int shieldHealth = 1;
        #endregion

        public ShieldKnight(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // LoadTile must run first because it creates tile, which SetDifficultyParams then
            // retextures.
            LoadTile();
            SetDifficultyParams();
            // Death and hurt both use anim_hurt.
            deathAnim = anim_hurt;
            takeDamageAnim = anim_hurt;

            // Hard overrides level, so a Hard level 2 knight gets 15, not 10. Otherwise level 2
            // gets 10 and any other level gets 6.
            float standardHealth = 6;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                standardHealth = 15;
            else if (level == 2)
			 { standardHealth = 10; }
			
			health = maxHealth = standardHealth;
            
            useFire = true;
            if (Parasitus.GameDifficulty == Difficulty.Normal)
                shieldHealth = 2;

            blockCue = SoundEngine.GetCue("swordblock");
            ai = new ShieldKnightAI(this, StringHelper.Home + "Variables\\ShieldKnight\\PatrolAndAttackAI.txt");
        }

        /// <summary>
        /// Clears the shared template so the next LoadTile imports it again from XML.
        /// </summary>
        public static void FreeStatics()
        {
            baseTile = null;
        }
        

        public override void SetActive()
        {
            frontShield.Visible = true;
            base.SetActive();
        }

        public override void SetInActive()
        {
            rearShield.Visible = false;
            frontShield.Visible = false;
            base.SetInActive();
        }

        
        protected void LoadTile()
        {
            // The template is imported and adjusted once and shared by every knight; each instance
            // only clones it below.
            if (baseTile == null)
            {
                string path = StringHelper.Home + "Characters\\\\Enemies\\\\axeknight.xml";
                node = WimbledonGlobal.GetRootNode(path);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
				//adjust animation lengths
                baseTile.Animations[anim_walk].FrameLengthMultiplier(2f);
                // Attack frames run at 0.75 of their length, then frames 0 and 4 are held four
                // times longer; a 100-unit frame 0 becomes 75, then 300.
                baseTile.Animations[anim_attack].FrameLengthMultiplier(0.75f);
                baseTile.Animations[anim_attack].Frames[0].AnimLength *= 4;
                baseTile.Animations[anim_attack].Frames[4].AnimLength *= 4;

                //Add mirrored animations
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    // Animations are handled in even/odd pairs, and the anim_ constants all use
                    // the even index. Count must be even here, or i + 1 runs past the end.
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i + 1], baseTile.Animations[i]);
                }

                //Apply deviation for left anims
                for (int i = 0; i < baseTile.Animations.Count; ++i)
                {
                    if (i % 2 == 1)
                    {
                        baseTile.Animations[i].AddDeviation(new Vector2(4, 0));
                    }
                }
            }

            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);
            standardMaskInfo = new RectMaskInfo(new Vector2(44, 48), new Vector2(12, 48));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions);
            // The axe hitbox is a 48x48 terrain object kept inactive; HandleSwipe moves it in
            // front of the knight and tests it against the hero itself.
            axeMask = new RectangleTerrain(100, new Vector2(48, 48));
            axeMask.IsActive = false;
            terrain.AddCollisionObject(axeMask);
            SetMaskCat();
            
            rearShield = new Tile(charLayer);
            // Both shields clone the body tile's animations and only swap the texture (green at
            // level 2), so their frames line up with the body's.
            rearShield.CloneInfo(tile);
			//texture override for current level
            string rearShieldTexture = "axeknightshield";
            if (level == 2) {  rearShieldTexture += "green"; }
			rearShield.SetAllTexture( SceneManager.Media.CreateTexture2DFromFile(rearShieldTexture));
            frontShield = new Tile(charLayer);
            frontShield.CloneInfo(rearShield);

            // In the layer the body tile sits between the shields: rearShield is added before it
            // and frontShield after. Only the front shield starts visible.
            charLayer.AddTile(rearShield);
            rearShield.Visible = false;
            charLayer.AddTile(tile);
            charLayer.AddTile(frontShield);

            // Shields are offset by the negated mask deviation and centred on their own
            // dimensions, then follow the body through the Transform copied in Update.
            frontShield.Pos = rearShield.Pos = -bodyMask.Deviation;
            frontShield.Origin = new Vector3(frontShield.Dimensions / 2, 0);
            rearShield.Origin = new Vector3(rearShield.Dimensions / 2, 0);
        }

        /// <summary>
        /// Level 1 uses a 4-strength axe. Level 2 uses 6, a green texture and a sonic-boom particle
        /// system with an 8x48 hit rectangle. Other levels keep axeStrength at 0 and create no
        /// sonicBoom, and the projectile methods return early below level 2.
        /// </summary>
        protected override void SetDifficultyParams()
        {
            string texture = "axeknight";
	        switch (level)
			 {
			 case 1:
                    axeStrength = 4;
                    break;
			 case 2:
                    texture += "green";
                    axeStrength = 6;
                    string path = StringHelper.Home + "Effects\\\\sonicboom.xml";
                    XElement rootNode = WimbledonGlobal.GetRootNode(path);
                    sonicBoom = new CustomParticleSystem(SceneManager, Vector3.Zero, camera, 2, name + "_sonicboom");
                    sonicBoom.Import(rootNode);
                    sonicBoom.AutoAdding = false;
                    SceneManager.AddLayer(sonicBoom);
                    sonicboomMask = new RectangleF(0, 0, 8, 48);
                    break;
			 }
            
            Texture2D textureIn = SceneManager.Media.CreateTexture2DFromFile(texture);
            tile.SetAllTexture(textureIn);
        }

        /// <summary>
        /// Empty override, so ThrowBack does nothing for this enemy.
        /// </summary>
        public override void ThrowBack()
        {
        }

        public override void Destroy()
        {
            base.Destroy();

            // Only level 2 creates sonicBoom, so it can be null here.
            if (sonicBoom != null)
                sonicBoom.AutoAdding = false;
        }
        public override void Die(Vector2 dev, Vector2 rand)
        {
            DeathFadeNoFire(rearShield, rand);
            DeathFadeNoFire(frontShield, rand);
            // The passed dev is ignored: the body dies from its centre with a fixed (14, 20),
            // while rand is passed on to both shields' fades.
            base.Die(CentrePos, new Vector2(14, 20));
        }
        public override void Dispose()
        {
            base.Dispose();
            // The shield tiles live in charLayer apart from tile, so they are removed here as well
            // as in CompletelyFaded.
            charLayer.RemoveTile(rearShield);
            charLayer.RemoveTile(frontShield);
        }
        protected override void CompletelyFaded()
        {
            charLayer.RemoveTile(rearShield);
            charLayer.RemoveTile(frontShield);
            base.CompletelyFaded();
        }

        public override void ForceTakeDamage(IGiver giver, float damage, bool stun)
        {
	        // Forced damage is ignored while the sign of dirFromHero.X matches the facing
	        // (negative facing left, positive facing right), unless the attack animation is
	        // playing. A zero X always lets it through, and shieldDestroyed is not checked here.
	        if ((dirFromHero.X < 0 && !FaceRight) || (dirFromHero.X > 0 && FaceRight))
			 {
				if (!IsAnim(anim_attack))
				 { return; }
			 }
			
            base.ForceTakeDamage(giver, damage, stun);
        }
        public void DisableProjectile()
        {
	        if (level < 2)
			 { return; }
			sonicBoom.AutoAdding = false;
        }
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
	        if (!isActive)
			 { return false; }
			
            if (!shieldDestroyed)
            {
                // The giver is on the shield side when its rect starts left of the knight's right
                // edge while facing left, or ends right of its left edge while facing right.
                if ((giver.MainRect.X < rectMask.Rect.MainRect.X2 && !FaceRight) || (giver.MainRect.X2 > rectMask.Rect.MainRect.X && FaceRight))
				 {
                    // Only frame 3 of the attack leaves the knight open. Any other moment blocks:
                    // the knight slides timeDelta * 5 along WalkDir against its facing, and false
                    // is returned without reaching base.TakeDamage.
                    if (!IsAnim(anim_attack) || tile.CurrentAnimation.CurFrame != 3)
					 {
                        float moveAmount = timeDelta * 5;
                        Pos += WalkDir * (FaceRight ? -moveAmount : moveAmount);

                        if (Parasitus.GameDifficulty != Difficulty.Hard)
                        if (shieldDamageCounter > 25)
                            shieldHealth--;
                        // Reset on every block, counted or not. Example on Normal: the first block
                        // (counter 50) drops shieldHealth to 1 and plays the block cue; a block
                        // more than 25 later drops it to 0 and breaks the shield.
                        shieldDamageCounter = 0;

                        if (shieldHealth <= 0)
                        {
                            shieldDestroyed = true;
                            frontShield.Visible = true;
                            frontShield.Animate = false;
                            // The broken shield freezes on animation 1 when facing right or 0 when
                            // facing left, and HandleDestroyedShield reads CurAnim back to pick
                            // its drift. The origin moves to 32 from one side and 64 down, so the
                            // Roll spins it about that point.
                            frontShield.SetAnimation(FaceRight ? 1 : 0);
                            float originX = FaceRight ? frontShield.Dimensions.X - 32 : 32;
                            frontShield.Origin = new Vector3(originX, 64, 0);
                            charLayer.RemoveTile(rearShield);
                        }
                        else
                        {
							SoundEngine.PlayCue(ref blockCue);
                        }
                        return false;
                    }
                }
            }

            bool retVal = base.TakeDamage(giver, damage, stun);
            // A hit that gets through interrupts any attack in progress.
            if (retVal)
                FinishAttack();
            return retVal;
        }
        public void HandleSwipe()
        {
	        // The axe hits from frame 3 on; the second test also passes the last frame of a clip
	        // shorter than four frames. There is no animation check here, so this must only be
	        // called while attacking.
	        if (tile.CurrentAnimation.CurFrame < 3 &&
                tile.CurrentAnimation.CurFrame != tile.CurrentAnimation.NumFrames - 1)
				 { return; }
			
            // Facing right, the hitbox starts at the body's right edge; facing left, it ends at
            // PosX.
            axeMask.PosX = FaceRight ? rectMask.Rect.MainRect.X2 : (PosX - axeMask.Dimensions.X);
            axeMask.PosY = PosY;
            axeMask.Update();
            TerrainObject collidedObj = terrain.IsCollidingWithHero(axeMask);
            if (collidedObj != null)
            {
                CheckAttack(collidedObj, axeStrength);
            }
            
        }
        protected override void SetDeathAnimation()
        {
            base.SetDeathAnimation();
            SoundEngine.PlaySound("shieldknight");
            DisableProjectile();
        }
        public void StartProjectile()
        {
	        if (level < 2)
			 { return; }
			sonicBoom.AutoAdding = true;
            sonicBoom.Pos = CentrePos;
            launchedProj = false;
            // The magnitude of gravity X is kept and only its sign is taken from dirFromHero.X.
            float gravityX = Math.Abs(sonicBoom.Settings.Gravity.X);
            if (dirFromHero.X < 0)
			 { gravityX *= -1; }
			
            sonicBoom.Settings.Gravity = new Vector3(gravityX, 0, 0);
        }

        public void HandleProjectile()
        {
	        if (level < 2 || !sonicBoom.AutoAdding)
			 { return; }
			
            // The boom waits at the knight's centre until the current frame passes 2. launchedProj
            // then stays set until the next StartProjectile.
            if (!launchedProj)
            {
                if (tile.CurrentAnimation.CurFrame > 2)
                    launchedProj = true;
                else
                    return;
            }


            // Each update moves the boom by a tenth of gravity X times timeDelta; with gravity X
            // at -50 and timeDelta 1 it moves 5 to the left.
            float veloX = timeDelta * sonicBoom.Settings.Gravity.X * 0.1f;
            sonicBoom.PosX += veloX;
            // The 8x48 hit rectangle is centred on the boom's position.
            sonicboomMask.X = sonicBoom.PosX - sonicboomMask.Width / 2;
            sonicboomMask.Y = sonicBoom.PosY - sonicboomMask.Height / 2;

            BasicHero heroCollided = (BasicHero)terrain.IsCollidingWithHero(sonicboomMask);
            if (heroCollided != null)
            {
                float damage = 5;
                // If the hero blocks, the boom stops emitting; otherwise the hero takes 5 damage
                // with stun.
                if (heroCollided.TryBlock(sonicBoom.Pos, damage))
                {
                    DisableProjectile();
                    return;
                }

                heroCollided.TakeDamage(this, damage, true);
                
            }
        }
        protected override void SetTakeDamageAnim()
        {
            SetAnimation(thrownBack ? fallDownAnim : takeDamageAnim);
        }
        protected void HandleDestroyedShield()
        {
	        if (!shieldDestroyed)
			 { return; }
			
            // The loose shield falls at 2.25, drifts at 0.4 and spins at 8 per unit of timeDelta.
            // The drift and the spin take the direction fixed when it broke.
            bool right = frontShield.CurAnim == 1;
            frontShield.PosY += timeDelta * 2.25f;
            float moveAmount = timeDelta * 0.4f;
            frontShield.PosX += right ? moveAmount : -moveAmount;
            moveAmount = timeDelta * 8f;
            frontShield.Roll += right ? moveAmount : -moveAmount;
        }

        public override void Update()
        {
            HandleDestroyedShield();
            HandleProjectile();
            // Shield sync runs after base.Update so it copies this update's body state. Once the
            // shield breaks the sync is skipped, so the loose shield moves on its own.
            base.Update();
            if (!isActive || shieldDestroyed)
				 { return; }
			
			rearShield.CurAnim = frontShield.CurAnim = tile.CurAnim;
			rearShield.CurrentAnimation.CurFrame = frontShield.CurrentAnimation.CurFrame = tile.CurrentAnimation.CurFrame;
			rearShield.Transform = frontShield.Transform = tile.Transform;
			// During attack frames after the first, the rear shield shows; at other times the
			// front one shows. Exactly one of them is visible.
			rearShield.Visible = IsAnim(anim_attack) && tile.CurrentAnimation.CurFrame > 0;
			frontShield.Visible = !rearShield.Visible;

			rearShield.ComputeVertices();
			frontShield.ComputeVertices();
			shieldDamageCounter += timeDelta;
        }

        #region AI
        public class ShieldKnightAI : PatrolAndAttackAI
        {
            protected bool hasPlayedSound;
            public ShieldKnightAI(ShieldKnight ownerCharacter, string variablePath)
                : base(ownerCharacter, 2, 6, 0, 0, 2, variablePath)
            {
                // Level 2 starts its attack 64 further away.
                if (level == 2)
                {
                    attackDistance += 64;
                }
                neverGiveUp = true;
            }

            public override void ResetAI()
            {
                //If he WAS attacking, set back up
                if (state == PatrolAndAttackStates.Attack)
                    SetStepBack();
                base.ResetAI();
            }
            protected override void HandlePatrol()
            {
                // Patrol movement only advances on walk frames 1 and 3.
                if (tile.CurrentAnimation.CurFrame == 1 || tile.CurrentAnimation.CurFrame == 3)
                    base.HandlePatrol();
            }
            protected override void HandleStepBack()
            {
                // Step-back movement pauses on frames 2 and 5.
                if (tile.CurrentAnimation.CurFrame != 5 && tile.CurrentAnimation.CurFrame != 2)
                    base.HandleStepBack();
            }
            protected override void HandleAttack()
            {
                // hasPlayedSound limits the swipe sound to once per attack; SetAttack clears it.
                if (tile.CurrentAnimation.CurFrame == 1 && !hasPlayedSound)
                {
                    hasPlayedSound = true;
                    SoundEngine.PlaySound("axeswipe");
                }
                ((ShieldKnight)character).HandleSwipe();
                base.HandleAttack();
            }
            protected override void SetAttack()
            {
                hasPlayedSound = false;
                base.SetAttack();
                ((ShieldKnight)character).StartProjectile();
            }
           
            
        }
        #endregion
        
    }
}
