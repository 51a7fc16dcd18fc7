namespace Wimbledon
{
    /// <summary>
    /// How an attack button was pressed.
    /// </summary>
    public enum ButtonPress
    {
        Normal,
        /// <summary>
        /// No special button with the press: the same as Normal (the Sword reads its plain
        /// presses, and its untouched combo steps, as None).
        /// </summary>
        None = Normal,
        Alternate,
        Both,
        Down,
        DownHeld,
        InAir,
        Pressed,
    }
}
