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
    public class WhiteFade
    {
        protected WhiteFade()
        {
        }
        public WhiteFade(ObjectLayer objectLayer, Camera camera, int depth)
        {
        }
        public float Alpha { get; set; }
        public bool IsActive { get; set; }
        public virtual void Activate()
        {
        }
        public virtual void FillScreen(float amount)
        {
        }
    }
}
