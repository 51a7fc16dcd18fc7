namespace Invasion
{
    /// <summary>
    /// Response ids of the game over screen's entries.
    /// </summary>
    public enum GameOverScreenOptions
    {
        Retry,
        Quit,
    }
}
