/*
 * Sets up a particle system for slow, long-lived flames by filling in the base ParticleSystem's
 * settings in the constructor. Emitting, updating and drawing the particles are all left to the
 * base class.
 */
using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Rising flames: slow, long-lived particles that swell and float upward (death fires).
    /// </summary>
    public class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings.TextureName = "fire.png";
            settings.MaxParticles = 2400;
            settings.Duration = TimeSpan.FromSeconds(2);
            settings.ParticlesPerFrame = 4;
            settings.MinVelocity = new Vector2(-15, -10);
            settings.MaxVelocity = new Vector2(15, 10);
            settings.Gravity = new Vector3(0, -30, 0);
            settings.MinColor = new Color(160, 160, 160, 160);
            settings.MaxColor = new Color(255, 255, 255, 255);
            settings.MinStartSize = 8;
            settings.MaxStartSize = 16;
            // End sizes of 24 to 48 are all larger than start sizes of 8 to 16, so every particle
            // swells over its two-second life.
            settings.MinEndSize = 24;
            settings.MaxEndSize = 48;
        }
    }
}
