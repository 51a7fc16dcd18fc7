namespace Invasion
{
    /// <summary>
    /// Response ids of a yes/no prompt.
    /// </summary>
    public enum ScreenMenuOption
    {
        Yes,
        No,
    }
}
