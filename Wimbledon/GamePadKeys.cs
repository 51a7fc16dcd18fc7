using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// The pad buttons a control can be bound to. Each member has the value of its XNA
    /// <see cref="Buttons"/> flag; the d-pad and shoulder buttons have several spellings.
    /// </summary>
    public enum GamePadKeys
    {
        A = Buttons.A,
        B = Buttons.B,
        X = Buttons.X,
        Y = Buttons.Y,
        Start = Buttons.Start,
        LeftShoulder = Buttons.LeftShoulder,
        RightShoulder = Buttons.RightShoulder,
        LeftTrigger = Buttons.LeftTrigger,
        RightTrigger = Buttons.RightTrigger,
        DLeft = Buttons.DPadLeft,
        DRight = Buttons.DPadRight,
        DUp = Buttons.DPadUp,
        DDown = Buttons.DPadDown,
        DPadLeft = DLeft,
        DPadRight = DRight,
        DPadUp = DUp,
        DPadDown = DDown,
        DPADLEFT = DLeft,
        DPADRIGHT = DRight,
        DPADUP = DUp,
        DPADDOWN = DDown,
        LEFTSHOULDER = LeftShoulder,
        RIGHTSHOULDER = RightShoulder,
    }
}
