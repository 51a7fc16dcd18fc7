/*
 * Runs the boss as a state machine. Update first advances the falling crates and the projectile,
 * then acts on the state: Wait, NeckWhack, SpitFire or PlayDead. Wait replays the scan animation,
 * and on its third finish it picks an attack from a random roll and the hero's position. A neck
 * whack pauses its animation, aims one limb, resumes, then tests the neck limbs against heroes. A
 * ceiling whack is a neck whack aimed upward that queues crate drop positions, and the crates
 * launch once the whack finishes. Play dead runs the death animation and emits end-level
 * particles, then at meal stage 2 hides the hero and changes stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    class BatemanSnakeAI : EnemyAI
    {
        public class BatemanSnakeStates : IAIStates
        {
            public const int Wait = 0;
            public const int NeckWhack = 1;
            public const int SpitFire = 2;
            public const int CeilingWhack = 3;
            public const int PlayDead = 4;
        }

        /// <summary>
        /// Matches the five drop positions SetCeilingWhack queues, from 510 to 686 in steps of 44.
        /// </summary>
        protected const int             numCrates = 5;
        protected BreakableCrate[]      crates;
        /// <summary>
        /// Number of finished scan plays in the current wait.
        /// </summary>
        protected int                   iterations;
        /// <summary>
        /// Time shared by the neck whack pause and the end-of-death delay; SetNeckWhack and
        /// SetPlayDead each reset it.
        /// </summary>
        protected float                 counter;
        /// <summary>
        /// Neck whack flags: lockedOn means the aim is written, preCoil means the pause is over,
        /// and whackRoof marks a ceiling whack that queued crates.
        /// </summary>
        protected bool                  lockedOn;
        protected bool                  preCoil;
        protected bool                  doingEntry;
        protected bool                  whackRoof;
        protected bool                  launchingCrates;
        protected bool                  dropFireLit;
        /// <summary>
        /// One-shot flags for the two thuds in the death animation.
        /// </summary>
        protected bool[]                shakes;
        protected bool                  doneCeilingShake;
        protected float                 crateLaunchCounter;
        /// <summary>
        /// One 16x16 rectangle reused for each neck limb test.
        /// </summary>
        protected RectangleF            neckRects;                
        protected CustomParticleSystem  dropFlame;
        protected CustomParticleSystem  endLevel;
        protected RectangleF            dropMask;
        /// <summary>
        /// Launched from where the falling flame ends.
        /// </summary>
        protected RodanProjectile       projectile;
        /// <summary>
        /// Makes sure ChangeStage is called only once.
        /// </summary>
        protected bool                  bChangedStage;

        /// <summary>
        /// X positions still waiting for a crate; the launch order is drawn from here at random.
        /// </summary>
        protected List<int>             crateDevs;

        protected BatemanSnake snake
        {
            get
            {
                return (BatemanSnake)character;
            }
        }

        /// <summary>
        /// Lets HandleLaunchCrates keep updating crates that are still falling or fading after
        /// launching has ended.
        /// </summary>
        protected bool anyCrateActive
        {
            get
            {
                for (int i = 0; i < numCrates; i++)
                {
                    if (crates[i].IsActive)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public BatemanSnakeAI(BipedalEnemy ownerCharacter)
            : base(ownerCharacter, StringHelper.Home + @"Variables\BatemanSnake\BatemanSnakeAI.txt")
        {
            neckRects = new RectangleF(0, 0, 16, 16);
            crates = new BreakableCrate[numCrates];
            for (int i = 0; i < numCrates; i++)
            {
                crates[i] = new BreakableCrate(character);
            }
            crateDevs = new List<int>();
            shakes = new bool[2];
            shakes[0] = shakes[1] = false;
            // Both particle systems are created with AutoAdding off; spit fire and play dead
            // switch them on.
            dropFlame = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 
                                                 2, name+"_DropFlame");
            dropFlame.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\\doppelgangerlitflame.xml"));
            endLevel = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 2, 
                                                name + "_EndLevel");
            endLevel.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + @"Effects\\endlevelparticle.xml"));
            endLevel.AutoAdding = false;
            projectile = new RodanProjectile(character);
            dropFlame.Reinitialize();
            dropFlame.Depth = 2;
            dropFlame.AutoAdding = false;
            endLevel.Depth = 2;
            sceneManager.AddLayer(endLevel);
            sceneManager.AddLayer(dropFlame);
            dropMask = new RectangleF(0, 0, 4, 4);
        }

        public override void ResetAI()
        {
            
        }

        public override void SetVariables()
        {
            
        }

        public override void Dispose()
        {
            for (int i = 0; i < numCrates; i++)
            {
                crates[i].Dispose();
            }
            sceneManager.RemoveAndDisposeLayer(dropFlame);            
            sceneManager.RemoveAndDisposeLayer(endLevel);
            projectile.Dispose();
            dropFlame.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns early when nothing is queued or moving.
        /// </summary>
        protected void HandleLaunchCrates()
        {
            if (!launchingCrates && !anyCrateActive)
            {
                return;
            }
            if (launchingCrates)
            {
                // The screen shakes every frame while crates are still queued.
                objectLayer.ShakeScreen(true);
            }
            for (int i = 0; i < numCrates; i++)
            {
                crates[i].Update();                
            }
            crateLaunchCounter += timeDelta;
            // Launches come more than 50 time units apart.
            if (crateLaunchCounter > 50 && launchingCrates)
            {                
                int index = Gus.NextInt(0 , crateDevs.Count);
                // Crates launch in array order while positions are random: with 5 positions left
                // crate 0 goes, and with 1 left crate 4 goes.
                crates[numCrates - crateDevs.Count].Launch(new Vector2(crateDevs[index], -128));
                crateDevs.RemoveAt(index);
                crateLaunchCounter = 0;
                if (crateDevs.Count == 0)
                {
                    launchingCrates = false;
                }
            }
        }

        public override void Update()
        {
            // Crates and projectile move in every state, so they keep falling during play dead.
            HandleLaunchCrates();
            projectile.Update();
            switch (state)
            {
                case BatemanSnakeStates.Wait:
                    HandleWait();
                    break;
                case BatemanSnakeStates.NeckWhack:
                    HandleNeckWhack();
                    break;
                case BatemanSnakeStates.SpitFire:
                    HandleSpitFire();
                    break;
                case BatemanSnakeStates.PlayDead:
                    HandlePlayDead();
                    break;
            }
        }

        /// <summary>
        /// HandleWait counts finishes of the scan animation from zero.
        /// </summary>
        protected void SetWait()
        {
            iterations = 0;
            state = BatemanSnakeStates.Wait;
            character.SetAnimation(BatemanSnake.neckanim_Scan);
        }

        /// <summary>
        /// doingEntry forces a level aim and makes the actor visible, with the screen shake and
        /// sounds at impact.
        /// </summary>
        public void SetEntry()
        {
            SetNeckWhack();
            doingEntry = true;
        }

        /// <summary>
        /// On a roll below 3: a high hero (PosY under 40) gets a ceiling whack, a low one (over
        /// 140) gets spit fire, and otherwise a neck whack follows a ceiling whack, or else a
        /// ceiling whack. On 3 or 4: below panic health it is a ceiling whack; otherwise a hero
        /// left of x 600 gets a neck whack, else spit fire. On 5 or 6: a ceiling whack unless the
        /// last whack was one, then spit fire.
        /// </summary>
        protected void ChooseNextAttack()
        {
            int rand = Gus.NextInt(0, 7);
            if (rand < 3)
            {
                if (objectLayer.Heroes[0].Character.PosY < 40)
                {
                    SetCeilingWhack();
                    return;
                }
                if (objectLayer.Heroes[0].Character.PosY > 140)
                {
                    SetSpitFire();
                    return;
                }
                if (whackRoof)
                {
                    SetNeckWhack();
                    return;
                }
                SetCeilingWhack();
                return;
            }
            if (rand < 5)
            {
                if (snake.Health < snake.PanicHealth)
                {
                    SetCeilingWhack();
                    return;
                }
                if (objectLayer.Heroes[0].Character.PosX < 600)
                {
                    SetNeckWhack();
                    return;
                }
                SetSpitFire();
                return;
            }
            if (rand < 7)
            {
                if (!whackRoof)
                {
                    SetCeilingWhack();
                    return;
                }
                SetSpitFire();
            }
        }

        protected void SetNeckWhack()
        {
            state = BatemanSnakeStates.NeckWhack;
	        character.SetAnimation( BatemanSnake.neckanim_NeckWhack );
            lockedOn = false;
            preCoil = false;
            whackRoof = false;
            counter = 0;
        }

        /// <summary>
        /// While crates are still being launched this stays a plain neck whack and queues no new
        /// positions.
        /// </summary>
        protected void SetCeilingWhack()
        {
            SetNeckWhack();
            if (launchingCrates)
            {
                return;
            }
            whackRoof = true;
            doneCeilingShake = false;
            int separation = 44;
            // 510 + 4 * 44 = 686, so the loop adds 510, 554, 598, 642 and 686.
            int end = 510 + 4 * separation;
            for (int start = 510; start <= end; start += separation)
            {
                crateDevs.Add(start);
            }
        }

        protected void SetSpitFire()
        {
            state = BatemanSnakeStates.SpitFire;
            character.SetAnimation(BatemanSnake.neckanim_ShootGround);
            dropFireLit = false;
        }

        /// <summary>
        /// The animation is not changed here; HandlePlayDead lets the current one finish first.
        /// </summary>
        public void SetPlayDead()
        {
            state = BatemanSnakeStates.PlayDead;
            counter = 0;
        }

        protected void HandleWait()
        {
            // Scan does not loop, so each finish is counted and the animation rewound by hand; the
            // third finish (iterations 3 > 2) picks an attack.
            if (snake.Actor.CurrentAnim.Finished)
            {
                snake.Actor.CurrentAnim.SetTime(0);
                iterations++;
                int thresh = 2;
                if (iterations > thresh)
                {
                    ChooseNextAttack();
                }
            }
        }

        protected void HandleNeckWhack()
        {
            if (!preCoil)
            {
                // The wind-up freezes at animation time 160. Over the next 100 time units the aim
                // is written after 50 and the animation resumes after 100.
                if (snake.Actor.CurrentAnim.AnimTime > 160 && snake.Actor.CurrentAnim.Animate)
                {
                    snake.Actor.CurrentAnim.Animate = false;
                }
                if (!snake.Actor.CurrentAnim.Animate)
                {
                    counter += timeDelta;
                    if (counter > 50 && !lockedOn)
                    {
                        // The aim runs from limb 1 to the nearest hero. Entry forces straight
                        // ahead, and a ceiling whack forces (0.75, -0.25). Atan2 uses only the
                        // ratio, so that second vector needs no normalising.
                        Vector2 dir = ClosestHero().CentrePos - snake.Actor.Limbs[1].TransformedPos;
                        dir.Normalize();
                        if (doingEntry)
                        {
                            dir.X = 1;
                            dir.Y = 0;
                        }
                        if (whackRoof)
                        {
                            dir.X = 0.75f;
                            dir.Y = -0.25f;
                        }
                        float angle = MathHelper.ToDegrees((float)Math.Atan2(dir.Y, dir.X));
                        // The angle is negated before it becomes a rotation: the ceiling aim gives
                        // atan2(-0.25, 0.75), about -18.4 degrees, stored as 18.4.
                        angle = -angle;
                        // Frames 2 and 3 rotate tile 1, so the strike after the pause follows the
                        // aim.
                        snake.Actor.CurrentAnim.FrameList[2].TweenTiles[1].Rot = new Vector3(0, 0, angle);
                        snake.Actor.CurrentAnim.FrameList[3].TweenTiles[1].Rot = new Vector3(0, 0, angle);
                        lockedOn = true;
                    }
                    if (counter > 100)
                    {
	                    if(doingEntry)
	                    {
		                    snake.Actor.Visible = true;
	                    }
                        preCoil = true;
                        snake.Actor.CurrentAnim.Animate = true;
                    }
                }
                return;
            }
            // After animation time 480 the neck no longer hurts.
            bool dontDoCollision = snake.Actor.CurrentAnim.AnimTime > 480;
            if (!dontDoCollision)
            {
                Character ch = null;
                for (int i = 0; i < 5; i++)
                {
                    // Each of limbs 0 to 4 gets a rectangle centred on it, and each overlap calls
                    // CheckAttack with 5.
                    neckRects.Pos = snake.Actor.Limbs[i].Centre;
                    neckRects.X -= 8;
                    neckRects.Y -= 8;
                    ch = terrain.IsCollidingWithHero(neckRects);
                    if (ch != null)
                    {
                        snake.CheckAttack(ch.Rect, 5);
                    }
                }
            }
            if (whackRoof || doingEntry)
            {
                // doneCeilingShake is reset only in SetCeilingWhack, so the entry impact relies on
                // its default false.
                if (!doneCeilingShake && snake.Actor.CurrentAnim.AnimTime > 280)
                {
                    objectLayer.ShakeScreen(false);
                    doneCeilingShake = true;
	                SoundEngine.PlaySound( "thud" );
	                SoundEngine.PlaySound( "batemanscream" );
                }
            }
            if (snake.Actor.CurrentAnim.Finished)
            {
                // Crates start launching only after the ceiling strike has finished.
                if (whackRoof)
                {
                    launchingCrates = true;
                }
                doingEntry = false;
                SetWait();
                snake.FinishAttack();
            }
        }

        protected void HandleSpitFire()
        {
            // At animation time 320 a flame appears at (484,64) and falls 5 units per time unit.
            // When it passes 208, after about 28.8 time units for the 144 pixels, the projectile
            // launches from there.
            if (snake.Actor.CurrentAnim.AnimTime > 320 && !dropFireLit)
            {
                dropFlame.AutoAdding = true;
                dropFireLit = true;
                dropFlame.PosX = 484;
                dropFlame.PosY = 64;
            }
            if (dropFlame.AutoAdding)
            {
                dropFlame.PosY += timeDelta * 5;
                dropMask.X = dropFlame.PosX - 2;
                dropMask.Y = dropFlame.PosY - 2;
                if (dropFlame.PosY > 208)
                {
                    dropFlame.AutoAdding = false;
                    projectile.Launch(dropFlame.Pos);
                }
            }
            // Waiting resumes only once the animation is done and the flame is no longer falling.
            if (snake.Actor.CurrentAnim.Finished && !dropFlame.AutoAdding)
            {
                SetWait();
            }
        }

        public void DisableEndLevelParticle()
        {
            endLevel.AutoAdding = false;
        }

        protected void HandlePlayDead()
        {
            if (!snake.IsAnim(BatemanSnake.neckAnim_PlayDead))
            {
                // Looping is turned off so whatever animation was playing can finish before the
                // death animation starts.
                if (snake.Actor.CurrentAnim.Loop)
                {
                    snake.Actor.CurrentAnim.Loop = false;
                }
                if (snake.Actor.CurrentAnim.Finished)
                {
                    character.SetAnimation(BatemanSnake.neckAnim_PlayDead);
                }
                else
                {
                    return;
                }
            }
            // Two screen shakes with thuds at death animation times 150 and 310.
            if (!shakes[0] && snake.Actor.CurrentAnim.AnimTime > 150)
            {
                objectLayer.ShakeScreen(true);
	            SoundEngine.PlaySound( "thud" );
                shakes[0] = true;
            }
            if (!shakes[1] && snake.Actor.CurrentAnim.AnimTime > 310)
            {
                objectLayer.ShakeScreen(true);
                shakes[1] = true;
	            SoundEngine.PlaySound( "thud" );
            }
            // At time 320 the animation pauses and end-level particles start at (526,98) until the
            // meal stage moves on to 2.
            if (snake.PreparingForMeal == 0 && snake.Actor.CurrentAnim.AnimTime > 320)
            {
                snake.PreparingForMeal = 1;
                snake.Actor.CurrentAnim.Animate = false;
                endLevel.AutoAdding = true;
                endLevel.PosX = 526;
                endLevel.PosY = 98;
            }
            if (snake.PreparingForMeal == 2)
            { 
                // The hero's visibility check makes the hide, lock, splat and blood happen once,
                // after animation time 420.
                if (objectLayer.Heroes[0].Character.Tile.Visible && snake.Actor.CurrentAnim.AnimTime > 420)
                {
                    objectLayer.LockHeroControls();
                    objectLayer.Heroes[0].Character.Tile.Visible = false;
			        SoundEngine.PlaySound( "splat" );
                    objectLayer.Heroes[0].Character.LaunchBlood(4, objectLayer.Heroes[0].Character.CentrePos);                    
                }
                snake.Actor.CurrentAnim.Animate = true;
                if (snake.Actor.CurrentAnim.Finished)
                {                                         
                    // The stage changes once more than 200 time units have passed after the
                    // animation ends.
                    counter += timeDelta;
                    if (counter > 200 && !bChangedStage)
                    {
                        GameScreen.ChangeStage("NinjaWoods", false);
                        bChangedStage = true;
                    }                                                             
                }
            }
        }
    }
}
