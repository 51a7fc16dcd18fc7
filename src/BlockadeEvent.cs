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
    public class BlockadeEvent : Event
    {
        protected BlockadeEvent()
        {
        }
        public BlockadeEvent(ObjectLayer objectLayer, Vector2 pos, Vector2 vel, Vector2 quota, Vector2 closedPos, string name)
        {
        }
    }
}
