/*
 * Scripts a hangar chase scene as a four-step state machine that Update advances once per frame.
 * Waiting lasts until a hero passes x 544. Entry then plays timed screen shakes, knocks the first
 * two destructable tiles loose and reveals a hidden Bateman. AdjustCamera walks the first hero
 * left and pans the camera back until Bateman is ready, and Chase scrolls the camera after
 * Bateman, knocks loose any tile his feet touch and seals the far end near x 2318. Whatever the
 * state, the two beam particle systems sweep back and forth with a pulsing sound, and tiles named
 * Cycle bob. Each Set method resets counter, which then times the next state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

using Wimbledon;
using Microsoft.Xna.Framework.GamerServices;

namespace Invasion
{
    public class HangarChaseEvent : Event
    {
        public enum ChaseState
        {
            Waiting,
            Entry,
            AdjustCamera,
            Chase,
        }

        private Bateman bateman;
        private RectangleTerrain endRect;

        private ChaseState state;
        private bool movingRight = true;

        private CustomParticleSystem p1;
        private CustomParticleSystem p2;

        private Map map;
        private float counter;

        private List<Tile> cycles;
        /// <summary>
        /// One rectangle per destructable tile, taken from the tile's start position and size; the
        /// rectangles are not moved when the tiles fly.
        /// </summary>
        private List<RectangleF> rects;

        private TileLayer destructables;
        private Vector2[] destructableSpeeds;
        /// <summary>
        /// Per-cycle phase offsets, so the bobbing cycles are out of step with each other.
        /// </summary>
        private float[] rDev;

        /// <summary>
        /// These one-shot flags make each shake, the hero walk-back and the end lock happen only
        /// once.
        /// </summary>
        private bool shook;
        private bool shookSecond;
        private bool adjustedHero;
        private bool cameraLocked;

        private float soundCounter;

        public HangarChaseEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            this.map = sourceMap;
            p1 = map.FindLayer("InvaderBeam1") as CustomParticleSystem;
            p2 = map.FindLayer("InvaderBeamFire1") as CustomParticleSystem;

            cycles = new List<Tile>();
            destructables = map.FindLayer("Destructable") as TileLayer;
            // destructables.Tiles, destructableSpeeds and rects all use the same index for a tile.
            destructableSpeeds = new Vector2[destructables.Tiles.Count];

            rects = new List<RectangleF>();

            for (int q = 0; q < destructables.Tiles.Count; q++)
            {
                if (destructables.Tiles[q].Name.StartsWith("Cycle"))
                {
                    cycles.Add(destructables.Tiles[q]);
                }

                destructables.Tiles[q].Origin = new Vector3(destructables.Tiles[q].Width / 2, destructables.Tiles[q].Height / 2, 0);
                destructableSpeeds[q] = new Vector2(Gus.NextInt(45, 60), Gus.NextInt(-20, -12));
                rects.Add(new RectangleF(destructables.Tiles[q].Pos.X, destructables.Tiles[q].Pos.Y, destructables.Tiles[q].Width, destructables.Tiles[q].Height));
            }

            rDev = new float[cycles.Count];
            for (int q = 0; q < rDev.Length; q++)
            {
                // With q = 1 the offset is about 224.4, which the 0.001 factor in HandleParticles
                // turns into about 0.22 radians of phase.
                rDev[q] = q * (float)Math.PI / 2 * 142.85713f;
            }

            // Bateman is added hidden and inactive; HandleEntry shows him once counter passes 100.
            bateman = new Bateman(owner, 100, 1);
            bateman.Pos = new Vector2(0, 58);
            bateman.ResetAI();
            bateman.IsActive = false;
            bateman.Visible = false;
            bateman.IsChaser = true;
            owner.AddCharacter(bateman);

                        
            state = ChaseState.Waiting;

            // This end rectangle is only placed and added to the terrain when the chase reaches
            // the camera lock point.
            endRect = new RectangleTerrain(1, new Vector2(32, 256));

        }

        protected void HandleSound()
        {
            // Projects the parallax-scrolled beam into world x so it can be tested against the
            // camera's visible span.
            float pos = p1.PosX + (camera.PosX - (camera.PersWidth / 2)) * p1.Parallax.X;
            if (pos > camera.TopLeftPos.X && pos < camera.BottomRightPos.X)
            {
                soundCounter += timeDelta;
                // The sound repeats only while the beam is on screen, once every
                // CityEntranceWarEvent.SoundLimit of accumulated time.
                if (soundCounter > CityEntranceWarEvent.SoundLimit)
                {
                    SoundEngine.PlaySound("laserpulse");
                    soundCounter = 0;
                }
            }
           
        }

        protected void HandleParticles()
        {
            float speed = timeDelta * 6;
            if (!movingRight)
            {
                speed *= -1;
            }

            p1.PosX += speed;
            p2.PosX += speed;

            if (movingRight)
            {
                // The beams reverse once they would pass x 1124 (100 + 64*16) moving right, or x
                // -128 moving left.
                if ((p1.PosX + speed) > (100 + 64*16))
                {
                    movingRight = false;
                }            
            }

            if (!movingRight)
            {
                if ((p1.PosX + speed) < (-8.0f * 16))
                {
                    movingRight = true;
                }
            }

            for (int q = 0; q < rDev.Length; q++)
            {
                // Only tiles named Cycle bob, each by a sine of the tick count shifted by its rDev
                // phase, at most 1.2 per unit of time.
                cycles[q].PosY += (float)Math.Sin((TimeHelper.GetRandTicks + rDev[q]) * 0.001f) * 1.2f * timeDelta;
            }
        }

        public override void Update()
        {
            HandleSound();
            // The sound runs before the state step and the particles after it, so both keep going
            // in every state.
            switch (state)
            {
                case ChaseState.Waiting:
                    HandleWaiting();
                    break;
                case ChaseState.Entry:
                    HandleEntry();
                    break;
                case ChaseState.AdjustCamera:
                    HandleAdjustCamera();
                    break;
                case ChaseState.Chase:
                    HandleChase();                    
                    break;
            }

            HandleParticles();
        }

        protected void SetEntry()
        {
            state = ChaseState.Entry;
            // Camera locking is released here, while hero controls are locked for the scripted
            // part.
            camera.LockedControls = false;
            owner.LockHeroControls();
            counter = 0;
        }


        protected void SetAdjustCamera()
        {
            state = ChaseState.AdjustCamera;
            // The first hero is walked left by fed input until HandleAdjustCamera sees them pass
            // below x 320.
            owner.Heroes[0].Controls.Keys("Left").FeedInput();
            counter = 0;
        }

        protected void SetChase()
        {
            state = ChaseState.Chase;
            counter = 0;
            owner.UnlockHeroControls();
            owner.DisableCinematics();
        }


        protected void HandleWaiting()
        {
            foreach (Hero hero in owner.Heroes)
            {
                // The state check stops SetEntry from running again for a later hero in the same
                // loop.
                if (state == ChaseState.Waiting)
                {
                    if (hero.Character.PosX > 544)
                    {
                        SetEntry();
                    }
                }
            }
        }

        protected void HandleEntry()
        {
            counter += timeDelta;
            float gravity = timeDelta * 1.1f;
            
            // Timeline in counter units: shakes at 20 and 40, tile 0 flies from 60, tile 1 flies
            // and Bateman appears from 100, and the camera step begins after 120.
            if (counter > 20)
            {
                if (!shook)
                {
                    owner.ShakeScreen(true);
                    SoundEngine.PlaySound("batemanstep");
                    shook = true;
                }
            }

            if (counter > 40)
            {
                if (!shookSecond)
                {
                    owner.ShakeScreen(false);
                    SoundEngine.PlaySound("batemanstep");                    
                    shookSecond = true;
                }
            }

            if (counter > 60)
            {
                destructableSpeeds[0].Y += gravity;
                destructables.Tiles[0].Pos += destructableSpeeds[0] * timeDelta;

                // Roll is still 0 only on the first flying frame, so the hit sound plays once per
                // tile; Roll then jumps by half the X speed, 22.5 to 30.
                if (destructables.Tiles[0].Roll == 0)
                {
                    SoundEngine.PlaySound("bikehit");
                }

                destructables.Tiles[0].Roll += destructableSpeeds[0].X * 0.5f;

            }

            if (counter > 100)
            {
                destructableSpeeds[1].Y += gravity;
                destructables.Tiles[1].Pos += destructableSpeeds[1] * timeDelta;
                if (destructables.Tiles[1].Roll == 0)
                {
                    SoundEngine.PlaySound("bikehit");
                }
                destructables.Tiles[1].Roll += destructableSpeeds[1].X * 0.5f;
                
                // Bateman is shown and activated only once, on the first frame past 100.
                if (!bateman.Visible)
                {
                    bateman.Visible = true;
                    bateman.IsActive = true;
                }
            }

            if (counter > 120)
            {
                SetAdjustCamera();
            }
        }

        protected void HandleAdjustCamera()
        {
            // Keeps tiles 0 and 1 moving, since their Roll is non-zero after Entry.
            UpdateObjects();
            if (owner.Heroes[0].Character.PosX < 320 && !adjustedHero)
            {
                adjustedHero = true;
                owner.Heroes[0].Controls.Keys("Left").UnfeedInput();
            }

            float speed = timeDelta * 5;
            if (camera.PosX < 180 && adjustedHero)
            {
                // counter is 0 only on the first frame after the camera settles, because
                // SetAdjustCamera reset it and only this branch advances it.
                if (counter == 0)
                {
                    bateman.ReadyToEnter = true;
                }
                counter += timeDelta;
                // A trial game leaves for the buy-game screen here instead of starting the chase.
                if (Guide.IsTrialMode)
                {
                    GameScreen.ChangeStage("gotobuygamescreen");
                }
                else
                {
                    if (bateman.ReadyToChase)
                    {
                        SetChase();                        
                    }
                }
            }
            else
            {
                // The camera moves left by 5 per unit of time until it is below x 180 and the hero
                // has been walked back.
                camera.PosX -= speed;
            }
        }

        protected void HandleChase()
        {
            counter += timeDelta;


            for (int q = 0; q < rects.Count; q++)
            {
                // Only resting tiles are tested; setting Roll to 1 hands the tile to
                // UpdateObjects, which flings it from then on.
                if (destructables.Tiles[q].Roll == 0)
                {
                    if ((bateman.AI as Bateman.BatemanAI).CheckChaseFootCollision(rects[q]))
                    {
                        destructables.Tiles[q].Roll = 1;
                        // Only tiles wider than 42 play the hit sound.
                        if (destructables.Tiles[q].Width > 42)
                        {
                            SoundEngine.PlaySound("bikehit");
                        }
                        
                        
                    }
                }

            }

            if (!cameraLocked)
            {
                // The camera trails Bateman by 230, moving 12 per unit of time; past camera x 2000
                // the gap becomes 300 and the speed 24.
                float speed = timeDelta * 12;
                int dist = 230;
                if (camera.PosX > 2000)
                {
                    dist = 300;
                    speed *= 2;
                }

                if (bateman.PosX > (camera.PosX - dist))
                {
                    camera.PosX += speed;
                }

                foreach (Hero hero in owner.Heroes)
                {
                    // Heroes cannot fall behind the scrolling view; they are pushed onto its left
                    // edge.
                    if (hero.Character.PosX < camera.TopLeftPos.X)
                    {
                        hero.Character.PosX = camera.TopLeftPos.X;
                    }
                    
                }

                // On reaching x 2318, the end wall goes in at x 2048, the camera locks, and the
                // map's minimum x is raised to its maximum x, closing the scroll range.
                if (camera.PosX >= 2318)
                {
                    endRect.Pos = new Vector2(2048, -8);
                    owner.Terrain.AddCollisionObject(endRect);
                    cameraLocked = true;
                    camera.LockedControls = true;
                    map.MinPoint = new Vector2(map.MaxPoint.X, map.MinPoint.Y);
                }
            }


            UpdateObjects();
        }

        protected void UpdateObjects()
        {
            // This gravity is much weaker than Entry's 1.1, so tiles knocked loose during the
            // chase arc slowly, moving at 0.8 of their speed.
            float gravity = timeDelta * 0.03f;
            for (int q = 0; q < destructables.Tiles.Count; q++)
            {
                if (destructables.Tiles[q].Roll != 0)
                {
                    destructableSpeeds[q].Y += gravity;
                    destructables.Tiles[q].Pos += destructableSpeeds[q] * timeDelta * 0.8f;
                    destructables.Tiles[q].Roll += destructableSpeeds[q].X * 2 * timeDelta;
                }
            }

        }

        
    }
}
