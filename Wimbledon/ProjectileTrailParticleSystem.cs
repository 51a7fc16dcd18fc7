using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        protected ProjectileTrailParticleSystem()
        {
        }
        public ProjectileTrailParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
        {
        }
    }
}
