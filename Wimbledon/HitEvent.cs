namespace Wimbledon
{
    /// <summary>
    /// Raised on a hit-like-enemy rectangle when an attack's area reaches it: source is the
    /// rectangle hit, result the object that hit it (null when the attack was only an area).
    /// </summary>
    public delegate void HitEvent(TerrainObject source, TerrainObject result);
}
