namespace Invasion
{
    /// <summary>
    /// What the game screen is playing: None while only the menus are up.
    /// </summary>
    public enum GameMode
    {
        None,
        OnePlayer,
        TwoPlayer,
    }
}
