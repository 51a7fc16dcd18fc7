/*
 * Drives two invader beam particle layers back and forth across the map and plays a laser pulse
 * sound while the first beam is on screen. Update calls HandleSound first and then moves both
 * layers, so the sound check sees the previous frame's position.
 */
using Wimbledon;

namespace Invasion
{
    public class CityEntranceWarEvent : Event
    {
        /// <summary>
        /// Seconds of on-screen time between laser pulse sounds, shared by the other beam events.
        /// </summary>
        public const float SoundLimit = 1.2f;

        protected bool movingRight = true;
        protected CustomParticleSystem p1;
        protected CustomParticleSystem p2;
        protected Map map;
        protected float soundCounter;

        public CityEntranceWarEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            map = sourceMap;
            p1 = (CustomParticleSystem)map.FindLayer("InvaderBeam1");
            p2 = (CustomParticleSystem)map.FindLayer("InvaderBeamFire1");
        }

        protected void HandleSound()
        {
            // Shifts the layer's X by the camera's left edge scaled by the parallax factor, which
            // puts it in the same space as the camera bounds.
            float x = p1.PosX + (camera.PosX - camera.PersWidth / 2) * p1.Parallax.X;
            if (x > camera.TopLeftPos.X && x < camera.BottomRightPos.X)
            {
                // The timer only advances while the beam is visible, so an off-screen beam stays
                // silent.
                soundCounter += timeDelta;

                if (soundCounter > SoundLimit)
                {
                    SoundEngine.PlaySound("laserpulse");
                    soundCounter = 0;
                }
            }
        }

        public override void Update()
        {
            HandleSound();

            // Both layers move by the same amount, which keeps the fire effect aligned with the
            // beam.
            float speed = timeDelta * 6;
            if (!movingRight)
            {
                speed *= -1;
            }

            p1.PosX += speed;
            p2.PosX += speed;

            // Tests the position one step ahead, so the direction flips just before the beam
            // passes 1124 or -128.
            if (movingRight && p1.PosX + speed > 1124)
            {
                movingRight = false;
            }
            if (!movingRight && p1.PosX + speed < -128)
            {
                movingRight = true;
            }
        }
    }
}
