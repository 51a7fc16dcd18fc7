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
    public class ParticleSettings
    {
        protected ParticleSettings()
        {
        }
        public TimeSpan Duration { get; set; }
        public Vector3 Gravity { get; set; }
        public Color MaxColor { get; set; }
        public float MaxEndSize { get; set; }
        public Color MinColor { get; set; }
        public float MinEndSize { get; set; }
        public int ParticlesPerFrame { get; set; }
        public string TextureName { get; set; }
    }
}
