namespace Wimbledon
{
    /// <summary>
    /// How a text sits on its position.
    /// </summary>
    public enum Alignment
    {
        Centre,
    }
}
