namespace Wimbledon
{
    /// <summary>
    /// The kinds of actor layer; the game uses the values as layer depths, decor below characters.
    /// </summary>
    public enum EntityType
    {
        Decor,
        Character,
    }
}
