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
    public class Pickup
    {
        protected Pickup()
        {
        }
        public Pickup(Vector2 origPos, ObjectLayer objectLayer, Vector2 texturePos, Vector2 dimensions)
        {
        }
        protected ObjectLayer owner;
        protected Tile tile;
        protected virtual void OnCollect(BipedalCharacter hero)
        {
        }
        public virtual void Update()
        {
        }
    }
}
