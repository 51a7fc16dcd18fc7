using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A layer of 2D particles. Each particle has a position, velocity, colour, size and age; it
    /// falls with the settings' gravity and fades out as it ages, and is dropped when its
    /// Duration is up. While AutoAdding is on, ParticlesPerFrame particles are emitted at the
    /// layer's Pos on every update; switched off, emission stops and the live particles finish.
    /// </summary>
    public class ParticleSystem : Layer
    {
        /// <summary>
        /// One live particle.
        /// </summary>
        protected struct Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public Color Color;
            public float StartSize;
            public float EndSize;
            public float Age;
        }

        protected static Random random = new Random();
        protected ParticleSettings settings;
        protected List<Particle> particles;
        /// <summary>
        /// Degrees that the velocity of each new particle is turned by.
        /// </summary>
        protected float rotation;

        /// <summary>
        /// Emits ParticlesPerFrame particles at Pos on every update while true.
        /// </summary>
        public bool AutoAdding { get; set; }

        public ParticleSettings Settings { get { return settings; } }

        public ParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings = new ParticleSettings();
            particles = new List<Particle>();
            AutoAdding = true;
        }

        /// <summary>
        /// Adds one particle at position, moving with velocity plus the settings' random
        /// velocity. Ignored when MaxParticles are alive.
        /// </summary>
        public virtual void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count >= settings.MaxParticles)
            {
                return;
            }
            Particle particle;
            particle.Position = new Vector2(position.X, position.Y);
            Vector2 spread = new Vector2(
                MathHelper.Lerp(settings.MinVelocity.X, settings.MaxVelocity.X, (float)random.NextDouble()),
                MathHelper.Lerp(settings.MinVelocity.Y, settings.MaxVelocity.Y, (float)random.NextDouble()));
            particle.Velocity = Vector2.Transform(new Vector2(velocity.X, velocity.Y) + spread,
                Matrix.CreateRotationZ(MathHelper.ToRadians(rotation)));
            particle.Color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
            particle.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, (float)random.NextDouble());
            particle.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, (float)random.NextDouble());
            particle.Age = 0;
            particles.Add(particle);
        }

        /// <summary>
        /// Clears every particle, so the system starts afresh with its current settings.
        /// </summary>
        public virtual void Reinitialize()
        {
            particles.Clear();
        }

        /// <summary>
        /// Ages and moves the particles by TimeDelta (frames of 1/60 s), drops the expired ones,
        /// then emits at Pos while AutoAdding.
        /// </summary>
        public override void Update()
        {
            base.Update();
            float seconds = TimeDelta / 60f;
            float life = (float)settings.Duration.TotalSeconds;
            Vector2 gravity = new Vector2(settings.Gravity.X, settings.Gravity.Y);
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle particle = particles[i];
                particle.Age += seconds;
                if (particle.Age >= life)
                {
                    // The last particle is already updated, so it fills the gap.
                    particles[i] = particles[particles.Count - 1];
                    particles.RemoveAt(particles.Count - 1);
                    continue;
                }
                particle.Velocity += gravity * seconds;
                particle.Position += particle.Velocity * seconds;
                particles[i] = particle;
            }
            if (AutoAdding)
            {
                Vector3 emitter = new Vector3(Pos, 0);
                for (int i = 0; i < settings.ParticlesPerFrame; i++)
                {
                    AddParticle(emitter, Vector3.Zero);
                }
            }
        }

        /// <summary>
        /// Draws the live particles through the layer's view, each centred on its position, sized
        /// between its start and end size and faded by its age.
        /// </summary>
        public override void Draw()
        {
            if (particles.Count == 0)
            {
                return;
            }
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            Texture2D texture = sceneManager.Media.CreateTexture2DFromFile(settings.TextureName);
            spriteBatch.Begin(SpriteSortMode.Deferred, settings.Additive ? BlendState.Additive : BlendState.NonPremultiplied,
                null, null, null, null, View);
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;
            float life = (float)settings.Duration.TotalSeconds;
            foreach (Particle particle in particles)
            {
                float age = particle.Age / life;
                float size = MathHelper.Lerp(particle.StartSize, particle.EndSize, age);
                spriteBatch.Draw(texture, particle.Position, null, particle.Color * (1 - age), 0, origin,
                    size / texture.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        public override void Dispose()
        {
            particles.Clear();
            base.Dispose();
        }
    }
}
