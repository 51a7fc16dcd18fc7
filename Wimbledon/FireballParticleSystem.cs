using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Fireballs of an explosion: big bright particles that swell where they are added.
    /// </summary>
    public class FireballParticleSystem : ParticleSystem
    {
        /// <summary>
        /// An empty textureName keeps the default fire texture.
        /// </summary>
        public FireballParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name, string textureName)
            : base(sceneManager, pos, camera, depth, name)
        {
            settings.TextureName = textureName == "" ? "fire.png" : textureName;
            settings.MaxParticles = 1200;
            settings.Duration = TimeSpan.FromSeconds(1);
            settings.MinVelocity = new Vector2(-20, -20);
            settings.MaxVelocity = new Vector2(20, 20);
            settings.MinColor = new Color(255, 160, 96);
            settings.MaxColor = new Color(255, 255, 160);
            settings.MinStartSize = 16;
            settings.MaxStartSize = 24;
            settings.MinEndSize = 32;
            settings.MaxEndSize = 48;
        }
    }
}
