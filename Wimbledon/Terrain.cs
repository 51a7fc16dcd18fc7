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
    public class Terrain
    {
        protected Terrain()
        {
        }
        public List<TerrainObject> CollisionObjects { get; set; }
        public float Gravity { get; set; }
        public float MaxGravity { get; set; }
        public virtual void AddCollisionObject(TerrainObject obj)
        {
        }
        public virtual List<TerrainObject> IsCollidingWithEnemies(RectangleF rect)
        {
            return default;
        }
        public virtual Character IsCollidingWithHero(RectangleF rect)
        {
            return default;
        }
        public virtual TerrainObject IsCollidingWithHero(TerrainObject obj)
        {
            return default;
        }
        public virtual TerrainObject IsCollidingWithRest(RectangleF rect)
        {
            return default;
        }
        public virtual TerrainObject IsCollidingWithRest(TerrainObject obj, List<Vector2> verts)
        {
            return default;
        }
        public virtual TerrainObject IsCollidingWithRestNoNotSolid(RectangleF rect)
        {
            return default;
        }
        public virtual void RemoveCollisionObject(TerrainObject obj)
        {
        }
    }
}
