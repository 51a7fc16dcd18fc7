namespace Wimbledon
{
    /// <summary>
    /// What a terrain object stands for in hit tests. Terrain (walls, floors, props) is 0.
    /// </summary>
    public static class CollisionCategory
    {
        public const int Terrain = 0;
        public const int Enemy = 1;
        public const int Hero = 2;
    }
}
