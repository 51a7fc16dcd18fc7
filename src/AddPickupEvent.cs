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
    public class AddPickupEvent : Event
    {
        protected AddPickupEvent()
        {
        }
        public AddPickupEvent(Vector2 pos, ObjectLayer objectLayer, string pickupType, string name)
        {
        }
    }
}
