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
    public class CollisionInfo
    {
        protected CollisionInfo()
        {
        }
        public bool Bottom { get; set; }
        public bool Hill { get; set; }
        public bool Left { get; set; }
        public TerrainObject LeftObject { get; set; }
        public bool Right { get; set; }
        public TerrainObject RightObject { get; set; }
        public bool Top { get; set; }
    }
}
