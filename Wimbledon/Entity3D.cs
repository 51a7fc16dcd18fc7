using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Something with a position in 3D space, z being its depth.
    /// </summary>
    public class Entity3D
    {
        public Vector3 Pos { get; set; }
    }
}
