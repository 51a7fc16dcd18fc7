namespace Wimbledon
{
    /// <summary>
    /// Marks a class that fills itself from an XML element.
    /// </summary>
    public interface Xmlable
    {
    }
}
