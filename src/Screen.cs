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
    public class Screen
    {
        protected Screen()
        {
        }
        public Screen(Parasitus game)
        {
        }
        protected Parasitus game;
        protected bool isReady;
        protected MenuScreen overlay;
        public virtual void Render(GameTime gameTime)
        {
        }
        public virtual GameState Update(GameTime gameTime)
        {
            return default;
        }
    }
}
