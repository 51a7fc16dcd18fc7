namespace Wimbledon
{
    /// <summary>
    /// State ids a weapon reads from its holder's state set.
    /// </summary>
    public static class CharacterStates
    {
        public const int Crouching = 4;
        public const int OnWall = 5;
    }
}
