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
    public class ParticleGroup
    {
        protected ParticleGroup()
        {
        }
        public ParticleGroup(ObjectLayer objectLayer)
        {
        }
        public bool AllAutoAdding { get; set; }
        public Vector2 AllPos { get; set; }
        public bool AllVisible { get; set; }
        public int LowestDepth { get; set; }
        public List<CustomParticleSystem> Particles { get; set; }
        public virtual void AddToScene()
        {
        }
        public virtual void Dispose()
        {
        }
        public virtual void GravityXMultiplyAbsolute(float multiplier)
        {
        }
        public virtual void Import(XElement node)
        {
        }
        public virtual void RemoveFromScene()
        {
        }
        public virtual void SetGravity(Vector3 gravity)
        {
        }
    }
}
