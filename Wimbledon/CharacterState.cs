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
    public class CharacterState
    {
        protected CharacterState()
        {
        }
        public const int Charging = 1;
        public const int Clinging = 2;
        public const int Dashing = 3;
        public const int Sliding = 4;
    }
}
