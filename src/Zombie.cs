/*
 * Implements a zombie enemy with a shared loaded tile, difficulty-based health and swipe strength,
 * a frame-timed swipe attack and a dormant corpse mode. The first Zombie built loads zombie.xml
 * into the static baseTile, adjusts it, and appends four single-frame corpse animations; every
 * zombie then clones that tile. The nested ZombieAI adapts the patrol-and-attack behaviour: it
 * adds sounds, pauses movement on certain frames, and checks swipe hits. SetCorpse leaves a zombie
 * lying inactive until damage or activation wakes it. Update then runs HandleCorpse, which stands
 * it up once it lands.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class Zombie : BipedalEnemy
    {
        #region ZombieAI

        public class ZombieAI : PatrolAndAttackAI
        {
            /// <summary>
            /// The cast holds because the only constructor accepts a Zombie.
            /// </summary>
            protected Zombie zombie { get { return (Zombie)character; } }

            public ZombieAI(Zombie ownerCharacter)
                : base(ownerCharacter, anim_Walk, anim_Swipe, anim_FallDown, anim_StandUp, anim_StepBack,
                    StringHelper.Home + "Variables\\Zombie\\PatrolAndAttackAI.txt")
            {
            }

            protected override float FindChargeSpeed()
            {
                Character closestHero = ClosestHero();

                // The charge is faster against an InvasionTrooper. For example, with patrolSpeed 2
                // and timeDelta 1, the speed is 2.8 instead of 2.5.
                if (closestHero is InvasionTrooper)
                    return patrolSpeed * timeDelta * 1.4f; 
                else
                    return patrolSpeed * timeDelta * 1.25f;
            }

            public override void ResetAI()
            {
                // A corpse ignores resets; it leaves corpse mode only through HandleCorpse.
                if (zombie.isCorpse)
                    return;

                base.ResetAI();
            }

            protected override void HandleAttack()
            {
                // This runs on every attack frame, but CheckAttackCollision acts only on swipe
                // frame 3.
                zombie.CheckAttackCollision();

                base.HandleAttack();
            }

            protected override void HandlePatrol()
            {
                // Movement is skipped on walk frames 0 and 3, so the zombie stands still during
                // those frames.
                if (tile.CurrentAnimation.CurFrame != 0 && tile.CurrentAnimation.CurFrame != 3)
                    base.HandlePatrol();
            }
            protected override void HandleStepBack()
            {
                // Movement is likewise skipped on step-back frames 5 and 2.
                if (tile.CurrentAnimation.CurFrame != 5 && tile.CurrentAnimation.CurFrame != 2)
                    base.HandleStepBack();
            }

            protected override void SetStepBack()
            {
                base.SetStepBack();

                // The sound plays only when the zombie is on screen.
                if(!objectLayer.IsOutsideScreen(rectMask.MainRect))
                    SoundEngine.PlaySound("zombiewhisper");
            }

            protected override void SetPatrol()
            {
                base.SetPatrol();

                // A random start frame and counter keep several patrolling zombies from animating
                // in step.
                tile.CurrentAnimation.CurFrame = Gus.NextInt(0, tile.CurrentAnimation.NumFrames);
                tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, tile.CurrentFrame.AnimLength);

                if(!objectLayer.IsOutsideScreen(rectMask.MainRect))
                    SoundEngine.PlaySound("zombiewhisper");
            }

            protected override void SetAttack()
            {
                // Once the heroes are dead, no attack starts and no swipe sound plays.
                if (objectLayer.HerosDead)
                    return;

                SoundEngine.PlaySound("swipe");

                base.SetAttack();
            }

            public override void Update()
            {
                tile.CurrentAnimation.AnimCounter += timeDelta;
                base.Update();
            }
        }

        #endregion

        /// <summary>
        /// Each even index is paired with the next odd index. LoadTile builds each odd animation as
        /// the mirror of the even one before it.
        /// </summary>
        public const int anim_Walk = 0;
        public const int anim_StaggerBack = 2;
        public const int anim_Temp = 4;
        public const int anim_Swipe = 6;
        public const int anim_Decapitate = 8;
        public const int anim_FallDown = 10;
        public const int anim_StandUp = 12;
        public const int anim_StepBack = 14;
        public const int anim_Corpse = 16;

        protected int swipeStrength;
        protected bool isCorpse;

        /// <summary>
        /// This tile is shared by every zombie and loaded only once. FreeStatics clears it so the
        /// next zombie reloads it.
        /// </summary>
        protected static Tile baseTile;

        /// <summary>
        /// A reusable swipe hit box, 20 by 32 units. CheckAttackCollision moves it to the zombie's
        /// position each time it runs.
        /// </summary>
        protected RectangleF mask;

        public override bool totallyDestroyed
        {
            get
            {
                return base.totallyDestroyed;
            }
        }

        protected override float iceResistance { get { return 60; } }

        #region Constructors

        public Zombie(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            takeDamageAnim = anim_StaggerBack;
            deathAnim = anim_Decapitate;
            // The health and strength set here are overwritten by SetDifficultyParams at the end
            // of the constructor.
            maxHealth = 10;

            this.swipeStrength = 5;

            this.maxSpeedX = 5f;
            this.health = 10;

            // This must run before SetDifficultyParams, which assigns a texture to every frame of
            // the tile.
            LoadTile();

            this.ai = new ZombieAI(this);

            mask = new RectangleF(0, 0, 20, 32);

            this.fallDownAnim = anim_FallDown;
            this.standUpAnim = anim_StandUp;

            SetDifficultyParams();
            
        }

        #endregion

        protected override void SetDifficultyParams()
        {
            // Levels 1 and 2 give 3 health and strength 4, and level 3 gives 20 and 6. Any other
            // level keeps 3 health and the constructor's strength of 5. Hard difficulty doubles
            // health, so level 3 on Hard has 40.
            float default_health = 3f;

            string textureName;

            switch (level)
            {
                case 1:

                    default_health = 3;
                    swipeStrength = 4;

                    break;

                case 2:

                    default_health = 3;

                    swipeStrength = 4;

                    break;

                case 3:

                    default_health = 20;
                    swipeStrength = 6;

                    break;
            }

            if (Parasitus.GameDifficulty == Difficulty.Hard)
                default_health *= 2;

            health = maxHealth = default_health;

            textureName = "zombie";

            switch (level)
            {
                case 1:

                    textureName = "Zombie";

                    break;
                case 2:

                    textureName = "Zombie";
                    break;

                case 3:

                    textureName = "ZombieStrong";

                    break;
            }

            // Every frame of this zombie's tile is given the texture for its level.
            Texture2D texture = SceneManager.Media.CreateTexture2DFromFile(textureName);

            foreach (FrameAnimation animation in tile.Animations)
            {
                foreach (Frame frame in animation.Frames)
                {
                    frame.Texture = texture;
                }
            }
        }

        protected override void HandleDeath()
        {
            if (!isDead)
            {
                return;
            }

            // Die is called once the death animation finishes, and blood is launched while its
            // frame is below 5. Nothing happens until isDead is set.
            if (tile.CurrentAnimation.Finished)
                Die(new Vector2(CentrePos.X, rectMask.BottomLeftPos.Y), new Vector2(12, 1));

            if(tile.CurrentAnimation.CurFrame < 5)
                LaunchBlood(0.25f, CentrePos);
   
        }

        public void CheckAttackCollision()
        {
            // Hits are checked only on swipe frame 3. The box is placed ahead of the zombie:
            // facing right, it starts one body width past Pos.X; facing left, it starts 20 units
            // behind Pos.X. For example, Pos.X 100 facing left gives a box from 80 to 100.
            if (tile.CurrentAnimation.CurFrame != 3)
                return;

            Vector2 pos = Pos + new Vector2(FaceRight ? standardMaskInfo.dimensions.X : -mask.Width, 0);

            mask.X = pos.X;
            mask.Y = pos.Y;

            Character hero = terrain.IsCollidingWithHero(mask);

            // A null result means the swipe missed. Only the hero returned by IsCollidingWithHero
            // is damaged.
            if (hero == null)
                return;

            CheckAttack(hero.BodyMask.TerrainObject, swipeStrength);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Update()
        {
            if (isCorpse)
                HandleCorpse();

            base.Update();
        }

        public override bool CanUpdateAI()
        {
            // No AI runs while the zombie is a corpse.
            return base.CanUpdateAI() && !isCorpse;
        }

        public override void SetVariables()
        {
            this.jumping.Inverse = true;

            string sPath = StringHelper.Home + "Variables\\Zombie\\";

            this.jumping.SetVariablesFromFile(sPath + "jumping.txt");

            base.SetVariables();
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {

            // Any bullet deals exactly 1 damage, whatever value is passed in, so a 3-health zombie
            // needs three bullet hits.
            if (giver is Bullet)
                damage = 1;

            // Damage to a dormant corpse activates it. HandleCorpse then lets it fall and stand
            // up.
            if (isCorpse && !isActive)
                SetActive();

            return base.TakeDamage(giver, damage, stun);

        }

        #region Helper functions

        protected void LoadTile()
        {
            if (baseTile == null)
            {
                XElement node;
                string sNodePath = StringHelper.Home + @"Characters\Enemies\zombie.xml";
                node = WimbledonGlobal.GetRootNode(sNodePath);

                baseTile = new Tile(charLayer);
                baseTile.Import(node);

                // Frame 4 of the fall-down animation is lengthened before the mirroring step,
                // which copies from even indices into odd ones.
                baseTile.Animations[anim_FallDown].Frames[4].AnimLength = 750;

                // This loop needs an even animation count, because it writes a mirror of animation
                // c into c+1.
                for (int c = 0; c < baseTile.Animations.Count; c += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[c + 1], baseTile.Animations[c]);
                }


                for (int c = 0; c < baseTile.Animations.Count; c++)
                {
                    // Every frame length is scaled by 0.8. Even and odd animations get different
                    // deviations to suit each facing direction.
                    baseTile.Animations[c].FrameLengthMultiplier(0.8f);

                    if (c % 2 == 0)
                        baseTile.Animations[c].AddDeviation(new Vector2(16, 24));
                    else
                        baseTile.Animations[c].AddDeviation(new Vector2(12, 24));

                }

                // Adds four single-frame corpse animations taken from a 2-by-2 grid of source
                // positions: x 384 or 400, y 384 or 448. Each one's mirroring is chosen at random
                // once per load, so every zombie shares those choices until FreeStatics runs.
                for (int c = 0; c < 2; c++)
                {
                    for (int d = 0; d < 2; d++)
                    {
                        bool mirror = Convert.ToBoolean(Gus.NextInt(0, 2));

                        FrameAnimation deathAnim = new FrameAnimation(0, false);
                        deathAnim.AddFrame(new Frame(baseTile.CurrentFrame.Texture, new Vector2(384 + (16 * c), 384 + (64 * d)), new Vector2(12, 52), Vector2.Zero, 10, mirror, false));
                        deathAnim.AddDeviation(new Vector2(40, 42));

                        baseTile.AddAnimation(deathAnim);
                    }
                }
            }

            // Each zombie gets its own Tile, filled from baseTile and added to the character
            // layer.
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);

            standardMaskInfo = new RectMaskInfo(new Vector2(40, 42), new Vector2(12, 46));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 42), new Vector2(12, 46));

            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);

            SetMaskCat();

            charLayer.AddTile(tile);
        }

        public void SetCorpse()
        {
            // A corpse is inactive and ignores gravity but stays visible. It shows a random corpse
            // animation with its origin centred horizontally, and uses the crawl mask.
            isActive = false;
            MaskIgnoreGravity = true;
            tile.Visible = true;
            tile.Origin = new Vector3(tile.Dimensions.X / 2, 0, 0);
            tile.SetAnimation(anim_Corpse + Gus.NextInt(0, 4));
            isCorpse = true;
            rectMask.SetMaskInfo(crawlMaskInfo, false);
        }

        public override void SetActive()
        {
            if (isActive)
                return;

            // A zombie that is not a corpse gets the normal base activation.
            if (!isCorpse)
            {
                base.SetActive();
                return;
            }

            tile.Visible = true;
            IsActive = true;

            if (!isCorpse)
            {
                this.fadingIn = true;
                fade = 0;
                tile.SetVertColour(-1, new Color(0, 0, 0, 0));
            }
        }

        public void HandleCorpse()
        {
            if (!isCorpse)
                return;

            // While dormant, the tile follows the body mask's world transform.
            if (!isActive)
            {
                bodyMask.Update();

                tile.Pos = -bodyMask.Deviation;
                tile.Transform = bodyMask.TerrainObject.World;

                return;
            }

            // Once the corpse is active, gravity applies again. When it lands, it leaves corpse
            // mode, takes the standard mask and stands up.
            MaskIgnoreGravity = false;

            if (OnGround)
            {
                isCorpse = false;
                tile.Roll = 0;
                takingDamage = true;
                rectMask.SetMaskInfo(standardMaskInfo, true);
                SetStandUp();
            }
        }

        protected override void SetDeathAnimation()
        {
            base.SetDeathAnimation();

            SoundEngine.PlaySound("zombiesplatter");
        }

        /// <summary>
        /// The next Zombie constructed reloads baseTile, which also re-rolls the corpse mirroring.
        /// </summary>
        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override void ThrowBack()
        {
            base.ThrowBack();
        }

        protected override void CompletelyFaded()
        {
            base.CompletelyFaded();
        }

        #endregion
    }

}
