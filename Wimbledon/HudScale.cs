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
    public static class HudScale
    {
        public static Vector2 CameraScaleSafeRegionTL { get; set; }
        public static float UIBaseScaleHeight { get; set; }
        public static float UIBaseScaleWidth { get; set; }
        public static Rectangle UISafeRegion { get; set; }
        public static float ViewportHeight { get; set; }
        public static float ViewportWidth { get; set; }
        public static Vector2 AspectScale()
        {
            return default;
        }
        public static void ConvertCameraDimensions(Vector2 dims, ref Vector2 result)
        {
        }
        public static void ConvertCameraPosition(Vector2 pos, ref Vector2 result)
        {
        }
        public static void ConvertScreenDimensions(Vector2 dims, ref Vector2 result)
        {
        }
        public static void ConvertScreenPosition(Vector2 pos, ref Vector2 result)
        {
        }
    }
}
