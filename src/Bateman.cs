/*
 * Runs a two-part boss: a body actor plus a separately loaded head actor, whose limbs are merged
 * into the body and whose neck is parented to the torso, driven by a nested AI. The outer class
 * picks health per difficulty and blocks damage for props and chasers. It handles a two-stage
 * Destroy: the first call refills health and enters the second phase, and the second call plays
 * the death. The nested AI first refreshes its masks, mines, spikes and heartbeat each frame. It
 * then runs either the chaser state machine or the battle loop, in which Wait leads to
 * ChooseNextAttack, an attack state and then Wait or Move. Each Set method resets the shared
 * counter, preWalked and lockedOn flags that the handlers read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

using Wimbledon;
namespace Invasion
{
    class Bateman : SegmentedEnemy
    {
        public const int anim_Wait = 0;
        public const int anim_Walk = 3;
        public const int anim_Jump = 2;
        public const int anim_Die = 3;
        public const int anim_Swipe = 4;

        public const int neckanim_Scan               = 0;
        public const int neckanim_PrepareBite        = 1;
        public const int neckanim_NeckWhack          = 2;
        public const int neckanim_Sweep              = 3;
        public const int neckanim_Spitfire           = 4;
        public const int neckanim_Transition         = 5;
        public const int neckanim_ShootGround        = 6;
        

        /// <summary>
        /// The head and neck actor. LoadActor adds its limbs to the body actor's limb list and
        /// parents its "neck2" limb to the torso. UpdateMaskPos re-places it on every active frame.
        /// </summary>
        public TweenActor head;
        /// <summary>
        /// Extra offset that UpdateMaskPos adds to the head position on top of neckDev.
        /// </summary>
        protected Vector2 headDeviation;
        /// <summary>
        /// Offset of the head from the body mask. LoadActor sets it to (-8, 64).
        /// </summary>
        protected Vector2 neckDev;
        /// <summary>
        /// Particle system passed to every Hexplosion. It has half its configured duration and adds
        /// particles only on demand.
        /// </summary>
        protected FireParticleSystem fire;
        /// <summary>
        /// Time accumulated in HandleDeath. Each time it passes 20, an explosion sound plays and it
        /// restarts from zero.
        /// </summary>
        protected float deathCounter;
        protected Hexplosion[] hexplosions;
        /// <summary>
        /// Zero ice resistance for this enemy.
        /// </summary>
        protected override float iceResistance
        {
            get
            {
                return 0f;
            }
        }


        public bool IsProp { get; set; }

        public bool ReadyToEnter { get; set; }

        /// <summary>
        /// Returns the negation of the actor's flag. SetFaceRight passes the negated value down, so
        /// a call to SetFaceRight(true) makes this property report true again.
        /// </summary>
        public override bool FaceRight
        {
            get
            {
                return !actor.FaceRight;
            }
        }

        public bool ReadyToChase { get; set; }

        /// <summary>
        /// The null check is needed because LoadActor calls this before the head actor is created.
        /// The head receives the same inverted value as the body.
        /// </summary>
        public override void SetFaceRight(bool value)
        {
            if (head != null)
                head.FaceRight = !value;
            base.SetFaceRight(!value);
        }
        /// <summary>
        /// Determines whether or not he has gone in to his final death fart.
        /// </summary>
        public bool SecondPhase { get; private set; }

        /// <summary>
        /// A 20x20 box that Update centres on body limb 6 every frame. In the second phase it is
        /// the only hit target, and a prop measures hero distance from it.
        /// </summary>
        protected RectangleF heartMask;

        protected bool isChaser;
        /// <summary>
        /// A chaser ignores gravity in both its mask and its own flag, and its terrain object is
        /// deactivated, so terrain does not move it. Clearing the flag restores all three.
        /// </summary>
        public bool IsChaser
        {
            get
            {
                return isChaser;
            }
            set
            {
                isChaser = value;
                if (value)
                {
                    MaskIgnoreGravity = true;
                    ignoreGravity = true;
                    rectMask.TerrainObject.IsActive = false;
                }
                else
                {
                    MaskIgnoreGravity = false;
                    ignoreGravity = false;
                    rectMask.TerrainObject.IsActive = true;
                }
            }
        }

        protected float collStrength = 3f;

        /// <summary>
        /// LoadActor runs first because it creates the actor, the head and the AI that the later
        /// steps use. Health starts at 48, or 38 on Normal and 55 on Hard, and maxHealth is set to
        /// the same value.
        /// </summary>
        public Bateman(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            LoadActor();
            float health = 48f;
            if (Parasitus.GameDifficulty == Difficulty.Normal)
                health = 38f;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                health = 55f;

            this.health = this.maxHealth = health;
            SetVariables();
            isUnflinching = true;
            SecondPhase = false;
            useFire = false;
            IsProp = false;
            deathCounter = 0f;
            ReadyToChase = false;
            ReadyToEnter = false;
            fire = new FireParticleSystem(SceneManager,
                Vector3.Zero, camera, 3, "DeathFireBateman");
            // Halves the configured particle lifetime by halving its tick count.
            fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks / 2);
            fire.AutoAdding = false;
            SceneManager.AddLayer(fire);

            // Six explosion helpers share the fire system. Their last argument steps by 40: 0, 40,
            // 80, 120, 160, 200.
            hexplosions = new Hexplosion[6];
            for (int i = 0; i < 6; i++)
                hexplosions[i] = new Hexplosion(fire, this, new Vector2(64f, 80f), i * 40);
        }

        /// <summary>
        /// A prop never lands an attack. Every hit the AI tries is routed through here.
        /// </summary>
        public override void CheckAttack(TerrainObject coll, float strength)
        {
            if (IsProp)
                return;
            base.CheckAttack(coll, strength);
        }

        /// <summary>
        /// Left empty, so the base knock-back never applies to this enemy.
        /// </summary>
        public override void ThrowBack()
        {
        }

        /// <summary>
        /// Left empty, so the base activation logic is not used.
        /// </summary>
        public override void SetActive()
        {
        }

        /// <summary>
        /// A prop measures hero distance from the heart box rather than from the body. This call
        /// also updates distFromHero and dirFromHero, which the AI reads.
        /// </summary>
        public override BipedalCharacter ClosestHero()
        {
            if (IsProp)
            {
                Hero hero = null;
                distFromHero = owner.DistFromClosestHero(heartMask.Pos, 
                    ref dirFromHero, ref hero);
                return (BipedalCharacter)hero;
            }
            return base.ClosestHero();
        }
        public override void SetVariables()
        {
            base.SetVariables();
            // Jumping settings are loaded from a fixed text file after the base variables are set.
            this.jumping.SetVariablesFromFile(StringHelper.Home + "Variables\\Frank\\jumping.txt");
        }

        /// <summary>
        /// Props and chasers ignore all damage and report false.
        /// </summary>
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            if (IsProp || isChaser)
                return false;
            return base.TakeDamage(giver, damage, stun);
        }
        /// <summary>
        /// Which box counts as hit depends on the phase: the head box from the AI in the first
        /// phase, the heart box in the second. The cast assumes ai is a BatemanAI, which LoadActor
        /// guarantees.
        /// </summary>
        public override bool IsColliding(RectangleF check)
        {
            return RectangleF.IsCollision(check,
                SecondPhase ? heartMask : ((ai as BatemanAI).HeadMask));
        }

        /// <summary>
        /// Should be used for boss battles, when ending the battle
        /// without killing Bateman.
        /// </summary>
        public void ForceDeath()
        {
            SecondPhase = true;
            Destroy();
        }

        /// <summary>
        /// The isDead guard makes repeat calls do nothing. In the first phase this does not kill:
        /// it refills health (48 by default, 38 on Normal, 50 on Hard), enters the second phase and
        /// returns. The second call plays the death animations, clears states, zeroes health and
        /// marks him dead.
        /// </summary>
        public override void Destroy()
        {
            if (isDead)
                return;
            if (!SecondPhase)
            {
                float health = 48f;
                if (Parasitus.GameDifficulty == Difficulty.Normal)
                    health = 38f;
                if (Parasitus.GameDifficulty == Difficulty.Hard)
                    health = 50f;

                this.health = this.maxHealth = health;
                SecondPhase = true;
                return;
            }

            SetAnimation(anim_Die);
            head.SetAnimation(neckanim_NeckWhack);
            SoundEngine.PauseBGM();
            MaskIgnoreGravity = false;
            states.Clear();
            health = 0f;
            isDead = true;
            SoundEngine.PlaySound("batemandie");
            // Tile 1 of frames 2 and 3 of the head's current animation is set to 90 degrees.
            // HandleNeckWhack and ChaserEntry aim through these same tiles, so this replaces any
            // earlier aim.
            head.CurrentAnim.FrameList[2].TweenTiles[1].Rot =
                new Vector3(0f, 0f, 90f);
            head.CurrentAnim.FrameList[3].TweenTiles[1].Rot =
                new Vector3(0f, 0f, 90f);
        }

        /// <summary>
        /// Only the battle version ends the level. If both worms were killed it first unlocks the
        /// trooper, then it switches to the ending cutscene stage.
        /// </summary>
        protected override void CompletelyFaded()
        {
            if (!isChaser)
            {
                if (Parasitus.KilledTowerWorm && Parasitus.KilledMountainWorm)
                    Parasitus.UnlockedTrooper = true;
                GameScreen.ChangeStage("CutsceneEnding");
            }
            base.CompletelyFaded();
        }

        /// <summary>
        /// Runs only after Destroy has set isDead. Destroy already empties states, so this branch
        /// fires only if states were added since then. When it fires, it removes the body's terrain
        /// collision and clears hasFaded so fading starts over.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;
            if (states.Count > 0)
            {
                states.Clear();
                terrain.RemoveCollisionObject(BodyMask.TerrainObject);
                hasFaded = false;
            }
            // After 160 time units the head pauses until the body's death animation finishes. It
            // then plays on until 320 and freezes there, because Animate is false whenever either
            // condition fails.
            if (head.CurrentAnim.AnimTime > 160)
            {
                if (actor.CurrentAnim.Finished && head.CurrentAnim.AnimTime < 320f)
                    head.CurrentAnim.Animate = true;
                else
                    head.CurrentAnim.Animate = false;
            }

            // Fade drops by 1.5 per unit of timeDelta and is clamped at 0.
            fade -= 1.5f * timeDelta;
            if (fade < 0f)
                fade = 0f;
            deathCounter += timeDelta;
            if (deathCounter > 20)
            {
                deathCounter = 0f;
                SoundEngine.PlaySound("GrenadeLauncherExplosion");
            }
            // The head limbs were merged into the actor's list, so they fade along with the body.
            foreach (Limb limb in actor.Limbs)
                DeathFade(limb, Vector2.Zero);
        }

        /// <summary>
        /// The head and fire layers were added to the scene by this class, so this class removes
        /// them. The AI disposes its own particle layers.
        /// </summary>
        public override void Dispose()
        {
            SceneManager.RemoveAndDisposeLayer(head);
            SceneManager.RemoveAndDisposeLayer(fire);
            ai.Dispose();
            base.Dispose();
        }

        public override void Die(Vector2 dev, Vector2 rand)
        {
            base.Die(dev, rand);
        }
        protected void LoadActor()
        {
            string path = StringHelper.Home + "Characters\\\\Enemies\\\\Bateman.xml";
            node = WimbledonGlobal.GetRootNode(path);

            // Walking uses animation 1, which runs at four times speed on top of the actor's
            // doubled rate.
            actor = new TweenActor(SceneManager, Vector3.Zero, camera, 1, "Bateman");
            actor.Import(node);
            actor.TimeMultiplier = 2f;
            actor.Anims[anim_Wait].Loop = true;
            actor.Anims[1].TimeMultiplier = 4f;
            actor.Depth = 1;
            actor.FaceLeftDev = new Vector3(128f, 0, 0);
            // The actor, head and masks do not exist yet, so SetFaceRight's null check on head is
            // what lets this call run.
            SetFaceRight(true);

            head = new TweenActor(SceneManager, Vector3.Zero, camera, 1, "BatemanHead");
            path = StringHelper.Home + "Characters\\\\Enemies\\\\Batemanhead.xml";
            node = WimbledonGlobal.GetRootNode(path);
            head.Import(node);
            head.TimeMultiplier = 2f;
            // The head's scan animation does not loop, so the AI can wait for it to finish.
            head.Anims[neckanim_Scan].Loop = false;
            head.Anims[neckanim_NeckWhack].TimeMultiplier = 1.5f;
            head.FaceLeftDev = new Vector3(128f, 0, 0);
            head.FaceRight = false;
            heartMask = new RectangleF(0f, 0f, 20f, 20f);
            // Zeroing the neck position and parenting it to the torso makes the head chain hang
            // from the body.
            Limb neck = head.FindLimb("neck2");
            neck.Pos = Vector2.Zero;
            neck.ParentLimb = actor.FindLimb("torso");

            // Sorting after adding the head limbs merges them into the body's limb order. From
            // then on, actor.Limbs indices cover the head limbs too.
            foreach (Limb limb in head.Limbs)
                actor.Limbs.Add(limb);
            actor.SortLimbs();

            bodyMask = new RectangularMask(
                this, new Vector2(96, 72), 
                new Vector2(128, 152), 100);
            // The body mask is very heavy and obeys gravity.
            BodyMask.TerrainObject.IgnoreGravity = false;
            BodyMask.TerrainObject.Mass = 10000f;
            // The AI constructor reads actor and head limbs, so it has to come after both actors
            // are imported.
            ai = new BatemanAI(this);
            SceneManager.AddLayer(actor);
            SceneManager.AddLayer(head);
            // The head layer is hidden; its limbs are in the actor's limb list.
            head.Visible = false;
            neckDev = new Vector2(-8f, 64f);
        }

        /// <summary>
        /// Damage never leaves him flinching: the taking-damage flag is cleared and the mask goes
        /// back to ignoring gravity.
        /// </summary>
        protected override void RecoverFromDamage()
        {
            takingDamage = false;
            MaskIgnoreGravity = true;
        }

        /// <summary>
        /// Left empty, so taking damage spawns no blood.
        /// </summary>
        protected override void DamageBlood()
        {
        }

        protected override bool EndFall()
        {
            // The screen shakes only when landing from an attack with the jump animation playing.
            if (states.Contains(State.Attack) && actor.CurrentAnimIndex == anim_Jump)
                ObjectLayer.ShakeScreen(false);
            return base.EndFall();
        }

        /// <summary>
        /// The head is placed in the body's local space: the negated mask deviation plus the neck
        /// and head offsets, transformed by the body's world matrix. Parallax is copied so the two
        /// actors stay aligned.
        /// </summary>
        protected override void UpdateMaskPos()
        {
            base.UpdateMaskPos();
            if (isActive)
            {
                head.Pos = -bodyMask.Deviation + neckDev + headDeviation;
                head.Transform = bodyMask.TerrainObject.World;
                head.Parallax = actor.Parallax;
            }
        }

        protected void HeadScroll()
        {
        }


        public override void Update()
        {
            // The box is 20x20, so taking 10 off each axis centres it. A limb centre of (300, 200)
            // gives a box from (290, 190) to (310, 210).
            heartMask.Pos = actor.Limbs[6].Centre;
            heartMask.X -= 10f;
            heartMask.Y -= 10f;
            HeadScroll();

            base.Update();
        }

        /// <summary>
        /// Left empty, so the base body-contact check does not run. Hurt comes only from the AI's
        /// explicit CheckAttack calls.
        /// </summary>
        protected override void CheckHeroCollision()
        {
        }

        /// <summary>
        /// The state machine behind the boss. Update dispatches on state to one handler per state.
        /// Each Set method switches state and resets counter, preWalked and lockedOn, and within a
        /// state counter first measures time and then counts walk cycles.
        /// </summary>
        public class BatemanAI : EnemyAI
        {
            new public  class BatemanAIAIStates : IAIStates
            {
                /// <summary>
                /// These values must match the switch in Update.
                /// </summary>
                public const int Wait   =  0;
                public const int Move   =  1;
                public const int NeckWhack = 2;
                public const int SpitFire = 3;
                public const int Sweep = 4;
                public const int Transition = 5;
            }

            /// <summary>
            /// These share their number range with the battle states. HandleChaser reads the same
            /// state field, so the two sets are never mixed.
            /// </summary>
            public class ChaserStates : IAIStates
            {
                public const int Wait =  0;
                public const int Entry = 1;
                public const int Chase = 2;
                public const int FinalEnd = 3;
            }
            protected RectangleF neckRects;
            protected RectangleF sweepMask;
            protected RectangleF spikes;
            /// <summary>
            /// The last attack chosen. It stops spit fire from being picked twice in a row and
            /// steers SetMove.
            /// </summary>
            protected int lastMove;
            /// <summary>
            /// Shared by every state. During a wind-up it adds up timeDelta; once walking it counts
            /// completed walk cycles.
            /// </summary>
            protected float counter;
            protected int waitLimit;
            private float hearbeatCounter, heartbeatSoundCounter;
            protected float walkLimit;
            protected bool forceSweep;
            protected bool walkingLeft;
            protected float beachChargeLimit;
            protected float beamCounter;
            /// <summary>
            /// Marks that a state's wind-up phase is over. States using it return early until it
            /// becomes true.
            /// </summary>
            protected bool preWalked;
            /// <summary>
            /// Makes sure Walk shakes the screen and plays the step sound once per movement window.
            /// </summary>
            protected bool shookFrame;
            protected CustomParticleSystem beam;
            protected CustomParticleSystem charge;
            /// <summary>
            /// Set by SetTransition so the second-phase transition runs only once.
            /// </summary>
            protected bool adaptedToPhase;
            protected RectangleF swipeMask;
            protected RectangleF headMask;
            protected bool heartBeated;
            protected Vector3 minePos;
            /// <summary>
            /// The heart limb's original position, taken in the constructor. HeartBeat offsets from
            /// it every frame.
            /// </summary>
            protected Vector2 heartOrig;
            protected WhiteFade whiteFade;
            protected MineLauncher mineLauncher;
            protected RectangleF leftFoot, rightFoot;
            protected float baseWalkSpeed;
            protected bool hasShot;
            protected bool movingHeadUp;
            protected bool hasEntered;
            protected bool awake;
            protected bool lockedOn;
            protected bool playingSong;
            protected bool hasPlayedConvo;

            public RectangleF HeadMask
            {
                get { return headMask; }
            }
            /// <summary>
            /// Limb sizes are read here, so the body and head actors must already be imported. Each
            /// foot box is 64 wide and half as tall as its limb.
            /// </summary>
            public BatemanAI(BipedalEnemy ownerCharacter):
                base(ownerCharacter, StringHelper.Home + "Variables\\Bateman\\BatemanAI.txt")
            {
                headMask = new RectangleF(0f, 0f, 40f, 40f);
                sweepMask = new RectangleF(0f, 0f, 40f, 160f);
                beam = new CustomParticleSystem(sceneManager, Vector3.Zero,
                    camera, 2, "BatemanBreath");
                string path = StringHelper.Home + "Effects\\\\BatemanBreath.xml";
                XElement node = WimbledonGlobal.GetRootNode(path);
                beam.Import(node);
                sceneManager.AddLayer(beam);
                beam.Depth = 3;
                beam.AutoAdding = false;
                charge = new CustomParticleSystem(sceneManager, Vector3.Zero,
                    camera, 2, "BatemanCharge");
                path = StringHelper.Home + "Effects\\\\batemancharge.xml";
                node = WimbledonGlobal.GetRootNode(path);
                charge.Import(node);
                sceneManager.AddLayer(charge);
                charge.AutoAdding = false;
                charge.Depth = 3;
                mineLauncher = new MineLauncher(ownerCharacter);
                // The fixed point that HandleSpitFire launches mines from.
                minePos = new Vector3(640f, - 192f, 0f);
                mineLauncher.SwitchModes();
                mineLauncher.ForceUseAll = true;
                mineLauncher.StraightDown = true;
                adaptedToPhase = false;
                whiteFade = new WhiteFade(objectLayer, camera, 500);

                leftFoot = new RectangleF(0f, 0f, 64, frank.actor.Limbs[7].Dimensions.Y / 2f);
                rightFoot = new RectangleF(0f, 0f, 64, frank.actor.Limbs[16].Dimensions.Y / 2f);
                neckRects = new RectangleF(0f, 0f, 16, 16);
                spikes = new RectangleF(0f, 0f, 12, 40);
                heartOrig = frank.actor.FindLimb("heart").Pos;
                hearbeatCounter = 0;
                heartbeatSoundCounter = 0f;
                playingSong = false;
                heartBeated = false;
            }

            public override void Dispose()
            {
                sceneManager.RemoveAndDisposeLayer(beam);
                sceneManager.RemoveAndDisposeLayer(charge);
                base.Dispose();
            }

            protected Bateman frank
            {
                get
                {
                    return (Bateman)character;
                }
            }

            /// <summary>
            /// A prop uses short limits, 10 for waiting and 4 walk cycles, and starts its current
            /// animation at a random time up to the last frame's time. Several props therefore do
            /// not move in step.
            /// </summary>
            public override void ResetAI()
            {
                if (frank.IsProp)
                {
                    waitLimit = 10;
                    walkLimit = 4f;
                }
                SetWait();
                if (frank.IsProp)
                    frank.actor.CurrentAnim.SetTime(
                        Gus.NextInt(0, frank.actor.CurrentAnim.FrameList[frank.actor.CurrentAnim.FrameList.Count - 1].FrameTime));
            }

            public override void SetVariables()
            {
                // Reads three values from the AI's variable file: the wait limit and walk-cycle
                // limit as integers, then the walk speed. The speed is parsed with the invariant
                // culture so a decimal point works in any locale.
                List<string> var = StringHelper.GetVariables(varPath);
                waitLimit = Convert.ToInt32(var[0]);
                walkLimit = Convert.ToInt32(var[1]);
                baseWalkSpeed = float.Parse(var[2],
     System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }

            /// <summary>
            /// Spikes hurt only in the second phase. A 12x40 box sits 16 units below the mask
            /// position and hits any hero inside it with strength 5.
            /// </summary>
            protected void CheckSpikes()
            {
                if (!frank.SecondPhase)
                    return;
                spikes.Pos = rectMask.Pos;
                spikes.Y += 16f;
                Character hero = terrain.IsCollidingWithHero(spikes);
                if (hero != null)
                {
                    frank.CheckAttack(hero.Rect, 5f);
                }
            }

            /// <summary>
            /// Pulses limb 6 between scale 0.95 and 1.05, one cycle every 2π/0.1, about 63 time
            /// units. The sound can play once 80 units have passed. The scale never strays more
            /// than 0.05 from 1, so the 0.1 test passes as soon as that interval is up.
            /// </summary>
            protected void HeartBeat()
            {
                hearbeatCounter += timeDelta;
                heartbeatSoundCounter +=  timeDelta;
                frank.actor.Limbs[6].Scale = 
                    new Vector2(1f + (float)
                        Math.Sin(hearbeatCounter * 0.1f) * 0.05f);
                if (heartbeatSoundCounter > 80f)
                {
                    float scale = Math.Abs(1f - frank.actor.Limbs[6].Scale.X);
                    if (scale < 0.1f)
                    {
                        heartbeatSoundCounter = 0f;
                        if(!frank.IsProp)
                        SoundEngine.PlaySound("heartbeat");
                    }
                }
                // Shifts the limb back by half its size change. A 40-unit limb at scale 1.05 grows
                // by 2 and moves back 1 on each axis.
                Vector2 change = frank.actor.Limbs[6].Dimensions *
                    (frank.actor.Limbs[6].Scale - Vector2.One);
                change /= 2f;
                
                frank.actor.Limbs[6].Pos = heartOrig - change;
            }

            /// <summary>
            /// The head box is recentred on head limb 7 before anything else, so the attack
            /// handlers test an up-to-date box. Mines, spikes and heartbeat update in both modes; a
            /// chaser then skips the battle states.
            /// </summary>
            public override void Update()
            {
                headMask.X = frank.head.Limbs[7].Centre.X - headMask.Width / 2f;
                headMask.Y = frank.head.Limbs[7].Centre.Y - headMask.Height / 2f;
                mineLauncher.Update();
                CheckSpikes();
                HeartBeat();
                if (frank.isChaser)
                {
                    HandleChaser();
                    return;
                }
                switch (state)
                {
                    case BatemanAIAIStates.Wait:
                        HandleWait();
                        break;
                    case BatemanAIAIStates.Move:
                        HandleMove();
                        break;
                    case BatemanAIAIStates.NeckWhack:
                        HandleNeckWhack();
                        break;
                    case BatemanAIAIStates.Sweep:
                        HandleSweep();
                        break;
                    case BatemanAIAIStates.SpitFire:
                        HandleSpitFire();
                        break;
                    case BatemanAIAIStates.Transition:
                        HandleTransition();
                        break;
                }
            }


            protected void HandleChaser()
            {
                switch (state)
                {
                    case ChaserStates.Wait: ChaserWait(); break;
                    case ChaserStates.Entry: ChaserEntry(); break;
                    case ChaserStates.Chase: ChaserChase(); break;
                }
            }

            /// <summary>
            /// Uses wait limit 90. The head switches to animation 0 only if it is not already
            /// playing it, so a running wait is left alone.
            /// </summary>
            protected void SetChaserWait()
            {
                state = ChaserStates.Wait;
                counter = 0;
                waitLimit = 90;
                frank.Actor.Anims[anim_Wait].Loop = true;
                character.SetAnimation(anim_Wait);
                frank.head.Anims[anim_Wait].Loop = true;
                if (frank.head.CurrentAnimIndex != anim_Wait)
                    frank.head.SetAnimation(anim_Wait);
            }

            /// <summary>
            /// Nothing happens until the level sets ReadyToEnter. After waitLimit the head stops
            /// looping, unless he has already entered and the camera's X is still less than 120
            /// past his own. Once the head finishes, the body's wait stops looping too.
            /// </summary>
            protected void ChaserWait()
            {
                if (!frank.ReadyToEnter)
                    return;
                counter += timeDelta;
                if (counter >= waitLimit)
                {
                    if (!hasEntered || !(camera.PosX < PosX + 120))
                        frank.head.CurrentAnim.Loop = false;
                }
                if (frank.head.CurrentAnim.Finished)
                    frank.Actor.Anims[anim_Wait].Loop = false;
                if (frank.Actor.CurrentAnim.Finished &&
                    frank.head.CurrentAnim.Finished)
                {
                    // Once both animations end, he chases only if he has already entered and the
                    // controls are free. Otherwise the entry plays, including replays while the
                    // controls are locked.
                    if (hasEntered && !camera.LockedControls)
                        SetChaserChase();
                    else
                    {
                        hasEntered = true;
                        SetChaserEntry();
                    }
               }
            }

            protected void SetChaserEntry()
            {
                state = ChaserStates.Entry;
                frank.SetAnimation(anim_Wait);
                frank.head.SetAnimation(neckanim_NeckWhack);
                counter = 0;
                lockedOn = false;
                preWalked = false;
            }

            /// <summary>
            /// Works like the neck-whack wind-up. The head freezes past 160, aims at the closest
            /// hero after 50 units of the pause, and resumes with a scream after 100.
            /// </summary>
            protected void ChaserEntry()
            {
                if (!preWalked)
                {
                    if (frank.head.CurrentAnim.AnimTime > 160 &&
                        frank.head.CurrentAnim.Animate)
                        frank.head.CurrentAnim.Animate = false;
                    if (!frank.head.CurrentAnim.Animate)
                    {
                        counter += timeDelta;
                        if (counter > 50 && !lockedOn)
                        {
                            // The aim uses the vector from head limb 1 to the hero, in degrees,
                            // with the sign flipped. A hero straight along +X gives 0; one along
                            // +X and +Y at equal distances gives -45.
                            Vector2 heroToHead = ClosestHero().CentrePos -
                                frank.head.Limbs[1].TransformedPos;
                            heroToHead.Normalize();
                            float rotation = MathHelper.ToDegrees(
                            (float)Math.Atan2(heroToHead.Y, heroToHead.X));
                            rotation = -rotation;
                            frank.head.CurrentAnim.FrameList[2].TweenTiles[1].Rot =
                                new Vector3(0, 0f, rotation);
                            frank.head.CurrentAnim.FrameList[3].TweenTiles[1].Rot =
                                new Vector3(0, 0f, rotation);
                            lockedOn = true;
                        }
                        if (counter > 100)
                        {
                            preWalked = true;
                            frank.head.CurrentAnim.Animate = true;
                            if (!frank.IsProp)
                                SoundEngine.PlaySound("batemanscream");
                        }
                    }
                }
                else
                {
                    // When the released head animation ends, he is marked ready to chase and goes
                    // back to the chaser wait. Conversation 13 starts only the first time this
                    // happens.
                    if (frank.head.CurrentAnim.Finished)
                    {
                        frank.ReadyToChase = true;
                        SetChaserWait();
                        if (!hasPlayedConvo)
                        {
                            Conversation.StartConversation(13, true);
                            hasPlayedConvo = true;
                        }
                        frank.FinishAttack();
                    }
                }
            }

            /// <summary>
            /// The chase runs for up to 50 walk cycles.
            /// </summary>
            protected void SetChaserChase()
            {
                state = ChaserStates.Chase;
                counter = 0f;
                preWalked = false;
                frank.head.Anims[anim_Wait].Loop = true;
                if (frank.head.CurrentAnimIndex != anim_Wait)
                    frank.head.SetAnimation(anim_Wait);
                forceSweep = false;
                walkLimit = 50;
            }

            /// <summary>
            /// reverse is always false here, and the speed is 0.7 times the base and always
            /// positive. Props start at once, because counter passes -1 on the first frame.
            /// </summary>
            protected void ChaserChase()
            {
                bool reverse = false;
                if (!preWalked)
                {
                    counter += timeDelta;
                    int count = frank.IsProp ? -1 : 100;
                    if (counter > count)
                    {
                        preWalked = true;
                        counter = 0f;
                        character.SetAnimation(1);
                        if(!frank.IsProp)
                            frank.actor.CurrentAnim.Reverse = reverse;
                    }
                    else
                        return;
                }
                if (InMotion())
                    CheckFootCollision();
                float speed = baseWalkSpeed * timeDelta * 0.7f;
                Walk(speed);
                if (frank.Actor.CurrentAnim.Finished)
                {
                    // Checked only at the end of each walk cycle. He stops after walkLimit cycles,
                    // when the heroes are dead (unless he is a prop), when blocked on the left, or
                    // when the camera locks controls. Before changing state, the head's looping is
                    // turned off and the code waits for its animation to finish.
                    if (counter >= walkLimit ||
                        (!frank.IsProp && objectLayer.HerosDead )
                        || rectMask.Collisions.Left ||
                        camera.LockedControls)
                    {
                        if(!frank.head.CurrentAnim.Finished)
                        {
                            frank.head.CurrentAnim.Loop = false;
                            return;
                        }
                        counter = 0f;
                        SetChaserWait();
                    }
                    else
                    {
                        // counter now counts walk cycles, not time.
                        counter++;
                        character.FinishAttack();
                        frank.actor.CurrentAnim.Reverse = reverse;
                        character.SetAnimation(1);
                    }
                }
            }

            /// <summary>
            /// Starts the head's transition animation and clears all active mines.
            /// </summary>
            protected void SetTransition()
            {
                state = BatemanAIAIStates.Transition;
                adaptedToPhase = true;
                preWalked = false;
                frank.head.SetAnimation(neckanim_Transition);
                mineLauncher.DeactivateAll();
            }

            /// <summary>
            /// Props only ever move. Otherwise the first choice after entering the second phase is
            /// the transition. After that: spit fire on a random roll if it was not the last move,
            /// a sweep when X is under 160, a neck whack when the hero is within 192 horizontally,
            /// and a move in every other case.
            /// </summary>
            protected void ChooseNextAttack()
            {
                if (frank.IsProp)
                {
                    SetMove();
                    return;
                }
                
                if (frank.SecondPhase && !adaptedToPhase)
                {
                    SetTransition();
                }
                else if (lastMove != BatemanAIAIStates.SpitFire &&
                !frank.IsProp && Gus.NextInt(0, 2) == 0)
                {
                    SetSpitFire();
                }
                else if (frank.PosX < 160)
                    SetSweep();
                else if (frank.HorizontalDistanceFromHero < 192)
                {
                     SetNeckWhack();
                }
                else
                    SetMove();
            }

            /// <summary>
            /// counter grows even while he is asleep, so on waking the waitLimit check may already
            /// be met. He wakes when a hero comes within 224 horizontally, which pauses the music
            /// (for non-props).
            /// </summary>
            protected void HandleWait()
            {
                counter += timeDelta;
                if (!awake)
                {
                    if (frank.HorizontalDistanceFromHero < 224)
                    {
                        if(!frank.IsProp)
                            SoundEngine.PauseBGM();
                        awake = true;
                    }
                    else
                        return;

                }
                if (counter >= waitLimit)
                    frank.head.CurrentAnim.Loop = false;
                if (frank.head.CurrentAnim.Finished)
                    frank.Actor.Anims[anim_Wait].Loop = false;
                if (frank.Actor.CurrentAnim.Finished &&
                    frank.head.CurrentAnim.Finished)
                {
                    // The boss music starts once, on the first attack choice.
                    if (!playingSong)
                    {
                        playingSong = true;
                        if(!frank.IsProp)
                            character.SetBossBattleBGM();
                    }
                    ChooseNextAttack();
                }
            }

            /// <summary>
            /// At head time 500 the beam starts with gravity pulling it toward negative Y, from 64
            /// units back along X from head limb 7. At 560 the head freezes and the white fade
            /// begins. preWalked keeps these steps from running again.
            /// </summary>
            protected void HandleTransition()
            {
                if (!preWalked)
                {
                    if (frank.head.CurrentAnim.AnimTime > 500 && !beam.AutoAdding)
                    {
                        beam.AutoAdding = true;
                        beam.Settings.Gravity = new Vector3(0f, -500f, 0f);
                        beam.Pos = frank.head.Limbs[7].TransformedPos;
                        beam.PosX -= 64f;
                        beam.PosY -= 0f;
                        SoundEngine.PlaySound("batemandie");
                    }
                    if (frank.head.CurrentAnim.AnimTime > 560)
                    {
                        preWalked = true;
                        whiteFade.Activate();
                        frank.head.CurrentAnim.Animate = false;
                    }
                    if (!preWalked)
                        return;
                }
                // Once the fade passes alpha 180, the beam stops adding and its gravity flips to
                // +380.
                if (whiteFade.Alpha > 180f)
                {
                    if (beam.AutoAdding)
                    {
                        beam.AutoAdding = false;
                        beam.Settings.Gravity = new Vector3(0f, 380f, 0f);
                    }
                }
                whiteFade.FillScreen(timeDelta * 2f);
                // After the fade ends, "Remnant" map layers are shown, "Pillar" layers are hidden
                // and the head resumes. This block repeats on each frame until the head animation
                // ends.
                if (!whiteFade.IsActive && preWalked)
                {
                    foreach (Wimbledon.Layer layer in objectLayer.CurrentMap.LayerList)
                    {
                        if (layer.Name.Contains("Remnant"))
                            layer.Visible = true;
                        if (layer.Name.Contains("Pillar"))
                            layer.Visible = false;
                    }
                    frank.head.CurrentAnim.Animate = true;
                    frank.head.Limbs[6].SetVertColour(
                        -1, new Color(180, 180, 200));
                    // Walking backwards means RemoveAt does not shift any unchecked item past the
                    // index.
                    for (int i = terrain.CollisionObjects.Count - 1; i >-1; i--)
                    {
                        if(terrain.CollisionObjects[i].Name.Contains("Pillar"))
                            terrain.CollisionObjects.RemoveAt(i);
                    }
                }
                if (frank.head.CurrentAnim.Finished)
                    ChooseNextAttack();
            }

            /// <summary>
            /// The walk direction is taken from dirFromHero at the start and again at each new
            /// cycle. A non-prop keeps the reverse flag its animation had on entry. Props skip the
            /// 100-unit pause.
            /// </summary>
            protected void HandleMove()
            {
                bool reverse = frank.actor.CurrentAnim.Reverse;

                if (!preWalked)
                {
                    counter += timeDelta;
                    int count = frank.IsProp ? -1 : 100;
                    if (counter > count)
                    {
                        preWalked = true;
                        counter = 0f;
                        walkingLeft = dirFromHero.X < 0;
                        character.SetAnimation(1);
                        if(!frank.IsProp)
                        frank.actor.CurrentAnim.Reverse = reverse;
                    }
                    else
                        return;
                }
                if (InMotion())
                    CheckFootCollision();
                float speed = baseWalkSpeed * timeDelta;
                if (walkingLeft)
                    speed *= -1f;
                Walk(speed);
                if (frank.Actor.CurrentAnim.Finished)
                {
                    // The same end-of-cycle stop rules as the chase, without the camera lock.
                    // walkLimit here comes from the variable file, or is 4 for props.
                    if (counter >= walkLimit ||
                        (!frank.IsProp && objectLayer.HerosDead)
                        || rectMask.Collisions.Left)
                    {
                        if (!frank.head.CurrentAnim.Finished)
                        {
                            frank.head.CurrentAnim.Loop = false;
                            return;
                        }
                        counter = 0f;
                        SetWait();
                    }
                    else
                    {
                        counter++;
                        character.FinishAttack();
                        walkingLeft = dirFromHero.X < 0;
                        character.SetAnimation(1);
                    }
                }
            }

            /// <summary>
            /// Foot stomps hurt only in the second phase and never from a prop. Each foot box is
            /// centred horizontally on its limb's centre, limb 7 or 16.
            /// </summary>
            protected void CheckFootCollision()
            {
                if (!frank.SecondPhase || frank.IsProp)
                    return;
                leftFoot.Pos = frank.actor.Limbs[7].Centre;
                leftFoot.X -=leftFoot.Width / 2f;
                rightFoot.Pos = frank.actor.Limbs[16].Centre;
                rightFoot.X -= leftFoot.Width / 2f;
                Character hero = terrain.IsCollidingWithHero(leftFoot) ??
                    terrain.IsCollidingWithHero(rightFoot);
                if (hero != null)
                {
                    frank.CheckAttack(hero.Rect, 5f);
                }
            }
            /// <summary>
            /// Same foot boxes, tested against a rectangle the caller supplies, without the phase
            /// or prop checks.
            /// </summary>
            public bool CheckChaseFootCollision(RectangleF check)
            {
                leftFoot.Pos = frank.actor.Limbs[7].Centre;
                leftFoot.X -= leftFoot.Width / 2f;
                rightFoot.Pos = frank.actor.Limbs[16].Centre;
                rightFoot.X -= leftFoot.Width / 2f;
                return RectangleF.IsCollision(leftFoot, check) ||
                    RectangleF.IsCollision(rightFoot, check);
            }

            /// <summary>
            /// He moves only in two windows of the walk animation, 200–440 and 840–1080, one per
            /// step. A chaser drags the camera by the same amount. The first frame of each window
            /// shakes the screen (except for props) and plays the step sound.
            /// </summary>
            protected void Walk(float speed)
            {
                TweenAnimation anim = frank.Actor.CurrentAnim;
                bool movement = (anim.AnimTime > 200f 
                    && anim.AnimTime < 440f);
                if (!movement)
                    movement = (anim.AnimTime > 840f 
                        && anim.AnimTime < 1080f);
                if (movement)
                {
                    PosX += speed;
                        if (frank.IsChaser)
                            camera.PosX += speed;
                    if (!shookFrame)
                    {
                        if(!frank.IsProp)
                        objectLayer.ShakeScreen(true);
                        shookFrame = true;
                        SoundEngine.PlaySound("batemanstep");
                    }
                }
                else
                    shookFrame = false;
            }

            /// <summary>
            /// Uses the same two windows as Walk, so foot damage applies only while a foot is
            /// moving.
            /// </summary>
            protected bool InMotion()
            {
                TweenAnimation anim = frank.Actor.CurrentAnim;
                bool value = (anim.AnimTime > 200f
                    && anim.AnimTime < 440f);
                if (!value)
                    value = (anim.AnimTime > 840f
                        && anim.AnimTime < 1080f);
                return value;
            }

            /// <summary>
            /// If the heroes are dead he moves instead. In the second phase the head uses the scan
            /// animation rather than the sweep.
            /// </summary>
            protected void SetSweep()
            {
                if (objectLayer.HerosDead)
                {
                    SetMove();
                    return;
                }
                state = BatemanAIAIStates.Sweep;
                frank.SetAnimation(anim_Wait);
                if (!frank.SecondPhase)
                    frank.head.SetAnimation(neckanim_Sweep);
                else
                    frank.head.SetAnimation(neckanim_Scan);
                lastMove = state;
                counter = 0;
                lockedOn = false;
                preWalked = false;
            }


            /// <summary>
            /// After the wind-up the head stays frozen near 320, because nothing here resumes it.
            /// It resumes only at the end of the walk, when the cycle limit is met. So the sweep
            /// box hangs from the head box throughout the walk.
            /// </summary>
            protected void HandleSweep()
            {
                if (!preWalked)
                {
                    if (frank.head.CurrentAnim.AnimTime > 320 &&
                        frank.head.CurrentAnim.Animate)
                        frank.head.CurrentAnim.Animate = false;
                    if (!frank.head.CurrentAnim.Animate)
                    {
                        counter += timeDelta;
                        if (counter > 100)
                        {
                            preWalked = true;
                            counter = 0f;
                        }
                    }
                    if (!preWalked)
                        return;
                }

                if (InMotion())
                    CheckFootCollision();

                sweepMask.Pos = headMask.Pos;
                
                // Past 560 the head is swinging back, so the sweep stops dealing damage.
                bool finishingSweep = frank.head.CurrentAnim.AnimTime > 560;
                Character hero;
                if (!finishingSweep)
                {
                    hero = terrain.IsCollidingWithHero(sweepMask);
                    if (hero != null)
                    {
                        frank.CheckAttack(hero.Rect, 5f);
                    }
                }
                // The speed is never negated, so a sweep always walks toward positive X.
                float speed = timeDelta * baseWalkSpeed;
                Walk(speed);
                if (frank.Actor.CurrentAnim.Finished)
                {
                    // Props sweep for 3 cycles. Others sweep for four fewer than walkLimit, so a
                    // limit of 10 gives 6.
                    float lim = frank.IsProp ? 3f : walkLimit - 4f;
                    if (counter >= lim ||
                        objectLayer.HerosDead)
                    {
                        if (!frank.head.CurrentAnim.Finished)
                        {
                            frank.head.CurrentAnim.Animate = true;
                            return;
                        }
                        counter = 0f;
                        SetWait();
                    }
                   
                    else
                    {
                        counter++;
                        character.FinishAttack();
                        character.SetAnimation(1);
                        frank.actor.CurrentAnim.Reverse = false;
                    }
                }
            }

            protected void SetNeckWhack()
            {
                if (objectLayer.HerosDead)
                {
                    SetMove();
                    return;
                }
                state = BatemanAIAIStates.NeckWhack;
                frank.SetAnimation(anim_Wait);
                frank.head.SetAnimation(neckanim_NeckWhack);
                lastMove = state;
                counter = 0;
                lockedOn = false;
                preWalked = false;
            }

            /// <summary>
            /// Unlike the other attacks, spit fire does not fall back to moving when the heroes are
            /// dead.
            /// </summary>
            protected void SetSpitFire()
            {
                state = BatemanAIAIStates.SpitFire;
                frank.SetAnimation(anim_Wait);
                frank.head.SetAnimation(neckanim_Spitfire);
                lastMove = state;
                counter = 0;
                lockedOn = false;
                preWalked = false;
            }

            /// <summary>
            /// The charge effect follows head limb 7, offset by +68 on X and -32 on Y, but only
            /// while it is adding. The wind-up freezes the head past 160 and resumes it after 100
            /// units. The frame that resumes it returns early.
            /// </summary>
            protected void HandleSpitFire()
            {
                if (charge.AutoAdding)
                {
                    charge.Pos = frank.head.Limbs[7].TransformedPos;
                    charge.PosX += 68f;
                    charge.PosY -= 32f;
                }
                if (!preWalked)
                {
                    if (frank.head.CurrentAnim.AnimTime > 160 &&
                        frank.head.CurrentAnim.Animate)
                    {
                        frank.head.CurrentAnim.Animate = false;
                        charge.AutoAdding = false;
                    }
                    if (!frank.head.CurrentAnim.Animate)
                    {
                        counter += timeDelta;
                        if (counter > 100)
                        {
                            preWalked = true;
                            frank.head.CurrentAnim.Animate = true;
                        }
                    }
                    return;
                }
                // Between head times 300 and 400 the charge and beam start once, with a scream.
                // The AutoAdding check stops them from restarting.
                if (frank.head.CurrentAnim.AnimTime > 300 && !beam.AutoAdding &&
                    frank.head.CurrentAnim.AnimTime < 400)
                {
                    charge.AutoAdding = true;
                    beam.AutoAdding = true;
                    if(!frank.IsProp)
                    SoundEngine.PlaySound("batemanscream");
                }

                beam.Pos = frank.head.Limbs[7].TransformedPos;
                beam.PosX += 64f;
                beam.PosY -= 16f;
                // At 420 both effects stop and one mine launches for each mine in use, from
                // minePos, with the flag alternating by index parity.
                if (frank.head.CurrentAnim.AnimTime >= 420 && beam.AutoAdding)
                {
                    beam.AutoAdding = false;
                    charge.AutoAdding = false;
                    mineLauncher.PrepareLaunch();
                    for (int i = 0; i < mineLauncher.MinesInUse; i++)
                        mineLauncher.LaunchMine(minePos, i % 2 == 0);
                }

                // The head box hurts for the whole firing phase. When the head finishes, he goes
                // back to waiting.
                Character hero = terrain.IsCollidingWithHero(headMask);
                if (hero != null)
                {
                    frank.CheckAttack(hero.Rect, 5f);
                }

                if (frank.head.CurrentAnim.Finished)
                {
                    SetWait();
                    frank.FinishAttack();
                }
            }

            protected void HandleNeckWhack()
            {
                if (!preWalked)
                {
                    if (frank.head.CurrentAnim.AnimTime > 160 &&
                        frank.head.CurrentAnim.Animate)
                        frank.head.CurrentAnim.Animate = false;
                    if (!frank.head.CurrentAnim.Animate)
                    {
                        counter += timeDelta;
                        if (counter > 50 && !lockedOn)
                        {
                            Vector2 heroToHead = ClosestHero().CentrePos -
                                frank.head.Limbs[1].TransformedPos;
                            heroToHead.Normalize();
                            float rotation = MathHelper.ToDegrees(
                            (float)Math.Atan2(heroToHead.Y, heroToHead.X));
                            rotation = -rotation;
                            frank.head.CurrentAnim.FrameList[2].TweenTiles[1].Rot =
                                new Vector3(0, 0f, rotation);
                            frank.head.CurrentAnim.FrameList[3].TweenTiles[1].Rot =
                                new Vector3(0, 0f, rotation);
                            lockedOn = true;
                        }
                        if (counter > 100)
                        {
                            preWalked = true;
                            frank.head.CurrentAnim.Animate = true;
                            if(!frank.IsProp)
                            SoundEngine.PlaySound("batemanscream");
                        }
                    }
                    return;
                }
                // Past 480 the neck is pulling back, so nothing is hit. In the second phase, a
                // miss by the head box is followed by 16x16 checks centred on head limbs 0 to 4.
                bool finishingSwipe = frank.head.CurrentAnim.AnimTime > 480;
                Character hero;
                if (!finishingSwipe)
                {
                    hero = terrain.IsCollidingWithHero(headMask);
                    if (hero != null)
                    {
                        frank.CheckAttack(hero.Rect, 5f);
                    }
                    if (hero == null && frank.SecondPhase)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            neckRects.Pos = frank.head.Limbs[i].Centre;
                            neckRects.X -= 8f;
                            neckRects.Y -= 8f;
                            hero = terrain.IsCollidingWithHero(neckRects);
                            if (hero != null)
                            {
                                frank.CheckAttack(hero.Rect, 5f);
                            }
                        }
                    }
                }

                // A neck whack is followed by a move, not a wait.
                if (frank.head.CurrentAnim.Finished)
                {
                    SetMove();
                    frank.FinishAttack();
                }
            }

            /// <summary>
            /// A prop starts its wait at a random counter between 0 and waitLimit, so props wake at
            /// different times. Others start at 0.
            /// </summary>
            protected void SetWait()
            {
                state = BatemanAIAIStates.Wait;
                if (frank.IsProp)
                    counter = Gus.NextInt(0, waitLimit);
                else
                    counter = 0;
                frank.Actor.Anims[anim_Wait].Loop = true;
                character.SetAnimation(anim_Wait);
                frank.head.Anims[anim_Wait].Loop = true;
                if (frank.head.CurrentAnimIndex != anim_Wait)
                    frank.head.SetAnimation(anim_Wait);
            }

            /// <summary>
            /// forceSweep is decided randomly. When the last move was not a sweep and X is over
            /// 600, it is true unless a roll of NextInt(0, 3) gives 0. Otherwise it is true only
            /// when NextInt(0, 5) gives 0.
            /// </summary>
            protected void SetMove()
            {
                state = BatemanAIAIStates.Move;
                counter = 0f;
                preWalked = false;
                frank.head.Anims[anim_Wait].Loop = true;
                if (frank.head.CurrentAnimIndex != anim_Wait)
                    frank.head.SetAnimation(anim_Wait);
                forceSweep = lastMove != BatemanAIAIStates.Sweep &&
                    PosX > 600;
                if (forceSweep)
                {
                    bool doFiftyFifty = Gus.NextInt(0, 3) == 0;
                    forceSweep = !doFiftyFifty;
                }
                else
                    forceSweep = Gus.NextInt(0, 5) == 0;
            }
        }
    }
}
