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
    public static class InputHelper
    {
        public static int InputTime { get; set; }
        public static int NumDevicesConnected { get; set; }
        public static PlayerIndex Player1Index { get; set; }
        public static PlayerIndex Player2Index { get; set; }
        public static void ResetControllerIndexBindings()
        {
        }
    }
}
