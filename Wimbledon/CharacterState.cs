namespace Wimbledon
{
    /// <summary>
    /// State ids of the older hero moves, numbered on the same scale as State.
    /// </summary>
    public static class CharacterState
    {
        public const int Sliding = 1;
        public const int Clinging = 3;
        public const int Dashing = 5;
        public const int Charging = 7;
    }
}
