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
    public class RodanAI : EnemyAI
    {
        protected RodanAI()
        {
        }
        public RodanAI(Rodan owner, string variablePath)
        {
        }
        public Cue ElectricCue { get; set; }
        public bool Invincible { get; set; }
    }
}
