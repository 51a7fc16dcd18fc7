namespace Wimbledon
{
    /// <summary>
    /// Who drives a set of controls. Player 2's devices (Device2, Gamepad1, Trooper, secondary)
    /// use the pad at InputHelper.Player2Index and never the keyboard; every other device is
    /// player 1's: the keyboard and the pad at InputHelper.Player1Index. The several names are
    /// the spellings the game uses.
    /// </summary>
    public enum PlayerDevice
    {
        None,
        Player1,
        Device1,
        Device2,
        Gamepad1,
        Keyboard,
        Trooper,
        secondary,
        IPhoneCam,
    }
}
