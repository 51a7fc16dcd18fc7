namespace Invasion
{
    /// <summary>
    /// Response ids of the continue screen's entries, in menu order.
    /// </summary>
    public enum CBMenuEntries
    {
        Continue,
        NewGame,
        StageSelect,
        Back,
    }
}
