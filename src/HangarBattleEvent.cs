/*
 * Runs the hangar boss sequence as a state machine that moves from Positioning to BatemanEntry to
 * Battle to Exit. The constructor locks the hero's controls and feeds a held Right key, so the
 * hero walks in on its own. It also turns off the barrier collision and adds an inactive snake at
 * X 540. Each Update moves the beam layers as the city events do and bobs the "Cycle" wall tiles.
 * It then runs the current state, which opens the battle after conversation 23 and ends in
 * conversation 24 once the hero stands at the exit spot.
 */
using System;
using Wimbledon;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class HangarBattleEvent : Event
    {
        public enum BattleState
        {
            Positioning,
            BatemanEntry,
            Battle,
            Exit
        }

        /// <summary>
        /// Travel direction for the beam layers, flipped at the X limits in Update.
        /// </summary>
        protected bool movingRight = true;
        protected CustomParticleSystem p1;
        protected CustomParticleSystem p2;
        protected Map map;
        /// <summary>
        /// Set once the hero reaches the exit spot in Exit, and guards the start of conversation
        /// 24.
        /// </summary>
        protected bool characterInPlace;

        protected Tile barrierTile;
        protected TerrainObject barrierTerrain;
        /// <summary>
        /// Set when the knocked-away barrier tile passes X 984, which stops its flight.
        /// </summary>
        protected bool outofScreen;
        /// <summary>
        /// Set the first time the snake's animation passes 200, so the door knock runs once.
        /// </summary>
        protected bool whackedDoor;
        /// <summary>
        /// Vertical step per frame for the flying barrier tile. It starts at -3 and grows by 1.2
        /// times timeDelta each frame, so the tile first moves toward lower Y and then curves back.
        /// </summary>
        protected float hitSpeed = -3f;

        protected List<Tile> cycles;
        /// <summary>
        /// Per-tile phase offsets for the bobbing motion of the cycles, with the same index as
        /// cycles.
        /// </summary>
        protected float[] rDev;

        protected BatemanSnake snake;
        protected float soundCounter;

        protected BattleState state;

        public HangarBattleEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            map = sourceMap;
            p1 = (CustomParticleSystem)map.FindLayer("InvaderBeam1");
            p2 = (CustomParticleSystem)map.FindLayer("InvaderBeamFire1");
            barrierTile = (Tile)map.FindObject("BarrierTile");
            barrierTerrain = (TerrainObject)map.FindObject("Barrier");
            // The barrier starts without collision so the hero can walk through. Positioning turns
            // it on once the hero is past X 500.
            barrierTerrain.IsActive = false;

            cycles = new List<Tile>();

            TileLayer wall = (TileLayer)map.FindLayer("Wall");
            for (int i = 0; i < wall.Tiles.Count; i++)
            {
                // Collects every tile on the Wall layer whose name begins with "Cycle" for the
                // bobbing animation.
                if (wall.Tiles[i].Name.StartsWith("Cycle"))
                {
                    cycles.Add(wall.Tiles[i]);
                }
            }

            rDev = new float[cycles.Count];

            for (int i = 0; i < rDev.Length; i++)
            {
                // Spreads the tiles out in phase. For tile 1 this gives about 224.4, which becomes
                // about 0.224 radians after the 0.001 scale in Update.
                rDev[i] = (i * (float)Math.PI / 2) * 142.857143f;
            }

            objectLayer.LockHeroControls();
            // Holds Right down for the hero. Positioning releases it at X 640.
            objectLayer.Heroes[0].Controls.Keys("Right").FeedInput();
            state = BattleState.Positioning;

            snake = new BatemanSnake(objectLayer, 190, 1);
            objectLayer.AddCharacter(snake);
            // The snake is added now but only becomes active when the BatemanEntry conversation
            // ends.
            snake.Pos = new Vector2(420 + 120, 0);
        }

        protected void HandleSound()
        {
            float x = p1.PosX + (camera.PosX - camera.PersWidth / 2) * p1.Parallax.X;
            if (x > camera.TopLeftPos.X && x < camera.BottomRightPos.X)
            {
                soundCounter += timeDelta;

                if (soundCounter > CityEntranceWarEvent.SoundLimit)
                {
                    SoundEngine.PlaySound("laserpulse");
                    soundCounter = 0;
                }
            }
        }

        public override void Update()
        {
            HandleSound();

            float speed = timeDelta * 6;
            if (!movingRight)
            {
                speed *= -1;
            }

            p1.PosX += speed;
            p2.PosX += speed;

            if (movingRight && p1.PosX + speed > 650)
            {
                movingRight = false;
            }
            // -128 + 128 is 0, so in this room the beam turns back at X 0 rather than -128.
            if (!movingRight && p1.PosX + speed < -128 + 128)
            {
                movingRight = true;
            }

            for (int i = 0; i < rDev.Length; i++)
            {
                // The sine of shifted ticks times timeDelta gives each cycle tile a small up and
                // down drift that is out of step with its neighbours.
                cycles[i].PosY += (float)Math.Sin((TimeHelper.GetRandTicks + rDev[i]) * 0.001f) * timeDelta * 1.2f;
            }

            switch (state)
            {
                default:
                    break;

                case BattleState.Positioning:
                    // Reuses speed, which no longer affects the beams since they have already
                    // moved this frame.
                    speed = timeDelta * 5.5f;
                    // Moves the barrier tile toward lower Y until it reaches 26, that is 2 * 13.
                    if (barrierTile.PosY > 2 * 13)
                    {
                        barrierTile.PosY -= speed;
                    }
                    if (!barrierTerrain.IsActive && owner.Heroes[0].Character.PosX > 500)
                    {
                        barrierTerrain.IsActive = true;
                    }
                    // At X 640 the hero gets control back and the fed Right key is released before
                    // conversation 23 starts. Without the release the hero would keep walking.
                    if (owner.Heroes[0].Character.PosX > 640)
                    {
                        owner.UnlockHeroControls();
                        owner.Heroes[0].Controls.Keys("Right").UnfeedInput();
                        Conversation.StartConversation(23, true);
                        state = BattleState.BatemanEntry;
                    }
                    break;

                case BattleState.BatemanEntry:
                    // The snake only wakes up after the player has closed conversation 23.
                    if (Conversation.Expired)
                    {
                        snake.Activate();
                        state = BattleState.Battle;
                    }
                    break;

                case BattleState.Battle:
                    // An animation time past 200 serves as the moment the snake hits the door. It
                    // clears the barrier collision, shakes the screen and starts the boss music.
                    if (!whackedDoor && snake.Actor.CurrentAnim.AnimTime > 200)
                    {
                        whackedDoor = true;
                        barrierTerrain.IsActive = false;

                        owner.ShakeScreen(false);
                        SoundEngine.SetBGM("inva_boss");
                        SoundEngine.PlayBGM();
                    }

                    if (whackedDoor && !outofScreen)
                    {
                        // Sends the tile right at 60 times timeDelta per frame while it spins, and
                        // applies the growing hitSpeed to give an arc.
                        barrierTile.PosX += timeDelta * 60;
                        barrierTile.PosY += hitSpeed;
                        barrierTile.Roll += 60 * timeDelta;
                        hitSpeed += timeDelta * 1.2f;

                        if (barrierTile.PosX > 984)
                        {
                            outofScreen = true;
                        }
                    }

                    // A PreparingForMeal of 1 from the snake ends the fight. Animated foreground
                    // tiles are frozen and every sloped surface is flattened before the state
                    // moves to Exit.
                    if (snake.PreparingForMeal == 1)
                    {
                        TileLayer foreground = (TileLayer)sceneManager.FindLayer("Foreground", true);

                        if (foreground != null)
                        {
                            foreach (Tile tile in foreground.Tiles)
                            {
                                // Only tiles with more than one frame animate, so single-frame
                                // tiles are skipped.
                                if (tile.CurrentAnimation.NumFrames > 1)
                                {
                                    tile.Animate = false;
                                }
                            }
                        }

                        foreach (TerrainObject terrain in owner.Terrain.CollisionObjects)
                        {
                            if (terrain.SurfaceDirection != Vector2.Zero)
                            {
                                terrain.SurfaceDirection = Vector2.Zero;
                            }
                        }
                        state = BattleState.Exit;
                    }
                    break;

                case BattleState.Exit:
                    if (!characterInPlace)
                    {
                        // Waits for the hero to come within 16 units of (526, 98) on both axes.
                        if (Math.Abs(owner.Heroes[0].Character.PosX - (442 + 84)) < 16 &&
                            Math.Abs(owner.Heroes[0].Character.PosY - 98) < 16)
                        {
                            characterInPlace = true;
                            ((BatemanSnakeAI)snake.AI).DisableEndLevelParticle();
                            SoundEngine.PlaySound("scrollmenu");
                            Conversation.StartConversation(24, true);
                        }
                    }
                    else if (Conversation.Expired && snake.PreparingForMeal != 2)
                    {
                        // After conversation 24 closes, a PreparingForMeal of 2 hands control back
                        // to the snake. The inequality check means it is written only once.
                        snake.PreparingForMeal = 2;
                    }
                    break;
            }

        }
    }
}
