using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A rectangle of the terrain, placed by its top-left corner. Static objects are the ground,
    /// walls and platforms; the others (character masks) are moved by the terrain's gravity and
    /// pushed out of the static ones, which fills their Collisions.
    /// </summary>
    public class TerrainObject : Entity2D
    {
        #region Terrain state

        /// <summary>
        /// A platform that only holds from above (it can be jumped through from below).
        /// </summary>
        internal bool notSolid;
        internal float fallSpeed;
        internal RectangleF lastRect;
        internal TerrainObject standingOn;
        internal Tile attachedTile;

        #endregion

        protected TerrainObject(float mass, Vector2 dimensions)
        {
            Mass = mass;
            Dimensions = dimensions;
            Name = "";
            IsActive = true;
            Collisions = new CollisionInfo();
        }

        public bool AttachedToCharacter { get; internal set; }
        public bool CanClimb { get; internal set; }
        public int CollisionCategory { get; set; }
        public CollisionInfo Collisions { get; private set; }
        public Vector2 Dimensions { get; set; }

        /// <summary>
        /// When above 0, the fastest this object falls, in place of the terrain's MaxGravity (a
        /// wall slide sets a slow one).
        /// </summary>
        public float Gravity { get; set; }
        public bool IgnoreGravity { get; set; }

        /// <summary>
        /// Only climbable terrain stops this object.
        /// </summary>
        public bool IgnoreNotClimbable { get; set; }

        /// <summary>
        /// This object falls through platforms.
        /// </summary>
        public bool IgnoreNotSolid { get; set; }
        public bool IsStatic { get; set; }

        public RectangleF MainRect
        {
            get { return new RectangleF(Pos.X, Pos.Y, Dimensions.X, Dimensions.Y); }
        }

        /// <summary>
        /// Gravity pulls only objects with a mass above 0.
        /// </summary>
        public float Mass { get; set; }
        public BipedalCharacter OwnerCharacter { get; internal set; }

        /// <summary>
        /// How fast a static object carries what stands on it (a conveyor), per unit of time.
        /// </summary>
        public Vector2 SurfaceDirection { get; set; }

        public List<Vector2> Vertices
        {
            get { return MathFunctions.VertsFromRectF(MainRect); }
        }

        /// <summary>
        /// The object's placement as a transform, for tiles drawn relative to it.
        /// </summary>
        public Matrix World
        {
            get { return Matrix.CreateTranslation(Pos.X, Pos.Y, 0); }
        }

        /// <summary>
        /// An object attached to a tile takes the tile's top-left corner.
        /// </summary>
        public override void Update()
        {
            if (attachedTile != null)
            {
                Pos = new Vector2(attachedTile.Pos.X - attachedTile.Origin.X, attachedTile.Pos.Y - attachedTile.Origin.Y);
            }
        }
    }
}
