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
    public class RectangularMask
    {
        protected RectangularMask()
        {
        }
        public RectangularMask(BipedalCharacter owner, Vector2 dev, Vector2 dimensions)
        {
        }
        public RectangularMask(BipedalCharacter owner, Vector2 dev, Vector2 dimensions, float mass)
        {
        }
        public Vector2 BottomLeftPos { get; set; }
        public CollisionInfo Collisions { get; set; }
        public Vector2 Deviation { get; set; }
        public Vector2 Dimensions { get; set; }
        public RectangleF MainRect { get; set; }
        public Vector2 Pos { get; set; }
        public RectangleTerrain Rect { get; set; }
        public TerrainObject TerrainObject { get; set; }
        public virtual void SetMaskInfo(RectMaskInfo info, bool adjustPos)
        {
        }
        public virtual void Update()
        {
        }
    }
}
