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
    public class Frame
    {
        protected Frame()
        {
        }
        public Frame(Frame source)
        {
        }
        public Frame(Texture2D texture, Vector2 pos, Vector2 size, Vector2 deviation, int animLength, bool mirror, bool flag)
        {
        }
        public int AnimLength { get; set; }
        public Vector2 Deviation { get; set; }
        public int Height { get; set; }
        public bool IsChanged { get; set; }
        public Texture2D Texture { get; set; }
        public Vector2 TextureCoordinate { get; set; }
        public int Width { get; set; }
    }
}
