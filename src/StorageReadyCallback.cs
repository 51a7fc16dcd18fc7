using Microsoft.Xna.Framework.Storage;

namespace Invasion
{
    /// <summary>
    /// Delegate type for handlers that take an XNA StorageContainer as their only argument.
    /// </summary>
    public delegate void StorageReadyCallback(StorageContainer container);
}
