using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public static class GameFonts
    {
        public static float MenuFontScale { get; set; }
        public static Vector2 MenuFontScaleVec { get; set; }
        public static SpriteFont MenuSpriteFont { get; set; }
        public static float TitleFontScale { get; set; }
        public static Vector2 TitleFontScaleVec { get; set; }
        public static SpriteFont TitleSpriteFont { get; set; }
    }
}
