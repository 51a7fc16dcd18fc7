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
    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
        }
        public Vector2 BottomRight { get; set; }
        public Vector2 Centre { get; set; }
        public float Height { get; set; }
        public Vector2 Pos { get; set; }
        public float Width { get; set; }
        public float X { get; set; }
        public float X2 { get; set; }
        public float Y { get; set; }
        public float Y2 { get; set; }
        public static bool IsCollision(RectangleF a, RectangleF b)
        {
            return default;
        }
    }
}
