namespace Wimbledon
{
    /// <summary>
    /// Anything that deals damage: the area it hits with.
    /// </summary>
    public interface IGiver
    {
        RectangleF MainRect { get; }
    }
}
