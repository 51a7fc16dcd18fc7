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
    public class MediaManager
    {
        protected MediaManager()
        {
        }
        public static Texture2D WhiteTexture { get; set; }
        public virtual ParticleGroup CreateParticleGroupInstance(string xmlFile, ObjectLayer objectLayer)
        {
            return default;
        }
        public virtual Texture2D CreateTexture2DFromFile(string textureName)
        {
            return default;
        }
        public virtual Color[] GetTextureData(Texture2D texture)
        {
            return default;
        }
    }
}
