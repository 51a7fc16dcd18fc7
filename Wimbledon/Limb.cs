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
    public class Limb : Tile
    {
        protected Limb()
        {
        }
        public Limb ParentLimb { get; set; }
        public Vector2 TransformedPos { get; set; }
        public Matrix World { get; set; }
    }
}
