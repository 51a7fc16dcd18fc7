using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A character's body: a moving rectangle on the owner's terrain at the owner's position; the
    /// deviation is how far the owner's picture reaches up and left of it. The terrain makes it
    /// fall and stops it at walls and floors; the owner takes its position back from it.
    /// </summary>
    public class RectangularMask
    {
        protected BipedalCharacter owner;

        public RectangularMask(BipedalCharacter owner, Vector2 dev, Vector2 dimensions)
            : this(owner, dev, dimensions, 1)
        {
        }

        public RectangularMask(BipedalCharacter owner, Vector2 dev, Vector2 dimensions, float mass)
        {
            this.owner = owner;
            Deviation = dev;
            Rect = new RectangleTerrain(mass, dimensions);
            Rect.IsStatic = false;
            Rect.AttachedToCharacter = true;
            Rect.OwnerCharacter = owner;
            // An enemy's body is hit by the heroes' shots even when the enemy never sets its
            // category itself.
            Rect.CollisionCategory = owner.IsHero ? CollisionCategory.Hero : CollisionCategory.Enemy;
            Update();
            owner.ObjectLayer.Terrain.AddCollisionObject(Rect);
        }

        public Vector2 BottomLeftPos
        {
            get { return new Vector2(MainRect.X, MainRect.Y2); }
        }

        public CollisionInfo Collisions
        {
            get { return Rect.Collisions; }
        }

        public Vector2 Deviation { get; private set; }

        public Vector2 Dimensions
        {
            get { return Rect.Dimensions; }
        }

        public RectangleF MainRect
        {
            get { return Rect.MainRect; }
        }

        public Vector2 Pos
        {
            get { return Rect.Pos; }
            set { Rect.Pos = value; }
        }

        public RectangleTerrain Rect { get; private set; }

        public TerrainObject TerrainObject
        {
            get { return Rect; }
        }

        /// <summary>
        /// Takes another shape. With adjustPos the mask's bottom stays where it was and the owner
        /// moves with it, so a character on the ground keeps its feet there; without, the new
        /// shape hangs from the owner's position.
        /// </summary>
        public virtual void SetMaskInfo(RectMaskInfo info, bool adjustPos)
        {
            float bottom = MainRect.Y2;
            Deviation = info.dev;
            Rect.Dimensions = info.dimensions;
            Update();
            if (adjustPos)
            {
                Vector2 shift = new Vector2(0, bottom - MainRect.Y2);
                owner.Pos += shift;
                Update();
            }
        }

        /// <summary>
        /// Puts the mask at its owner's position.
        /// </summary>
        public virtual void Update()
        {
            Rect.Pos = owner.Pos;
        }
    }
}
