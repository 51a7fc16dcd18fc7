namespace Invasion
{
    /// <summary>
    /// Response ids of the main menu's entries.
    /// </summary>
    public enum MenuResponses
    {
        OnePlayerGame,
        HandycapGame,
        Help,
        History,
        Settings,
        BuyFullGame,
        ReturnToGame,
        Credits,
        Exit,
    }
}
