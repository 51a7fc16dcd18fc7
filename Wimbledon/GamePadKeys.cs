using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public enum GamePadKeys
    {
        A,
        B,
        X,
        Y,
        Start,
        LeftShoulder,
        RightShoulder,
        LeftTrigger,
        RightTrigger,
        DLeft,
        DRight,
        DUp,
        DDown,
        DPadLeft,
        DPadRight,
        DPadUp,
        DPadDown,
        DPADLEFT,
        DPADRIGHT,
        DPADUP,
        DPADDOWN,
        LEFTSHOULDER,
        RIGHTSHOULDER,
    }
}
