/*
 * Defines a ghoul enemy with two behaviours, chosen when it is built. One is a patrol-and-attack
 * AI that swipes, steps back and from time to time dives at the hero in one of three ways. The
 * other is a rushing AI that waits just off screen, runs in and leaps. The Ghoul constructor sets
 * health by difficulty and loads a tile cloned from a static template shared by every ghoul. It
 * then creates the AI, whose constructor reads that tile. Each AI's Update switches on its state
 * every frame. Both AIs hold a horse cue that is resumed while running and paused on leaping.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class Ghoul : BipedalEnemy
    {
        /// <summary>
        /// Extends the base patrol cycle. HandleStepBack and HandleCharge add to diveCounter. When
        /// a step back ends with diveCounter past diveWait, ChooseDive enters the Dive state. From
        /// there the ghoul may move on to SneakChomp or a multi-dive before charging again.
        /// </summary>
        public class GhoulAI : PatrolAndAttackAI
        {
            /// <summary>
            /// Extra state ids used alongside the base PatrolAndAttackStates. Update checks for
            /// them only after base.Update has run.
            /// </summary>
            public class GhoulStates
            {
                public const int SneakChomp = 5;
                public const int Dive = 6;
                public const int Surprise = 7;
            }

            public enum DiveType
            {
                Single,
                Multi,
                Chomp,
            }

            /// <summary>
            /// Swipe hitbox, 48 by 16, moved in front of the mask on each attack frame.
            /// </summary>
            private RectangleF attackRect;

            /// <summary>
            /// Caps the leaps a multi-dive makes once it reappears; IsWaitingDive resets the count
            /// and Dive compares against this.
            /// </summary>
            protected const int diveIterationsLimit = 3;
            /// <summary>
            /// Base wait before a dive. ChooseDive sets diveWait to this plus NextInt(0, 200).
            /// </summary>
            protected const int diveWaitDev = 200;
            protected float leapSpeed;
            protected float leapStart;
            protected bool multiDive;
            protected bool isWaitingMulti;
            protected int diveIterations;
            protected bool hasDived;
            /// <summary>
            /// Timer shared by several states: the sneak wait, the chomp hold, the wait before a
            /// multi-dive reappears, and the pause between leaps.
            /// </summary>
            protected float counter;
            /// <summary>
            /// Fade level for dives that vanish. SetDive starts it at 255 and Dive lowers it until
            /// it goes negative.
            /// </summary>
            protected float tileAlpha;
            protected float sneakWaitLimit;
            protected float diveCounter;
            protected float diveWait;
            protected DiveType diveType;
            protected float diveSight { get { return 256; } }
            protected Vector2 appearPos;

            /// <summary>
            /// Probe sized like the mask but 4 shorter. IsWaitingDive places it 80 units ahead to
            /// find a free spot for a multi-dive to reappear.
            /// </summary>
            protected RectangleF checkRect;
            protected Cue horse;

            /// <summary>
            /// The ghoul cannot flinch while attacking.
            /// </summary>
            public override bool CanFlinch
            {
                get
                {
                    return state != PatrolAndAttackStates.Attack;
                }
            }

            public GhoulAI(BipedalEnemy ownerCharacter)
                : base(ownerCharacter, 2, 6, 0, 0, 2, StringHelper.Home + "Variables\\Ghoul\\PatrolAndAttackAI.txt")
            {
                attackRect = new RectangleF(0, 0, 48, 16);
                
                checkRect = new RectangleF(0, 0, rectMask.Dimensions.X, rectMask.Dimensions.Y - 4);
                neverGiveUp = true;
                isWaitingMulti = false;

                neverGiveUp = true;

                // Until ChooseDive first runs, the first dive needs diveCounter above 200.
                diveWait = diveWaitDev;

                SetPatrol();

                // A random starting frame and frame counter keep ghouls placed together from
                // animating in step.
                tile.CurrentAnimation.CurFrame = Gus.NextInt(0, tile.CurrentAnimation.NumFrames);
                tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, tile.CurrentFrame.AnimLength);

                // The cue is played and paused at once, so later Resume calls continue it rather
                // than start it.
                horse = SoundEngine.GetCue("ghoulhorse");
                horse.Play();
                horse.Pause();
            }

            public override void ResetAI()
            {
                // A dive can be interrupted while animation is off mid-leap. Turning it back on
                // here stops animation from staying off after the reset.
                if (state == GhoulStates.Dive)
                    tile.Animate = true;
                base.ResetAI();
            }

            public override bool CheckCanTakeDamage()
            {
                // The ghoul can't take damage for the whole dive, including the fade and the leap.
                if (state == GhoulStates.Dive)
                    return false;
                return base.CheckCanTakeDamage();
            }

            protected override void SetPatrol()
            {
                // Restores the visibility and full alpha that dives and sneak chomps remove.
                tile.Visible = true;
                tile.SetAlpha(255);
                base.SetPatrol();
            }

            public override void Dispose()
            {
                horse.Dispose();
                base.Dispose();
            }

            /// <summary>
            /// Picks a random dive type and a fresh wait. Multi right after Multi gets one reroll,
            /// and so does any Chomp, so both cases are less likely but still possible. Example: if
            /// NextInt gives 2 (Chomp), the type is rolled again and the new roll stands.
            /// </summary>
            protected void ChooseDive()
            {
                DiveType oldType = diveType;

                diveCounter = 0;
                diveType = (DiveType)Gus.NextInt(0, 3);
                diveWait = diveWaitDev + Gus.NextInt(0, diveWaitDev);

                if (diveType == DiveType.Multi && oldType == DiveType.Multi)
                    diveType = (DiveType)Gus.NextInt(0, 3);
                else if (diveType == DiveType.Chomp)
                    diveType = (DiveType)Gus.NextInt(0, 3);

                // Multi starts with multiDive false, so Dive first fades the ghoul out and then
                // calls SetMultiDive.
                if (diveType == DiveType.Multi)
                    multiDive = false;

                SetDive();
                horse.Resume();
            }

            protected override void HandleAttack()
            {
                // Puts the hitbox just past the front edge. Facing right, it sits right of the
                // mask; facing left, it sits its own width left of the mask.
                attackRect.X = FaceRight ? rectMask.MainRect.X2 : rectMask.MainRect.X - attackRect.Width;
                attackRect.Y = character.CentrePos.Y;

                // A hero overlapping the hitbox is attacked for 5.
                Character hitHero = terrain.IsCollidingWithHero(attackRect);
                if (hitHero != null)
                    character.CheckAttack(hitHero.BodyMask.TerrainObject, 5);

                base.HandleAttack();
            }

            protected override void HandleCharge()
            {
                // Time spent charging also counts toward the next dive.
                diveCounter += timeDelta;
                base.HandleCharge();
            }

            protected override void HandleStepBack()
            {
                //patrol speed and direction
                float dist = timeDelta * patrolSpeed * (faceRight ? -1 : 1);
                // Steps backwards, against the facing direction. Distance is counted before a
                // blocked move is zeroed below, so a ghoul backed against a wall still finishes
                // its step back.
                if (WalkDir.X != 0)
                    patrolDistance += dist;

                //stop if there is terain in this direction
                if (!walkCheck)
                    dist = 0;

                this.Pos += dist * WalkDir;

                diveCounter += timeDelta;

                // Example: with diveWait 250 and diveCounter 260, passing stepBackLimit starts a
                // dive. With diveCounter 120, the step back restarts and the ghoul charges only if
                // seenEnemy is set.
                if (Math.Abs(patrolDistance) > stepBackLimit)
                {
                    if (diveCounter > diveWait)
                    {
                        ChooseDive();
                        return;
                    }
                    else
                    {
                        patrolDistance = 0;
                        if (seenEnemy)
                            SetCharge();
                    }
                }
            }

            protected override void SetCharge()
            {
                base.SetCharge();
            }

            protected override void SetAttack()
            {
                // Once the heroes are dead, there is no swipe or sound and the state stays as it
                // was.
                if (objectLayer.HerosDead)
                    return;
                base.SetAttack();
                SoundEngine.PlaySound("ghoulswipe");
            }

            public override void Update()
            {
                // The base handles its own states first; the switch below matches only the
                // ghoul-specific ids.
                base.Update();

                switch (state)
                {
                    case GhoulStates.Dive:
                        Dive();
                        break;
                    case GhoulStates.SneakChomp:
                        SneakChomp();
                        break;
                    case GhoulStates.Surprise:
                        Surprise();
                        break;
                }
            }


            /// <summary>
            /// Hides the ghoul for a random 50 plus NextInt(0, 50) time units, after which it
            /// reappears on the hero. FinishAttack ends any attack in progress.
            /// </summary>
            public void SetSneakChomp()
            {
                state = GhoulStates.SneakChomp;
                tile.Visible = false;
                tile.Animate = true;
                counter = 0;
                sneakWaitLimit = 50 + Gus.NextInt(0, 50);
                character.FinishAttack();
            }

            /// <summary>
            /// Starts one leap. It counts an iteration and picks the chase animation by which side
            /// the hero is on. It resets leapSpeed to 9 and alpha to 255; hasDived false means this
            /// leap has not landed yet.
            /// </summary>
            public void SetDive()
            {
                diveIterations++;
                state = GhoulStates.Dive;
                tile.SetAnimation(dirFromHero.X > 0 ? Ghoul.anim_Chase + 1 : Ghoul.anim_Chase);
                tile.CurrentAnimation.Loop = true;
                hasDived = false;
                counter = 0;
                leapStart = 9;
                leapSpeed = leapStart;
                tileAlpha = 255;
            }

            /// <summary>
            /// Called once the fade finishes. It hides and freezes the ghoul and sets
            /// isWaitingMulti, so IsWaitingDive holds the dive until a spot is found. SetDive runs
            /// last: it clears hasDived and counter and raises diveIterations from 0 to 1.
            /// </summary>
            public void SetMultiDive()
            {
                diveIterations = 0;
                tile.Visible = false;
                tile.Animate = false;
                hasDived = true;
                isWaitingMulti = true;
                counter = 0;
                SetDive();
            }

            public void SetSurprise()
            {
                state = GhoulStates.Surprise;
            }


            public void SneakChomp()
            {
                // The chomp is already showing: hold it for 30 time units, then step back. counter
                // was reset to 0 when the ghoul appeared.
                if (character.IsAnim(Ghoul.anim_Chomp))
                {
                    counter += timeDelta;
                    character.FinishAttack();
                    if (counter > 30)
                        SetStepBack();
                    return;
                }

                // The target follows the hero until 10 units before the ghoul appears, then stays
                // fixed. Example: with sneakWaitLimit 70, the position locks at counter 60,
                // leaving the hero the last 10 units to move away.
                if (counter < sneakWaitLimit - 10)
                    appearPos = this.ClosestHero().CentrePos;

                counter += timeDelta;
                if (counter > sneakWaitLimit)
                {
                    tile.SetAlpha(255);
                    tile.Visible = true;
                    SoundEngine.PlaySound("ghoulattack");
                    character.SetAnimation(Ghoul.anim_Chomp);

                    // If the heroes are dead, the chomp animation plays where the ghoul hid, with
                    // no move and no hit.
                    if (!objectLayer.HerosDead)
                    {
                        tile.SetAnimation(faceRight ? Ghoul.anim_Chomp : Ghoul.anim_Chomp + 1);
                        this.Pos = appearPos;
                        Character hitHero;
                        hitHero = terrain.IsCollidingWithHero(rectMask.MainRect);
                        if (hitHero != null)
                            character.CheckAttack(hitHero.BodyMask.TerrainObject, 6);
                    }

                    // Rebuilds the tile's vertices after the jump in position and the animation
                    // change.
                    tile.ComputeVertices();
                    counter = 0;
                }
            }

            public void Surprise()
            {

            }

            /// <summary>
            /// Returns false while a multi-dive is hidden. After 50 time units it probes 80 units
            /// ahead in the facing direction. If no terrain is there, it shows the tile at that
            /// spot and sets multiDive; otherwise it keeps waiting and retries each frame.
            /// diveIterations restarts at 0, so with diveIterationsLimit 3 Dive calls SetDive three
            /// more times before charging.
            /// </summary>
            protected bool IsWaitingDive()
            {
                if (isWaitingMulti)
                {
                    counter += timeDelta;
                    checkRect.X = character.CentrePos.X;
                    checkRect.Y = character.PosY;
                    checkRect.X +=  (faceRight ? 80 : -80);

                    if (counter > 50 && terrain.IsCollidingWithRest(checkRect) == null)
                    {
                        multiDive = true;
                        tile.SetAlpha(255);
                        tile.Visible = true;
                        tile.Pos = new Vector2(checkRect.X, checkRect.Y);
                        tile.ComputeVertices();
                        isWaitingMulti = false;
                        diveIterations = 0;
                    }
                    else
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Runs in two phases, switched by tile.Animate. While animated, the ghoul runs in its
            /// facing direction until it is close or blocked, then jumps. With animation off it is
            /// airborne, drifting at a leapSpeed that falls from 9 until it lands. hasDived marks a
            /// finished leap; after a 20-unit pause comes another leap or a charge.
            /// </summary>
            public void Dive()
            {
                // if the hero has died
                if (objectLayer.HerosDead)
                {
                    tile.Animate = true;
                    horse.Pause();
                    SetPatrol();
                    return;
                }

                // if the dive is still not occuring at this moment
                if (!IsWaitingDive())
                    return;

                // get distance to move
                float change = patrolSpeed * timeDelta;
                // Running covers twice the patrol distance.
                change *= 2;

                if (tile.Animate)
                {
                    // The chase animation plays at triple speed.
                    tile.CurrentAnimation.AnimCounter += timeDelta * 3;
                    Pos = Pos + WalkDir * (faceRight ? change : -change);   // move intended distance

                    // if Ghoul has dived, and is waiting to leap again
                    if (hasDived)
                    {
                        counter += timeDelta;
                        // Counts the pause after landing; counter was reset by SetDive, or still
                        // holds the IsWaitingDive wait for the first multi-dive landing.
                        if (counter > 20)
                        {
                            // if multi dive
                            if (multiDive)
                            {
                                // dive again if within the bounds of the iteration limit
                                if (diveIterations < diveIterationsLimit)
                                {
                                    horse.Resume();
                                    SetDive();
                                }
                                // end the dive cycle
                                else
                                {
                                    isWaitingMulti = false;
                                    multiDive = false;
                                    SetCharge();
                                }
                            }
                            // end dive
                            else
                                SetCharge();
                        }
                        return;
                    }

                    bool readyToJump = false;
                    // A wall in the facing direction also triggers the leap, so a blocked ghoul
                    // doesn't keep running in place.
                    if (faceRight && character.Collision.Right || !faceRight && character.Collision.Left)
                        readyToJump = true;

                    // ready to jump
                    if (character.HorizontalDistanceFromHero < attackDistance * 2 || readyToJump)
                    {
                        // Animation stops on frame 1 for the whole flight. Clearing tile.Animate
                        // moves Dive into the airborne branch from the next frame on.
                        character.StartJump();
                        change = 6;
                        tile.Animate = false;
                        horse.Pause();
                        SoundEngine.PlaySound("ghoulattack");
                        tile.CurrentAnimation.CurFrame = 1;
                    }
                }
                else
                {
                    if (hasDived)
                        return;
                    // if Ghoul has to fade to dive
                    if (diveType == DiveType.Chomp || (diveType == DiveType.Multi && !multiDive))
                    {
                        // Example: alpha falls 14 per time unit from 255, so it goes negative
                        // after about 18.3 units. The byte passed to SetAlpha is clamped at 0.
                        if (tileAlpha < 0)
                        {
                            if (diveType == DiveType.Multi)
                                SetMultiDive();
                            else
                                SetSneakChomp();
                        }
                        else
                        {
                            tileAlpha -= timeDelta * 14;
                            byte alpha = (byte)Math.Max(tileAlpha, 0);
                            tile.SetAlpha(alpha);
                        }
                    }

                    // Example: starting from 9, leapSpeed reaches 0 after 45 time units. After
                    // that only the jump itself moves the ghoul.
                    leapSpeed -= timeDelta * 0.2f;
                    if (leapSpeed < 0)
                        leapSpeed = 0;
                    change = leapSpeed * timeDelta;
                    this.PosX = PosX + (this.FaceRight ? change : -change); // move intended distance

                    // Chomp leaps do no damage; they only fade the ghoul out.
                    if (diveType != DiveType.Chomp)
                    {
                        // check if hit during a single dive or an active multi-dive
                        if (diveType != DiveType.Multi || multiDive)
                        {
                            // A hero touching the body in flight is attacked for 4.
                            Character hitHero = terrain.IsCollidingWithHero(character.Rect.MainRect);
                            if (hitHero != null)
                                character.CheckAttack(hitHero.BodyMask.TerrainObject, 4);
                            // once landed, end the dive
                            if (!character.isAirborne)
                            {
                                // Landing turns animation back on, so the next frame enters the
                                // hasDived pause.
                                tile.Animate = true;
                                character.FinishAttack();
                                hasDived = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits until the ghoul is just off screen with the area around it visible, then runs at
        /// the hero. It leaps when within 48 units horizontally. The run restarts whenever the
        /// ghoul gets more than 300 away or hits a wall.
        /// </summary>
        public class GhoulRushingAI : EnemyAI
        {
            public class RushingStates
            {
                public const int Waiting = 0;
                public const int RushingIn = 1;
            }

            protected bool hasDived;
            /// <summary>
            /// Run distance per time unit, doubled while airborne.
            /// </summary>
            protected float runSpeed = 3f;
            protected float counter;
            protected float diveSight { get { return 256; } }
            protected bool hasJumped;

            protected Cue horse;
            protected RectangleF checkRect;

            public override bool CanFlinch
            {
                get
                {
                    return false;
                }
            }

            public GhoulRushingAI(BipedalEnemy ownerCharacter)
                : base(ownerCharacter, StringHelper.Home + "")
            {
                SetWait();

                tile.CurrentAnimation.CurFrame = Gus.NextInt(0, tile.CurrentAnimation.NumFrames);
                tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, tile.CurrentFrame.AnimLength);

                // Probe twice the mask width, used to tell when the ghoul is near the screen edge.
                checkRect = new RectangleF(0, 0, rectMask.Rect.Width * 2, rectMask.Rect.Height);
                horse = SoundEngine.GetCue("ghoulhorse");
                horse.Play();
                horse.Pause();
            }

            /// <summary>
            /// Only turns animation back on; unlike GhoulAI, it does not call the base reset.
            /// </summary>
            public override void ResetAI()
            {
                tile.Animate = true;
            }

            /// <summary>
            /// Empty, so this AI reads no variables.
            /// </summary>
            public override void SetVariables()
            {
            }

            protected void SetWait()
            {
                state = RushingStates.Waiting;
                character.SetAnimation(Ghoul.anim_Walk);
            }

            /// <summary>
            /// Restarting a run clears hasJumped and turns the chase animation toward the hero.
            /// Once the heroes are dead it does nothing, leaving the current state as it is.
            /// </summary>
            protected void SetRushing()
            {
                if (objectLayer.HerosDead)
                    return;
                state = RushingStates.RushingIn;
                hasJumped = false;
                tile.Animate = true;
                tile.SetAnimation(dirFromHero.X > 0 ? Ghoul.anim_Chase + 1 : Ghoul.anim_Chase);
                horse.Resume();
            }

            public override void Dispose()
            {
                horse.Dispose();
                base.Dispose();
            }

            protected void CheckAttack()
            {
                // A hero overlapping the body is attacked for 5.
                Character hitHero = terrain.IsCollidingWithHero(rectMask.MainRect);
                if (hitHero != null)
                    character.CheckAttack(hitHero.BodyMask.TerrainObject, 5);
            }

            public override void Update()
            {
                UpdateCheckRect();

                switch (state)
                {
                    case RushingStates.Waiting:
                        HandleWait();
                        break;
                    case RushingStates.RushingIn:
                        HandleRushing();
                        break;
                    default:
                        break;
                }
            }

            protected void HandleWait()
            {
                // Fires as the ghoul nears the screen: its own mask is off screen while the wider
                // rect around it reaches onto the screen.
                if (objectLayer.IsOutsideScreen(rectMask.MainRect) && !objectLayer.IsOutsideScreen(checkRect))
                    SetRushing();
            }

            protected void UpdateCheckRect()
            {
                // Starts one mask width left of the centre, so when the two widths match, the
                // probe is centred on the ghoul.
                checkRect.X = rectMask.MainRect.Centre.X - rectMask.MainRect.Width;
                checkRect.Y = rectMask.MainRect.Y;
            }

            protected void HandleRushing()
            {
                // leaping towards user

                float change = runSpeed * timeDelta;
                // Negative when facing left, so PosX moves in the facing direction.
                if (!FaceRight)
                    change *= -1;

                if (!hasJumped)
                {
                    // Example: a hero 40 units away horizontally starts the leap; at 48 or more
                    // the ghoul keeps running.
                    if (Math.Abs(dirFromHero.X) < 48)
                    {
                        hasJumped = true;
                        character.StartJump();
                        tile.Animate = false;
                        horse.Pause();
                        tile.CurrentAnimation.CurFrame = 1;
                    }
                }
                else
                {
                    // Back on the ground, the run animation resumes, but hasJumped stays true, so
                    // there is no second leap until SetRushing.
                    if (character.OnGround)
                        tile.Animate = true;
                    else
                    {
                        CheckAttack();
                        change *= 2;
                    }
                }

                PosX += change; // move intended distance
                float herodist = Math.Abs(dirFromHero.X);
                // Running past the hero by more than 300, or hitting a wall in the facing
                // direction, restarts the run so the ghoul can turn and leap again.
                if (herodist > 300 || (rectMask.Collisions.Right && FaceRight || rectMask.Collisions.Left && !FaceRight))
                    SetRushing();
            }
        }

        /// <summary>
        /// Template tile loaded once and shared by every ghoul; LoadTile clones it for each
        /// instance. FreeStatics clears it, so the next ghoul reloads it.
        /// </summary>
        protected static Tile baseTile;

        protected override float iceResistance
        {
            get
            {
                return 0f;
            }
        }

        /// <summary>
        /// Animation ids come in pairs. LoadTile links each even id to the odd id after it with
        /// SetMirrorAnimation.
        /// </summary>
        public const int anim_Stand = 0;
        public const int anim_Walk = 2;
        public const int anim_Flinch = 4;
        public const int anim_Strike = 6;
        public const int anim_Chase = 8;
        public const int anim_Chomp = 10;
        public const int anim_Surprise = 12;

        /// <summary>
        /// The health set here from difficulty replaces what the base set from maximumHealth: 8 on
        /// Easy, 20 on Hard, 12 otherwise. A rushing ghoul gets 1, 3 or 2 instead. LoadTile runs
        /// before the AI is built because both AI constructors read the tile.
        /// </summary>
        public Ghoul(ObjectLayer objectLayer, int maximumHealth, int enemyLevel, bool isRushing)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            float maxHealth = 12;
            if(Parasitus.GameDifficulty == Difficulty.Easy)
                maxHealth = 8;
            if(Parasitus.GameDifficulty == Difficulty.Hard)
                maxHealth = 20;
            deathAnim = anim_Flinch;
            base.health = base.maxHealth = maxHealth;

            LoadTile();
            SetVariables();

            takeDamageAnim = anim_Flinch;

            if (isRushing)
            {
                ai = new GhoulRushingAI(this);
                maxHealth = 2;
                if (Parasitus.GameDifficulty == Difficulty.Easy)
                    maxHealth = 1;
                if (Parasitus.GameDifficulty == Difficulty.Hard)
                    maxHealth = 3;
                this.health = this.maxHealth = maxHealth;
            }
            else
                ai = new GhoulAI(this);
        }

        public override void Destroy()
        {
            // Stops a second Destroy from rerunning the base and replaying the death sound.
            if (isDead) return;
            base.Destroy();

            SoundEngine.PlaySound("ghouldie");
        }

        public override void Dispose()
        {
            base.Dispose();
            ai.Dispose();
        }

        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override bool CanUpdateAI()
        {
            // A living rushing ghoul always updates its AI, whatever the base decides.
            if (ai is GhoulRushingAI && !isDead)
                return true;
            return base.CanUpdateAI();
        }

        public override void SetVariables()
        {
            jumping.Inverse = true;
            string path = StringHelper.Home + "Variables\\" + "Ghoul\\";
            // Jump settings come from the ghoul's jumping.txt before the base reads its variables.
            jumping.SetVariablesFromFile(path + "jumping.txt");
            base.SetVariables();
        }

        /// <summary>
        /// Loads GhoulTile
        /// </summary>
        protected void LoadTile()
        {
            // Only the first ghoul, or the first after FreeStatics, imports the XML and adjusts
            // the template.
            if (baseTile == null)
            {
                String path = StringHelper.Home + "Characters\\\\Enemies\\\\ghoul.xml";
                node = WimbledonGlobal.GetRootNode(path);

                baseTile = new Tile(charLayer);
                baseTile.Import(node);

                // Chomp frames play at half length and walk frames at three times their length.
                baseTile.Animations[anim_Chomp].FrameLengthMultiplier(0.5f);
                baseTile.Animations[anim_Walk].FrameLengthMultiplier(3);

                // Reads i + 1 on each step, so the animation count must be even.
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i + 1], baseTile.Animations[i]);
                }
                // Only even-indexed animations get the (8, 0) deviation.
                for (int i = 0; i < baseTile.Animations.Count; i++)
                {
                    if (i % 2 == 0)
                        baseTile.Animations[i].AddDeviation(new Vector2(8, 0));
                }
            }

            // Each ghoul gets its own clone, so changes to animation state don't reach the
            // template.
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);

            this.standardMaskInfo = new RectMaskInfo(new Vector2(48, 44), new Vector2(12, 34));
            this.crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));

            // The body mask starts from the standing mask info.
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);

            charLayer.AddTile(tile);
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // A hidden ghoul, during a sneak chomp or a multi-dive wait, can't be hit.
            if (!tile.Visible)
                return false;
            return base.TakeDamage(giver, damage, stun);
        }

        protected override void FindTerrainDir()
        {
            base.FindTerrainDir();

            // While the walk animation is on a frame 600 long, both terrain directions are zeroed.
            if (IsAnim(anim_Walk) && tile.CurrentFrame.AnimLength == 600)
            {
                this.leftDir = this.rightDir = Vector2.Zero;
            }
        }

        /// <summary>
        /// Empty override, so the ghoul is never thrown back.
        /// </summary>
        public override void ThrowBack()
        {
        }
    }
}
