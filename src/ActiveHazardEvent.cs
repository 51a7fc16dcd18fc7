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
    public class ActiveHazardEvent : Event
    {
        protected ActiveHazardEvent()
        {
        }
        public ActiveHazardEvent(Vector2 pos, float radius, float strength, float startTime, float interval, float magnitude, bool stun, bool burns, bool destroys, ObjectLayer objectLayer, string name)
        {
        }
    }
}
