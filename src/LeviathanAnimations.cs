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
    public class LeviathanAnimations
    {
        protected LeviathanAnimations()
        {
        }
        public const int Regular = 1;
        public const int Swing = 2;
        public const int Thunder = 3;
    }
}
