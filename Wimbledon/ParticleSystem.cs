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
    public class ParticleSystem : Layer
    {
        protected ParticleSystem()
        {
        }
        public bool AutoAdding { get; set; }
        public ParticleSettings Settings { get; set; }
        public virtual void AddParticle(Vector3 position, Vector3 velocity)
        {
        }
        public virtual void Reinitialize()
        {
        }
    }
}
