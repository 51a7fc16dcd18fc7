using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// One limb's pose in a key frame: an offset from the limb's position, a turn (Rot.Z, in
    /// degrees) and a scale.
    /// </summary>
    public class TweenTile
    {
        public TweenTile(Limb limb)
        {
            Limb = limb;
            Scale = Vector2.One;
        }

        public Limb Limb { get; private set; }

        public Vector2 Pos { get; set; }

        public Vector3 Rot { get; set; }

        public Vector2 Scale { get; set; }
    }
}
