using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Anything on an object layer that has a body, a facing and health.
    /// </summary>
    public abstract class Character : Entity2D
    {
        /// <summary>
        /// Ids of the state set as the weapons name them.
        /// </summary>
        public enum StateEnum
        {
            Jumping = 2,
            Crouching = 4,
        }

        public abstract RectangularMask BodyMask { get; }

        public Vector2 CentrePos { get { return BodyMask.MainRect.Centre; } }

        public abstract bool FaceRight { get; }

        public abstract bool isAirborne { get; }

        public abstract bool IsDead { get; }

        public ObjectLayer ObjectLayer { get; protected set; }

        /// <summary>
        /// The body's terrain object.
        /// </summary>
        public TerrainObject Rect { get { return BodyMask.TerrainObject; } }

        /// <summary>
        /// Damage that ignores any invulnerability window.
        /// </summary>
        public abstract void ForceTakeDamage(IGiver giver, float damage, bool stun);

        /// <summary>
        /// Damage as a normal hit; true if it landed.
        /// </summary>
        public abstract bool TakeDamage(IGiver giver, float damage, bool stun);
    }
}
