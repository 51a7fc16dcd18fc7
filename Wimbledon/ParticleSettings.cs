using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// How the particles of a ParticleSystem look and move. Positions and sizes are in pixels,
    /// velocities in pixels per second and gravity in pixels per second squared (Y grows
    /// downward, so a negative Y gravity makes particles rise).
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Texture file drawn for every particle, loaded through the scene's MediaManager.
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// Most particles alive at once; particles added beyond it are dropped.
        /// </summary>
        public int MaxParticles { get; set; }

        /// <summary>
        /// How long each particle lives.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Particles emitted at the system's position on every update while AutoAdding is on.
        /// </summary>
        public int ParticlesPerFrame { get; set; }

        /// <summary>
        /// Each new particle gets a random velocity between these two, per axis, added to the
        /// velocity it was given.
        /// </summary>
        public Vector2 MinVelocity { get; set; }
        public Vector2 MaxVelocity { get; set; }

        /// <summary>
        /// Constant acceleration of every live particle (Z unused).
        /// </summary>
        public Vector3 Gravity { get; set; }

        /// <summary>
        /// Each particle is tinted a random colour between these two.
        /// </summary>
        public Color MinColor { get; set; }
        public Color MaxColor { get; set; }

        /// <summary>
        /// A particle's width in pixels grows (or shrinks) from a random start size to a random
        /// end size over its life.
        /// </summary>
        public float MinStartSize { get; set; }
        public float MaxStartSize { get; set; }
        public float MinEndSize { get; set; }
        public float MaxEndSize { get; set; }

        /// <summary>
        /// Additive blending (glowing fire) when true, alpha blending (smoke, dust) when false.
        /// </summary>
        public bool Additive { get; set; }

        public ParticleSettings()
        {
            TextureName = "fire.png";
            MaxParticles = 200;
            Duration = TimeSpan.FromSeconds(1);
            ParticlesPerFrame = 1;
            MinColor = MaxColor = Color.White;
            MinStartSize = MaxStartSize = MinEndSize = MaxEndSize = 8;
            Additive = true;
        }
    }
}
