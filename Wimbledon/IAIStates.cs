namespace Wimbledon
{
    /// <summary>
    /// Marks a class of AI state ids.
    /// </summary>
    public interface IAIStates
    {
    }
}
