/*
 * Sets a fiery blast look by filling the inherited particle settings with fixed values, rather
 * than reading them from an effect file.
 */
using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A grenade blast: while emitting, bursts of fire fly out in every direction and fall.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings.TextureName = "fire.png";
            settings.MaxParticles = 600;
            settings.Duration = TimeSpan.FromSeconds(1);
            settings.ParticlesPerFrame = 8;
            // Velocities span -120 to 120 on both axes, so particles leave in every direction,
            // upward included.
            settings.MinVelocity = new Vector2(-120, -120);
            settings.MaxVelocity = new Vector2(120, 120);
            // World Y grows downward, so positive Y gravity pulls the fire down.
            settings.Gravity = new Vector3(0, 60, 0);
            settings.MinColor = new Color(255, 128, 64);
            settings.MaxColor = new Color(255, 224, 128);
            settings.MinStartSize = 8;
            settings.MaxStartSize = 16;
            // End sizes of 24-40 exceed start sizes of 8-16.
            settings.MinEndSize = 24;
            settings.MaxEndSize = 40;
        }
    }
}
