/*
 * Implements the shared behaviour of a player hero on top of BipedalCharacter. The constructor
 * sets health and invulnerability time by difficulty, binds the controls and builds the floating
 * mark tiles. Each Update runs jetpack, turbo, barrier, combo-charge and weapon upkeep first, then
 * limbo handling, the base character update and the input checks. HandleControls runs the
 * wall-slide, crawl, jump, run, block, attack and stand checks in that order, and they share the
 * states list, leapSpeed and jumpSpeed that the jump, fall and flip handlers then move the hero
 * by. Death, fading, lives and a two-player revive countdown decide when and where the hero comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Wimbledon;

namespace Invasion
{
    public abstract class BasicHero : BipedalCharacter, Hero
    {
        /// <summary>
        /// Starting value of the two-player revive countdown; CheckRevive2P subtracts
        /// ObjectLayer.TimeDelta from it on each call and revives the hero once it is at or below
        /// zero.
        /// </summary>
        protected const float ReviveTime2P = 858f;
        /// <summary>
        /// Cap for comboCharge. Reaching it in AddComboCharge triggers SetFullCharge, and
        /// SetMaxCharge jumps straight to it.
        /// </summary>
        public const int ComboChargeLimit = 20;
        /// <summary>
        /// Highest chargeLevel. SetFullCharge raises the level by one per full charge until it
        /// reaches this value, and AddComboCharge divides incoming charge by the current level.
        /// </summary>
        public const int ChargeLevelLimit = 3;

        /// <summary>
        /// Turbo mode ends once turboCounter, which grows by timeDelta on each update, goes past
        /// this value.
        /// </summary>
        protected const float turboLimit = 1500;
        protected const float otherHero_MostDev = 32f;
        protected const float crawlSpeed = 0.6f;

        /// <summary>
        /// score grows through AddScore. fullCharges and enemiesKilled are per-stage tallies zeroed
        /// by ResetStageCounter. chargeLevel runs from 1 to ChargeLevelLimit and drops back to 1 on
        /// death.
        /// </summary>
        protected int score,
                    scoreMultiplier,
                    chargeLevel,
                    fullCharges,
                    enemiesKilled;

        /// <summary>
        /// Set by RecoverFromDamage so that the next Update stops the rumble once and then clears
        /// the flag.
        /// </summary>
        protected bool disableVibration;
        /// <summary>
        /// Particle layers built in AddEffects. wallDirt emits while wall sliding and poweredUp
        /// while the combo is fully charged; Dispose removes both from the scene.
        /// </summary>
        protected CustomParticleSystem wallDirt,
                                       poweredUp;
        protected PlayerDevice playerDevice;
        protected Weapon weapon;
        /// <summary>
        /// Time spent wall sliding without holding left or right. Once it passes 6, the slide ends
        /// while the released side's wall-jump animation is showing.
        /// </summary>
        protected float wallFallCounter;
        protected GameControls controls;
        protected HeroHud hud;
        protected RectMaskInfo wallSlideMaskInfo;
        /// <summary>
        /// Current combo charge, kept between 0 and ComboChargeLimit. AddComboCharge fills it,
        /// UpdateComboCharge drains it, and a hit that TakeDamage accepts zeroes it.
        /// </summary>
        protected float comboCharge;
        /// <summary>
        /// True from SetFullCharge until the charge drains below zero. While it is set, TakeDamage
        /// ignores hits and AddComboCharge adds nothing.
        /// </summary>
        protected bool fullChargedCombo;
        /// <summary>
        /// flipSpeed sets the horizontal speed of flips and bails; turboCounter measures how long
        /// turbo mode has been on.
        /// </summary>
        protected float flipSpeed,
                        turboCounter,
                        pushBackSpeed;
        protected Block blocking;
        public abstract void NewSceneCleanup();
        public abstract void CompletelyKill();
        protected Trails trails;
        protected BarrierShield barrier;
        /// <summary>
        /// While inLimbo is set, the hero is hidden and Update returns before the base update and
        /// input handling. HandleLimbo clears it.
        /// </summary>
        protected bool inLimbo,
                       isTurboMode,
                       isAI;
        /// <summary>
        /// Non-null exactly while a jetpack is in use. JetPackActivated tests this, and the
        /// airborne, crawl, jump, run, stand and fall checks all consult it.
        /// </summary>
        protected Jetpack jetPack;
        /// <summary>
        /// Layer that holds the exclamation and question mark tiles; it is added to the scene in
        /// the constructor and removed in Dispose.
        /// </summary>
        protected TileLayer personalityLayer;
        protected Texture2D personalityTexture;
        protected Tile exclamationMark,
                       questionMark;
        /// <summary>
        /// Single countdown shared by both marks; HandleMarks lowers it, fades a visible mark by it
        /// and hides the mark when it goes below zero.
        /// </summary>
        protected float exclaCounter;
        public float ReviveCountdown { get { return fRevive2PCountdown; } }
        public bool IsWaitingRespawn { get { return bRevive2PCountdownSet; } }
        public bool JetPackActivated { get { return jetPack != null; } }
        /// <summary>
        /// Set when CheckRevive2P starts the countdown and cleared when it revives the hero;
        /// IsWaitingRespawn exposes it.
        /// </summary>
        protected bool bRevive2PCountdownSet;
        protected float fRevive2PCountdown;
        /// <summary>
        /// Created, played and paused at once in the constructor, so SetFullCharge can resume it
        /// and UpdateComboCharge can pause it again.
        /// </summary>
        protected Cue charge2;

        /// <summary>
        /// Base animation indices set by SetInnerAnims. For run, wall jump and flip, the index is
        /// the left-facing animation and the index plus one is the right-facing one.
        /// </summary>
        public int jumpAnim,
                   standAnim,
                   runAnim,
                   fallAnim,
                   crawlAnim,
                   wallJumpAnim,
                   flipAnim;

        /// <summary>
        /// Starts at 3. SetDeathAnimation takes one per death but never below zero, AddLife adds
        /// one, and trial mode adds one back when the hero fades.
        /// </summary>
        public int Lives { get; set; }
        public int FullCharges { get { return fullCharges; } }
        public int EnemiesKilled { get { return enemiesKilled; } }

        public BipedalCharacter Character { get { return this; } }
        public PlayerDevice PlayerDevice { get { return playerDevice; } }
        public GameControls Controls { get { return controls; } }
        public IHud Hud { get { return hud; } }
        public bool IsAI { get { return isAI; } }
        public float ComboBar { get { return weapon.ComboBar; } }
        public float ComboMax { get { return weapon.ComboMax; } }
        public float ComboCharge { get { return comboCharge; } }
        public int ChargeLevel { get { return chargeLevel; } }
        public bool IsAttacking { get { return weapon.IsAttacking; } }
        protected bool relativeShoulderButtons = true;
        public bool IsBlocking { get { return blocking.IsBlocking; } }
        public Block Blocking { get { return blocking; } }
        public int Score { get { return score; } set { score = value; } }
        public int ScoreMultiplier { get { return scoreMultiplier; } set { scoreMultiplier = value; } }
        public int WeaponIndex { get { return weapon.GetWeaponIndex; } }
        public bool IsFlipping { get { return states.Contains(flip); } }
        public bool IsBailing { get { return states.Contains(Invasion.HeroStates.bail); } }

        /// <summary>
        /// Scale for terrain directions and for the leap speed of jumps and falls: 1.5 in turbo
        /// mode, otherwise 1. For example, a runningSpeed of 2 gives a jump leap speed of 3 in
        /// turbo.
        /// </summary>
        protected float turboMul
        {
            get
            {
                return isTurboMode ? 1.5f : 1;
            }
        }

        /// <summary>
        /// Returns null in single-player games. In two-player games, a Device1 hero gets the hero
        /// at index 1 and any other device gets the one at index 0.
        /// </summary>
        public BasicHero OtherHero
        {
            get
            {
                if (!ObjectLayer.Is2Player)
                {
                    return null;
                }
                if (playerDevice == PlayerDevice.Device1)
                {
                    return (BasicHero)ObjectLayer.Heroes[1];
                }
                return (BasicHero)ObjectLayer.Heroes[0];
            }
        }

        /// <summary>
        /// Absolute running speed while running. Otherwise, the absolute leap speed when airborne
        /// with a non-zero leap speed, and 1 in every other case.
        /// </summary>
        public virtual float MovingSpeed
        {
            get
            {
                if (states.Contains(running))
                {
                    return Math.Abs(runningSpeed);
                }
                else if (isAirborne && leapSpeed != 0f)
                {
                    return Math.Abs(leapSpeed);
                }
                return 1f;
            }
        }

        /// <summary>
        /// True when any state is falling, jumping or wall sliding. An active jetpack is tested
        /// inside the loop, so it counts only when states holds at least one entry.
        /// </summary>
        public override bool isAirborne
        {
            get
            {
                for (int i = 0; i < states.Count; i++)
                {
                    if (states[i] == falling || states[i] == State.Jump || states[i] == wallSlide || JetPackActivated)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The maximumHealth passed to the base is replaced below: health and maxHealth come from
        /// the difficulty, and so does invinTime.
        /// </summary>
        public BasicHero(ObjectLayer objectLayer,
                         int maximumHealth,
                         PlayerDevice playerDev,
                         bool isArtificialIntelligence) :
        base(objectLayer, maximumHealth)
        {
            playerDevice = playerDev;
            controls = new GameControls(playerDevice, objectLayer);
            // Any assigned device restricts the controls to the pad; only PlayerDevice.None leaves
            // RestrictToPad unset.
            if (playerDevice != PlayerDevice.None)
            {
                controls.RestrictToPad = true;
            }
            // Health by difficulty: 5 by default, 10 on Hard and 20 on Easy. The same value
            // becomes maxHealth.
            float healthVal = 5;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
            {
                healthVal = 10;
            }
            if (Parasitus.GameDifficulty == Difficulty.Easy)
            {
                healthVal = 20;
            }
            health = maxHealth = healthVal;
            flipSpeed = 2f;
            takingDamageCounter = 0f;
            turboCounter = 0f;
            takingDamage = false;
            isHero = true;
            inLimbo = false;
            fullChargedCombo = false;
            isTurboMode = false;
            score = 0;
            scoreMultiplier = 1;
            chargeLevel = 1;
            Lives = 3;
            ResetStageCounter();
            barrier = new BarrierShield(this);
            // AddControls is virtual and is called from here, so a derived override runs before
            // the derived constructor's body and before isAI is assigned.
            AddControls();
            isAI = isArtificialIntelligence;
            
            // healthVal is reused as the invulnerability time: 200 by default, 350 on Easy and 100
            // on Hard.
            healthVal = 200;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
            {
                healthVal = 350;
            }
            if (Parasitus.GameDifficulty == Difficulty.Hard)
            {
                healthVal = 100;
            }
            invinTime = healthVal;
            
            // Playing and then pausing leaves the cue ready in a paused state, so resuming it
            // later continues the same cue rather than creating a new one.
            charge2 = SoundEngine.GetCue("charge2");
            charge2.Play();
            charge2.Pause();
            // Both marks share one layer and one texture. The exclamation mark uses the left 64x64
            // cell and the question mark the cell to its right, and both start hidden.
            personalityLayer = new TileLayer(SceneManager, Vector3.Zero, camera, 2, "FloatHeadLayer");
            personalityTexture = SceneManager.Media.CreateTexture2DFromFile("personality.png");
            exclamationMark = new Tile(personalityLayer, personalityTexture, new Rectangle(0, 0, 64, 64), Vector2.Zero, Vector3.Zero, new Vector2(0.5f), Vector3.Zero, false, false);
            personalityLayer.AddTile(exclamationMark);
            questionMark = new Tile(personalityLayer, personalityTexture, new Rectangle(64, 0, 64, 64), Vector2.Zero, Vector3.Zero, new Vector2(0.5f), Vector3.Zero, false, false);
            questionMark.Visible = false;
            exclamationMark.Visible = false;
            personalityLayer.AddTile(questionMark);
            exclamationMark.Visible = false;
            SceneManager.AddLayer(personalityLayer);
        }
        
        public void ToggleExclamationMark()
        {
            ToggleTile(exclamationMark);
        }
        
        public void ToggleQuestionMark()
        {
            ToggleTile(questionMark);
        }
        
        protected void ToggleTile(Tile source)
        {
        }
        
        /// <summary>
        /// Runs the fade on both marks. Because they share exclaCounter, two visible marks lower it
        /// twice per call.
        /// </summary>
        protected void UpdateMarks()
        {
            HandleMarks(exclamationMark);
            HandleMarks(questionMark);
        }
        
        /// <summary>
        /// For a visible mark, lowers exclaCounter by timeDelta and hides the mark once the counter
        /// is below zero. Below 255 the counter is used as a grey shade, so a counter of 128 tints
        /// the mark Color(128,128,128) and it darkens as the counter runs out.
        /// </summary>
        protected void HandleMarks(Tile source)
        {
            if (source.Visible)
            {
                exclaCounter -= timeDelta;
                if (exclaCounter < 0)
                {
                    source.Visible = false;
                }
                else if (exclaCounter < 255)
                {
                    byte shade = (byte)exclaCounter;
                    source.SetVertColour(-1, new Color(shade, shade, shade));
                }
            }
        }
        
        /// <summary>
        /// Releases the HUD, any active jetpack, the trails, the barrier, the charge cue and the
        /// three layers, and stops rumble. LoadTrails and AddEffects must have run before this,
        /// since their objects are used without null checks.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (hud != null)
            {
                hud.Dispose();
            }
            if (JetPackActivated)
            {
                DeactivateJetpack();
                jetPack.Dispose();
                jetPack = null;
            }
            trails.Dispose();
            barrier.Dispose();
            charge2.Dispose();
            SetRumble(0f);
            SceneManager.RemoveAndDisposeLayer(wallDirt);
            SceneManager.RemoveAndDisposeLayer(poweredUp);
            SceneManager.RemoveAndDisposeLayer(personalityLayer);
        }

        public void ActivateBarrier()
        {
            barrier.Activate();
        }

        /// <summary>
        /// Clears every state and replaces any existing jetpack. It then frees the camera lock and
        /// turns off gravity on the hero and its terrain object; Update takes the jetpack down once
        /// IsActive turns false.
        /// </summary>
        public void ActivateJetPack(bool isCrash)
        {
            states.Clear();
            if (jetPack != null)
            {
                jetPack.Dispose();
                jetPack = null;
            }
            camera.LockedControls = false;
            jetPack = new Jetpack(this, isCrash);
            ignoreGravity = true;
            thrownBack = false;
            rectMask.TerrainObject.IgnoreGravity = true;
        }

        /// <summary>
        /// Restores gravity, relocks the camera, sets animation 1, starts a reversed flip and
        /// unlocks hero controls. It leaves jetPack set, so callers dispose it and null it
        /// afterwards.
        /// </summary>
        public void DeactivateJetpack()
        {
            ignoreGravity = false;
            rectMask.TerrainObject.IgnoreGravity = false;
            camera.LockedControls = true;
            rectMask.TerrainObject.IgnoreGravity = false;
            tile.SetAnimation(1);
            SetFlip(true);
            ObjectLayer.UnlockHeroControls(); 
        }

        /// <summary>
        /// Starts or restarts turbo. Resetting the counter gives another full turboLimit of time
        /// before HandleTurboMode switches it off.
        /// </summary>
        public void SetTurboMode()
        {
            isTurboMode = true;
            trails.Start();
            turboCounter = 0f;
        }

        
        /// <summary>
        /// Must run before turbo mode, Destroy or Dispose, all of which use trails.
        /// </summary>
        public void LoadTrails(int numTrails,
                               int sep)
        {
            trails = new Trails(ObjectLayer, tile, numTrails, sep);
        }
        
        public void AddDeadEnemy()
        {
            enemiesKilled++;
        }
        
        public void ResetStageCounter()
        {
            fullCharges = 0;
            enemiesKilled = 0;
        }

        public void AddLife()
        {
            Lives++;
        }
        
        /// <summary>
        /// Jumps to the top charge level and a full combo and powers up the weapon. Because
        /// chargeLevel is already at the limit when SetFullCharge runs, fullCharges grows by
        /// ChargeLevelLimit.
        /// </summary>
        public void SetMaxCharge()
        {
            chargeLevel = ChargeLevelLimit;
            comboCharge = ComboChargeLimit;
            weapon.PowerUp();
            SetFullCharge();
        }
        
        /// <summary>
        /// Builds both particle layers from XML under StringHelper.Home: wall dirt from the first
        /// ParticleSystem element of its file, powered-up from the whole file. Both start with
        /// AutoAdding off, so they emit only when a wall slide or a full charge turns it on.
        /// </summary>
        protected void AddEffects()
        {
            XElement rootNode = WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\wallslide.xml");
            rootNode = WimbledonGlobal.FirstElement(rootNode.Descendants("ParticleSystem"));
            wallDirt = new CustomParticleSystem(SceneManager, Vector3.Zero, camera, 1, "Player_WallDirt");
            wallDirt.Import(rootNode);
            wallDirt.AutoAdding = false;
            wallDirt.PostProcessable = true;
            SceneManager.AddLayer(wallDirt);
            rootNode = WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\poweredup.xml");
            // The powered-up layer name is prefixed with the hero's name, so each hero gets its
            // own layer; the wall dirt layer uses a fixed name.
            poweredUp = new CustomParticleSystem(SceneManager, Vector3.Zero, camera, 1, name + "poweredup");
            poweredUp.Import(rootNode);
            poweredUp.Depth = 1;
            poweredUp.AutoAdding = false;
            SceneManager.AddLayer(poweredUp);
        }
        
        protected void SetInnerAnims(int stand,
                                     int run,
                                     int jump,
                                     int fall,
                                     int crawl,
                                     int wallJump,
                                     int flip,
                                     int takeDamage)
        {
            standAnim = stand;
            runAnim = run;
            jumpAnim = jump;
            fallAnim = fall;
            crawlAnim = crawl;
            wallJumpAnim = wallJump;
            flipAnim = flip;
            takeDamageAnim = takeDamage;
        }

        /// <summary>
        /// Clears the death and fade flags, restores full health and a white tint, grants
        /// invulnerability and re-enables controls. After a spawn death the hero is placed at the
        /// spawn point. In two-player games, a hero below the camera's bottom edge is then moved
        /// beside the other hero.
        /// </summary>
        public virtual void Revive()
        {
            SetRumble(0f);
            deadTime = 0f;
            // Subtracting the mask height sets the hero above the spawn point; a spawn Y of 400
            // and a height of 32 give Y 368.
            if (isSpawnDeath)
                Pos = ObjectLayer.SpawnPoint - new Vector2(0, rectMask.Dimensions.Y);

            // A hero that would come back below the visible area is moved 16 units to the right of
            // the other hero instead.
            if (OtherHero != null && PosY > camera.BottomRightPos.Y)
            {
                Pos = OtherHero.Pos;
                PosX += 16;

            }
            isDead = false;
            hasFaded = false;
            completelyFaded = false;
            fade = 255;
            invulnerable = true;
            controls.Enable = true;
            tile.SetVertColour(-1, Color.White);
            if (weapon is SyncedWeapon)
            {
                ((SyncedWeapon)weapon).Tile.SetVertColour(-1, Color.White);
            }
            wallDirt.AutoAdding = false;
            // Zeroing the body's gravity clears any wall-slide gravity left over from before
            // death.
            bodyMask.TerrainObject.Gravity = 0f;
            SetReviveMaskInfo();
            states.Remove(wallSlide);
            health = maxHealth;
        }

        protected virtual void SetReviveMaskInfo()
        {
            rectMask.SetMaskInfo(standardMaskInfo, false);
        }

        /// <summary>
        /// Acts only for a human hero that is dead, fully faded and out of lives. The first such
        /// call starts the countdown. At zero, the hero returns 16 units right of the other hero
        /// with one life and zero score, provided the other hero is alive or has exactly one life.
        /// </summary>
        public void CheckRevive2P()
        {
            if (Lives > 0)
            {
                return;
            }
            if (!isDead || IsAI)
            {
                return;
            }
            if (!completelyFaded)
            {
                return;
            }
            if (!bRevive2PCountdownSet)
            {
                fRevive2PCountdown = ReviveTime2P;
                bRevive2PCountdownSet = true;
            }
            if (fRevive2PCountdown <= 0f)
            {
                if (!OtherHero.IsDead || OtherHero.Lives == 1)
                {
                    Pos = OtherHero.Pos;
                    PosX += 16f;
                    Lives = 1;
                    Score = 0;
                    Revive();
                    Hud.SetVisible(true);
                    bRevive2PCountdownSet = false;
                }
                // Zeroing before the subtraction keeps a waiting countdown just below zero, so
                // every later call checks the other hero again. After a revive the flag is clear,
                // so the next death starts a fresh countdown.
                fRevive2PCountdown = 0f;
            }
            fRevive2PCountdown -= ObjectLayer.TimeDelta;
        }

        /// <summary>
        /// The hero is made invulnerable as well as moved, so it cannot be hit at the new position
        /// straight away.
        /// </summary>
        public void TeleportSpawn(Vector2 pos)
        {
            invulnerable = true;
            Pos = pos;
        }

        /// <summary>
        /// No attack is made during a wall slide, a flip or while taking damage. Fire together with
        /// SecondAlternateFire sends Both; either button alone sends Normal or Alternate.
        /// </summary>
        public virtual void CheckAttack()
        {
            if (states.Contains(wallSlide) || states.Contains(flip) || takingDamage)
                return;
            if (controls["Fire", false])
            {
                if (controls["SecondAlternateFire", false])
                    weapon.Attack(ButtonPress.Both);
                else
                    weapon.Attack(ButtonPress.Normal);
            }
            else if (controls["SecondAlternateFire", false])
            {
                if (controls["Fire", false])
                    weapon.Attack(ButtonPress.Both);
                else
                    weapon.Attack(ButtonPress.Alternate);
            }
        }

        /// <summary>
        /// Incoming charge is divided by chargeLevel, so 6 adds 6 at level 1 but only 2 at level 3.
        /// Nothing is added while fully charged. The first time the total reaches the limit, it is
        /// clamped to ComboChargeLimit and SetFullCharge runs.
        /// </summary>
        public virtual void AddComboCharge(float value)
        {
            value *= 1.0f / chargeLevel;
            if (fullChargedCombo)
            {
                return;
            }
            comboCharge += value;
            if (comboCharge >= ComboChargeLimit)
            {
                comboCharge = ComboChargeLimit;
                if (!fullChargedCombo)
                {
                    SetFullCharge();
                }
            }
        }

        /// <summary>
        /// Plays the charge sound, resumes the cue and starts the powered-up particles. It then
        /// adds the current level to fullCharges before raising the level: from level 1,
        /// fullCharges grows by 1 and the level becomes 2; at level 3, it grows by 3 and the level
        /// stays at 3.
        /// </summary>
        protected void SetFullCharge()
        {
            SoundEngine.PlaySound("charge1");
            charge2.Resume();
            fullChargedCombo = true;
            poweredUp.AutoAdding = true;
            fullCharges += chargeLevel;
            if (chargeLevel < ChargeLevelLimit)
            {
                chargeLevel++;
            }
        }

        /// <summary>
        /// Drains timeDelta*0.02 on every call. While fully charged, it drains that rate times
        /// chargeLevel times 0.75 on top, so at level 2 the total drain is 2.5 times the base rate.
        /// When the charge goes below zero, the full state ends, the particles and cue stop, and
        /// the charge is clamped to 0.
        /// </summary>
        public void UpdateComboCharge()
        {
            float pullBackRate = timeDelta * 0.02f;
            comboCharge -= pullBackRate;
            if (fullChargedCombo)
            {
                // The powered-up particles follow the hero's centre only while the charge is full.
                poweredUp.Pos = CentrePos;
                comboCharge -= pullBackRate * chargeLevel * 0.75f;
            }
            if (comboCharge < 0)
            {
                fullChargedCombo = false;
                poweredUp.AutoAdding = false;
                charge2.Pause();
                comboCharge = 0f;
            }
        }

        /// <summary>
        /// Trails are updated only while turbo is on. Once turboCounter exceeds turboLimit, turbo
        /// ends and the trails are disabled in the same call.
        /// </summary>
        protected void HandleTurboMode()
        {
            if(isTurboMode)
            {
                turboCounter += timeDelta;
                if(turboCounter > turboLimit)
                {
                    isTurboMode = false;
                    trails.Disable();
                }
                else
                {
                    trails.Update();
                }
            }
        }

        /// <summary>
        /// Sends the same strength to both motors of the pad that matches the hero's device. The
        /// strength is forced to 0 when rumble is off in settings, and heroes on other devices get
        /// no vibration.
        /// </summary>
        public void SetRumble(float strength)
        {
            if (!WimbledonSettings.Input.Rumble)
            {
                strength = 0;
            }
            if (playerDevice == PlayerDevice.Device1)
            {
                GamePad.SetVibration(InputHelper.Player1Index, strength, strength);
            }
            if (playerDevice == PlayerDevice.Device2)
            {
                GamePad.SetVibration(InputHelper.Player2Index, strength, strength);
            }
        }

        /// <summary>
        /// Sends the hero back to spawn once it is more than 384 units past the map's MaxPoint.Y;
        /// with MaxPoint.Y at 1000, that happens beyond Y 1384.
        /// </summary>
        protected void CheckOutside()
        {
            if (ObjectLayer.CurrentMap == null)
            {
                return;
            }
            if (PosY > ObjectLayer.CurrentMap.MaxPoint.Y + 384f)
            {
                ObjectLayer.SetHeroAtSpawn();
            }
        }

        public override void Update()
        {
            CheckOutside();
            // Locked controls are switched off for this update only and switched back on at the
            // end, or before the early limbo return.
            if (ObjectLayer.HeroControlLocked)
            {
                controls.Enable = false;
            }
            if (disableVibration)
            {
                SetRumble(0f);
                disableVibration = false;
            }
            // An inactive jetpack is taken down here: DeactivateJetpack restores gravity and the
            // camera lock, then the jetpack is disposed and cleared.
            if (JetPackActivated)
            {
                if (jetPack.IsActive)
                {
                    jetPack.Update();
                }
                else
                {
                    DeactivateJetpack();
                    jetPack.Dispose();
                    jetPack = null;
                }
            }
            // Turbo, barrier, combo drain and weapon updates come before the limbo return, so they
            // keep running while the hero is in limbo.
            HandleTurboMode();
            barrier.Update();
            UpdateComboCharge();
            if (weapon != null)
            {
                weapon.Update();
            }
            HandleLimbo();
            if (inLimbo)
            {
                if (ObjectLayer.HeroControlLocked)
                {
                    controls.Enable = true;
                }
                return;
            }
            base.Update();
            if (!isDead && !inLimbo)
            {
                HandleControls();
            }
            // Block, flip and the two-player revive also run for a dead hero, which is what lets
            // CheckRevive2P count down.
            HandleBlock();
            HandleFlip();
            if (ObjectLayer.Is2Player)
            {
                CheckRevive2P();
            }
            if (ObjectLayer.HeroControlLocked)
            {
                controls.Enable = true;
            }
        }

        /// <summary>
        /// While dead, blood is launched on each update until the fade has started. Die runs at the
        /// mask's bottom centre with the vector (10, 16) once the current animation has finished.
        /// </summary>
        protected override void HandleDeath()
        {
            if(!isDead)
            {
                return;
            }
            if(!hasFaded)
            {
                LaunchBlood(1f, CentrePos);
            }
            if(tile.CurrentAnimation.Finished)
            {
                Die(new Vector2(CentrePos.X, rectMask.BottomLeftPos.Y), new Vector2(10f, 16f));
            }
        }

        /// <summary>
        /// In trial mode a life is added back before the test, so the hero revives whenever Lives
        /// was at least zero. Otherwise it revives only with lives left, and with none the rumble
        /// stops and the two-player revive takes over.
        /// </summary>
        protected override void CompletelyFaded()
        {
            base.CompletelyFaded();
            if (Guide.IsTrialMode)
            {
                Lives += 1;
            }
            if (Lives > 0)
            {
                Revive();
            }
            else
            {
                SetRumble(0f);
            }
        }
        
        protected void HandleBlock()
        {
        }
        
        /// <summary>
        /// Ends turbo and its trails, plays the death sound and sets full rumble before the base
        /// destroy.
        /// </summary>
        public override void Destroy()
        {
            isTurboMode = false;
            trails.Disable();
            SoundEngine.PlaySound("herodie");
            SetRumble(1f);
            base.Destroy();
        }
        
        protected override void SetMaskCat()
        {
            bodyMask.TerrainObject.CollisionCategory = CollisionCategory.Hero;
            base.SetMaskCat();
        }

        /// <summary>
        /// Swaps to the crawl mask, plays the crawl animation and adds the crawl state.
        /// </summary>
        protected virtual void SetCrawl()
        {
            rectMask.SetMaskInfo(crawlMaskInfo, true);
            SetAnimation(crawlAnim);
            states.Add(crawl);
        }

        /// <summary>
        /// Crawling needs a grounded, upright hero that is not already crawling, not thrown back
        /// and not on a jetpack. The attacking check runs only when all of these pass.
        /// </summary>
        protected virtual bool CheckCanCrawl()
        {
            bool check = !states.Contains(crawl) &&
                          !isAirborne &&
                          !IsDown &&
                          !IsThrownBack &&
                          !JetPackActivated;
            if (check)
            {
                check = !IsAttacking; 
            }
            return check;
        }

        /// <summary>
        /// Holding crawl starts a crawl when CheckCanCrawl allows it, and releasing it during a
        /// crawl resets from crawl. The crawl animation fix-up runs on every update the state
        /// remains.
        /// </summary>
        protected void CheckCrawl()
        {
            if (controls["crawl", true])
            {
                if (CheckCanCrawl())
                {
                    SetCrawl();
                }
            }
            else if (states.Contains(crawl))
            {
                ResetFromCrawl();
            }
            if (states.Contains(crawl))
            {
                SetCrawlAnim();
            }
        }

        /// <summary>
        /// When no direction is held, the current animation index is above 5 and no attack is
        /// running, the crawl animation is set and held on its last frame instead of replaying from
        /// the start.
        /// </summary>
        protected virtual void SetCrawlAnim()
        {
            if (!controls["left", true] && !controls["right", true] && tile.CurAnim > 5 && !IsAttacking)
            {
                SetAnimation(crawlAnim);
                tile.CurrentAnimation.CurFrame = tile.CurrentAnimation.NumFrames - 1;
            }
        }

        protected virtual bool CheckJumpInput()
        {
            if(controls["jump", false])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scales the terrain directions found by the base by turboMul, so ground running in
        /// CheckRun is 1.5 times faster in turbo.
        /// </summary>
        protected override void FindTerrainDir()
        {
            base.FindTerrainDir();
            leftDir *= turboMul;
            rightDir *= turboMul;
        }

        /// <summary>
        /// Hides the hero and its weapon and makes it invulnerable; HandleLimbo brings it back next
        /// to the other hero.
        /// </summary>
        protected void SetLimbo()
        {
            invulnerable = true;
            inLimbo = true;
            tile.Visible = false;
            weapon.Visible = false;
        }

        /// <summary>
        /// Waits until the other hero is on the ground and terrain lies in a 16 by 4 strip, 24
        /// units to its right and this hero's mask height below its position. Then this hero
        /// reappears 16 units to the right of the other hero.
        /// </summary>
        protected void HandleLimbo()
        {
            if (!inLimbo)
            {
                return;
            }
            if (OtherHero.OnGround)
            {
                RectangleF check = new RectangleF(OtherHero.Pos.X + 24f, OtherHero.Pos.Y + rectMask.Dimensions.Y, 16f, 4f);
                TerrainObject terrainObject = terrain.IsCollidingWithRest(check);
                if (terrainObject != null)
                {
                    tile.Visible = true;
                    weapon.Visible = true;
                    inLimbo = false;
                    Pos = OtherHero.Pos;
                    PosX += 16f;
                }
            }
        }

        /// <summary>
        /// No jump while airborne, crawling, blocking, fallen, attacking, thrown back or standing
        /// up.
        /// </summary>
        protected virtual bool CheckCanJump()
        {
            return !(isAirborne || states.Contains(crawl) || IsBlocking || fallenDown || IsAttacking || IsThrownBack || standingUp);
        }

        /// <summary>
        /// Reads jump input, then turns an active wall slide into a flip before the usual jump
        /// test. A grounded jump leaps toward a held direction at runningSpeed times turboMul; when
        /// both directions are held, right wins because it is checked last.
        /// </summary>
        protected void CheckJump()
        {
            if (!CheckJumpInput() || JetPackActivated)
            {
                return;
            }
            CheckFlip();
            if (!CheckCanJump())
            {
                return;
            }
            leapSpeed = 0f;
            if (!states.Contains(falling))
            {
                if (controls["left", true])
                {
                    // Move the hero forward during the jump
                    leapSpeed = -(runningSpeed * turboMul);
                }
                if (controls["right", true])
                {
                    // Move the hero forward during the jump
                    leapSpeed = runningSpeed * turboMul;
                }
            }
            SetAnimation(jumpAnim);
            StartJump();
        }

        protected virtual void CheckCrawlWalk(bool isRight)
        {
        }

        /// <summary>
        /// An attack blocks running only on the ground. Blocking, being down, thrown back, hurt,
        /// standing up, on a jetpack or in the flip animation also prevent it.
        /// </summary>
        protected virtual bool CanRun()
        {
            if (!weapon.IsAttacking || isAirborne)
            {
                if (!IsBlocking && !fallenDown && !thrownBack && !IsTakingDamage && !standingUp && !JetPackActivated)
                {
                    return !IsAnim(flipAnim);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Holding both directions does nothing. In the air the hero drifts by
        /// runningSpeed*timeDelta unless an explosion throw, or a wall slide when moving left,
        /// prevents it. On the ground it needs floor contact and no wall on that side, then moves
        /// along the terrain direction with the run animation. The running state is added when
        /// ground movement starts and removed when it stops.
        /// </summary>
        protected virtual void CheckRun()
        {
            if(!CanRun())
            {
                return;
            }
            bool hasJumped = isAirborne;
            bool isStanding = false;
            bool wasRunning = states.Contains(running);

            // To the left
            if(controls["left", true])
            {
                if(controls["right", true])
                {
                    return;
                }
                if(states.Contains(crawl))
                {
                    CheckCrawlWalk(false);
                    return;
                }
                // The 16-unit margin from the camera's left edge applies only while the camera is
                // unlocked and controls are enabled; a locked camera, disabled controls or an AI
                // hero lift it.
                bool canMoveLeft = camera.LockedControls || !controls.Enable || !(PosX < camera.TopLeftPos.X + 16f);
                if(isAI)
                {
                    canMoveLeft = true;
                }
                if(hasJumped)
                {
                    if(!states.Contains(wallSlide) && !explodeThrow)
                    {
                        if(canMoveLeft)
                        {
                            PosX -= runningSpeed * timeDelta;
                        }
                    }
                }
                else
                {
                    if(!Collision.Bottom || Collision.Left)
                    {
                        return;
                    }
                    isStanding = true;
                    SetRunAnim(false);
                    if(canMoveLeft)
                    {
                        Pos -= leftDir * runningSpeed * timeDelta;
                    }
                }
            }
            // To the right
            if(controls["right", true])
            {
                if(controls["left", true])
                {
                    return;
                }
                if(states.Contains(crawl))
                {
                    CheckCrawlWalk(true);
                    return;
                }
                // Mirror of the left check: the hero stays 16 units inside the camera's right edge
                // unless the camera is locked, controls are disabled or the hero is an AI.
                bool canMoveRight = camera.LockedControls || !controls.Enable || !(PosX > camera.BottomRightPos.X - 16f);
                if(isAI)
                {
                    canMoveRight = true;
                }
                if(hasJumped)
                {
                    if(!explodeThrow)
                    {
                        if(canMoveRight)
                        {
                            PosX += timeDelta * runningSpeed;
                        }
                    }
                }
                else
                {
                    if(!Collision.Bottom || Collision.Right)
                    {
                        return;
                    }
                    isStanding = true;
                    SetRunAnim(true);
                    if(canMoveRight)
                    {
                        Pos += rightDir * runningSpeed * timeDelta;
                    }
                }
            }
            // isStanding is true only after ground movement this call, so airborne drift and
            // blocked moves end the running state.
            if(!isStanding)
            {
                if(wasRunning)
                {
                    states.Remove(running);
                    return;
                }
            }
            else if(!wasRunning)
            {
                states.Add(running);
            }
        }
        
        /// <summary>
        /// Starts from a base index, adds one when moving right, and while moon-walk is held shifts
        /// the index one more toward the facing side and plays it reversed. A base of 10, moving
        /// right and facing right, gives 12 reversed.
        /// </summary>
        protected void SetMoonWalkAnim(int anim,
                                       bool movingRight)
        {
            if(movingRight)
            {
                anim++;
            }
            bool backward = MoonWalkPressed();
            if(backward)
            {
                anim += FaceRight ? 1 : -1;
            }
            tile.SetAnimation(anim);
            if(backward)
            {
                tile.CurrentAnimation.Reverse = true;
            }
        }

        /// <summary>
        /// Returns false while moon-walk is held. Otherwise it returns true when the current
        /// animation's parity matches the direction: even for right, odd for left.
        /// </summary>
        protected bool NotMoonWalkingAnymore(bool movingRight)
        {
            if (MoonWalkPressed())
            {
                return false;
            }
            int directionIndex = tile.CurAnim % 2;
            return (movingRight && directionIndex == 0) || (!movingRight && directionIndex == 1);
        }

        /// <summary>
        /// With relative shoulder buttons, the hero must press away from its facing with the
        /// matching shoulder: facing right needs Left plus LeftShoulder, facing left needs Right
        /// plus RightShoulder. Otherwise any direction with LeftShoulder counts.
        /// </summary>
        protected bool MoonWalkPressed()
        {
            if (relativeShoulderButtons)
            {
                return (FaceRight && controls["Left", true] && controls["LeftShoulder", true]) || (!FaceRight && controls["Right", true] && controls["RightShoulder", true]);
            }
            return (controls["Left", true] || controls["Right", true]) && controls["LeftShoulder", true];
        }

        /// <summary>
        /// Calls SetAnimation only when the index differs from the current one, so an ongoing run
        /// animation is not set again on every update.
        /// </summary>
        protected virtual void SetRunAnim(bool runRight)
        {
            int anim = runAnim;
            if(runRight)
            {
                anim++;
            }
            if(anim != tile.CurAnim)
            {
                tile.SetAnimation(anim);
            }
        }

        /// <summary>
        /// Each action binds one key and one pad button; Block and RightShoulder share the pad's
        /// right shoulder.
        /// </summary>
        protected virtual void AddControls()
        {
            controls.AddInput("Left", Keys.Left, GamePadKeys.DLeft);
            controls.AddInput("Right", Keys.Right, GamePadKeys.DRight);
            controls.AddInput("Up", Keys.Up, GamePadKeys.DUp);
            controls.AddInput("Crawl", Keys.Down, GamePadKeys.DDown);
            controls.AddInput("Jump", Keys.X, GamePadKeys.X);
            controls.AddInput("Fire", Keys.S, GamePadKeys.B);
            controls.AddInput("Block", Keys.D, GamePadKeys.RightShoulder);
            controls.AddInput("SecondAlternateFire", Keys.C, GamePadKeys.Y);
            controls.AddInput("SwitchWeaponsLeft", Keys.Q, GamePadKeys.LeftTrigger);
            controls.AddInput("SwitchWeaponsRight", Keys.W, GamePadKeys.RightTrigger);
            controls.AddInput("LeftShoulder", Keys.LeftShift, GamePadKeys.LeftShoulder);
            controls.AddInput("RightShoulder", Keys.RightShift, GamePadKeys.RightShoulder);
        }

        protected virtual void CheckBlock()
        {
            blocking.Update();
        }

        /// <summary>
        /// Skipped entirely while attached to a vehicle. Wall slide is checked before jump so that
        /// CheckJump can turn a slide into a flip, and stand runs last so it sets the stand
        /// animation only when no earlier check added a state.
        /// </summary>
        public virtual void HandleControls()
        {
            if (!AttachedToVehicle)
            {
                CheckWallSlide();
                CheckCrawl();
                CheckJump();
                CheckRun();
                CheckBlock();
                CheckAttack();
                // A held Kill control destroys the hero immediately.
                if (controls["Kill", true])
                {
                    Destroy();
                }
                CheckStand();
            }
        }

        /// <summary>
        /// A dead hero never blocks; otherwise the Block object decides.
        /// </summary>
        public bool TryBlock(Vector2 attackPos, float attackStrength)
        {
            if (isDead)
            {
                return false;
            }
            return blocking.TryBlock(attackPos, attackStrength);
        }

        /// <summary>
        /// With an empty state list and no damage or death, the stand animation is set unless the
        /// hero is blocking, down, thrown back, standing up or on a jetpack, the animation is
        /// already playing, or the weapon is attacking.
        /// </summary>
        public virtual void CheckStand()
        {
            if(states.Count == 0 && !takingDamage && !isDead)
            {
                if(!IsBlocking && !IsThrownBack && !standingUp && !fallenDown && !JetPackActivated)
                {
                    states.Remove(wallSlide);
                    if (!IsAnim(standAnim) && !weapon.IsAttacking)
                    {
                        SetAnimation(standAnim);
                    }
                }
            }
        }
        
        public virtual void CheckWallSlide()
        {
            CheckWallSlideInput();
        }

        /// <summary>
        /// Holding toward a climbable rectangle wall whose position is above the hero starts a
        /// slide. Letting go of a side ends the slide once wallFallCounter passes 6 and that side's
        /// wall-jump animation is showing. During the slide, wall dirt follows the hero and
        /// touching the floor ends it.
        /// </summary>
        protected void CheckWallSlideInput()
        {
            int maxJumpTime = 6;
            bool holdingLeftOrRight = false;
            if (controls["left", true])
            {
                if (Collision.Left && Collision.LeftObject.CanClimb && Collision.LeftObject.PosY < PosY && Collision.LeftObject is RectangleTerrain)
                {
                    SetWallSlide();
                }
                holdingLeftOrRight = true;
            }
            else if (wallFallCounter > maxJumpTime && tile.CurAnim == wallJumpAnim)
            {
                EndWallSlide();
            }
            if (controls["right", true])
            {
                if (Collision.Right && Collision.RightObject.CanClimb && Collision.RightObject.PosY < PosY && Collision.RightObject is RectangleTerrain)
                {
                    SetWallSlide();
                }
                holdingLeftOrRight = true;
            }
            else if (wallFallCounter > maxJumpTime && tile.CurAnim == wallJumpAnim + 1)
            {
                EndWallSlide();
            }
            if(states.Contains(wallSlide))
            {
                float wallSlideGranularGrav = terrain.MaxGravity * 0.25f;
                // Gravity is a quarter of the terrain maximum plus a sine wobble of 0.4; with
                // MaxGravity 1, it swings between -0.15 and 0.65.
                bodyMask.TerrainObject.Gravity = wallSlideGranularGrav + (float)Math.Sin(TimeHelper.GetTotalTicks * 0.5f) * 0.4f;
                if(!holdingLeftOrRight)
                {
                    wallFallCounter += timeDelta;
                }
                wallDirt.Pos = Pos + new Vector2(FaceRight ? 12 : -4, 18);
                if (Collision.Bottom)
                {
                    EndWallSlide();
                }
            }
        }
        
        /// <summary>
        /// Stops the dirt, zeroes gravity and restores the standard mask. The flag passed to
        /// SetMaskInfo is true when terrain lies in a 6-unit strip under the mask, or when a flip
        /// is in progress.
        /// </summary>
        protected virtual void EndWallSlide()
        {
            wallDirt.AutoAdding = false;
            bodyMask.TerrainObject.Gravity = 0f;
            List<Vector2> verts = MathFunctions.VertsFromRectF(new RectangleF(rectMask.Pos.X, rectMask.Pos.Y + rectMask.Dimensions.Y, rectMask.Dimensions.X, 6f));
            bool isCol = terrain.IsCollidingWithRest(bodyMask.TerrainObject, verts) != null;
            if (states.Contains(flip))
            {
                isCol = true;
            }
            rectMask.SetMaskInfo(standardMaskInfo, isCol);
            states.Remove(wallSlide);
        }
        
        /// <summary>
        /// Does nothing if already sliding. Otherwise it picks the wall-jump animation for the side
        /// being touched, keeps gravity on the mask, stops the horizontal leap and resets
        /// wallFallCounter.
        /// </summary>
        public void SetWallSlide()
        {
            if(states.Contains(wallSlide))
            {
                return;
            }
            wallDirt.AutoAdding = true;
            // The jump state is removed with falling so a wall slide replaces both.
            states.Remove(State.Jump);
            states.Remove(falling);
            states.Add(wallSlide);
            tile.SetAnimation(Collision.Right ? wallJumpAnim + 1 : wallJumpAnim);
            MaskIgnoreGravity = false;
            leapSpeed = 0f;
            wallFallCounter = 0f;
            SoundEngine.PlaySound("land");
        }

        /// <summary>
        /// The landing sound plays only when the fall animation was showing and no map switch is in
        /// progress.
        /// </summary>
        protected override bool EndFall()
        {
            if (!ObjectLayer.SwitchingMap && IsAnim(fallAnim))
            {
                SoundEngine.PlaySound("land");
            }
            return base.EndFall();
        }

        /// <summary>
        /// Only an active wall slide with no flip already running is turned into a flip away from
        /// the wall, and the slide then ends.
        /// </summary>
        public void CheckFlip()
        {
            if (IsFlipping)
            {
                return;
            }
            if(!states.Contains(wallSlide))
            {
                return;
            }
            SetFlip(false);
            EndWallSlide();
        }

        /// <summary>
        /// Leap speed is flipSpeed*2.5, which is 5 with the default flipSpeed of 2. It points away
        /// from the facing side unless reverse is set. Jump speed becomes 1.05 times the jump
        /// target speed, and the flip animation follows the facing side.
        /// </summary>
        public void SetFlip(bool reverse)
        {
            float flipAccel = flipSpeed * 2.5f;
            if(!reverse)
            {
                leapSpeed = FaceRight ? -flipAccel : flipAccel;
            }
            else
            {
                leapSpeed = FaceRight ? flipAccel : -flipAccel;
            }
            states.Add(flip);
            StartJump();
            jumpSpeed = jumping.TargetSpeed * 1.05f;
            tile.SetAnimation(FaceRight ? flipAnim + 1 : flipAnim);
        }

        /// <summary>
        /// A weaker jump than a flip: leap speed is flipSpeed toward the facing side and jump speed
        /// is 0.75 times the target; it does not add the flip state.
        /// </summary>
        public virtual void SetBail()
        {
            takingDamage = false;
            leapSpeed = FaceRight ? flipSpeed : -flipSpeed;
            StartJump();
            jumpSpeed = jumping.TargetSpeed * 0.75f;
            tile.SetAnimation(FaceRight ? flipAnim + 1 : flipAnim);
        }

        /// <summary>
        /// On each update, leap speed moves 0.5*timeDelta toward the facing side, and the flip ends
        /// once it passes flipSpeed*2 on that side. From SetFlip(false) facing right, -5 reaches 4
        /// after 18 units of timeDelta. Except for InvasionTrooper, pressing against the facing
        /// direction ends the flip at once, with 1.5 times flipSpeed against the facing side.
        /// </summary>
        protected virtual void HandleFlip()
        {
            if(!IsFlipping)
            {
                return;
            }
            if (!(this is InvasionTrooper))
            {
                if(FaceRight && (controls["left", true]) || (!FaceRight && controls["right", true]))
                {
                    leapSpeed = FaceRight ? -flipSpeed : flipSpeed;
                    leapSpeed *= 1.5f;
                    states.Remove(flip);
                    SetRumble(0f);
                    return;
                }
            }
            float flipSlowdown = 0.5f * timeDelta;
            leapSpeed += FaceRight ? flipSlowdown : -flipSlowdown;
            float maxSpeed = flipSpeed * 2f;
            if((FaceRight && leapSpeed > maxSpeed)
            || (!FaceRight && leapSpeed < -maxSpeed))
            {
                // Dividing by the absolute value keeps the sign, so the clamp gives +4 or -4 with
                // the default flipSpeed.
                leapSpeed = maxSpeed * (leapSpeed / System.Math.Abs(leapSpeed));
                states.Remove(flip);
                SetRumble(0f);
            }
        }

        public void UpdateHud()
        {
            if (hud != null)
            {
                hud.Update();
            }
        }

        public void SwitchSceneCleanup()
        {
            NewSceneCleanup();
        }

        public virtual void KillSounds()
        {
        }
        
        /// <summary>
        /// A full combo charge makes the hero ignore hits, and an active barrier absorbs a hit
        /// instead. When the base accepts a hit that does not kill, the attack, roll, combo charge,
        /// flip, wall slide and crawl are ended; an airborne hit without stun also throws the hero
        /// back.
        /// </summary>
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            if (fullChargedCombo)
            {
                return false;
            }
            if (barrier.IsActive)
            {
                barrier.TakeHit();
                return false;
            }
            bool took = base.TakeDamage(giver, damage, stun);

            if(took && !isDead)
            {
                weapon.Finish();
                tile.Roll = 0;
                comboCharge = 0.0f;
                states.Remove(flip);
                if(states.Contains(wallSlide))
                {
                    EndWallSlide();
                }
                if(isAirborne && !stun)
                {
                    ThrowBack();
                }
                ResetFromCrawl();
                SetRumble(0.5f);
            }
            return took;
        }
        
        protected override void PlayDamageSound()
        {
            SoundEngine.PlaySound("pain");
        }
        
        /// <summary>
        /// Each death resets the charge level to 1 and takes a life. A human hero out of lives has
        /// its HUD hidden until CheckRevive2P shows it again.
        /// </summary>
        protected override void SetDeathAnimation()
        {
            base.SetDeathAnimation();
            chargeLevel = 1;
            
            if(Lives > 0)
                Lives--;
            
            if (Lives <= 0 && !IsAI)
                Hud.SetVisible(false);
        }

        /// <summary>
        /// Recovery waits while the hero is thrown back. After it, controls return and the next
        /// Update stops the rumble.
        /// </summary>
        protected override void RecoverFromDamage()
        {
            if (thrownBack)
            {
                return;
            }
            controls.Enable = true;
            disableVibration = true;
            base.RecoverFromDamage();
        }

        /// <summary>
        /// The base invulnerability handling is skipped while the hero is thrown back.
        /// </summary>
        protected override void HandleInvulnerability()
        {
            if(thrownBack)
            {
                return;
            }
            base.HandleInvulnerability();
        }

        /// <summary>
        /// The fall animation is not set over a flip, on a hill, while thrown back or while
        /// attacking.
        /// </summary>
        protected virtual void SetFallAnim()
        {
            if (!IsAnim(flipAnim) && !IsAnim(fallAnim) && !thrownBack && !Collision.Hill && !IsAttacking)
            {
                SetAnimation(fallAnim);
            }
        }

        /// <summary>
        /// Not applied when dead, hurt, already airborne, down, standing up or on a jetpack. A new
        /// fall with zero leap speed drifts toward a pressed direction at fallSpeed times turboMul;
        /// an existing leap speed is kept, and an explosion throw skips the drift.
        /// </summary>
        protected override void SetFall()
        {
            if(isDead || takingDamage || isAirborne || fallenDown || standingUp || JetPackActivated)
            {
                return;
            }
            base.SetFall();
            SetFallAnim();
            tile.Update(0f);
            if(!explodeThrow)
            {
                if(controls["left", false])
                {
                    if(leapSpeed == 0f)
                    {
                        leapSpeed = -(fallSpeed * turboMul);
                    }
                }
                if(controls["right", false])
                {
                    if(leapSpeed == 0f)
                    {
                        leapSpeed = fallSpeed * turboMul;
                    }
                }
            }
        }

        /// <summary>
        /// During a fall, horizontal leap is applied here only while the flip animation plays.
        /// </summary>
        protected override void HandleFall()
        {
            if(!states.Contains(falling))
            {
                return;
            }
            if(IsAnim(flipAnim))
            {
                PosX += leapSpeed * timeDelta;
            }
        }

        /// <summary>
        /// The jump turns into a fall when jump speed goes negative or the jump button is released.
        /// Otherwise jump speed drops by jumping.Accel*timeDelta and the hero rises by it.
        /// </summary>
        protected override void HandleJump()
        {
            if(!states.Contains(State.Jump))
            {
                return;
            }
            if(jumpSpeed < 0 || !controls["Jump", true])
            {
                states.Remove(State.Jump);
                SetFall();
                return;
            }
            if(Collision.Top)
            {
                states.Remove(State.Jump);
                SetFall();
            }
            jumpSpeed -= jumping.Accel * timeDelta;
            if(IsAnim(flipAnim))
            {
                PosX += leapSpeed * timeDelta;
            }
            PosY -= jumpSpeed * timeDelta;
            jumping.Update();
        }

        /// <summary>
        /// Points are multiplied by scoreMultiplier and by one plus the difficulty's integer value,
        /// so 100 points with a multiplier of 2 at a difficulty value of 1 add 400.
        /// </summary>
        public void AddScore(int scoreValue)
        {
            int difficultyMultiplier = 1 + (int)Parasitus.GameDifficulty;
            score += scoreValue * scoreMultiplier * difficultyMultiplier;
        }

        /// <summary>
        /// The explicit Hero members pass straight through to the base character's health and death
        /// flag.
        /// </summary>
        float Hero.Health { get { return base.Health; } }
        bool Hero.IsDead { get { return base.IsDead; } }
    }
}
