/*
 * A playable sword-wielding hero built on BasicHero. The constructor loads every sprite animation
 * into the tile, with indices that must match the anim_ constants. It also sets collision masks,
 * reads movement tuning from text files and attaches a Sword. Each Update first moves the hero for
 * an active slide or shoryuken and then calls the base update, so those position and leap-speed
 * changes feed into the base movement. After that it positions and fades a floating head sprite
 * that starts a Conversation once fully shown and fades out when the conversation expires. The
 * damage, fall, crawl and death overrides check the sword's attack state so that attacks,
 * invulnerable moves and knockback do not conflict.
 */
namespace Invasion
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Wimbledon;

    public class Ninja : BasicHero
    {
        /// <summary>
        /// Named animations sit on even tile indices. LoadAnimations adds a FrameAnimation with no
        /// appended frames to each odd slot between them, which is why every constant steps by 2.
        /// For example, anim_StrikeOne is 12 + 6 = 18 and anim_Block is 26.
        /// </summary>
        public const int anim_Stand = 0;
        public const int anim_Run = 2;
        public const int anim_Jump = 4;
        public const int anim_Fall = 6;
        public const int anim_WallJump = 8;
        public const int anim_Crawl = 10;
        public const int anim_Flip = 12;
        public const int anim_TakeDamage = 14;
        public const int anim_Die = 16;
        public const int anim_StrikeOne = anim_Flip + 6;
        public const int anim_Block = anim_StrikeOne + 8;
        public const int anim_FallDown = anim_Block + 2;
        public const int anim_StandUp = anim_FallDown + 2;
        public const int anim_Shoryuken = anim_StandUp + 2;
        public const int anim_ShoulderBarge = anim_Shoryuken + 2;
        public const int anim_GrenadeLauncher = anim_ShoulderBarge + 2;
        public const int anim_FinalCombo = anim_GrenadeLauncher + 2;

        protected float slideCounter;
        protected bool shoryuken;
        protected bool airShoryuken;

        protected int headConvoNum;
        protected float headConvoCounter;
        protected bool headFullVisible;
        protected bool headFading;
        public bool PermHead;
        protected bool doneNewConvo;
        protected Tile floatHead;

        protected override float iceResistance
        {
            get { return 10f; }
        }

        protected Sword sword
        {
            get { return (Sword)this.weapon; }
        }

        /// <summary>
        /// Covers indices 18 to 26 inclusive: the four strike animations, the block animation and
        /// the odd slots between them.
        /// </summary>
        protected bool isAttackAnim
        {
            get { return this.tile.CurAnim >= anim_StrikeOne && this.tile.CurAnim <= Ninja.anim_Block; }
        }

        /// <summary>
        /// LoadTile must run first because the lines after it set the tile origin, pick inner
        /// animations and give the tile to the sword. The sword property casts weapon, so it is
        /// only usable once weapon is assigned further down.
        /// </summary>
        public Ninja(ObjectLayer objectLayer, int maximumHealth, PlayerDevice playerDevice, bool isArtificialIntelligence)
            : base(objectLayer, maximumHealth, playerDevice, isArtificialIntelligence)
        {
            this.LoadTile();
            this.fallDownAnim = Ninja.anim_FallDown;
            this.standUpAnim = Ninja.anim_StandUp;
            this.deathAnim = Ninja.anim_Die;
            this.blocking = new Block(this, Ninja.anim_Block);

            this.useFire = true;
            this.health = this.maxHealth = 15;

            this.SetVariables();
            this.tile.Origin = new Vector3(44, 52, 0);

            this.SetMaskCat();

            this.SetInnerAnims(Ninja.anim_Stand, Ninja.anim_Run, Ninja.anim_Jump, Ninja.anim_Fall, 
                Ninja.anim_Crawl, Ninja.anim_WallJump, Ninja.anim_Flip, Ninja.anim_TakeDamage);

            this.weapon = new Sword(this);

            if (!this.isAI)
                this.hud = new HeroHud(this);

            this.thrownBackAccel = 0.2f;
            this.thrownBackStart = 2f;

            // Starts on slot 1, the slot directly after anim_Stand.
            this.tile.CurAnim = 1;
        }

        public override void AddComboCharge(float value)
        {
            // Every combo charge also triggers a 0.25 rumble before the base adds the value.
            this.SetRumble(0.25f);
            base.AddComboCharge(value);
        }

        public override void KillSounds()
        {
            this.weapon.NewSceneCleanup();
        }

        public override void Dispose()
        {
            // The sword tile and the floating head were added to their layers by this class, so
            // they are removed here in addition to the base cleanup.
            base.Dispose();
            this.ObjectLayer.TileLayer.RemoveTile(this.sword.Tile);
            this.personalityLayer.RemoveTile(this.floatHead);
        }

        public override void NewSceneCleanup()
        {
            this.weapon.NewSceneCleanup();
        }

        /// <summary>
        /// Runs on every update while dead. On the first call, the states list is still non-empty:
        /// it is cleared, terrain collision is removed and fade restarts at 255. Later calls skip
        /// that block and only lower fade by 2.5 per unit of timeDelta, clamped at 0. With
        /// timeDelta 1, reaching 0 takes 102 calls (255 / 2.5). The hero tile and the sword tile
        /// fade together.
        /// </summary>
        public override void Die(Vector2 dev, Vector2 rand)
        {
            if (this.states.Count > 0)
            {
                this.states.Clear();
                this.terrain.RemoveCollisionObject(this.BodyMask.TerrainObject);
                this.fade = 255f;
                this.hasFaded = false;
            }
            this.fade -= 2.5f * this.timeDelta;
            if (this.fade < 0)
                this.fade = 0;
            this.DeathFade(this.tile, rand);
            this.DeathFade(this.sword.Tile, rand);
        }

        public override void SetVariables()
        {
            this.jumping.Inverse = true;
            string path = StringHelper.Home + @"Variables\CoatNinja\";
            this.jumping.SetVariablesFromFile(path + "jumping.txt");

            CounterVariable running = new CounterVariable();
            running.SetVariablesFromFile(path + "running.txt");
            this.runningSpeed = running.TargetSpeed;

            base.SetVariables();
        }

        #region Conversation

        /// <summary>
        /// Shows the head opaque black, so it is invisible under the layer's Blend.One mode. It
        /// resets the counter that fade-in raises to 255 and disables player controls until
        /// fade-out. A convoNum of -1 shows the head without starting a conversation.
        /// </summary>
        public void InitializeFloatHead(int convoNum)
        {
            this.floatHead.Visible = true;
            this.headFullVisible = false;
            this.headFading = false;
            this.headConvoNum = convoNum;
            this.headConvoCounter = 0;
            this.floatHead.SetVertColour(-1, new Color(0, 0, 0, 255));
            this.controls.Enable = false;
            this.doneNewConvo = false;
        }

        /// <summary>
        /// Starts the fade from full brightness and hands control back to the player. Clearing
        /// doneNewConvo stops UpdateFloatHead from triggering this fade again.
        /// </summary>
        public void SetFloatHeadFadeout()
        {
            this.headFading = true;
            this.doneNewConvo = false;
            this.Controls.Enable = true;
            this.headConvoCounter = 255f;
        }

        protected void HandleFloatHeadFadeOut()
        {
            // The counter drops by timeDelta per update, so with timeDelta 1 a full fade from 255
            // takes about 256 updates. At 0 the head is hidden and fading stops.
            this.headConvoCounter -= this.timeDelta;

            if (this.headConvoCounter < 0)
            {
                this.headConvoCounter = 0;
                this.headFading = false;
                this.floatHead.Visible = false;
            }

            // The counter is clamped to 0..255 above, so the byte cast never wraps. The same value
            // is written to all four channels, dimming colour and alpha together.
            byte n = (byte)this.headConvoCounter;
            this.floatHead.SetVertColour(-1, new Color(n, n, n, n));
        }

        /// <summary>
        /// Returns early when the head is hidden, so fade-in only runs after InitializeFloatHead.
        /// Once headFullVisible is set, the colour is no longer rewritten.
        /// </summary>
        protected void HandleFloatHeadFadeIn()
        {
            if (!this.floatHead.Visible)
                return;

            if (!this.headFullVisible)
            {
                this.headConvoCounter += this.timeDelta;

                // Reaching 255 marks the head fully shown. It also sets doneNewConvo, which is
                // what later allows UpdateFloatHead to start the fade-out.
                if (this.headConvoCounter > 255)
                {
                    this.headConvoCounter = 255;
                    this.headFullVisible = true;
                    this.doneNewConvo = true;
                    if (this.headConvoNum > -1)
                        Conversation.StartConversation(this.headConvoNum, true);
                }

                byte n = (byte)this.headConvoCounter;
                this.floatHead.SetVertColour(-1, new Color(n, n, n, n));
            }
        }
        #endregion

        /// <summary>
        /// FixFrames edits animation slots 7 and 27 by index, so it has to come after
        /// LoadAnimations. The floating head goes on the personality layer with a 0.35 scale from a
        /// 51x62 region of its texture.
        /// </summary>
        protected virtual void LoadTile()
        {
            this.tile = new Tile(this.charLayer);

            this.LoadAnimations();
            this.CreateMasks();
            this.FixFrames();
            this.LoadTrails(5, 4);
          
            this.charLayer.AddTile(this.tile);
            
            this.AddEffects();

            this.floatHead = new Tile(this.personalityLayer, base.SceneManager.Media.CreateTexture2DFromFile("boho.png"),
                new Rectangle(896, 384, 51, 62), Vector2.Zero, Vector3.Zero, new Vector2(0.35f), Vector3.Zero, true, false);
            this.personalityLayer.BlendMode = Blend.One;
            this.floatHead.Visible = false;

            this.personalityLayer.AddTile(this.floatHead);
        }

        /// <summary>
        /// The secondary player device gets a differently coloured sheet. Every frame is a 64x64
        /// cell, and sheet offsets are written as multiples of 16. For example, (4 * 16, 36 * 16)
        /// is pixel (64, 576).
        /// </summary>
        public void LoadAnimations()
        {
            string coatFileName = "coatninja.png";
            if (this.playerDevice == PlayerDevice.secondary)
                coatFileName = "coatninjablue.png";
            Texture2D coatTex = base.SceneManager.Media.CreateTexture2DFromFile(coatFileName);


            Vector2 siz = new Vector2(64);
            int stepHoldLength = 80;

            // Slots are added strictly in index order: real animation at each even index,
            // frame-less FrameAnimation at each odd one. Inserting or removing an AddAnimation
            // call shifts every later constant out of step.
            FrameAnimation anim = new FrameAnimation(0, true);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0), siz, 4, stepHoldLength);
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, true));

            anim = new FrameAnimation(0, true);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 64), siz, 8, 60);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, true));

            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 128), siz, 6, stepHoldLength);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, true));

            anim = new FrameAnimation(0, true);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(192, 704), siz, 3, stepHoldLength);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, false));

            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 640), siz, 4, stepHoldLength / 2);
            anim.AddDeviation(new Vector2(-6, 8));
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, false));

            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 192), siz, 2, stepHoldLength);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, false));

            anim = new FrameAnimation(2, true);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(4f * 16, 36 * 16), siz, 7, 40);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, false));

            anim = new FrameAnimation(0, true);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(8 * 16, 12 * 16), siz, 2, stepHoldLength);
            this.tile.AddAnimation(anim);
            this.tile.AddAnimation(new FrameAnimation(0, false));

            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(8 * 16, 12 * 16), siz, 2, stepHoldLength);
            this.tile.AddAnimation(anim);

            // Attack animations share one timing shape: a longer first frame (startLength) and a
            // long held last frame (anticipationLength). For the first strike, 2 frames plus 3
            // frames give 5 frames timed 80, 40, 40, 40, 200.
            const int strikeLength = 40;
            const int anticipationLength = 200;
            const int startLength = 80;

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(24 * 16, 20 * 16), siz, 2, strikeLength);
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 24 * 16), siz, 3, strikeLength);
            // Frame lengths are overridden after appending, because AppendFramesToAnim gives every
            // frame the same length.
            anim.Frames[0].AnimLength = startLength;
            anim.LastFrame.AnimLength = anticipationLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(16 * 16, 24 * 16), siz, 4, strikeLength);
            anim.Frames[0].AnimLength = startLength;
            anim.LastFrame.AnimLength = anticipationLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 28 * 16), siz, 4, strikeLength);
            anim.Frames[0].AnimLength = startLength;
            anim.LastFrame.AnimLength = anticipationLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(4 * 16, 32 * 16), siz, 7, strikeLength);
            anim.Frames[0].AnimLength = startLength;
            anim.LastFrame.AnimLength = anticipationLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 56 * 16), siz, 6, strikeLength);
            anim.Frames[0].AnimLength = stepHoldLength;
            anim.LastFrame.AnimLength = stepHoldLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0 * 16, 48 * 16), siz, 7, stepHoldLength);
            anim.Frames[0].AnimLength = stepHoldLength;
            anim.LastFrame.AnimLength = anticipationLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 52 * 16), siz, 6, stepHoldLength);
            anim.Frames[0].AnimLength = stepHoldLength;
            anim.LastFrame.AnimLength = stepHoldLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            // Shoryuken is three frames from row 56 * 16, then one frame from row 28 * 16. Its
            // first frame is doubled to 160.
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 56 * 16), siz, 3, stepHoldLength);
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 28 * 16), siz, 1, stepHoldLength);
            anim.Frames[0].AnimLength = stepHoldLength * 2;
            anim.LastFrame.AnimLength = stepHoldLength;
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            // Shoulder barge is two single frames. The last frame is held four times as long
            // (320), and HandleSlide does not move the hero while frame 0 is showing.
            anim.AppendFramesToAnim(coatTex, new Vector2(20 * 16, 40 * 16), siz, 1, stepHoldLength, true);
            anim.AppendFramesToAnim(coatTex, new Vector2(16 * 16, 40 * 16), siz, 1, stepHoldLength, true);
            anim.Frames[0].AnimLength = stepHoldLength;
            anim.LastFrame.AnimLength = 4 * stepHoldLength;
            anim.AddDeviation(new Vector2(0,8));
            this.tile.AddAnimation(anim);

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 16 * 16), siz, 8, stepHoldLength);
            anim.AppendFramesToAnim(coatTex, new Vector2(0, 20 * 16), siz, 3, stepHoldLength);
            anim.Frames[0].AnimLength = stepHoldLength * 2;
            anim.LastFrame.AnimLength = stepHoldLength;
            this.tile.AddAnimation(anim);

            stepHoldLength = 50;

            this.tile.AddAnimation(new FrameAnimation(0, false));
            anim = new FrameAnimation(0, false);
            anim.Frames.Clear();
            // Builds the final combo from existing frames: i takes 0, 2, 4, 6, so frames are
            // copied from slots 19, 21, 23 and 25. New Frame objects are created, so the speed
            // change below does not touch the source animations.
            for (int i = 0; i < 8; i += 2)
            {
                for (int j = 0; j < this.tile.Animations[anim_StrikeOne + i + 1].NumFrames; j++)
                {
                    anim.AddFrame(new Frame(this.tile.Animations[anim_StrikeOne + i + 1].Frames[j]));
                }
            }
            anim.Loop = true;
            // The 0.25 multiplier makes the combo loop play fast; for example, a frame length of
            // 40 becomes 10.
            anim.FrameLengthMultiplier(0.25f);
            this.tile.AddAnimation(anim);
        }

        protected void FixFrames()
        {
            // Slot 7 follows anim_Fall and slot 27 follows anim_Block. Slot 7 gets a (0, 16)
            // offset, and slot 27's frame lengths are scaled by 0.5.
            this.tile.Animations[7].AddDeviation(new Vector2(0, 16));
            this.tile.Animations[27].FrameLengthMultiplier(0.5f);

            this.SetMirrorFrames(Vector2.Zero, Ninja.anim_Stand);
        }

        protected void CreateMasks()
        {
            // Each mask is given by an offset and a size inside the 64x64 frame. The crawl mask
            // keeps the 12-wide body but shortens it to 20 and moves it down to y 44, so the feet
            // stay in place.
            this.standardMaskInfo = new RectMaskInfo(new Vector2(26, 22), new Vector2(12, 42));
            this.crawlMaskInfo = new RectMaskInfo(new Vector2(26, 44), new Vector2(12, 20));
            this.wallSlideMaskInfo = new RectMaskInfo(new Vector2(26, 22), new Vector2(12, 20)); 
            this.bodyMask = new RectangularMask(this, this.standardMaskInfo.dev, this.standardMaskInfo.dimensions, 100);
        }

        public override void ResetToLayer()
        {
            base.ResetToLayer();

            // Removing before re-adding ensures the sword tile is in charLayer only once after the
            // base reset.
            base.charLayer.RemoveTile(this.sword.Tile);
            base.charLayer.AddTile(this.sword.Tile);
        }

        protected bool AimUpPressed()
        {
            // With relative shoulder buttons, aiming up uses the shoulder on the side the hero
            // faces. Otherwise it is always the right shoulder.
            if (this.relativeShoulderButtons)
            {
                return (this.FaceRight && this.controls["RightShoulder", true]) || (!this.FaceRight && this.controls["LeftShoulder", true]);
            }
            return this.controls["RightShoulder", true];
        }

        protected override bool EndFall()
        {
            if (!base.EndFall())
                return false;

            // Landing while in the flip animation ends any flip attack the sword is running.
            if (this.IsAnim(anim_Flip))
                this.weapon.Finish();

            return true;
        }

        public override void SetBail()
        {
            base.SetBail();
            this.sword.EnableFlipAttacking();
        }

        /// <summary>
        /// Skipped during a sword attack so that idle handling does not override the attack
        /// animation.
        /// </summary>
        public override void CheckStand()
        {
            if (this.weapon.IsAttacking)
                return;
            base.CheckStand();
        }

        public override void CheckWallSlide()
        {
            if (this.IsAnim(anim_Shoryuken))
                return;
            base.CheckWallSlide();
        }

        public void SetSlide()
        {
            // Does nothing while already sliding, so an ongoing slide keeps its current counter.
            if (this.states.Contains(State.Slide))
                return;
            this.states.Add(State.Slide);
            // slideCounter is both the remaining slide and the speed. HandleSlide lowers it by 0.4
            // per timeDelta, so with timeDelta 1 a slide from 9 lasts 23 updates and one from 7
            // lasts 18.
            this.slideCounter = 9f;
        }

        public void SetShoulderBarge()
        {
            this.SetSlide();
            // Set after SetSlide, so the barge uses 7 even if a slide was already running.
            this.slideCounter = 7f;
        }

        public void HandleSlide()
        {
            // While the barge is on its first frame, the counter and position stay frozen.
            if (this.IsAnim(anim_ShoulderBarge) && this.tile.CurrentAnimation.CurFrame == 0)
                return;
            this.slideCounter -= this.timeDelta * 0.4f;
            if (this.slideCounter < 0)
            {
                // The sword's attack ends together with the slide.
                this.sword.Finish();
                this.states.Remove(State.Slide);
                return;
            }
            float newTimeDelta = this.timeDelta;
            if (!this.FaceRight)
                newTimeDelta *= -1;

            // Movement per update is slideCounter × timeDelta along WalkDir, negated when facing
            // left. Because the counter is lowered first, a fresh slide from 9 moves 8.6 on its
            // first update at timeDelta 1.
            this.Pos += this.slideCounter * newTimeDelta * this.WalkDir;
        }

        protected override void SetCrawl()
        {
            if (this.sword.IsAttacking)
                this.sword.Finish();
            base.SetCrawl();
        }

        public override void Update()
        {
            if (this.states.Contains(State.Slide))
                this.HandleSlide();
            if (this.shoryuken)
                this.HandleShoryuken();
            base.Update();
            this.UpdateFloatHead();
        }

        protected void UpdateFloatHead()
        {
            if (this.headFading)
            {
                this.HandleFloatHeadFadeOut();
                return;
            }

            this.HandleFloatHeadFadeIn();

            // Not reached while fading out, so a fading head stays where it last was. It sits 40
            // to the right of the centre when facing right. When facing left, it sits 40 plus its
            // scaled width to the left (51 × 0.35 = 17.85, so about 57.85), and it bobs up to 4
            // above or below.
            this.floatHead.PosX = this.CentrePos.X;
            this.floatHead.PosY = this.Pos.Y - 16;
            const int hopDist = 40;
            this.floatHead.PosX += (this.FaceRight) ? (hopDist) : (-hopDist - this.floatHead.Width * this.floatHead.Scale.X);
            this.floatHead.PosY += (float)Math.Sin(TimeHelper.GetRandTicks * 0.003f) * 4f;
            this.floatHead.MirrorHorizontal = this.FaceRight;

            // doneNewConvo is only true after a full fade-in and before fade-out starts, so this
            // fires once per head. With convoNum -1 and an already expired conversation, the head
            // fades out as soon as it is fully shown.
            if (Conversation.Expired && !this.PermHead && this.doneNewConvo)
                this.SetFloatHeadFadeout();
        }

        protected void HandleShoryuken()
        {
            // Ground phase: once the current animation finishes, the hero launches with 1.1 times
            // the normal jump speed and a horizontal speed of 3 in the facing direction.
            // TakeDamage rejects hits until this launch.
            if (this.tile.CurrentAnimation.Finished && !this.airShoryuken)
            {
                this.StartJump();
                this.jumpSpeed = this.jumping.TargetSpeed * 1.1f;
                float shoryukenSpeed = 3f;
                this.leapSpeed = this.FaceRight ? shoryukenSpeed : -shoryukenSpeed;
                this.airShoryuken = true;
                SoundEngine.PlaySound("shoryuken");
            }
            if (this.airShoryuken)
            {
                // Air phase: leapSpeed moves 0.2 per timeDelta against the launch direction and
                // passes through zero. The move ends once it goes past 0.5 the other way: from 3
                // down below -0.5 is 3.5 / 0.2, about 18 updates at timeDelta 1.
                float decrease = 0.2f;
                float minShoryukenEndSpeed = 0.5f;
                if (this.FaceRight)
                {
                    this.leapSpeed -= this.timeDelta * decrease;
                    if (this.leapSpeed < -minShoryukenEndSpeed)
                    {
                        this.leapSpeed = 0;
                        this.airShoryuken = false;
                        this.shoryuken = false;
                    }
                }
                else
                {
                    this.leapSpeed += this.timeDelta * decrease;
                    if (this.leapSpeed > minShoryukenEndSpeed)
                    {
                        this.leapSpeed = 0;
                        this.airShoryuken = false;
                        this.shoryuken = false;
                    }
                }
            }
        }

        public void SetShoryuken()
        {
            this.shoryuken = true;
            this.airShoryuken = false;
            // A shoryuken cancels any slide so the two movements do not stack.
            this.states.Remove(State.Slide);
        }

        protected override void SetRunAnim(bool runRight)
        {
            base.SetRunAnim(runRight);
        }

        protected override void SetFallAnim()
        {
            // The fall animation is only set when not flipping, not already falling, not attacking
            // and not on a hill. A finishing attack keeps animating through the fall.
            if (!this.IsAnim(this.flipAnim) && !this.IsAnim(this.fallAnim) && !this.weapon.IsAttacking && !this.Collision.Hill)
                this.SetAnimation(this.fallAnim);
            if (this.weapon.IsAttacking && this.sword.InFinishingAttack)
                this.tile.Animate = true;
        }

        protected override void HandleFall()
        {
            base.HandleFall();

            if (!this.states.Contains(State.Fall))
                return;

            if (this.sword.InFinishingAttack)
            {
                // During a finishing attack, extra gravity is added each update with timeDelta
                // capped at 1. A long frame with timeDelta 3 still adds only one step of terrain
                // gravity.
                float cappedDelta = this.timeDelta;
                if (cappedDelta > 1f)
                {
                    cappedDelta = 1f;
                }
                this.Gravity += this.terrain.Gravity * cappedDelta;
            }

            // When the sword reports the finishing attack can end, it is finished and the fall
            // animation is chosen again.
            if (this.sword.CanFinishAttack)
            {
                this.sword.Finish();
                this.SetFallAnim();
            }
        }

        public override void Destroy()
        {
            // Guarded by isDead so that repeated calls do not restart the death animation or
            // deadTime.
            if (this.isDead)
                return;
            base.Destroy();
            this.tile.Roll = 0;
            this.SetAnimation(Ninja.anim_Die);
            this.deadTime = TimeHelper.GetTotalTicks;
            this.states.Remove(State.Fall);
            this.states.Remove(State.Jump);
            this.states.Remove(State.Slide);
            this.controls.Enable = false;
            this.MaskIgnoreGravity = false;
        }

        public void SetDiveJump()
        {
            this.leapSpeed = 0;
            // Freezes the current animation frame and cancels horizontal leap and slide. It then
            // jumps at three quarters of the normal jump speed. TakeDamage turns animation back on
            // when a hit lands.
            this.tile.Animate = false;
            this.states.Remove(State.Slide);
            this.StartJump();
            this.jumpSpeed = this.jumping.TargetSpeed * 0.75f;
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // A finishing attack blocks damage on every frame but its last.
            if (this.sword.InFinishingAttack && this.tile.CurrentAnimation.CurFrame != this.tile.CurrentAnimation.NumFrames - 1)
                return false;

            // Being hit during the final combo unfreezes enemies. This runs before the immunity
            // checks below, so it happens even when one of them then rejects the damage.
            if (this.IsAnim(Ninja.anim_FinalCombo))
                this.ObjectLayer.FreezeEnemy = false;

            if (this.IsAnim(Ninja.anim_ShoulderBarge))
                return false;

            // The shoulder barge, a flip attack and the ground phase of a shoryuken each make the
            // ninja immune.
            if (this.IsFlipping && this.sword.IsAttacking)
                return false;

            if (this.shoryuken && !this.airShoryuken)
                return false;

            bool took = base.TakeDamage(giver, damage, stun);
            if (took)
            {
                // A hit that lands cancels slide, dive freeze, shoryuken and any sword attack.
                this.states.Remove(State.Slide);
                this.tile.Animate = true;
                this.shoryuken = false;
                if (this.sword.IsAttacking)
                    this.sword.Finish();
            }

            return took;
        }

        /// <summary>
        /// Takes the hero out of play immediately: the tile is removed from its layer and the
        /// object deactivated, with no death animation or fade.
        /// </summary>
        public override void CompletelyKill()
        {
            this.states.Remove(State.Fall);
            this.states.Remove(State.Jump);
            this.controls.Enable = false;
            this.MaskIgnoreGravity = false;
            this.ObjectLayer.TileLayer.RemoveTile(this.tile);
            this.isActive = false;
        }
    }
}
