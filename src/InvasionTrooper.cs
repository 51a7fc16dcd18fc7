/*
 * Implements the playable trooper on top of BasicHero. The constructor loads the sprite tile,
 * masks, tuning files, difficulty-based health, four rifles and a flame particle layer. Each
 * frame, Update ticks the bike, idles the rifles that are not primary, drains or refills fuel,
 * advances any slide and then calls the base update. HandleControls runs the aim, slide and
 * weapon-switch checks before the base input handling. Aim state lives in two flags, aimUp
 * (diagonal) and aimStraightUp. Most animation choices depend on them, and the fuel meter's
 * burnedOut flag decides whether firing is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    public class InvasionTrooper : BasicHero
    {
        /// <summary>
        /// Clip ids are even for the left-facing clip, and id + 1 is the right-facing twin.
        /// SetRunAnim and CheckCrawlWalk rely on this when they pick id + 1 for moving right.
        /// </summary>
        public const int anim_Stand = 0;
        public const int anim_StandShootUp = 28;
        public const int anim_Run = 4;
        public const int anim_RunShoot = 6;
        public const int anim_RunShootUp = 8;
        public const int anim_Jump = 10;
        public const int anim_JumpShoot = 12;
        public const int anim_JumpShootUp = 56;
        public const int anim_Fall = 16;
        public const int anim_FallShoot = 18;
        public const int anim_Flip = 20;
        public const int anim_WallJump = 22;
        public const int anim_DuckShoot = 24;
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
        public const int anim_ShootUpTrans = 50;
        public const int anim_ShootStraightUp = 52;
        public const int anim_Slide = 54;
        public const int anim_Bike = 58;

        /// <summary>
        /// aimUp is the diagonal aim and aimStraightUp is the vertical aim. CheckAimUp keeps the
        /// two flags in step with the shoulder buttons and the current clip.
        /// </summary>
        protected bool aimUp;
        protected bool aimStraightUp;
        /// <summary>
        /// Set when fuel drops below zero and cleared only once fuel refills to 50, so a burned-out
        /// trooper cannot fire for a while even after some refill.
        /// </summary>
        protected bool burnedOut;
        /// <summary>
        /// Emits flames only while a slide is active; SetSlide switches AutoAdding on and
        /// DeactivateSlide switches it off.
        /// </summary>
        protected CustomParticleSystem flameSlide;

        /// <summary>
        /// The four rifles are created once in InitWeapons. The weapon and secondaryWeapon slots
        /// reference these same instances.
        /// </summary>
        protected PlasmaRifle plasmaRifle;
        protected RocketRifle rocketRifle;
        protected FlakRifle flakRifle;
        protected GrenadeRifle grenadeRifle;
        /// <summary>
        /// Mask shape swapped in by ActivateBike and replaced by the standard shape in
        /// DeactivateBike.
        /// </summary>
        private RectMaskInfo bikeInfo;

        /// <summary>
        /// Null whenever the trooper is not riding, which is exactly what BikeActivated tests.
        /// </summary>
        protected Bike bike;
        protected Weapon secondaryWeapon;

        /// <summary>
        /// Starts at 9 in SetSlide and serves both as the remaining slide time and as the current
        /// slide speed in HandleSlide.
        /// </summary>
        protected float slideCounter;

        /// <summary>
        /// Kept between 0 and 100 by HandleFuel, and starts full in the constructor.
        /// </summary>
        protected float fuel;

        /// <summary>
        /// Damage dealt to each overlapping enemy on every HandleSlide pass while the slide is
        /// moving.
        /// </summary>
        public const float slideStrength = 5f;

        public float Fuel
        {
            get { return fuel; }
            set { fuel = value; }
        }

        public bool IsBurnedOut { get { return burnedOut; } }

        public bool AimUp
        {
            get { return aimUp; }
            set { aimUp = value; }
        }

        public bool AimStraightUp
        {
            get { return aimStraightUp; }
            set { aimStraightUp = value; }
        }

        public bool BikeActivated { get { return bike != null; } }

        public Weapon MainWeapon { get { return weapon; } }

        public Weapon SecondaryWeapon { get { return secondaryWeapon; } }

        protected override float iceResistance { get { return 10; } }

        /// <summary>
        /// True only for the three shooting clips tested below; running, ducking and straight-up
        /// shots are not counted.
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

        #region Init Methods

        /// <summary>
        /// An index outside the four weapon ids leaves the slot unchanged. Unlike
        /// SwitchPrimaryWeaponTo, this never touches the secondary slot, so both slots may end up
        /// holding the same rifle.
        /// </summary>
        public void SetMainWeapon(int index)
        {
            switch (index)
            {
                case TrooperWeaponID.PLASMARIFLE:
                    weapon = plasmaRifle;
                    break;
                case TrooperWeaponID.ROCKETRIFLE:
                    weapon = rocketRifle;
                    break;
                case TrooperWeaponID.FLAKRIFLE:
                    weapon = flakRifle;
                    break;
                case TrooperWeaponID.GRENADELAUNCHER:
                    weapon = grenadeRifle;
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetMainWeapon for the secondary slot; it also does no swapping with the
        /// primary slot.
        /// </summary>
        public void SetSecondaryWeapon(int index)
        {
            switch (index)
            {
                case TrooperWeaponID.PLASMARIFLE:
                    secondaryWeapon = plasmaRifle;
                    break;
                case TrooperWeaponID.ROCKETRIFLE:
                    secondaryWeapon = rocketRifle;
                    break;
                case TrooperWeaponID.FLAKRIFLE:
                    secondaryWeapon = flakRifle;
                    break;
                case TrooperWeaponID.GRENADELAUNCHER:
                    secondaryWeapon = grenadeRifle;
                    break;
            }
        }

        #endregion

        #region Handle Methods

        /// <summary>
        /// Waits until the trooper is dead and the death clip has played through, then calls Die at
        /// the body's horizontal centre on the mask's bottom edge.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;

            if (tile.CurrentAnimation.Finished)
                Die(new Vector2(CentrePos.X, rectMask.BottomLeftPos.Y), new Vector2(10, 16));
        }

        #endregion

        /// <summary>
        /// These three methods dereference bike directly, so they need an active bike
        /// (BikeActivated true).
        /// </summary>
        public void ScrollBike() { bike.JetpackScrolling = true; }

        public void StopScrollBike() { bike.JetpackScrolling = false; }

        public void SetScrollSpeed(float speed) { bike.scrollSpeed = speed; }

        /// <summary>
        /// The order matters here. LoadTile must build the tile and masks before SetVariables and
        /// the animation setup use them. The maximumHealth argument goes to the base, but the
        /// difficulty value chosen below overwrites health afterwards.
        /// </summary>
        public InvasionTrooper(ObjectLayer objectLayer, int maximumHealth, PlayerDevice playerDevice,
            bool isArtificialIntelligence)
            : base(objectLayer, maximumHealth, playerDevice, isArtificialIntelligence)
        {
            fuel = 100;
            LoadTile();
            SetVariables();
            // Worked values: Easy gives 20 hit points, Hard gives 10, and any other difficulty
            // keeps 5.
            float maxHealth = 5;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                maxHealth = 10;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
                maxHealth = 20;

            health = this.maxHealth = maxHealth;

            blocking = new Block(this, 0);
            tile.Origin = new Vector3(44, 44, 0);

            SetMaskCat();

            SetInnerAnims(
                anim_Stand, 
                anim_Run,
                anim_Jump,
                anim_Fall,
                anim_Crawl,
                anim_WallJump,
                anim_Flip,
                anim_TakeDamage);
            deathAnim = anim_Die;

            InitWeapons();

            // Only human-controlled troopers get a HUD.
            if (!isAI)
                hud = new HeroHud(this);

            // The flame layer is imported from XML with emission off until a slide starts. It is
            // drawn at depth 2 with its colour range narrowed to greys before being added to the
            // scene.
            XElement root = WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\\flame1.xml");
            flameSlide = new CustomParticleSystem(SceneManager, Vector3.Zero, objectLayer.LayerCamera, 0, Name + "Aura");
            flameSlide.Import(root);

            flameSlide.AutoAdding = false;
            flameSlide.Depth = 2;

            flameSlide.Settings.MaxColor = new Color(80, 80, 80);
            flameSlide.Settings.MinColor = new Color(32, 32, 32);
            SceneManager.AddLayer(flameSlide);
        }

        protected override bool CanRun()
        {
            // Running is blocked while sliding, aiming straight up, or riding.
            if (aimStraightUp || states.Contains(InvasionTrooperState.slide) || JetPackActivated || BikeActivated)
                return false;

            // When none of the blockers above apply, running still needs the trooper to be upright
            // and not knocked back, hurt or getting up.
            return !fallenDown && !thrownBack && !IsTakingDamage && !standingUp;
        }

        /// <summary>
        /// Both input devices load the same hero.xml. CreateMasks and FixFrames must run after
        /// Import, because FixFrames indexes the imported animations. Human players start on clip
        /// 1, the right-facing twin of anim_Stand.
        /// </summary>
        protected virtual void LoadTile()
        {
            string path = StringHelper.Home + @"Characters\Hero\";
            if (playerDevice == PlayerDevice.Keyboard)
                path += "hero.xml";
            else
                path += "hero.xml";
            XElement root = WimbledonGlobal.GetRootNode(path);
            tile = new Tile(charLayer);
            tile.Import(root);

            CreateMasks();
            FixFrames();
            charLayer.AddTile(tile);

            AddEffects();
            LoadTrails(5, 4);

            if (!IsAI)
                tile.SetAnimation(1);
        }

        protected override bool CheckCanCrawl()
        {
            bool canPerform = !states.Contains(crawl) &&
                              !isAirborne &&
                              !IsDown &&
                              !IsThrownBack &&
                              !JetPackActivated &&
                              !BikeActivated;

            // Sliding is the one extra blocker this class adds to crawling.
            if (canPerform)
                canPerform = !states.Contains(InvasionTrooperState.slide);

            return canPerform;
        }

        /// <summary>
        /// Left empty so this character never enters a wall slide through this check.
        /// </summary>
        public override void CheckWallSlide()
        {
        }

        /// <summary>
        /// Adjusts imported clips by raw index, and every index touched here is odd, so these are
        /// right-facing twins. For example, 5, 7 and 9 are Run, RunShoot and RunShootUp, 47 is Die,
        /// and 23 is WallJump.
        /// </summary>
        protected void FixFrames()
        {
            tile.Animations[47].LastFrame.AnimLength = 1000;

            // Multiplying frame lengths by 3/4 makes the right-facing run clips play about a
            // quarter faster.
            float multiplier = 3f / 4;

            tile.Animations[5].FrameLengthMultiplier(multiplier);
            tile.Animations[7].FrameLengthMultiplier(multiplier);
            tile.Animations[9].FrameLengthMultiplier(multiplier);

            Vector2 deviation = new Vector2(-4, 0);

            tile.Animations[5].AddDeviation(deviation);
            tile.Animations[7].AddDeviation(deviation);
            tile.Animations[9].AddDeviation(deviation);

            tile.Animations[25].AddDeviation(deviation);
            tile.Animations[31].AddDeviation(deviation);

            deviation = new Vector2(-7, 8);

            tile.Animations[11].AddDeviation(deviation);
            tile.Animations[17].AddDeviation(deviation);


            tile.Animations[53].Loop = true;
            tile.Animations[25].Loop = true;


            // The right-facing wall jump plays at half speed, loses its final frame and is shifted
            // 4 pixels left.
            FrameAnimation anim = tile.Animations[23];
            anim.FrameLengthMultiplier(2.0f);
            anim.Frames.Remove(anim.LastFrame);
            anim.AddDeviation(new Vector2(-4, 0));

            SetMirrorFrames(new Vector2(-6, 0));
        }

        /// <summary>
        /// The standard shape builds the body mask. The crawl, wall-slide and bike shapes are
        /// swapped in later through the rect mask.
        /// </summary>
        protected void CreateMasks()
        {
            standardMaskInfo = new RectMaskInfo(new Vector2(34, 50), new Vector2(12, 38));
            crawlMaskInfo = new RectMaskInfo(new Vector2(32, 64), new Vector2(12, 24));
            wallSlideMaskInfo = new RectMaskInfo(new Vector2(34, 0), new Vector2(12, 24));
            bikeInfo = new RectMaskInfo(new Vector2(34, 60), new Vector2(12, 18));

            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
        }

        /// <summary>
        /// Holding both shoulders always counts as aiming up. With relative shoulder buttons, only
        /// the shoulder on the facing side counts, so a trooper facing left who holds only the
        /// right shoulder gets false. Otherwise only the right shoulder counts.
        /// </summary>
        protected bool AimUpPressed()
        {
            if (controls["AimDiagonalLeft", true] && controls["AimDiagonalRight", true])
                return true;

            if (relativeShoulderButtons)
                return (FaceRight && controls["AimDiagonalRight", true]) ||
                    (!FaceRight && controls["AimDiagonalLeft", true]);

            else return controls["AimDiagonalRight", true];
        }

        /// <summary>
        /// No crawling movement happens while aiming up or firing. The clip is set only when it
        /// differs from the current one, so the crawl clip keeps its place between frames.
        /// </summary>
        protected override void CheckCrawlWalk(bool isRight)
        {
            if (aimUp || IsAttacking)
                return;

            if (!isRight)
            {
                Pos -= leftDir * crawlSpeed * timeDelta;
                if (tile.CurAnim != crawlAnim)
                    tile.SetAnimation(crawlAnim);
            }
            else
            {
                Pos += rightDir * crawlSpeed * timeDelta;
                if (tile.CurAnim != (crawlAnim + 1))
                    tile.SetAnimation(crawlAnim + 1);
            }
        }

        /// <summary>
        /// Keeps an aim-up or firing clip from being replaced by the plain crawl clip.
        /// </summary>
        protected override void SetCrawlAnim()
        {
            if (aimUp) return;
            if (IsAttacking) return;

            base.SetCrawlAnim();
        }

        /// <summary>
        /// Straight-up aim can't continue into a crawl, so it is cleared before the base enters the
        /// crawl.
        /// </summary>
        protected override void SetCrawl()
        {
            aimStraightUp = false;
            base.SetCrawl();
        }

        public override void AttachToVehicle(Vehicle vehicle)
        {
            AttachVehicle(vehicle, new Vector2(4, -36));
        }

        /// <summary>
        /// Worked rates per time unit: drain is 0.2 on normal, 0.4 on Hard and 0.15 on Easy, and
        /// refill is 0.25, 0.125 and 0.5. Fuel drains only while attacking with a continuous-burn
        /// weapon. Firing any other weapon neither drains nor refills.
        /// </summary>
        protected void HandleFuel()
        {
            float consumptionRate = 0.2f;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                consumptionRate *= 2f;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
                consumptionRate *= 3f / 4;

            float increaseRate = 0.25f;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                increaseRate *= 1f / 2f;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
                increaseRate *= 2;

            if (IsAttacking)
            {
                if (weapon.ContinuousBurn)
                    fuel -= consumptionRate * timeDelta;
                // Running dry sets burnedOut and clamps the meter at zero. On Easy, recovering to
                // the 50 threshold then takes 100 time units.
                if (fuel < 0)
                {
                    burnedOut = true;
                    fuel = 0;
                }
            }
            else
            {
                fuel += increaseRate * timeDelta;
                if (burnedOut && fuel >= 50)
                    burnedOut = false;
                if (fuel > 100)
                    fuel = 100;
            }
        }

        /// <summary>
        /// The bike is updated here, or torn down once it reports itself inactive. Fuel and slide
        /// movement are applied before base.Update, so the base pass sees the new position.
        /// </summary>
        public override void Update()
        {
            UpdateMarks();

            if (BikeActivated)
            {
                if (bike.IsActive)
                    bike.Update();
                else
                {
                    DeactivateBike();
                }
            }

            // Each rifle that is not in the primary slot, including the secondary one, gets its
            // idle update every frame.
            if (!(weapon is PlasmaRifle))
                plasmaRifle.UpdateInactive();

            if (!(weapon is RocketRifle))
                rocketRifle.UpdateInactive();

            if (!(weapon is FlakRifle))
                flakRifle.UpdateInactive();

            if (!(weapon is GrenadeRifle))
                grenadeRifle.UpdateInactive();

            HandleFuel();

            HandleSlide();

            base.Update();

            // Any roll left from a flip is cleared as soon as the flip clip is no longer playing.
            if (tile.Roll != 0 && !IsAnim(flipAnim))
            {
                tile.Roll = 0;
            }
        }

        /// <summary>
        /// A swap plays the charge sound each time the SwitchWeapon control reports true.
        /// </summary>
        protected void CheckSwitchWeapon()
        {
            if (controls["SwitchWeapon", false])
            {
                SwitchWeapon();
                SoundEngine.PlaySound("charge1");
            }
        }

        /// <summary>
        /// Swaps the primary and secondary slots; calling it twice restores the original pair.
        /// </summary>
        public void SwitchWeapon()
        {
            Weapon temp = weapon;
            weapon = secondaryWeapon;
            secondaryWeapon = temp;
        }

        /// <summary>
        /// While attached to a vehicle, no trooper input is processed at all. Aim is resolved first
        /// so that the slide, switch and base handlers see the current aim flags.
        /// </summary>
        public override void HandleControls()
        {
            if (AttachedToVehicle)
                return;

            CheckAimUp();
            CheckSlide();
            CheckSwitchWeapon();

            base.HandleControls();
        }

        /// <summary>
        /// Reads no input, so the Slide binding does nothing here; SetSlide is what starts a slide.
        /// </summary>
        protected void CheckSlide()
        {
        }

        /// <summary>
        /// Only an idle trooper (no states, not hurt, dead, on the jetpack or riding) is returned
        /// to the stand clip. A shoot clip is kept until frame 2, and a stand-shoot-up clip is kept
        /// until it finishes. Holding straight-up aim keeps the current clip.
        /// </summary>
        public override void CheckStand()
        {
            if (states.Count == 0 && !takingDamage && !isDead && !JetPackActivated && !BikeActivated)
            {
                states.Remove(wallSlide);

                if ((!IsAnim(anim_Stand) && !aimUp || IsAnim(anim_StandShootUp) && !aimUp))
                {
                    if (!IsAnim(anim_Shoot) || !weapon.IsAttacking)
                    {
                        if (IsAnim(anim_Shoot) && (tile.CurrentAnimation.CurFrame < 2))
                            return;
                        else if ((IsAnim(anim_StandShootUp) && !tile.CurrentAnimation.Finished) || aimStraightUp)
                            return;
                        else
                            SetAnimation(anim_Stand);
                    }
                }

                // A diagonal aim while idle shows the stand-shoot-up clip.
                if (!IsAnim(anim_StandShootUp) && aimUp && !aimStraightUp)
                    SetAnimation(anim_StandShootUp);
            }
        }

        /// <summary>
        /// Rolls 30 degrees per time unit, so a full turn takes 12 time units. The roll is
        /// clockwise when facing right and mirrored when facing left, and Update resets it once the
        /// flip clip ends.
        /// </summary>
        protected override void HandleFlip()
        {
            base.HandleFlip();

            float rollSpd = 360f / 12;
            rollSpd *= timeDelta;

            tile.Roll += FaceRight ? rollSpd : -rollSpd;
        }

        /// <summary>
        /// Straight-up aim needs both shoulders held while on the ground. The transition clip is
        /// started only on the frame the flag first turns on, and the method keeps returning true
        /// while both shoulders stay held.
        /// </summary>
        protected bool CheckAimStraightUp()
        {
            // Crawling blocks straight-up aim; the other checks here refuse it in the same state.
            if (states.Contains(crawl))
                return false;

            if (controls["AimDiagonalRight", true] && controls["AimDiagonalLeft", true] && OnGround)
            {
                if (!aimStraightUp)
                {
                    aimStraightUp = true;
                    SetAnimation(anim_ShootUpTrans);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The flak rifle cannot aim up at all, so both flags are dropped. Otherwise a fresh press
        /// picks an aim clip from the current one: running clips go to run-shoot-up, standing clips
        /// go to straight-up or stand-shoot-up, jump and fall clips go to jump-shoot-up, and crawl
        /// clips go to duck-shoot-up.
        /// </summary>
        protected void CheckAimUp()
        {
            // Can't aim up with jet pack
            if (JetPackActivated)
                return;

            if (weapon is FlakRifle)
            {
                if (aimUp)
                    aimUp = false;
                if (aimStraightUp)
                    aimStraightUp = false;

                return;
            }


            // Captured before any clip change below, so the later branches test the clip that was
            // playing at the start of the call.
            bool inAirAnim = IsAnim(anim_Jump) || IsAnim(anim_Fall);
            if (!aimUp && !AimStraightUp)
            {
                if (AimUpPressed())
                {
                    if (IsAnim(anim_Run) || IsAnim(anim_RunShoot))
                    {
                        aimUp = true;
                        SetCorrespondingAnim(anim_RunShootUp);
                    }
                    else if (IsAnim(anim_Stand) || IsAnim(anim_Shoot) || inAirAnim)
                    {
                        aimUp = true;
                        bool check = false;

                        if (!inAirAnim)
                        {
                            check = CheckAimStraightUp();
                            if (!check)
                            {
                                SetAnimation(anim_StandShootUp);
                            }
                        }

                        else
                            SetAnimation(anim_JumpShootUp);
                    }

                    // This is a separate test rather than an else branch, so a crawling trooper
                    // pressing aim switches to the duck-shoot-up clip.
                    if (IsAnim(anim_Crawl) || IsAnim(anim_DuckShoot))
                    {
                        aimUp = true;
                        SetAnimation(anim_DuckShootUp);
                    }
                }
                else
                {
                    // Without aim input, any leftover straight-up flag is cleared.
                    aimStraightUp = false;

                    return;
                }
            }
            else
            {
                // An existing diagonal aim on the ground can be raised to straight up when both
                // shoulders are pressed; crawling clips are excluded.
                if ((aimUp && !aimStraightUp) && !IsAnim(anim_DuckShootUp) && !IsAnim(anim_Crawl))
                {
                    if (CheckAimStraightUp())
                        return;
                }

                if (!AimUpPressed())
                {
                    aimUp = false;
                    aimStraightUp = false;
                }
                else
                {
                    // With aim still held but not both shoulders, a straight-up aim drops back to
                    // diagonal.
                    if (!CheckAimStraightUp())
                        AimStraightUp = false;
                }

                // Aim is dropped once the clip is no longer an aim-up one.
                if (!IsAnim(anim_RunShootUp) && !IsAnim(anim_StandShootUp) && !IsAnim(anim_DuckShootUp) &&
                    !IsAnim(anim_ShootStraightUp) && !IsAnim(anim_JumpShootUp))
                    aimUp = false;
            }
        }

        /// <summary>
        /// Jumping cancels straight-up aim. A jump out of a slide ends the slide and launches at
        /// full running speed, signed by the facing direction.
        /// </summary>
        public override void StartJump()
        {
            aimStraightUp = false;
            base.StartJump();

            if (states.Contains(InvasionTrooperState.slide))
            {
                DeactivateSlide();
                leapSpeed = FaceRight ? runningSpeed : -runningSpeed;
            }
        }

        /// <summary>
        /// No hurt clip plays while riding the bike.
        /// </summary>
        protected override void SetTakeDamageAnim()
        {
            if (BikeActivated) return;

            base.SetTakeDamageAnim();
        }

        /// <summary>
        /// The parity of the current clip gives its direction, and 4 to 9 covers the run, run-shoot
        /// and run-shoot-up pairs. For example, clip 7 (right-facing RunShoot) with runRight set is
        /// the same direction and in range, so it is kept.
        /// </summary>
        protected override void SetRunAnim(bool runRight)
        {
            int directionIndex = tile.CurAnim % 2;
            bool sameDirection = (directionIndex == 0 && !runRight) || (directionIndex == 1 && runRight);
            bool isRunningAnim = tile.CurAnim >= anim_Run && tile.CurAnim <= anim_RunShootUp + 1;

            if (sameDirection && isRunningAnim)
            {
                if (IsAnim(anim_Run))
                    return;

                if (IsAnim(anim_RunShoot))
                    return;

                // Run-shoot-up is kept only while the shoulder on the facing side is still held.
                if (IsAnim(anim_RunShootUp))
                {
                    if ((!FaceRight && controls["AimDiagonalLeft", true]) ||
                        (FaceRight && controls["AimDiagonalRight", true]))
                        return;
                }
            }

            if (IsAttacking)
            {
                tile.SetAnimation(runRight ? anim_RunShoot + 1 : anim_RunShoot);
                return;
            }

            tile.SetAnimation(runRight ? anim_Run + 1 : anim_Run);
        }

        /// <summary>
        /// The death presentation depends on the vehicle. On the bike, the bike blows up. On the
        /// jetpack, the jetpack dies and the trooper is hidden. On foot, the roll is reset and the
        /// die clip plays. In every case the airborne states are dropped and input is disabled
        /// afterwards.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (BikeActivated)
                bike.BlowUp(true);
            else if (JetPackActivated)
            {
                jetPack.Die();
                tile.Visible = false;
            }
            else
            {
                tile.Roll = 0;
                SetAnimation(anim_Die);
            }

            deadTime = TimeHelper.GetTotalTicks;
            states.Remove(falling);
            states.Remove(State.Jump);
            controls.Enable = false;
            MaskIgnoreGravity = false;
        }

        /// <summary>
        /// The vehicle is restored before the base revive, and a jetpack trooper is made visible
        /// again, since Destroy hid them.
        /// </summary>
        public override void Revive()
        {
            if (BikeActivated)
                bike.Resuscitate();

            if (JetPackActivated)
            {
                tile.Visible = true;
                jetPack.Resuscitate();
            }

            base.Revive();
        }

        /// <summary>
        /// All four rifles are disposed, whichever slots they occupied.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (bike != null)
                bike.Dispose();

            plasmaRifle.Dispose();
            rocketRifle.Dispose();
            flakRifle.Dispose();
            grenadeRifle.Dispose();
        }

        /// <summary>
        /// Unlike Destroy, this plays no death clip. It removes the tile from its layer outright
        /// and marks the trooper inactive.
        /// </summary>
        public override void CompletelyKill()
        {
            states.Remove(falling);
            states.Remove(State.Jump);
            controls.Enable = false;
            MaskIgnoreGravity = false;
            ObjectLayer.TileLayer.RemoveTile(tile);
            isActive = false;
        }

        #region Bike methods

        public void ActivateBike()
        {
            ActivateBike(false);
        }

        /// <summary>
        /// Clears every state and disposes any existing bike, so only one bike exists at a time. It
        /// then switches to the bike mask and turns gravity off for both the trooper and its
        /// terrain object.
        /// </summary>
        public void ActivateBike(bool lockControls)
        {
            states.Clear();

            if (bike != null)
            {
                bike.Dispose();
                bike = null;
            }

            camera.LockedControls = false;
            rectMask.SetMaskInfo(bikeInfo, false);
            bike = new Bike(this);
            bike.LockControls = lockControls;

            ignoreGravity = true;
            thrownBack = false;
            rectMask.TerrainObject.IgnoreGravity = true;
        }

        /// <summary>
        /// Needs an active bike. It also calls DeactivateJetpack and then restores the standard
        /// mask.
        /// </summary>
        public void DeactivateBike()
        {
            DeactivateJetpack();

            bike.Dispose();
            bike = null;
            
            rectMask.SetMaskInfo(standardMaskInfo, false);
        }

        /// <summary>
        /// Reviving on the bike keeps the bike mask instead of the base revive shape.
        /// </summary>
        protected override void SetReviveMaskInfo()
        {
            if (BikeActivated) return;

            base.SetReviveMaskInfo();
        }
        #endregion

        /// <summary>
        /// The default loadout is the plasma rifle as primary and the rocket rifle as secondary.
        /// </summary>
        protected void InitWeapons()
        {
            plasmaRifle = new PlasmaRifle(this);
            rocketRifle = new RocketRifle(this);
            flakRifle = new FlakRifle(this);
            grenadeRifle = new GrenadeRifle(this);

            weapon = plasmaRifle;
            secondaryWeapon = rocketRifle;
        }

        /// <summary>
        /// If the chosen rifle already sits in the secondary slot, the old primary moves there, so
        /// the two slots trade places. For example, with plasma primary and rocket secondary,
        /// choosing rocket gives rocket primary and plasma secondary. An unknown id changes
        /// nothing.
        /// </summary>
        public void SwitchPrimaryWeaponTo(int weaponID)
        {
            Weapon temp = weapon;
            switch (weaponID)
            {
                case TrooperWeaponID.PLASMARIFLE:
                    weapon = plasmaRifle;
                    break;
                case TrooperWeaponID.FLAKRIFLE:
                    weapon = flakRifle;
                    break;
                case TrooperWeaponID.ROCKETRIFLE:
                    weapon = rocketRifle;
                    break;
                case TrooperWeaponID.GRENADELAUNCHER:
                    weapon = grenadeRifle;
                    break;
            }

            if (secondaryWeapon.Equals(weapon))
                secondaryWeapon = temp;
        }

        /// <summary>
        /// Symmetric to SwitchPrimaryWeaponTo: picking the current primary moves the old secondary
        /// into the primary slot.
        /// </summary>
        public void SwitchSecondaryWeaponTo(int weaponID)
        {
            Weapon temp = secondaryWeapon;
            switch (weaponID)
            {
                case TrooperWeaponID.PLASMARIFLE:
                    secondaryWeapon = plasmaRifle;
                    break;
                case TrooperWeaponID.FLAKRIFLE:
                    secondaryWeapon = flakRifle;
                    break;
                case TrooperWeaponID.ROCKETRIFLE:
                    secondaryWeapon = rocketRifle;
                    break;
                case TrooperWeaponID.GRENADELAUNCHER:
                    secondaryWeapon = grenadeRifle;
                    break;
            }

            if (secondaryWeapon.Equals(weapon))
                weapon = temp;
        }

        /// <summary>
        /// Each action name gets one keyboard key and one gamepad button. The names must match the
        /// controls lookups used throughout this class.
        /// </summary>
        protected override void AddControls()
        {
            controls.AddInput("Left", Keys.Left, GamePadKeys.DPADLEFT);
            controls.AddInput("Right", Keys.Right, GamePadKeys.DPADRIGHT);
            controls.AddInput("Up", Keys.Up, GamePadKeys.DPADUP);
            controls.AddInput("Crawl", Keys.Down, GamePadKeys.DPADDOWN);
            controls.AddInput("Jump", Keys.X, GamePadKeys.A);
            controls.AddInput("Fire", Keys.S, GamePadKeys.X);
            controls.AddInput("SwitchWeapon", Keys.D, GamePadKeys.B);
            controls.AddInput("Slide", Keys.C, GamePadKeys.Y);
            controls.AddInput("AimDiagonalLeft", Keys.Q, GamePadKeys.LEFTSHOULDER);
            controls.AddInput("AimDiagonalRight", Keys.W, GamePadKeys.RIGHTSHOULDER);
        }

        protected override bool CheckCanJump()
        {
            // Jumping is refused while airborne, crawling, blocking, fallen, riding or thrown back.
            return !(isAirborne || states.Contains(crawl) || IsBlocking || fallenDown || BikeActivated || thrownBack);
        }

        /// <summary>
        /// Falling off a ledge mid-slide ends the slide and carries full running speed into the
        /// fall, the same as StartJump does.
        /// </summary>
        protected override void SetFall()
        {
            if (states.Contains(InvasionTrooperState.slide))
            {
                DeactivateSlide();
                leapSpeed = FaceRight ? runningSpeed : -runningSpeed;
            }

            base.SetFall();
        }

        public override void CheckAttack()
        {
            // No firing while wall sliding or flipping, while hurt or riding, or while burned out.
            if (states.Contains(wallSlide) || states.Contains(flip) ||
                takingDamage || BikeActivated)
                return;

            // burnedOut stays set until HandleFuel refills the meter to 50.
            if (burnedOut)
                return;

            if (controls["Fire", true])
                weapon.Attack(ButtonPress.Normal);
        }

        protected override void CheckBlock()
        {
        }

        /// <summary>
        /// On the bike, incoming damage is cut to a third (3 becomes 1). Stun is always passed to
        /// the base as false, and any hit the base accepts ends a slide.
        /// </summary>
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            float damageTaken = damage;
            if (BikeActivated)
                damageTaken = damage/3;

            bool hasTakenDamage = base.TakeDamage(giver, damageTaken, false);
            if (hasTakenDamage)
                DeactivateSlide();
            return hasTakenDamage;
        }

        /// <summary>
        /// Only the primary weapon is cleaned up; the secondary rifle is not touched here.
        /// </summary>
        public override void KillSounds()
        {
            if (weapon != null)
                weapon.NewSceneCleanup();
        }

        public override void NewSceneCleanup()
        {
            if (weapon != null)
                weapon.NewSceneCleanup();
        }
      
        /// <summary>
        /// Does nothing if already sliding. Otherwise it cancels both aim flags, sets the counter
        /// to 9 and turns flame emission on at the trooper's centre.
        /// </summary>
        public void SetSlide()
        {
            if (states.Contains(InvasionTrooperState.slide))
                return;

            aimUp = false;
            aimStraightUp = false;
            states.Add(InvasionTrooperState.slide);
            SetAnimation(anim_Slide);
            slideCounter = 9;
            flameSlide.AutoAdding = true;
            // The particle gravity's horizontal sign is made to match the facing: positive when
            // facing right and negative when facing left.
            float absGravityX = Math.Abs(flameSlide.Settings.Gravity.X);
            if (!FaceRight)
                absGravityX *= -1;
            flameSlide.Settings.Gravity = new Vector3(absGravityX, flameSlide.Settings.Gravity.Y, 0);
            flameSlide.Pos = CentrePos;
        }

        /// <summary>
        /// Movement starts only after the slide clip has left frame 0. The counter decays by 0.4
        /// per time unit and also sets the speed, so a slide from 9 lasts 22.5 time units and slows
        /// steadily.
        /// </summary>
        public void HandleSlide()
        {
            if (!IsAnim(anim_Slide) || tile.CurrentAnimation.CurFrame == 0)
                return;

            slideCounter -= timeDelta * 0.4f;

            if (slideCounter < 0)
            {
                DeactivateSlide();
                return;
            }

            float dir = timeDelta;
            if (!FaceRight)
                dir *= -1;

            // Distance per frame is counter times timeDelta along WalkDir, negated when facing
            // left. The flame is then placed 16 pixels ahead of and 16 pixels above the centre.
            Pos += slideCounter * dir * WalkDir;
            flameSlide.Pos = CentrePos;
            float xOffset = 16;
            flameSlide.PosX += FaceRight ? xOffset : -xOffset;
            flameSlide.PosY -= 16;

            // attacking enemies with slide
            List<TerrainObject> enemiesHit = terrain.IsCollidingWithEnemies(Rect.MainRect);
            foreach (var enemy in enemiesHit)
            {
                enemy.OwnerCharacter.TakeDamage(this, slideStrength, false);
            }
        }

        /// <summary>
        /// Used by the counter expiring, jumping, falling and taking a hit. It only drops the state
        /// and stops new flames.
        /// </summary>
        protected void DeactivateSlide()
        {
            states.Remove(InvasionTrooperState.slide);
            flameSlide.AutoAdding = false;
        }

        /// <summary>
        /// The jump and run tuning is read from text files under Variables\Trooper. runningSpeed
        /// takes the running target speed, and the base setup is called last.
        /// </summary>
        public override void SetVariables()
        {
            //set jumping variable
            jumping.Inverse = true;

            string path = StringHelper.Home + @"Variables\Trooper\";

            jumping.SetVariablesFromFile(path + "jumping.txt");
            CounterVariable running = new CounterVariable();
            running.SetVariablesFromFile(path + "running.txt");
            runningSpeed = running.TargetSpeed;
            
            base.SetVariables();
        }
    }
}
