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
    public class Character : Entity2D
    {
        protected Character()
        {
        }
        public RectangularMask BodyMask { get; set; }
        public Vector2 CentrePos { get; set; }
        public virtual bool FaceRight { get; set; }
        public virtual bool isAirborne { get; set; }
        public bool IsDead { get; set; }
        public ObjectLayer ObjectLayer { get; set; }
        public TerrainObject Rect { get; set; }
        public virtual void ForceTakeDamage(IGiver giver, float damage, bool stun)
        {
        }
        public virtual bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            return default;
        }
        public enum StateEnum
        {
            Crouching,
            Jumping,
        }
    }
}
