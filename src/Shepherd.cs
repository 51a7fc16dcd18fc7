/*
 * Defines a dog enemy whose attack is a bark followed by a leap at the hero. Sprite data is loaded
 * once into a shared static tile and cloned into each instance's own tile, and FreeStatics drops
 * that cache. The nested ShepherdAI extends patrol-and-attack behaviour. Starting an attack plays
 * a bark for a fixed time, then launches a jump at 2.5 times patrol speed. While the dog is
 * airborne, any overlap with a hero is checked as an attack. Taking damage stops the leap.
 */
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    /// <summary>
    /// Shepherd dog enemy
    /// </summary>
    public class Shepherd : BipedalEnemy
    {
        #region data

        /// <summary>
        /// Animations come in pairs: each even index is the right-facing version, and the next odd
        /// index is its mirrored left-facing version.
        /// </summary>
        protected const int anim_intimidate = 0;
        protected const int anim_wagTail = 2;
        protected const int anim_bark = 4;
        protected const int anim_launch = 6;
        protected const int anim_run = 8;
        protected const int anim_hurt = 10;
        protected const int anim_fallDown = 12;
        protected const int anim_getUp = 14;
        protected const int anim_die = 16;

        protected override float iceResistance
        {
            get 
            {
                return 1;
            }
        }

        #endregion

        #region init

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Shepherd(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // The tile is loaded before the animation indices and AI are set, and SetVariables
            // runs last so the jump settings come from the shepherd file.
            LoadTile();
            deathAnim = anim_die;
            standUpAnim = anim_getUp;
            fallDownAnim = anim_fallDown;
            // Health is 10 on Hard, otherwise 5. The maximumHealth passed in is overwritten.
            health = maxHealth = Parasitus.GameDifficulty == Difficulty.Hard ? 10 : 5;
            ai = new ShepherdAI(this, StringHelper.Home + @"Variables\Shepherd\PatrolAndAttackAI.txt");
            SetVariables();
        }

        #endregion

        public override void SetVariables()
        {
            base.SetVariables();
            // Base variables are set first, and the jumping values loaded from file then replace
            // them.
            jumping.SetVariablesFromFile(StringHelper.Home + @"Variables\Shepherd\jumping.txt");
        }

        protected static Tile baseTile;
        protected void LoadTile()
        {
            // The XML is parsed only for the first shepherd; later ones reuse baseTile until
            // FreeStatics clears it.
            if (baseTile == null)
            {
                string xmlPath = StringHelper.Home + @"Characters\\Enemies\\shepherd.xml";
                node = WimbledonGlobal.GetRootNode(xmlPath);
                baseTile = new Tile(base.charLayer);
                baseTile.Import(node);
                // Each odd animation is set as the mirror of the even one before it, so the file
                // must hold an even number of animations.
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i + 1], baseTile.Animations[i]);
                }
                for (int i = 0; i < baseTile.Animations.Count; i++)
                {
                    // Even (right) animations are offset by (16, 24) and odd (left) ones by (12,
                    // 24).
                    if (i % 2 == 0)
                    {
                        baseTile.Animations[i].AddDeviation(new Vector2(16f, 24f)); // right
                    }
                    else
                    {
                        baseTile.Animations[i].AddDeviation(new Vector2(12f, 24f)); // left
                    }
                }
            }

            // Sharing the same tile makes this tile part of the same layer as the base tile,
            // so we create a new tile and copy all the info over
            tile = new Tile(base.charLayer);

            // Copy the information from the base tile to the new tile
            tile.CloneInfo(baseTile);

            standardMaskInfo = new RectMaskInfo(new Vector2(28, 48), new Vector2(28, 16));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            SetMaskCat();
            // Each instance adds its own tile to charLayer, with the body mask built from the
            // standard mask info.
            base.charLayer.AddTile(tile);
        }

        public static void FreeStatics()
        {
            // The next shepherd created after this call reloads the tile from XML.
            baseTile = null;
        }

        #endregion

        #region Update

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // A hit cancels any leap by zeroing its speed before the base handles the damage and
            // supplies the result.
            leapSpeed = 0;
            return base.TakeDamage(giver, damage, stun);
        }

        protected override void SetDeathAnimation()
        {
            base.SetDeathAnimation();
            // The howl plays after the base has set the death animation.
            SoundEngine.PlaySound("doghowl");
        }

        public override void Update()
        {
            base.Update();
        }

        #endregion
        #region AI

        public class ShepherdAI : PatrolAndAttackAI
        {
            #region Data

            /// <summary>
            /// barkLimit is the bark length in time units. With timeDelta 1, the leap starts on the
            /// 51st frame, when barkTime first exceeds 50.
            /// </summary>
            const int barkLimit = 50;
            float barkTime;
            bool barking = false;

            #endregion
            #region Init

            public ShepherdAI(Shepherd ownerCharacter, string variablePath)
                : base(ownerCharacter, 8, 6, 12, 14, 8, variablePath)
            {
            }

            #endregion
            #region Update

            public override void Update()
            {
                base.Update();
            }

            #endregion
            #region Helpers

            #region Control

            #region Attack

            #region Bark

            protected void HandleBark()
            {
                barkTime += timeDelta;
                // The bark animation is pushed forward by an extra five times timeDelta each
                // frame.
                tile.CurrentAnimation.AnimCounter += timeDelta * 5;
                if (barkTime > barkLimit)
                {
                    barkTime = 0;
                    SetJump();
                    barking = false;
                }
            }

            protected void SetBark()
            {
                barkTime = 0;
                // The odd, left-facing bark is chosen when DirFromHero.X is positive. The bark
                // sound is skipped once the object layer reports the heroes dead.
                tile.SetAnimation(character.DirFromHero.X > 0 ? anim_bark + 1 : anim_bark);
                if (!objectLayer.HerosDead)
                {
                    SoundEngine.PlaySound("dogbark");
                }
                barking = true;
            }

            #endregion //Bark

            #region Jump

            protected override void SetAttack()
            {
                base.SetAttack();
                // Every attack starts with a bark, and HandleBark starts the leap later.
                SetBark();
            }

            protected void SetJump()
            {
                // This calls base.SetAttack rather than SetAttack, because the override would
                // start a new bark instead of the jump.
                base.SetAttack();
                float walkSpeed = patrolSpeed * 2.5f;
                // Leap speed is 2.5 times patrol speed, signed by facing: with patrolSpeed 2 and
                // facing left, it is -5.
                character.LeapSpeed = (faceRight ? walkSpeed : -walkSpeed);
                character.StartJump();
            }

            #endregion //Jump

            protected override void HandleAttack()
            {
                // While barking, the base attack handling is skipped entirely.
                if (barking)
                {
                    HandleBark();
                    return;
                }
                base.HandleAttack();

                TerrainObject t = terrain.IsCollidingWithHero(character.BodyMask.TerrainObject);
                if (t == null)
                {
                    return;
                }

                // Contact counts as an attack only while the dog is off the ground.
                if (!character.OnGround)
                {
                    character.CheckAttack(t, 2);
                }
            }

            #endregion //Attack

            #endregion
            #endregion
        }

        #endregion
    }
}
