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
