using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class RespawnCounter2P : AnimatedText
    {
        protected RespawnCounter2P()
        {
        }
        public RespawnCounter2P(SpriteFont font, string text, Vector2 pos, BasicHero ownerHero)
        {
        }
        public Alignment Alignment { get; set; }
    }
}
