/*
 * Runs an attack made of two horizontal lightning beams that close in on each other. Start places
 * one beam at Y -12 and the other at Y 240, both at X 800, and turns on their particle emission.
 * Update runs each frame: it first waits out a delay, then moves the beams toward each other,
 * refreshes their collision rectangles and damages a hero that touches one. A single distance
 * counter shared by both beams decides when the delay ends and when the attack stops, pauses the
 * AI's electric cue and turns emission off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Wimbledon;

namespace Invasion
{
    public class CollapsingLightning
    {
        /// <summary>
        /// One beam: a particle system that draws it, plus an 800 by 16 collision rectangle that
        /// the parent keeps in step with the emitter through Update.
        /// </summary>
        public class Lightning
        {
            private CustomParticleSystem particle;
            private RectangleF coll;

            private BipedalCharacter owner;
            public CustomParticleSystem Particle
            {
                get { return particle; }
            }

            public Vector2 Pos
            {
                get { return particle.Pos; }
                set { particle.Pos = value; }
            }

            public float PosX
            {
                get { return particle.PosX; }
                set { particle.PosX = value; }
            }

            public float PosY
            {
                get { return particle.PosY; }
                set { particle.PosY = value; }
            }

            public RectangleF Rect
            {
                get { return coll; }
            }

            public Lightning(BipedalCharacter ownerCharacter)
            {
                owner = ownerCharacter;
                particle = new CustomParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "CollapsingLightning");
                particle.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + "Effects\\collapsinglightning.xml"));

                owner.SceneManager.AddLayer(particle);
                particle.Pos = Vector2.Zero;
                // Emission stays off until the parent's Start turns it on, so a new beam shows
                // nothing.
                particle.AutoAdding = false;

                coll = new RectangleF(0.0f, 0.0f, 800.0f, 16.0f);
            }

            public void Update()
            {
                // The rectangle lies wholly to the left of the emitter and is centered on it
                // vertically: with the emitter at (800, 240) it covers X 0 to 800 and Y 232 to
                // 248.
                coll.X = particle.PosX - coll.Width;
                coll.Y = particle.PosY - 8.0f;
            }
        }

        private Lightning[] lightning;
        public Lightning[] Lightnings
        {
            get
            {
                return lightning;
            }
        }

        private Rodan owner;

        public bool IsActive
        {
            get;
            private set;
        }

        public CollapsingLightning(Rodan ownerCharacter)
        {
            IsActive = false;
            owner = ownerCharacter;
            lightning = new Lightning[2];
            lightning[0] = new Lightning(owner);
            lightning[1] = new Lightning(owner);
        }

        /// <summary>
        /// Distance travelled since Start; both the delay and the end of the attack are measured
        /// against it.
        /// </summary>
        float distCounter;
        public void Start()
        {
            IsActive = true;
            lightning[0].PosX = lightning[1].PosX = 800.0f;
            lightning[0].PosY = -12.0f;
            lightning[1].PosY = 240.0f;
            distCounter = 0.0f;
            lightning[0].Particle.AutoAdding = lightning[1].Particle.AutoAdding = true;
            IsActive = true;
        }

        public void Update()
        {
            if (!IsActive)
                return;

            // The same value is the per-frame movement and the counter increment, so the counter
            // tracks how far each beam could have moved.
            float speed = owner.ObjectLayer.TimeDelta * 0.75f;
            distCounter += speed;

            // Nothing moves until the counter reaches 96. The beams then travel about 80 units
            // before the counter passes 176, so the top beam ends near Y 68 and the bottom one
            // near Y 160, plus at most one extra step.
            if (distCounter < 96.0f)
                return;

            lightning[0].PosY += speed;
            lightning[1].PosY -= speed;
            // Rectangles are refreshed only after the move, so the collision test below reads
            // current positions.
            lightning[0].Update();
            lightning[1].Update();
            CheckCollision();

            if (distCounter > 176.0f)
            {
                IsActive = false;
                (owner.AI as RodanAI).ElectricCue.Pause();
                lightning[0].Particle.AutoAdding = lightning[1].Particle.AutoAdding = false;
            }
        }

        protected void CheckCollision()
        {
            // The top beam is tested first and a hit returns early, so a hero takes at most one
            // 6-point hit per frame even when both beams overlap. The damage repeats on every
            // frame of contact.
            Character hurt = owner.Terrain.IsCollidingWithHero(lightning[0].Rect);
            if (hurt != null)
            {
                hurt.TakeDamage(null, 6.0f, false);
                return;
            }
            hurt = owner.Terrain.IsCollidingWithHero(lightning[1].Rect);
            if (hurt != null)
            {
                hurt.TakeDamage(null, 6.0f, false);
            }
        }
    }
}
