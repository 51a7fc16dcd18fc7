/*
 * Sets up a particle system for a rocket's burning trail by changing some of the base
 * ParticleSystem's settings in the constructor. Settings not assigned here keep the base's values.
 */
using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The burning body of a rocket: short-lived bright particles that shrink behind it.
    /// </summary>
    public class FireTrailParticleSystem : ParticleSystem
    {
        public FireTrailParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings.TextureName = "fire.png";
            settings.MaxParticles = 600;
            settings.Duration = TimeSpan.FromSeconds(0.25);
            settings.MinVelocity = new Vector2(-5, -5);
            settings.MaxVelocity = new Vector2(5, 5);
            settings.MinColor = new Color(255, 192, 64);
            settings.MaxColor = new Color(255, 255, 192);
            settings.MinStartSize = 6;
            settings.MaxStartSize = 8;
            // End sizes of 2 to 4 are all smaller than start sizes of 6 to 8, so every particle
            // shrinks.
            settings.MinEndSize = 2;
            settings.MaxEndSize = 4;
        }
    }
}
