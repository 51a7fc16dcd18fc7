namespace Wimbledon
{
    /// <summary>
    /// How an attack button was pressed.
    /// </summary>
    public enum ButtonPress
    {
        Normal,
        Alternate,
        Both,
        None,
        Down,
        DownHeld,
        InAir,
        Pressed,
    }
}
