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
    public class HazardEvent : Event
    {
        protected HazardEvent()
        {
        }
        public HazardEvent(Vector2 pos, Vector2 dimensions, int hazardStrength, ObjectLayer objectLayer, string name)
        {
        }
    }
}
