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
    public class State
    {
        protected State()
        {
        }
        public const int Attack = 1;
        public const int Fall = 2;
        public const int Jump = 3;
        public const int Slide = 4;
    }
}
