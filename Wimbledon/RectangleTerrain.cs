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
    public class RectangleTerrain : TerrainObject
    {
        protected RectangleTerrain()
        {
        }
        public RectangleTerrain(float mass, Vector2 dimensions)
        {
        }
        public float Height { get; set; }
        public bool IsHitLikeEnemy { get; set; }
        public HitEvent OnHitEvent { get; set; }
        public float Width { get; set; }
        public virtual void AttachTransformable(Tile tile)
        {
        }
    }
}
