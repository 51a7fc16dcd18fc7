using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Places the HUD and menus. Screen layouts are written for a 1280x720 base and camera
    /// layouts for the HUD camera's 640x360 view; both are fitted into the safe region, the
    /// middle nine tenths of the back buffer (WimbledonSettings.Display.BackBufferDimensions).
    /// </summary>
    public static class HudScale
    {
        #region Constants

        const float BaseWidth = 1280f;
        const float BaseHeight = 720f;
        const float SafeFraction = 0.9f;
        const float SafeMargin = 0.05f;

        /// <summary>
        /// The size of the HUD camera's view, in camera units.
        /// </summary>
        public static readonly Vector2 CameraDimensions = new Vector2(640f, 360f);

        #endregion

        #region Properties

        public static float ViewportWidth
        {
            get { return WimbledonSettings.Display.BackBufferDimensions.X; }
        }

        public static float ViewportHeight
        {
            get { return WimbledonSettings.Display.BackBufferDimensions.Y; }
        }

        /// <summary>
        /// The width of the base layout the screens are written for.
        /// </summary>
        public static float UIBaseScaleWidth
        {
            get { return BaseWidth; }
        }

        /// <summary>
        /// The height of the base layout the screens are written for.
        /// </summary>
        public static float UIBaseScaleHeight
        {
            get { return BaseHeight; }
        }

        /// <summary>
        /// The safe region of the back buffer, in screen pixels.
        /// </summary>
        public static Rectangle UISafeRegion
        {
            get
            {
                return new Rectangle((int)(ViewportWidth * SafeMargin), (int)(ViewportHeight * SafeMargin),
                    (int)(ViewportWidth * SafeFraction), (int)(ViewportHeight * SafeFraction));
            }
        }

        /// <summary>
        /// The top left of the safe region, in HUD camera units.
        /// </summary>
        public static Vector2 CameraScaleSafeRegionTL
        {
            get { return CameraDimensions * SafeMargin; }
        }

        #endregion

        #region Conversions

        /// <summary>
        /// The back buffer's size over the base layout's.
        /// </summary>
        public static Vector2 AspectScale()
        {
            return new Vector2(ViewportWidth / BaseWidth, ViewportHeight / BaseHeight);
        }

        /// <summary>
        /// A size in the base layout as screen pixels inside the safe region.
        /// </summary>
        public static void ConvertScreenDimensions(Vector2 dims, ref Vector2 result)
        {
            result = dims * AspectScale() * SafeFraction;
        }

        /// <summary>
        /// A point in the base layout as screen pixels inside the safe region.
        /// </summary>
        public static void ConvertScreenPosition(Vector2 pos, ref Vector2 result)
        {
            Rectangle safe = UISafeRegion;
            ConvertScreenDimensions(pos, ref result);
            result += new Vector2(safe.X, safe.Y);
        }

        /// <summary>
        /// A size in the HUD camera's view, shrunk to the safe region.
        /// </summary>
        public static void ConvertCameraDimensions(Vector2 dims, ref Vector2 result)
        {
            result = dims * SafeFraction;
        }

        /// <summary>
        /// A point in the HUD camera's view, moved into the safe region.
        /// </summary>
        public static void ConvertCameraPosition(Vector2 pos, ref Vector2 result)
        {
            result = CameraScaleSafeRegionTL + pos * SafeFraction;
        }

        #endregion
    }
}
