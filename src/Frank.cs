/*
 * Drives a large jointed enemy: the outer class loads its tweened skeleton from XML, sets health
 * from difficulty or the boss flag, and plays a death sequence where limbs fly apart, bleed and
 * fade out, while the nested AI runs a state machine of waiting, walking, jumping, beam firing and
 * swiping. The enemy builds its AI inside LoadActor, and the AI reaches back through its frank
 * property to drive the enemy's animations, facing and attacks. The AI's Update dispatches on the
 * current state; each Handle method advances its attack by animation time or a shared counter and,
 * when done, calls SetWait or ChooseNextAttack, whose Set methods reset that counter and pick the
 * next animation.
 */
using System;
using System.Collections.Generic;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    /// <summary>
    /// Facing is reported inverted relative to the actor, and death runs in two phases: Destroy
    /// detaches the head and stops the AI effects, then HandleDeath scatters, bleeds and fades the
    /// limbs on every call while isDead holds.
    /// </summary>
    public class Frank : SegmentedEnemy
    {
        /// <summary>
        /// Indices into actor.Anims after Import, so they have to line up with the imported
        /// animation list.
        /// </summary>
        public const int anim_Wait = 0;
        public const int anim_Walk = 1;
        public const int anim_Jump = 2;
        public const int anim_Shoot = 3;
        public const int anim_Swipe = 4;

        /// <summary>
        /// Limbs looked up by name in LoadActor and moved directly during the death sequence.
        /// </summary>
        protected Limb lShoulder;
        protected Limb rShoulder;
        protected Limb lThigh;
        protected Limb rThigh;
        protected Limb torso;
        protected Limb head;

        /// <summary>
        /// Limbs that bleed during the death sequence: every direct child of the Torso limb, the
        /// torso itself, and the head, kept last.
        /// </summary>
        protected List<Limb> removableLimbs;

        protected bool isBossFrank;

        /// <summary>
        /// Per-limb death velocities, indexed as HandleDeath applies them: 0 left shoulder, 1 right
        /// shoulder, 2 left thigh, 3 right thigh, 4 torso, 5 head.
        /// </summary>
        protected Vector2[] limbSpeeds;
        #region Properties

        protected override float iceResistance
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// bool indicating whether this is the boss frank
        /// </summary>
        public bool IsBossFrank
        {
            get { return isBossFrank; }
        }

        #endregion
        /// <summary>
        /// Strength passed to CheckCollision by the AI while walking and while airborne in the jump
        /// attack.
        /// </summary>
        protected float collStrength = 3;
        /// <summary>
        /// Initializes a new instance of the <see cref="Frank"/> class.
        /// </summary>
        /// <param name="objectLayer">The object layer.</param>
        /// <param name="maximumHealth">The maximum health.</param>
        public Frank(ObjectLayer objectLayer, int maximumHealth, int enemyLevel, bool isBossStats)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // Set before LoadActor because LoadActor reads isBossFrank to choose the walk speed
            // multiplier and the body mask.
            this.isBossFrank = isBossStats;
            LoadActor();
            // Launch velocities take X from bounds -7 and 8 (only -2 and 3 for index 0, the left
            // shoulder) and a negative Y from bounds -8 and -4, which HandleDeath then raises each
            // frame toward 12.
            limbSpeeds = new Vector2[6];
            int x = 7, y = 8;
            limbSpeeds[4] = new Vector2( Gus.NextInt(-x, x+1),Gus.NextInt(-y,-y/2));
            limbSpeeds[1] = new Vector2(Gus.NextInt(-x, x + 1), Gus.NextInt(-y, -y / 2));
            limbSpeeds[2] = new Vector2(Gus.NextInt(-x, x + 1), Gus.NextInt(-y, -y / 2));
            limbSpeeds[3] = new Vector2(Gus.NextInt(-x, x + 1), Gus.NextInt(-y, -y / 2));
            limbSpeeds[0] = new Vector2(Gus.NextInt(-2, 3), Gus.NextInt(-y, -y / 2));
            limbSpeeds[5] = new Vector2(Gus.NextInt(-x, x + 1), Gus.NextInt(-y, -y / 2));
            removableLimbs = new List<Limb>();
            // Collects every limb whose parent is named Torso, compared ignoring case.
            for(int i = 0; i < actor.Limbs.Count; i++)
                if(actor.Limbs[i].ParentLimb != null && actor.Limbs[i].ParentLimb.Name.Equals("Torso",StringComparison.CurrentCultureIgnoreCase))
                    removableLimbs.Add(actor.Limbs[i]);
            removableLimbs.Add(torso);
            // Removing then re-adding head leaves it in the list exactly once and at the end,
            // whether or not it was already collected as a child of Torso.
            removableLimbs.Remove(head);
            removableLimbs.Add(head);
            // Health is 20 normally, 12 on Easy and 25 on Hard; the boss flag overrides all of
            // them with 120.
            float healthToSet = 20;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
                healthToSet = 12;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                healthToSet = 25;
            if (isBossFrank)
                healthToSet = 120;
            // Both values are set together so the enemy starts at full health; this figure is used
            // in place of the maximumHealth argument handed to the base constructor.
            health = maxHealth = healthToSet;
            SetVariables();


            isUnflinching = true;
            useFire = true;
        }

        /// <summary>
        /// Loads the variables for this frank from its variables file.
        /// </summary>
        public override void SetVariables()
        {
            base.SetVariables();
            // Runs the base loading first, then overwrites the jumping settings from Frank's own
            // jumping file.
            jumping.SetVariablesFromFile(StringHelper.Home + "Variables\\Frank\\jumping.txt");
        }

        /// <summary>
        /// Destroys this instance.
        /// </summary>
        public override void Destroy()
        {
            // Returns early when already dead so the head detach and the death sound are not
            // repeated.
            if (isDead)
                return;
            base.Destroy();
            // Stops the beam particles and pauses its looping sound so neither keeps running on a
            // dead enemy.
            ai.DisableEffects();
            float intendedVel = 24;
            Limb head = actor.FindLimb("Head");
            // The head is detached from the skeleton and shifted by -24 in X and 52 in Y from
            // where it was.
            actor.UnattachLimb(head);
            head.Pos += new Vector2(FaceRight ? -intendedVel : -intendedVel, 52);
            // Freezing the animation holds the remaining limbs in their current pose for the
            // scatter in HandleDeath.
            actor.CurrentAnim.Animate = false;
            SoundEngine.PlaySound("frankdie");
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ai.Dispose();
        }

        /// <summary>
        /// Runs on each call once isDead is set: raises every limb's Y speed, moves and spins the
        /// limbs, sprays blood at each removable limb, and advances the fade through Die.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;
            AddPickup();
            // Y speeds grow by 0.5 per time unit and stop growing once they reach 12; a limb
            // starting at -6 with timeDelta 1 gets there after 36 frames.
            float dev = timeDelta * 0.5f;
            for(int i = 0; i < 6; i++)
                if(limbSpeeds[i].Y < 12f)
                    limbSpeeds[i].Y += dev;      
            // Positions advance by velocity times 0.2 per time unit, and roll grows with the X
            // speed, so each limb spins by an amount tied to its horizontal drift while the torso
            // does not spin.
            dev = timeDelta * 0.2f;
            lShoulder.Pos += limbSpeeds[0] * dev;
            rShoulder.Pos += limbSpeeds[1] * dev;
            lThigh.Pos += limbSpeeds[2] * dev;
            rThigh.Pos += limbSpeeds[3] * dev;
            torso.Pos += limbSpeeds[4] * dev;
            head.Pos += limbSpeeds[5] * dev;
            lShoulder.Roll += limbSpeeds[0].X * dev;
            rShoulder.Roll += limbSpeeds[1].X * dev;
            lThigh.Roll += limbSpeeds[2].X * dev;
            rThigh.Roll += limbSpeeds[3].X * dev;
            head.Roll += limbSpeeds[5].X * dev;

            // Blood is spawned at each removable limb's transformed position on every frame of the
            // sequence.
            for (int i = 0; i < removableLimbs.Count; i++)
                LaunchBlood(0.25f, removableLimbs[i].TransformedPos);
            // The jitter range (24, 36) is passed on to DeathFade for every limb.
            Die(CentrePos, new Vector2 (24, 36));
        }

        public override void Die(Vector2 dev, Vector2 rand)
        {
            // The first call still finds states in the list; it clears them, removes the body from
            // terrain collision and restarts the fade in its darkening phase, and later calls skip
            // this block while states stays empty.
            if (states.Count > 0)
            {
                states.Clear();
                terrain.RemoveCollisionObject(BodyMask.TerrainObject);
                hasFaded = false;
            }
            // fade drops 3 per time unit and is clamped at 0, so from 255 it takes 85 frames at
            // timeDelta 1 to reach 0.
            fade -= 3f * timeDelta;
            if (fade < 0)
                fade = 0;

            foreach(Limb limb in actor.Limbs)
                DeathFade(limb, rand);
        }

        /// <summary>
        /// Two-phase fade per limb: first the vertex colour is a grey of the fade level; once fade
        /// is within 2.5 of zero the limb turns black, fade jumps back to 255 and hasFaded switches
        /// to the second phase, where black alpha follows fade down until it hits 0 and
        /// CompletelyFaded is called.
        /// </summary>
        protected override void DeathFade(Tile tile, Vector2 rand)
        {
            Vector2 randIn = new Vector2(Gus.NextInt((int)(-rand.X), (int)rand.X), Gus.NextInt((int)(-rand.Y), (int)rand.Y));
            // Die clamps fade at 0 before each pass, so this cast is not fed a negative value.
            byte colRGB = (byte)fade;
            if (hasFaded)
            {
                tile.SetVertColour(-1, new Color(0, 0, 0, (int)colRGB));
                if(colRGB == 0)
                    CompletelyFaded();
                return;
            }
            tile.SetVertColour(-1, new Color(colRGB, colRGB, colRGB));
            // hasFaded is set inside Die's per-limb loop, so limbs handled after the switching one
            // in the same pass already take the alpha phase at fade 255.
            if (fade - 2.5f <= 0)
            {
                tile.SetVertColour(-1, Color.Black);
                fade = 255;
                hasFaded = true;
            }
            
        }
        /// <summary>
        /// Throws frank back.
        /// </summary>
        public override void ThrowBack()
        {
            
        }

        /// <summary>
        /// Gets a value indicating whether [face right].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [face right]; otherwise, <c>false</c>.
        /// </value>
        public override bool FaceRight
        {
            get
            {
                // The actor's flag is the inverse of the enemy's facing; SetFaceRight inverts
                // again before passing it down, so the two stay consistent.
                return !actor.FaceRight;
            }
        }

        /// <summary>
        /// Sets the face right.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public override void SetFaceRight(bool value)
        {
            base.SetFaceRight(!value);
        }
        /// <summary>
        /// Loads the actor.
        /// </summary>
        protected void LoadActor()
        {
            // Loads the skeleton and animations from Frank.xml; the limb names looked up below
            // must match names in that file.
            string src = StringHelper.Home + "Characters\\\\Enemies\\\\Frank.xml";
            node = WimbledonGlobal.GetRootNode(src);
            actor = new TweenActor(SceneManager, Vector3.Zero, camera, 1, "Frank");
            actor.Import(node);
            
            // Per-animation multipliers stack on the actor's global multiplier of 3. Wait loops at
            // half speed, and the boss walks at 0.8 of normal speed.
            actor.TimeMultiplier = 3f;
            actor.Anims[anim_Wait].Loop = true;
            actor.Anims[anim_Wait].TimeMultiplier = 0.5f;
            actor.Anims[anim_Walk].TimeMultiplier = isBossFrank ? 0.8f : 1f;
            actor.Anims[anim_Swipe].TimeMultiplier = 0.5f;
            actor.Anims[anim_Jump].TimeMultiplier = 0.5f;
            actor.FaceLeftDev = new Vector3(32, 0, 0);
            // With the actor unflipped, Frank's own FaceRight reads true.
            actor.FaceRight = false;
            if(isBossFrank)
                bodyMask = new RectangularMask(this, new Vector2(-4, 80), new Vector2(32, 78), 100);
            else
                bodyMask = new RectangularMask(this, new Vector2(-8, 72), new Vector2(40, 88), 100);
            BodyMask.TerrainObject.IgnoreGravity = false;
            BodyMask.TerrainObject.Mass = 10000;

            // The AI is built only after the actor is imported, because its constructor calls
            // SetWait, which sets the wait animation and facing on this actor; since this is a
            // Frank, the Frank overload of the FrankAI constructor is picked.
            ai = new FrankAI(this);
            head = actor.FindLimb("Head");
            lShoulder = actor.FindLimb("LeftShoulder");
            rShoulder = actor.FindLimb("RightShoulder");
            lThigh = actor.FindLimb("LeftThigh");
            rThigh = actor.FindLimb("RightThigh");
            torso = actor.FindLimb("Torso");
            SceneManager.AddLayer(actor);
        }

        protected override void RecoverFromDamage()
        {
            takingDamage = false;
            MaskIgnoreGravity = true;
        }

        protected override bool EndFall()
        {
            // Only a landing that ends the jump attack shakes the screen; other falls go straight
            // to the base handling.
            if (states.Contains(State.Attack) && actor.CurrentAnimIndex == anim_Jump)
                ObjectLayer.ShakeScreen(false);
            return base.EndFall();
        }

        #region Frank AI class

        /// <summary>
        /// The AI class for Frank. A fairly straight forward boss specific enemy
        /// </summary>
        public class FrankAI : EnemyAI
        {
            /// <summary>
            /// State ids compared against the inherited state field in Update; Move, Jump, Swipe
            /// and ShootBeam are also stored in lastMove.
            /// </summary>
            public class FrankAIStates : IAIStates
            {
                public const int Wait = 0;
                public const int Move = 1;
                public const int ShootBeam = 2;
                public const int Jump = 3;
                public const int Swipe = 4;
            }
            /// <summary>
            /// Last attack state chosen, used by ChooseNextAttack to avoid repeats and to bias the
            /// random pick.
            /// </summary>
            protected int lastMove;
            /// <summary>
            /// Shared timer reset by SetJumpAttack, SetShootBeam, SetWait and SetMove; in Move it
            /// is reused after the pre-walk pause as a count of finished walk cycles.
            /// </summary>
            protected float counter;
            /// <summary>
            /// The wait and walk limits and the walk speed are read from the variables file in
            /// SetVariables.
            /// </summary>
            protected int waitLimit;
            protected float walkLimit;
            protected float beachChargeLimit;
            protected Cue beamCue;
            protected float beamCounter;
            protected bool preWalked;
            /// <summary>
            /// awake starts false and is set once the hero comes within 224; it is never cleared.
            /// </summary>
            protected bool movingHeadUp, shookFrame, awake;

            /// <summary>
            /// Lets the boss open with a single guaranteed swipe.
            /// </summary>
            protected bool hasSwiped;

            /// <summary>
            /// A 64 by 48 hit box repositioned in front of Frank on every swipe frame.
            /// </summary>
            protected RectangleF swipeMask;

            protected ParticleGroup beam;
            /// <summary>
            /// An 8 by 8 box that travels along the beam to test hero hits.
            /// </summary>
            protected RectangleF beamMask;
            /// <summary>
            /// Stops the shoot animation from being frozen again once it resumes past the freeze
            /// point.
            /// </summary>
            protected bool hasShot;
            protected bool playedSwipe;
            protected float baseWalkSpeed;
            /// <summary>
            /// Initializes a new instance of the <see cref="FrankAI"/> class.
            /// </summary>
            /// <param name="ownerCharacter">The owner character.</param>
            public FrankAI(BipedalEnemy ownerCharacter)
                : base(ownerCharacter, StringHelper.Home ?? "")
            {
            }
            /// <summary>
            /// gets this character as frank
            /// </summary>
            protected Frank frank
            {
                // Casts the owner back to Frank; throws InvalidCastException if the AI was built
                // around another enemy type.
                get { return (Frank)character; }
            }
            /// <summary>
            /// Initializes a new instance of the <see cref="FrankAI"/> class.
            /// </summary>
            /// <param name="ownerCharacter"></param>
            public FrankAI(Frank ownerCharacter)
                : base(ownerCharacter, StringHelper.Home + "Variables\\Frank\\FrankAI1.txt")
            {
                // Prepares the beam particle group with emission off, the two hit boxes and the
                // beam cue, then starts in Wait.
                movingHeadUp = false;
                shookFrame = false;
                awake = false;
                beachChargeLimit = 200;
                beamCounter = 0;
                string src = StringHelper.Home + "Effects\\\\FrankBeam.xml";
                XElement node = WimbledonGlobal.GetRootNode(src);
                beam = new ParticleGroup(ownerCharacter.ObjectLayer);
                beam.Import(node);
                beam.LowestDepth = 2;
                beam.AllAutoAdding = false;
                playedSwipe = false;
                beamMask = new RectangleF(0, 0, 8, 8);
                swipeMask = new RectangleF(0, 0, 64, 48);
                // An XNA Cue can be played only once, so it is started and paused here and
                // afterwards toggled with Resume and Pause.
                beamCue = SoundEngine.GetCue("frankbeam");
                beamCue.Play();
                beamCue.Pause();
                SetWait();
            }
            /// <summary>
            /// Resets the AI.
            /// </summary>
            public override void ResetAI()
            {
                
            }

            /// <summary>
            /// Handles disabling effects such as particle groups when frank is killed.
            /// </summary>
            public override void DisableEffects()
            {
                // Stops beam emission and pauses its sound when Frank dies.
                beam.AllAutoAdding = false;
                beamCue.Pause();
                base.DisableEffects();
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            public override void Dispose()
            {
                beam.Dispose();
                beamCue.Dispose();
                base.Dispose();
            }
            /// <summary>
            /// Loads and sets this character's variables from a file.
            /// </summary>
            public override void SetVariables()
            {
                // Entry 0 is the wait time limit, entry 1 the walk cycle limit, entry 2 the walk
                // speed, parsed with invariant culture so a dot decimal separator works in any
                // locale; missing or malformed entries throw.
                List<string> lines = StringHelper.GetVariables(varPath);
                waitLimit = Convert.ToInt32(lines[0]);
                walkLimit = Convert.ToInt32(lines[1]);
                baseWalkSpeed = float.Parse(lines[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                // The boss walks 0.7 slower per time unit.
                if (frank.isBossFrank)
                    baseWalkSpeed -= 0.7f;
            }

            /// <summary>
            /// Updates this instance.
            /// </summary>
            public override void Update()
            {
                // Dispatches to the handler for the current state; a value outside the five states
                // does nothing.
                switch (state)
                {
                    case FrankAIStates.Wait:
                        HandleWait();
                        break;
                    case FrankAIStates.Move:
                        HandleMove();
                        break;
                    case FrankAIStates.ShootBeam:
                        HandleShootBeam();
                        break;
                    case FrankAIStates.Jump:
                        HandleJumpAttack();
                        break;
                    case FrankAIStates.Swipe:
                        HandleSwipe();
                        break;
                }
            }
            /// <summary>
            /// Chooses the next attack.
            /// </summary>
            protected void ChooseNextAttack()
            {
                // Priority order: the boss's opening swipe, a swipe when the hero is within 40 and
                // the last move was not a swipe, a beam when the hero is more than 140 away
                // horizontally and the last move was not a beam, otherwise a random pick.
                if (!hasSwiped && frank.isBossFrank)
                {
                    hasSwiped = true;
                    SetSwipe();
                    return;
                }
                if (lastMove != FrankAIStates.Swipe && distFromHero < 40)
                {
                    SetSwipe();
                    return;
                }
                if (lastMove != FrankAIStates.ShootBeam && frank.HorizontalDistanceFromHero > 140)
                {
                    SetShootBeam();
                    return;
                }
                // r below 10 moves, 10 to 19 jumps, 20 to 29 moves; after a move the first branch
                // rolls again and jumps on any nonzero result, and after a jump the second branch
                // moves on any nonzero result, e.g. last move Move, r 4, second roll 2 gives a
                // jump attack.
                int r = Gus.NextInt(0, 30);
                if (r < 10)
                {
                    if (lastMove == FrankAIStates.Move)
                    {
                        r = Gus.NextInt(0, 4);
                        if (r > 0)
                        {
                            SetJumpAttack();
                            return;
                        }
                    }
                    SetMove();
                    return;
                }
                else if (r < 20)
                {
                    if (lastMove == FrankAIStates.Jump)
                    {
                        r = Gus.NextInt(0, 4);
                        if (r > 0)
                        {
                            SetMove();
                            return;
                        }
                    }
                    SetJumpAttack();
                    return;
                }
                else if (r < 30)
                {
                    SetMove();
                    return;
                }
            }
            /// <summary>
            /// Sets frank in swipe state.
            /// </summary>
            protected void SetSwipe()
            {
                state = FrankAIStates.Swipe;
                lastMove = FrankAIStates.Swipe;
                frank.SetAnimation(Frank.anim_Swipe);
                // Reset so the swipe sound plays once per swipe.
                playedSwipe = false;
            }
            /// <summary>
            /// Handles frank's swipe state.
            /// </summary>
            protected void HandleSwipe()
            {
                // The box starts at Frank's position, moves forward by the body mask width when
                // facing right, then shifts back half its own width; X 100 with width 40 facing
                // right gives 140 minus 32, spanning 108 to 172, and facing left 68 to 132.
                swipeMask.Pos = Pos;
                if(FaceRight)
                    swipeMask.X += rectMask.Dimensions.X;
                swipeMask.X -= (swipeMask.Width/2);
                // The damage window is animation time strictly between 110 and 160; CheckAttack
                // with strength 6 is called on every frame in it that overlaps the hero.
                if(frank.actor.CurrentAnim.AnimTime > 110 && frank.actor.CurrentAnim.AnimTime < 160)
                {
                    if (!playedSwipe)
                    {
                        SoundEngine.PlaySound("swipe");
                        playedSwipe = true;
                    }
                    Character hero = terrain.IsCollidingWithHero(swipeMask);
                    if (hero != null)
                        frank.CheckAttack(hero.Rect, 6);
                }
                // When the swipe animation ends, the attack is closed and the next move is chosen
                // at once, without a wait.
                if (frank.actor.CurrentAnim.Finished)
                {
                    frank.FinishAttack();
                    ChooseNextAttack();
                }
            }
            /// <summary>
            /// Handles the jump attack that frank initiates.
            /// </summary>
            protected void HandleJumpAttack()
            {
                if (state != FrankAIStates.Jump)
                    return;
                if (!frank.isAirborne)
                {
                    // Takeoff happens only on the frame whose FrameTime is exactly 160, with a
                    // leap speed of 4 toward the facing side.
                    if (frank.Actor.CurrentAnim.CurrentFrame.FrameTime == 160)
                    {
                        frank.LeapSpeed = frank.FaceRight ? 4f : -4f;
                        frank.StartJump();
                        SoundEngine.PlaySound("frankjump");
                    }
                }
                else
                {
                    // While airborne the body does contact damage with strength collStrength.
                    frank.CheckCollision(frank.collStrength);
                }
                // Returns to Wait only once the animation has finished and Frank is back on the
                // ground.
                if (frank.Actor.CurrentAnim.Finished && !frank.isAirborne)
                {
                    SetWait();
                }
            }
            /// <summary>
            /// Handles the shoot beam attack that frank initiates.
            /// </summary>
            protected void HandleShootBeam()
            {
                if (state != FrankAIStates.ShootBeam)
                    return;
                // The first frame at animation time 80 or later freezes the shoot pose; the else
                // branch counts on all other frames, including those before 80, so counter
                // measures time since SetShootBeam.
                if (frank.actor.CurrentAnim.AnimTime >= 80 && !hasShot)
                {
                    frank.actor.CurrentAnim.Animate = false;
                    hasShot = true;
                    
                }
                else
                {
                    counter += timeDelta;
                    if (!frank.actor.CurrentAnim.Animate)
                    {
                        // While frozen the beam starts once counter passes 50 and stops after 200,
                        // when the animation resumes and the sound pauses; freezing at counter 60
                        // starts the beam on the next frame.
                        if (counter > 50 && !beam.AllAutoAdding)
                            EnableBeam();
                        if (counter > 200)
                        {
                            beam.AllAutoAdding = false;
                            frank.actor.CurrentAnim.Animate = true;
                            beamCue.Pause();
                        }
                    }
                }
                // Hit testing runs only while the beam emits.
                if (beam.AllAutoAdding)
                    HandleBeamCollision();
                if (frank.Actor.CurrentAnim.Finished)
                {
                    SetWait();
                }

                
            }
            /// <summary>
            /// Handles the beam collision.
            /// </summary>
            protected void HandleBeamCollision()
            {
                // The box moves 20 per time unit in the facing direction; each time beamCounter
                // passes 10 it jumps back to the beam origin, is centred vertically, and
                // FinishAttack is called.
                beamCounter += timeDelta;
                float speed = timeDelta * 20;
                beamMask.X += FaceRight ? speed : -speed;
                if (beamCounter > 10)
                {
                    beamCounter = 0;
                    beamMask.Pos = beam.AllPos;
                    beamMask.Y -= beamMask.Height / 2f;               
                    frank.FinishAttack();
                }
                Character collisionTarget = terrain.IsCollidingWithHero(beamMask);
                if (collisionTarget != null)
                    character.CheckAttack(collisionTarget.Rect, 4);
            }
            /// <summary>
            /// Enables the beam.
            /// </summary>
            protected void EnableBeam()
            {
                beam.AllAutoAdding = true;
                // Passes -1 when facing right and 1 otherwise to the particles' horizontal
                // gravity.
                beam.GravityXMultiplyAbsolute(FaceRight ? -1 : 1);
                Vector2 pos = frank.CentrePos;
                pos.Y += 0;
                // The origin sits 84 right of centre when facing right and 92 left otherwise; the
                // hit box starts there too.
                pos.X += FaceRight ? 84 : -92;
                beam.AllPos = pos;
                beamMask.Pos = pos;
                beamCue.Resume();
               
            }
            /// <summary>
            /// Handles frank's wait state.
            /// </summary>
            protected void HandleWait()
            {
                // counter runs even before waking, so a Frank that waited asleep longer than
                // waitLimit stops looping on its first awake frame.
                counter += timeDelta;
                if (!awake)
                {
                    if (distFromHero < 224)
                        awake = true;
                    else
                        return;
                }

                // Turning off the loop lets the current wait cycle finish, and its end triggers
                // the next attack choice.
                if (counter >= waitLimit)
                    frank.Actor.Anims[Frank.anim_Wait].Loop = false;
                if (frank.Actor.CurrentAnim.Finished)
                {
                    ChooseNextAttack();
                }
            }
            /// <summary>
            /// Handles frank's move state
            /// </summary>
            protected void HandleMove()
            {
                // Before walking, Frank holds its previous animation for 100 time units, then
                // counter resets and starts counting finished walk cycles.
                if (!preWalked)
                {
                    counter += timeDelta;
                    if (counter > 100)
                    {
                        preWalked = true;
                        counter = 0;
                        character.SetAnimation(Frank.anim_Walk);
                    }
                    else
                        return;
                    
                }
                frank.CheckCollision(frank.collStrength);
                float speed = baseWalkSpeed * timeDelta;
                Walk(speed);
                // Each finished walk cycle plays a landing sound; with walkLimit 3 the counter
                // goes 0, 1, 2, 3 across cycles, so the fourth finished cycle returns to Wait.
                if (frank.Actor.CurrentAnim.Finished)
                {
                    SoundEngine.PlaySound("land");
                    if (counter >= walkLimit || objectLayer.HerosDead)
                    {
                        SetWait();
                    }
                    else
                    {
                        counter++;
                        // Between cycles Frank turns to face the hero and closes the previous
                        // contact attack before restarting the walk.
                        frank.SetFaceRight(dirFromHero.X > 0);
                        character.FinishAttack();
                        character.SetAnimation(Frank.anim_Walk);
                    }
                }
               
            }
            /// <summary>
            /// Walks the specified speed.
            /// </summary>
            /// <param name="speed">The speed.</param>
            protected void Walk(float speed)
            {
                // Adds baseWalkSpeed times the missing share of health times 0.05, then flips the
                // sign when facing left.
                speed += baseWalkSpeed * (1 - (character.Health / character.MaxHealth))*0.05f;
                if (!frank.FaceRight)
                    speed *= -1;
                TweenAnimation anim = frank.Actor.CurrentAnim;
                // Position changes only between animation times 40 and 200; the screen shakes once
                // per stride, re-armed once the animation is outside that window.
                if (anim.AnimTime > 40 && anim.AnimTime < 200)
                {
                    PosX += speed;
                    if(!shookFrame)
                    {
                        objectLayer.ShakeScreen(true);
                        shookFrame = true;
                    }
                }
                else
                {
                    shookFrame = false;
                }
            }
            /// <summary>
            /// Sets frank in the jump attack state.
            /// </summary>
            protected void SetJumpAttack()
            {
                character.SetAnimation(Frank.anim_Jump);
                state = FrankAIStates.Jump;
                lastMove = FrankAIStates.Jump;
                counter = 0;
            }
            /// <summary>
            /// Sets frank in the shoot beam state.
            /// </summary>
            protected void SetShootBeam()
            {
                character.SetAnimation(Frank.anim_Shoot);
                state = FrankAIStates.ShootBeam;
                // Resets both timers and hasShot so the freeze and beam sequence can run again.
                counter = 0;
                beamCounter = 0;
                movingHeadUp = true;
                hasShot = false;
                lastMove = FrankAIStates.ShootBeam;
                
            }
            /// <summary>
            /// Sets frank in the wait state.
            /// </summary>
            protected void SetWait()
            {
                state = FrankAIStates.Wait;
                counter = 0;
                // Re-enables the looping that HandleWait turns off, so the new wait lasts at least
                // until counter reaches waitLimit.
                frank.Actor.Anims[Frank.anim_Wait].Loop = true;
                character.SetAnimation(Frank.anim_Wait);
                // Faces the hero: a positive X in dirFromHero means facing right.
                frank.SetFaceRight(dirFromHero.X > 0);
            }
            /// <summary>
            /// Sets frank in the move state.
            /// </summary>
            protected void SetMove()
            {
                state = FrankAIStates.Move;
                counter = 0;
                preWalked = false;
                // Looping is turned back on because the pre-walk pause keeps whatever animation
                // was playing, which may be the wait loop.
                frank.Actor.Anims[Frank.anim_Wait].Loop = true;
                lastMove = FrankAIStates.Move;
                frank.SetFaceRight(dirFromHero.X > 0);
                SoundEngine.PlaySound("CyborgGladiator");
            }
            
        }
        #endregion
    }
}
