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
    public class EventProp
    {
        protected EventProp()
        {
        }
        public EventInfo EventInfo { get; set; }
        public string Name { get; set; }
        public Vector2 Pos { get; set; }
    }
}
