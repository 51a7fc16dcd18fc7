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
    public class NextAreaEvent : Event
    {
        protected NextAreaEvent()
        {
        }
        public NextAreaEvent(ObjectLayer objectLayer, Vector2 pos, Vector2 speedSetting, Vector2 endSpeed, string file, string name)
        {
        }
    }
}
