namespace Wimbledon
{
    /// <summary>
    /// Marks a character that fights the heroes.
    /// </summary>
    public interface Enemy
    {
    }
}
