/*
 * Moves the hangar entrance's beam layers back and forth and bobs the "Cycle" wall tiles. The beam
 * and sound logic is the same as in the city entrance event, with the same -128 to 1124 turn
 * points. There is no state machine or hero control here. The constructor collects the cycle tiles
 * and their phase offsets once. Update then plays the pulse sound, moves both beams and applies a
 * time-based sine drift to each cycle tile.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Invasion
{
    public class HangarEntryEvent : Event
    {
        protected bool movingRight = true;
        protected CustomParticleSystem p1;
        protected CustomParticleSystem p2;
        protected Map map;
        protected float soundCounter;

        protected List<Tile> cycles;
        /// <summary>
        /// Phase offset per cycle tile, with the same index as cycles, so neighbouring tiles bob
        /// out of step.
        /// </summary>
        protected float[] rDev;

        public HangarEntryEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            map = sourceMap;
            p1 = (CustomParticleSystem)map.FindLayer("InvaderBeam1");
            p2 = (CustomParticleSystem)map.FindLayer("InvaderBeamFire1");

            cycles = new List<Tile>();

            TileLayer wall = (TileLayer)map.FindLayer("Wall");
            for (int i = 0; i < wall.Tiles.Count; i++)
            {
                // Any Wall tile whose name begins with "Cycle" bobs, however many there are.
                if (wall.Tiles[i].Name.StartsWith("Cycle"))
                {
                    cycles.Add(wall.Tiles[i]);
                }
            }

            rDev = new float[cycles.Count];

            for (int i = 0; i < rDev.Length; i++)
            {
                // Tile 0 gets 0. Tile 1 gets about 224.4, which becomes about 0.224 radians after
                // the 0.001 scale in Update.
                rDev[i] = (i * (float)Math.PI / 2) * 142.857143f;
            }
        }

        protected void HandleSound()
        {
            // Converts the beam's layer position into camera space using its parallax, so the
            // visibility test matches what is on screen.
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

            // Tests the position after one more step, so the beam reverses just before crossing a
            // limit.
            if (movingRight && p1.PosX + speed > 1124)
            {
                movingRight = false;
            }
            if (!movingRight && p1.PosX + speed < -128)
            {
                movingRight = true;
            }

            for (int i = 0; i < rDev.Length; i++)
            {
                // Scaling by timeDelta keeps the drift rate tied to frame time, and the shared
                // tick source keeps all tiles on one clock.
                cycles[i].PosY += (float)Math.Sin((TimeHelper.GetRandTicks + rDev[i]) * 0.001f) * timeDelta * 1.2f;
            }
        }
    }
}
