using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Anything placed in the 2D world: tiles, layers, characters and terrain. World units are
    /// pixels and Y grows downward.
    /// </summary>
    public class Entity2D
    {
        protected Entity2D()
        {
            IsActive = true;
            Visible = true;
        }

        public string Name { get; set; }

        /// <summary>
        /// Inactive entities are skipped by their owner's update.
        /// </summary>
        public bool IsActive { get; set; }

        public bool Visible { get; set; }

        public virtual Vector2 Pos { get; set; }

        /// <summary>
        /// Goes through Pos, so an override of Pos also sees these.
        /// </summary>
        public float PosX
        {
            get { return Pos.X; }
            set { Pos = new Vector2(value, Pos.Y); }
        }

        public float PosY
        {
            get { return Pos.Y; }
            set { Pos = new Vector2(Pos.X, value); }
        }

        /// <summary>
        /// Plain entities have no animations; tiles, actors and characters override this.
        /// </summary>
        public virtual void SetAnimation(int anim)
        {
        }

        /// <summary>
        /// One step of the entity's behaviour; a plain entity has none.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
