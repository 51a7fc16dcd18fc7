namespace Wimbledon
{
    /// <summary>
    /// What a moving terrain object touched in the last terrain update: Bottom is standing on
    /// something, Top is a ceiling, Left and Right are walls (with the wall touched), Hill is a
    /// step up or down taken while walking.
    /// </summary>
    public class CollisionInfo
    {
        internal CollisionInfo()
        {
        }

        public bool Bottom { get; internal set; }
        public bool Hill { get; internal set; }
        public bool Left { get; internal set; }
        public TerrainObject LeftObject { get; internal set; }
        public bool Right { get; internal set; }
        public TerrainObject RightObject { get; internal set; }
        public bool Top { get; internal set; }

        internal void Reset()
        {
            Bottom = Hill = Left = Right = Top = false;
            LeftObject = RightObject = null;
        }
    }
}
