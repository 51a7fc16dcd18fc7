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
    public static class StringHelper
    {
        public static string Backslash { get; set; }
        public static string Home { get; set; }
        public static string Textures2D { get; set; }
        public static List<string> GetVariables(string path)
        {
            return default;
        }
    }
}
