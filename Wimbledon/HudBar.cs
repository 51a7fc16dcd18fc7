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
    public class HudBar
    {
        protected HudBar()
        {
        }
        public HudBar(ObjectLayer oLayer, TileLayer tLayer, Color colour, Vector2 pos, float scale, int height, bool visible)
        {
        }
        public Tile Bar { get; set; }
        public virtual void SetVisible(bool isVisible)
        {
        }
        public virtual void UpdateBar(float width)
        {
        }
    }
}
