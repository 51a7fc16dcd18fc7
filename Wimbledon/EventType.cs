namespace Wimbledon
{
    /// <summary>
    /// The kinds of level prop, named in the level file by their names.
    /// </summary>
    public enum EventType
    {
        AddEnemy,
        AddPickup,
        AddActiveBlockade,
        NextAreaEvent,
        AddHazard,
        AddActiveHazard,
    }
}
