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
    public class Entity2D
    {
        protected Entity2D()
        {
        }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public virtual Vector2 Pos { get; set; }
        public float PosX { get; set; }
        public float PosY { get; set; }
        public bool Visible { get; set; }
        public virtual void SetAnimation(int anim)
        {
        }
        public virtual void Update()
        {
        }
    }
}
