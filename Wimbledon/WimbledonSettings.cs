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
    public static class WimbledonSettings
    {
        public static DisplaySettings Display { get; set; }
        public static InputSettings Input { get; set; }
        public static string PathPrefix { get; set; }
    }
}
