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
    public class RectMaskInfo
    {
        protected RectMaskInfo()
        {
        }
        public RectMaskInfo(Vector2 dimensions, Vector2 dev)
        {
        }
        public Vector2 dev;
        public Vector2 dimensions;
    }
}
