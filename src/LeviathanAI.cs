/*
 * Drives the flying boss through a state machine that starts as a grey, frozen statue. The statue
 * state waits until Awake is called, then fades the colour back in and plays the wing animation
 * before handing over to Wait. After that, SetMinions picks the next state each time a phase ends:
 * Wait leads to a five-lunge PatrolStrike; PatrolStrike leads back to Wait; and when the boss has
 * 60 health or less with no minions active, it summons minions, then returns to PatrolStrike.
 * Every state except Statue also runs Fly, which clamps the position and bobs the boss with its
 * wingbeat. All states share one counter, which each Set method resets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace Invasion
{
    public class LeviathanAI : EnemyAI
    {
        #region AIState Class
        /// <summary>
        /// Only Wait, PatrolStrike, GhostMinions and Statue are handled in Update; Thunder and
        /// Charge states would do nothing beyond flying.
        /// </summary>
        public class LeviathanAIStates : IAIStates
        {
            public const int Wait = 0;
            public const int PatrolStrike = 1;
            public const int Thunder = 2;
            public const int GhostMinions = 3;
            public const int Charge = 4;
            public const int Statue= 5;
        }
        #endregion

        protected Vector2 direction;
        protected float counter;
        protected int waitLimit;
        protected float beachChargeLimit;
        protected float beamCounter;
        protected float horizontalReach;

        protected int numStrikes;
        protected int strikes;

        protected bool movingLeft;

        protected float collStrength = 5f;
        protected bool striking;
        protected bool finishSwing;

        protected bool awake;

        protected Cue wingsFlap;
        protected Cue wingsFlapFast;
        protected Cue ballSummon;
        protected Cue depretifying;
        protected CustomParticleSystem leviathanDust;

        protected Leviathan leviathan { get { return (Leviathan)character; } }

        public LeviathanAI(Leviathan ownerCharacter)
            : base(ownerCharacter, StringHelper.Home + "Variables\\Leviathan\\LeviathanAI.txt")
        {
            SetStatue();

            XElement partNode = WimbledonGlobal.GetRootNode(StringHelper.Home + "Effects\\\\leviathandust.xml");
            leviathanDust = new CustomParticleSystem(character.SceneManager, Vector3.Zero, character.ObjectLayer.LayerCamera, 1, leviathan.Name + "dust");
            leviathanDust.Import(partNode);
            character.SceneManager.AddLayer(leviathanDust);
            leviathanDust.AutoAdding = false;

            wingsFlap = SoundEngine.GetCue("wingsflap");
            wingsFlapFast = SoundEngine.GetCue("wingsflapfast");
            depretifying = SoundEngine.GetCue("leviathanawake");
            ballSummon = SoundEngine.GetCue("leviathanballs");
            wingsFlap.Play();
            wingsFlapFast.Play();
            depretifying.Play();
            ballSummon.Play();
            wingsFlap.Pause();
            wingsFlapFast.Pause();
            depretifying.Pause();
            ballSummon.Pause();
        }

        public override void ResetAI()
        { }

        public override void Dispose()
        {
            base.Dispose();

            character.SceneManager.RemoveAndDisposeLayer(leviathanDust);
            depretifying.Dispose();
            ballSummon.Dispose();
            wingsFlap.Dispose();
            wingsFlapFast.Dispose();
        }

        public override void SetVariables()
        {
            List<string> varList = StringHelper.GetVariables(varPath);

            // The first two lines of the variables file are the wait duration and horizontal
            // reach; Convert.ToInt32 throws if either is not an integer.
            waitLimit = Convert.ToInt32(varList[0]);            
            horizontalReach = Convert.ToInt32(varList[1]);            
        }

        /// <summary>
        /// Fast and standard modes differ in animation speed (4 against 3) and in which wing-flap
        /// loop is audible; each pauses the other loop.
        /// </summary>
        protected void SetFastAnim()
        {
            leviathan.Actor.TimeMultiplier = 4f;
            leviathan.Wings.TimeMultiplier = 4f;
            wingsFlap.Pause();

            if (wingsFlapFast.IsPaused)
                wingsFlapFast.Resume();
        }

        protected void SetStandardAnim()
        {
            leviathan.Actor.TimeMultiplier = 3f;
            leviathan.Wings.TimeMultiplier = 3f;
            wingsFlapFast.Pause();

            if (wingsFlap.IsPaused)
                wingsFlap.Resume();
        }

        public override void Update()
        {
            if (state != LeviathanAIStates.Statue)
                Fly();

            switch (state)
            {
                case LeviathanAIStates.Wait: Wait(); break;
                case LeviathanAIStates.PatrolStrike: PatrolStrike(); break;
                case LeviathanAIStates.GhostMinions: SummonMinions(); break;
                case LeviathanAIStates.Statue: HandleStatue(); break;
            }
        }

        /// <summary>
        /// Keeps the boss inside 0 to 760 horizontally and 0 to 160 vertically (5 tiles of 32),
        /// then moves it up or down with the wing animation.
        /// </summary>
        protected void Fly()
        {
            //apply boundaries
            if (PosX < 0)
                PosX = 0;

            if (PosY < 0)
                PosY = 0;

            if (PosX > 760)
                PosX = 760;

            if (PosY > 32 * 5)
                PosY = 32 * 5;

            float amount = timeDelta * 2;

            // Frames with a FrameTime of 0 lift the boss by twice the frame delta, but never above
            // 32 units below the camera's top edge. On other frames it sinks at a quarter of that
            // rate until it touches ground.
            if (leviathan.Wings.CurrentAnim.CurrentFrame.FrameTime == 0)
            {
                if (PosY > character.ObjectLayer.LayerCamera.TopLeftPos.Y + 32)
                    PosY -= amount ;
            }
            else
            {
                if (character.BodyMask.TerrainObject.Collisions.Bottom == false)
                    PosY += amount * 0.5f;
            }
        }

        #region Wait
        protected void SetWait()
        {
            state = LeviathanAIStates.Wait;
            character.SetAnimation(LeviathanAnimations.Regular);
            counter = 0;
            SetStandardAnim();
        }

        /// <summary>
        /// After waitLimit time units this always calls SetMinions, which from Wait leads to either
        /// PatrolStrike or a minion summon.
        /// </summary>
        protected void Wait()
        {
            counter += timeDelta;
            if (counter > waitLimit)
                SetMinions();

            if(character.isFacingHero == false)
                leviathan.SetFaceRight(character.DirFromHero.X > 0);
        }
        #endregion

        #region PatrolStrike
        protected void SetPatrolStrike()
        {
            state = LeviathanAIStates.PatrolStrike;

            // Five lunge-and-swing cycles make up one patrol before SetMinions runs again.
            numStrikes = 5;
            FindStrikeDirection();

            finishSwing = false;

            striking = false;
            strikes = 0;

            SetFastAnim();
        }

        protected void PatrolStrike()
        {
            //wait before putting itself in motion
            if (striking == false)
            {
                counter += timeDelta;
                // There is a 100-unit pause before the first lunge. FindStrikeDirection has
                // already reset counter to 0, and it starts again from 0 for the lunge.
                if (counter < 100)
                    return;
                else
                {
                    striking = true;
                    counter = 0;
                }
            }

            //check all strikes have been done. if so reset
            if (strikes >= numStrikes)
            {
                SetMinions();
                return;
            }
            
            //swing
            float speed = timeDelta * 3;
            if (finishSwing)
                speed *= 1.5f;
            else
                //count how long it has been striking - using limit to make sure it hits indiscriminately at hero
                counter += timeDelta;

            Pos += direction * speed;

            //hit hero (make sure we aren't switching direction at the time of hitting the hero)     
            if (counter > 100 || (character.VerticalDistanceFromHero < 32 && character.HorizontalDistanceFromHero < 64 && finishSwing == false))
            {
                finishSwing = true;
                counter = 0;
                character.SetAnimation(LeviathanAnimations.Swing);
            }

            if (finishSwing)
            {
                counter += timeDelta;
                //make sure we collide with hero at some stage
                leviathan.CheckCollision(collStrength);

                if (counter > 50)
                {
                    // A new aim is taken at the hero after every swing, and counter is reset to 0
                    // again for the next lunge.
                    FindStrikeDirection();
                    finishSwing = false;
                    strikes++;

                    leviathan.FinishAttack();
                }
            }
        }

        protected void FindStrikeDirection()
        {
            direction = character.DirFromHero;
            direction.Normalize();

            // The boss faces right whenever the normalized direction has a positive X, so facing
            // follows the direction of the lunge.
            if (leviathan.Actor.CurrentAnimIndex != LeviathanAnimations.Regular)
                character.SetAnimation(LeviathanAnimations.Regular);

            leviathan.Actor.FaceRight = (direction.X > 0);
            counter = 0;
        }
        #endregion

        protected void SetMinions()
        {
            // Summoning needs both no active minions and health at 60 or below; otherwise the boss
            // alternates, going from Wait to PatrolStrike and from any other state back to Wait.
            if (leviathan.ActiveMinions || leviathan.Health > 60)
            {
                if(state == LeviathanAIStates.Wait)
                    SetPatrolStrike();
                else
                    SetWait();
            }
            else
            {
                state = LeviathanAIStates.GhostMinions;
                leviathan.SetAnimation(LeviathanAnimations.Thunder);
                counter = 0;
                // finishSwing is reused here to mark that the summoning pause has ended.
                finishSwing = false;
                ballSummon.Resume();
            }
        }

        protected void SummonMinions()
        {
            //fire at 10th frame
            if (leviathan.Actor.CurrentAnim.CurrentFrame.FrameTime == 160 && finishSwing == false)
            {
                if (counter > 500)
                {
                    leviathan.Actor.CurrentAnim.Animate = true;
                    finishSwing = true;
                }
                else
                {
                    if (counter > 200 && ballSummon.IsPaused == false)
                        ballSummon.Pause();

                    if (counter == 0)
                    {
                        leviathan.Actor.CurrentAnim.Animate = false;
                        SetFastAnim();
                        leviathan.ActivateMinions();
                    }

                    counter += timeDelta;
                }
            }

            //repeat sequence of strikes
            if (leviathan.Actor.CurrentAnim.Finished)
                SetPatrolStrike();
        }

        protected void SetStatue()
        {
            state = LeviathanAIStates.Statue;
            awake = false;

            counter = 0;

            // Saturation 0 renders the body and wings in greyscale, matching the frozen animations
            // below.
            leviathan.Actor.Shader.SetCurrentTechnique("Saturate");
            leviathan.Actor.Shader.Parameters["saturation"].SetValue(0);

            leviathan.Wings.Shader.SetCurrentTechnique("Saturate");
            leviathan.Wings.Shader.Parameters["saturation"].SetValue(0);

            leviathan.Actor.SetAnimation(LeviathanAnimations.Regular);
            leviathan.Wings.SetAnimation(1);

            leviathan.Actor.CurrentAnim.Animate = false;
            leviathan.Wings.CurrentAnim.Animate = false;
        }

        /// <summary>
        /// Only the first call has any effect; it starts the dust, resumes the awakening sound and
        /// pauses the level music.
        /// </summary>
        public void Awake()
        {
            if (awake)
                return;

            awake = true;
            leviathanDust.AutoAdding = true;
            leviathanDust.Pos = leviathan.CentrePos;
            depretifying.Resume();

            SoundEngine.PauseBGM();
        }

        protected void HandleStatue()
        {
            // Set on every frame, including while still asleep.
            leviathan.Wings.IsChanged = true;

            if (awake == false)
                return;

            counter += timeDelta;

            // A small random shake of up to half a unit per frame while the boss comes to life.
            leviathan.PosX += (float)Math.Sin(TimeHelper.GetRandTicks * 0.1F) * 0.5f;

            // Saturation goes up linearly, for example counter 150 gives 0.5. It reaches 1 at 300
            // and holds there.
            float desiredSat = Math.Min(counter / 300, 1);

            leviathan.Actor.Shader.Parameters["saturation"].SetValue(desiredSat);
            leviathan.Wings.Shader.Parameters["saturation"].SetValue(desiredSat);
            
            // At full colour the wings start animating, and only when their animation has finished
            // does the boss enter Wait with the battle music. Until then the awakening sound is
            // stopped on every frame.
            if (counter >= 300)
            {
                leviathan.Wings.CurrentAnim.Animate = true;

                if (leviathan.Wings.CurrentAnim.Finished == true)
                {
                    leviathan.Wings.SetAnimation(Leviathan.anim_Wait);
                    leviathan.Actor.CurrentAnim.Animate = true;
                    leviathanDust.AutoAdding = false;
                    character.SetBossBattleBGM();
                    SetWait();
                }

                depretifying.Stop(AudioStopOptions.Immediate);
            }
        }
    }
}
