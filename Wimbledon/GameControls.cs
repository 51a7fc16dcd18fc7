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
    public class GameControls
    {
        protected GameControls()
        {
        }
        public GameControls(PlayerDevice playerDevice, ObjectLayer objectLayer)
        {
        }
        public bool Enable { get; set; }
        public PlayerDevice PlayerDevice { get; set; }
        public PlayerIndex PlayerIndex { get; set; }
        public bool RestrictToPad { get; set; }
        public bool this[string input] { get { return default; } }
        public bool this[string input, bool held] { get { return default; } }
        public bool UseCheckInput { get; set; }
        public virtual void AddInput(string name, Keys key, GamePadKeys button)
        {
        }
        public virtual InputKey Keys(string name)
        {
            return default;
        }
    }
}
