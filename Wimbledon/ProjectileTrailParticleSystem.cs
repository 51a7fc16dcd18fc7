/*
 * Configures a ParticleSystem as a rocket's smoke trail: alpha-blended grey puffs, each living 1.5
 * s and starting with a random velocity of up to 10 pixels per second on each axis.
 */
using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The smoke trail of a rocket: grey puffs that spread and drift upward.
    /// </summary>
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings.TextureName = "smoke.png";
            settings.MaxParticles = 1000;
            settings.Duration = TimeSpan.FromSeconds(1.5);
            settings.MinVelocity = new Vector2(-10, -10);
            settings.MaxVelocity = new Vector2(10, 10);
            // Y grows downward, so this negative Y gravity makes the puffs rise.
            settings.Gravity = new Vector3(0, -10, 0);
            settings.MinColor = new Color(96, 96, 96, 128);
            settings.MaxColor = new Color(160, 160, 160, 192);
            settings.MinStartSize = 4;
            settings.MaxStartSize = 8;
            // Puffs grow from 4–8 to 16–24 pixels wide as they fade.
            settings.MinEndSize = 16;
            settings.MaxEndSize = 24;
            settings.Additive = false;
        }
    }
}
