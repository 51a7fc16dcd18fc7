using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A rectangle of terrain: static (a wall or floor) unless IsStatic is cleared. One that is
    /// hit like an enemy is no wall: attacks that reach it raise its OnHitEvent instead.
    /// </summary>
    public class RectangleTerrain : TerrainObject
    {
        public RectangleTerrain(float mass, Vector2 dimensions)
            : base(mass, dimensions)
        {
            IsStatic = true;
        }

        public float Height
        {
            get { return Dimensions.Y; }
        }

        public bool IsHitLikeEnemy { get; set; }
        public HitEvent OnHitEvent { get; set; }

        public float Width
        {
            get { return Dimensions.X; }
        }

        /// <summary>
        /// From now on the rectangle follows the tile (it is placed at the tile's top-left corner
        /// on every terrain update), and gravity leaves it alone.
        /// </summary>
        public virtual void AttachTransformable(Tile tile)
        {
            attachedTile = tile;
            Update();
        }
    }
}
