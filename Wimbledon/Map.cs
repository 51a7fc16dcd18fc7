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
    public class Map
    {
        protected Map()
        {
        }
        public List<Layer> LayerList { get; set; }
        public Vector2 MaxPoint { get; set; }
        public Vector2 MinPoint { get; set; }
        public string Name { get; set; }
        public virtual void AddEvent(Event e)
        {
        }
        public virtual Layer FindLayer(string name)
        {
            return default;
        }
        public virtual Entity2D FindObject(string name)
        {
            return default;
        }
    }
}
