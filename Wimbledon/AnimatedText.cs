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
    public class AnimatedText
    {
        protected AnimatedText()
        {
        }
        public AnimatedText(SpriteFont font, string text, Vector2 pos)
        {
        }
        public float BaseScale { get; set; }
        public Color BorderColour { get; set; }
        public int BorderThickness { get; set; }
        public float Scale { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
    }
}
