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
    public class TerrainObject : Entity2D
    {
        protected TerrainObject()
        {
        }
        public bool AttachedToCharacter { get; set; }
        public bool CanClimb { get; set; }
        public int CollisionCategory { get; set; }
        public CollisionInfo Collisions { get; set; }
        public Vector2 Dimensions { get; set; }
        public float Gravity { get; set; }
        public bool IgnoreGravity { get; set; }
        public bool IgnoreNotClimbable { get; set; }
        public bool IgnoreNotSolid { get; set; }
        public bool IsStatic { get; set; }
        public RectangleF MainRect { get; set; }
        public float Mass { get; set; }
        public BipedalCharacter OwnerCharacter { get; set; }
        public Vector2 SurfaceDirection { get; set; }
        public List<Vector2> Vertices { get; set; }
        public Matrix World { get; set; }
    }
}
