/*
 * Drives the alien ship boss through a staged fight as a state machine that Update advances every
 * frame. HandleHover first repositions the beams, hit rectangles and bullet blocker from the
 * ship's position, then the three homing rockets update, then the handler for the current stage
 * runs. The ship rises in and repeats charge, vertical beam and rocket volleys until all three
 * launchers break. It then moves aside and repeats a horizontal beam until the orb breaks, and
 * finally alternates and sweeps its engine jets until an engine breaks and it calls the ship's
 * Destroy. Each attack is timed by counter against a random limit, and whichever particle system
 * is emitting marks the attack's current phase.
 */
using System;
using System.Linq;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    public class AlienShipAI : EnemyAI
    {
        // States help us determine attack mode
        public class AlienShipStates : IAIStates
        {
            /// <summary>
            /// Values stored in state. Update's switch has cases for Stage1 to Stage4 only, so
            /// Stage5 has no handler there.
            /// </summary>
            public const int Stage1 = 0; // Entrance
            public const int Stage2 = 1; // Beams & Rockets
            public const int Stage3 = 2; // Orb beam
            public const int Stage4 = 3; // Blasting jets
            public const int Stage5 = 4; // Exit
        }
        // Ticks it for each update.
        protected float counter;
        // Jet counter triggers an action around every 200 ticks.
        protected float jetCounter;
        // This is a random value for each segment of the attack.
        // When counter reaches the limit, the segment's attack starts.
        protected float limit;
        protected float iterations;
        
        // The initial position is required in the hover movement and
        // setting the ship in position for certain attacks. And we
        // also need to know where the code stopped so we can start from
        // there.
        protected Vector2 origPos;
        protected bool hasSetPos;

        // These values are flags for each segment of an attack.
        protected bool awakened;
        /// <summary>
        /// True once the ship reaches the current stage's target spot. Stage3 and Stage4 each move
        /// toward their own spot until it is set, and losing the orb clears it so Stage4
        /// repositions.
        /// </summary>
        protected bool positioned;
        /// <summary>
        /// True while the ship sweeps up and back down with all jets burning in Stage4.
        /// </summary>
        protected bool sweeping;

        // We need this flag to know it's time to start moving lasers downard.
        protected bool movingDown;

        /// <summary>
        /// Charge and beam emitters for the vertical (Stage2) and horizontal (Stage3) attacks.
        /// Their AutoAdding flags double as the attack's phase.
        /// </summary>
        protected CustomParticleSystem preBeam;
        protected CustomParticleSystem verBeam;
        protected CustomParticleSystem horPreBeam;
        protected CustomParticleSystem horBeam;

        /// <summary>
        /// Trail systems passed by reference to all three rockets, so they must exist before the
        /// rockets are built.
        /// </summary>
        protected FireballParticleSystem fireTrailSystem;
        protected ProjectileTrailParticleSystem smokeTrailSystem;
        protected FireTrailParticleSystem rocketTrailSystem;

        protected HomingRocket[] rockets;

        // This is positioned where the rightmost turret is.
        protected RectangleTerrain bulletBlocker;

        // The beam masks are for the beam - used in collision
        // detection.
        protected RectangleTerrain beamMask;

        // These are on the engines. They are hot fire that hurts.
        protected RectangleTerrain[] jetMask;

        // Not needed but saves lots of code lines.
        protected RectangleF checkRect;

        // Same as above however it allows us to traverse collisions
        // more easily than "Bullet" class.
        protected Bullets bullets;

        protected float hoverSpeed;

        protected Vector2 direction;

        protected bool hasTriggeredEnemies;

        /// <summary>
        /// Each cue is started and then paused at once, so the stages only need to Resume and Pause
        /// it later.
        /// </summary>
        protected Cue humCue;
        protected Cue beamCue;
        protected Cue chargeCue;

        public AlienShipAI(BipedalEnemy ownerCharacter, string variablePath) 
            : base(ownerCharacter, variablePath)
        {
            humCue = SoundEngine.GetCue("shiphum");
            humCue.Play();

            beamCue = SoundEngine.GetCue("frankbeam");
            beamCue.Play();
            beamCue.Pause();

            chargeCue = SoundEngine.GetCue("lasercharge");
            chargeCue.Play();
            chargeCue.Pause();

            // SetStage1 resumes the hum and starts the opening conversation that HandleStage1
            // waits on.
            SetStage1();
            counter = Gus.NextInt(0,40);
            hasSetPos = false;

            // Yields a value between 0.64 and 1.36 in steps of 0.04.
            hoverSpeed = 1 + Gus.NextInt(-9, 10) * 0.04f;

            rockets = new HomingRocket[3];
            // InitParticles must run before the rockets are built, since each rocket receives
            // references to the trail systems it creates.
            InitParticles();
            for (int i = 0; i < 3; i++)
            {
                rockets[i] = new HomingRocket(ref fireTrailSystem, 
                    ref smokeTrailSystem,
                    ref rocketTrailSystem,
                    character);
                rockets[i].GiveUpEasy = true;
            }

            // Blocker rectangle that HandleHover keeps at the ship position plus (230, 188).
            bulletBlocker = new RectangleTerrain(1, new Vector2(40, 64));

            // Starts as a 96x256 column for the Stage2 beam; HandleStage2 resizes it to 380x48 for
            // the horizontal beam. The damage checks test its MainRect against heroes directly.
            Vector2 hardColSize = new Vector2(96, 256);
            beamMask = new RectangleTerrain(1, hardColSize);
            beamMask.IsActive = false;
            terrain.AddCollisionObject(bulletBlocker);
            terrain.AddCollisionObject(beamMask);

            jetMask = new RectangleTerrain[2];
            for (int i = 0; i < 2; i++)
            {
                // Jet rectangles are 256 wide and 16 tall. HandleHover places them beside each
                // engine during Stage4.
                jetMask[i] = new RectangleTerrain(1, new Vector2(256, 16));
                jetMask[i].IsActive = false;
                terrain.AddCollisionObject(jetMask[i]);
            }
        }

        /// <summary>
        /// Loads the four beam emitters from XML, each drawn at depth 2 and idle until a stage
        /// handler sets AutoAdding. The three trail systems are created only if still null and
        /// added only if not already a scene layer, so a repeat call does not duplicate them.
        /// </summary>
        protected void InitParticles()
        {
            string filePath = StringHelper.Home + "Effects\\\\PreBeam.xml";
            XElement node = WimbledonGlobal.GetRootNode(filePath);

            preBeam = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 2, "PreBeam");
            preBeam.Import(node);
            preBeam.Depth = 2;
            preBeam.AutoAdding = false;
            sceneManager.AddLayer(preBeam);

            filePath = StringHelper.Home + "Effects\\\\ShipBeam.xml";
            node = WimbledonGlobal.GetRootNode(filePath);
            verBeam = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 2, "VerBeam");
            verBeam.Import(node);
            verBeam.Depth = 2;
            verBeam.AutoAdding = false;
            sceneManager.AddLayer(verBeam);

            filePath = StringHelper.Home + "Effects\\\\PreBeamHorz.xml";
            node = WimbledonGlobal.GetRootNode(filePath);

            horPreBeam = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 2, "PreBeamHorz");
            horPreBeam.Import(node);
            horPreBeam.Depth = 2;
            horPreBeam.AutoAdding = false;
            sceneManager.AddLayer(horPreBeam);

            filePath = StringHelper.Home + "Effects\\\\ShipBeamHorz.xml";
            node = WimbledonGlobal.GetRootNode(filePath);

            horBeam = new CustomParticleSystem(sceneManager, Vector3.Zero, camera, 2, "HorBeam");
            horBeam.Import(node);
            horBeam.Depth = 2;
            horBeam.AutoAdding = false;
            sceneManager.AddLayer(horBeam);

            if (fireTrailSystem == null)
            {
                fireTrailSystem = new FireballParticleSystem(character.SceneManager, Vector3.Zero,
                    camera, 2, "Fireball_Fire", "");
                fireTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(fireTrailSystem))
                character.SceneManager.AddLayer(fireTrailSystem);
            if (smokeTrailSystem == null)
            {
                smokeTrailSystem = new ProjectileTrailParticleSystem(character.SceneManager, Vector3.Zero,
                    camera, 3, "Rocket_Smoke");
                smokeTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(smokeTrailSystem))
                character.SceneManager.AddLayer(smokeTrailSystem);
            if (rocketTrailSystem == null)
            {
                rocketTrailSystem = new FireTrailParticleSystem(character.SceneManager, Vector3.Zero,
                    camera, 2, "Rocket_Fire");
                rocketTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(rocketTrailSystem))
                character.SceneManager.AddLayer(rocketTrailSystem);
        }

        public override void SetActive() { }

        public AlienShip Ship { get { return (AlienShip)character; } }

        // Essentially cleans up this module.
        public override void Dispose()
        {
            terrain.RemoveCollisionObject(bulletBlocker);
            terrain.RemoveCollisionObject(beamMask);
            for (int i = 0; i < 2; i++)
            {
                terrain.RemoveCollisionObject(jetMask[i]);
            }
            sceneManager.RemoveAndDisposeLayer(rocketTrailSystem);
            sceneManager.RemoveAndDisposeLayer(fireTrailSystem);
            sceneManager.RemoveAndDisposeLayer(smokeTrailSystem);
            sceneManager.RemoveAndDisposeLayer(preBeam);
            sceneManager.RemoveAndDisposeLayer(verBeam);
            sceneManager.RemoveAndDisposeLayer(horPreBeam);
            sceneManager.RemoveAndDisposeLayer(horBeam);
            for (int i = 0; i < 3; i++)
            {
                rockets[i].Dispose();
            }
            base.Dispose();
            humCue.Dispose();
            beamCue.Dispose();
            chargeCue.Dispose();
        }

        public override void DisableEffects()
        {
            base.DisableEffects();
        }

        /// <summary>
        /// Starts the tile's current animation at a random counter.
        /// </summary>
        public override void ResetAI()
        {
            ((TexturedPrimitive)tile).CurrentAnimation.AnimCounter = Gus.NextInt(0, 50);
        }

        // Resets frame info based on control info's action
        public override void SetVariables()
        {

        }

        // Independent from the schedule and animation frames, the 
        // visuals aren't affected by the batch layer.
        public override void IndependentUpdate()
        {
            base.IndependentUpdate();

            // There's nothing here right now.
        }

        public override void Update()
        {
            // Hover positioning runs before the stage handler, so the masks used for damage this
            // frame match the ship's current position.
            HandleHover();

            for (int i = 0; i < 3; i++)
            {
                rockets[i].Update();
            }

            switch (state)
            {
                case AlienShipStates.Stage1:
                    {
                        HandleStage1();
                        break;
                    }
                case AlienShipStates.Stage2:
                    {
                        HandleStage2();
                        break;
                    }
                case AlienShipStates.Stage3:
                    {
                        HandleStage3();
                        break;
                    }
                case AlienShipStates.Stage4:
                    {
                        HandleStage4();
                        break;
                    }
            }
        }

        protected void HandleHover()
        {
            // Small vertical bob: the sine of the tick count scaled by 0.01, so PosY moves by at
            // most 0.01 per update.
            PosY += ((float)Math.Sin(TimeHelper.GetRandTicks * 0.001f) * 0.01f);

            // Both vertical beam emitters sit at the ship position plus (352, 180). beamMask
            // defaults to that point moved 60 left, which is where it stays outside Stage2 and
            // Stage3.
            Vector2 pos = new Vector2(352, 180);
            preBeam.Pos = verBeam.Pos = this.Pos + pos;
            beamMask.Pos = verBeam.Pos;
            beamMask.PosX -= 60;

            pos = new Vector2(320, 100);
            horBeam.Pos = horPreBeam.Pos = this.Pos + pos;

            if (state == AlienShipStates.Stage2)
            {
                beamMask.Pos = verBeam.Pos;
                beamMask.PosX -= 56;
            }
            // In Stage3 the mask follows the horizontal beam at (320, 100) from the ship, raised
            // by 24.
            if (state == AlienShipStates.Stage3)
            {
                beamMask.Pos = horBeam.Pos;
                beamMask.PosY -= 24;
            }
            if (state == AlienShipStates.Stage4)
            {
                // Each jet rectangle is shifted left by its own width, so it extends leftward from
                // its engine limb. Example: an engine at (500, 100) gives a 256x16 jet starting at
                // (244, 116).
                for (int i = 0; i < 2; i++)
                {
                    jetMask[i].Pos = ((Limb)Ship.EngineMask[i].RelatedTile).TransformedPos;
                    jetMask[i].PosX -= jetMask[i].Dimensions.X;
                    jetMask[i].PosY += 16;
                }
            }

            bulletBlocker.Pos = Pos;
            bulletBlocker.PosX += 230;
            bulletBlocker.PosY += 188;
        }

        protected void SetStage1()
        {
            state = AlienShipStates.Stage1;
            humCue.Resume();
            Conversation.StartConversation(3, false);
        }

        /// <summary>
        /// Also called after every vertical beam, so each cycle starts from a zero counter with a
        /// fresh random wait.
        /// </summary>
        protected void SetStage2()
        {
            state = AlienShipStates.Stage2;
            counter = 0;
            limit = Gus.NextInt(100, 300); // 100 - 300
        }

        protected void SetStage3()
        {
            state = AlienShipStates.Stage3;
            counter = 0;
            limit = Gus.NextInt(100, 300);
        }

        /// <summary>
        /// Flames 0 and 2 stop while 1 and 3 keep burning, which forms the two groups that
        /// HandleStage4 alternates.
        /// </summary>
        protected void SetStage4()
        {
            state = AlienShipStates.Stage4;
            counter = 0;
            FindSweepLimit();
            Ship.EngineFlames.Particles[0].AutoAdding = false;
            Ship.EngineFlames.Particles[2].AutoAdding = false;
            Conversation.StartConversation(6, false);
        }

        /// <summary>
        /// Draws the wait before the next jet sweep from NextInt(500, 1000).
        /// </summary>
        protected void FindSweepLimit()
        {
            limit = Gus.NextInt(500, 1000);
        }

        #region Attack Segment Handlers

        /// <summary>
        /// Waits while a message shows, then rises 0.4 units per time unit. With timeDelta 16 that
        /// is 6.4 per frame, so from PosY 0 the ship passes -300 after 47 frames, and then the
        /// music and Stage2 begin.
        /// </summary>
        protected void HandleStage1()
        {
            // Until the conversation ends, don't move.
            if (Conversation.MessageShown)
                return;

            PosY -= timeDelta * 0.4f;

            if (PosY < -300)
            {
                SoundEngine.SetBGM("inva_boss");
                SoundEngine.PlayBGM();
                Conversation.StartConversation(4, false);
                SetStage2();
            }
        }

        /// <summary>
        /// Each cycle idles until counter passes limit, charges for 200 with preBeam, and fires
        /// verBeam for 50 while damaging heroes. It then launches rockets and restarts with a new
        /// limit. Example: limit 150 gives a cycle of about 150 + 200 + 50 = 400 time units.
        /// </summary>
        protected void HandleStage2()
        {
            counter += timeDelta;

            // The stage ends as soon as every launcher segment is destroyed. The beams and sounds
            // are stopped first so none stays on into Stage3.
            bool allDestroyed = true;
            for (int i = 0; i < Ship.RocketMask.Length; i++)
            {
                if (!Ship.RocketMask[i].IsDestroyed)
                {
                    allDestroyed = false;
                    break;
                }
            }
            if (allDestroyed)
            {
                verBeam.AutoAdding = false;
                preBeam.AutoAdding = false;
                beamCue.Pause();
                chargeCue.Pause();

                beamMask.Dimensions = new Vector2(380, 48);
                SetStage3();
                return;
            }

            if (preBeam.AutoAdding)
            {
                if (counter > 200)
                {
                    chargeCue.Pause();
                    beamCue.Resume();

                    preBeam.AutoAdding = false;
                    verBeam.AutoAdding = true;
                    counter = 0;
                }
            }
            else if (verBeam.AutoAdding)
            {
                Character obstruction = objectLayer.Terrain.
                    IsCollidingWithHero(beamMask.MainRect);
                // Applied on every frame the hero overlaps the mask, so over the 50-unit firing
                // window the number of hits grows with the number of frames.
                if (obstruction != null)
                    obstruction.TakeDamage(character, 5, false);

                if (counter > 50)
                {
                    verBeam.AutoAdding = false;
                    beamCue.Pause();

                    SetStage2();
                    // Runs after SetStage2 has reset the counter, and fires only if no rocket is
                    // still active.
                    LaunchRockets();
                }
            }
            else
            {
                if (counter > limit)
                {
                    preBeam.AutoAdding = true;
                    chargeCue.Resume();
                    counter = 0;
                }
            }
        }

        /// <summary>
        /// Moves toward (-300, -200) at 0.4 per time unit on each axis while its beam cycle already
        /// runs, and reaching that spot starts conversation 5 once. The horizontal beam follows the
        /// same idle, 200-unit charge and 50-unit fire cycle as Stage2, without rockets.
        /// </summary>
        protected void HandleStage3()
        {
            if (!positioned)
            {
                if (PosX > -300)
                    PosX -= timeDelta * 0.4f;
                if (PosY < -200)
                    PosY += timeDelta * 0.4f;
                if (PosX <= -300 && PosY >= -200)
                {
                    Conversation.StartConversation(5, false);
                    positioned = true;
                }
            }

            if (Ship.OrbMask.IsDestroyed)
            {
                // Clearing positioned makes Stage4 move to its own spot. There is no return after
                // SetStage4, so the rest of this method still runs once this frame with Stage4's
                // counter and limit.
                positioned = false;
                horBeam.AutoAdding = false;
                horPreBeam.AutoAdding = false;
                chargeCue.Pause();
                beamCue.Pause();

                SetStage4();
            }

            counter += timeDelta;

            if (horPreBeam.AutoAdding)
            {
                if (counter > 200)
                {
                    horPreBeam.AutoAdding = false;
                    horBeam.AutoAdding = true;

                    chargeCue.Pause();
                    beamCue.Resume();
                    counter = 0;
                }
            }
            else if (horBeam.AutoAdding)
            {
                Character obstruction = objectLayer.Terrain.
                    IsCollidingWithHero(beamMask.MainRect);
                if (obstruction != null)
                    obstruction.TakeDamage(character, 5, false);

                if (counter > 50)
                {
                    horBeam.AutoAdding = false;
                    beamCue.Pause();

                    SetStage3();
                }
            }
            else
            {
                if (counter > limit)
                {
                    horPreBeam.AutoAdding = true;
                    chargeCue.Resume();
                    counter = 0;
                }
            }
        }

        /// <summary>
        /// Breaking either engine destroys the ship and stops the hum. Otherwise the ship moves to
        /// (200, -300) and alternates its flame pairs every 200 units. Once counter passes limit,
        /// it cuts all flames for 200 units before a sweep with all four burning.
        /// </summary>
        protected void HandleStage4()
        {
            for (int i = 0; i < 2; i++)
			{
                if (Ship.EngineMask[i].IsDestroyed)
                {
                    Ship.Destroy();
                    humCue.Pause();
                    return;
                }
			}

            if (!positioned)
            {
                if (PosX < 200)
                    PosX += timeDelta * 0.4f;
                if (PosY > -300)
                    PosY -= timeDelta * 0.4f;
                if (PosX >= 200 && PosY <= -300)
                    positioned = true;
            }

            // Effect the hero if contacting jets.
            for (int i = 0; i < 2; i++)
                if (Ship.EngineFlames.Particles[i].AutoAdding)
                {
                    Character obstruction = objectLayer.Terrain.
                        IsCollidingWithHero(jetMask[i].MainRect);
                    if (obstruction != null)
                        obstruction.TakeDamage(character, 5, false);
                } 

            counter += timeDelta;
            jetCounter += timeDelta;

            // Before limit, jetCounter flips every flame every 200 units. From SetStage4's state,
            // flames 1 and 3 burn first, then 0 and 2, and so on. After limit, all flames stay
            // dark until counter passes limit + 200, when the sweep starts.
            if (!sweeping)
            {
                if (counter > limit)
                {
                    for (int i = 0; i < 4; i++)
                        Ship.EngineFlames.Particles[i].AutoAdding = false;

                    if (counter > limit + 200)
                    {
                        sweeping = true;
                        movingDown = false;
                        for (int i = 0; i < 4; i++)
                            Ship.EngineFlames.Particles[i].AutoAdding = true;
                    }
                }
                else
                {
                    if (jetCounter > 200)
                    {
                        for (int i = 0; i < 4; i++)
                            Ship.EngineFlames.Particles[i].AutoAdding = !Ship.EngineFlames.Particles[i].AutoAdding;
                        jetCounter = 0;
                    }
                }
            }

            // The sweep only moves once the ship is in position. It rises at 0.2 per time unit to
            // -360, clamps there and turns down. Passing -300 on the way down ends the sweep,
            // turns flames 0 and 2 off, resets counter and draws a new limit.
            if (sweeping && positioned)
            {
                float speed = timeDelta * 0.2f;
                if (movingDown)
                    PosY += speed;
                else
                    PosY -= speed;
                if (PosY < -360)
                {
                    PosY = -360;
                    movingDown = true;
                }
                if (movingDown && PosY > -300)
                {
                    sweeping = false;
                    Ship.EngineFlames.Particles[0].AutoAdding = false;
                    Ship.EngineFlames.Particles[2].AutoAdding = false;
                    counter = 0;
                    FindSweepLimit();
                }
            }
        }

        /// <summary>
        /// Launches nothing while any rocket is still active. Otherwise each rocket whose launcher
        /// survives flies at the closest hero from the ship position plus (450 + 24i, 220 - 16i),
        /// so rocket 2 starts at (498, 188). If no hero is found, launching stops.
        /// </summary>
        protected void LaunchRockets()
        {
            for (int i = 0; i < 3; i++)
            {
                if (rockets[i].IsActive)
                    return;
            }
            for (int i = 0; i < 3; i++)
            {
                if (!Ship.RocketMask[i].IsDestroyed)
                {
                    BipedalCharacter hero = ClosestHero();
                    if (hero == null)
                        return;
                    Vector3 origin = new Vector3(Pos, 0);
                    origin.X += (450 + (24 * i));
                    origin.Y += (220 - (i * 16));
                    Vector3 acceleration = new Vector3(0, 10, 0);
                    rockets[i].Launch(origin, acceleration, hero, 2);
                }
            }
        }
        #endregion
    }
}
