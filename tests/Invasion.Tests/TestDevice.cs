using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion.Tests
{
    /// <summary>
    /// The one game of the test run (MonoGame keeps one GL context current, so tests share it):
    /// a Parasitus run for one frame, with its saves in a temporary folder. .ci/run runs the tests
    /// under xvfb-run.
    /// </summary>
    static class TestDevice
    {
        static readonly object sync = new object();
        static Parasitus game;

        public static Parasitus Game
        {
            get
            {
                lock (sync)
                {
                    if (game == null)
                    {
                        Parasitus.SaveFolder = Path.Combine(Path.GetTempPath(), "InvasionTests" + Guid.NewGuid());
                        game = new Parasitus();
                        game.RunOneFrame();
                    }
                    return game;
                }
            }
        }

        public static GraphicsDevice Graphics
        {
            get { return Game.GraphicsDevice; }
        }

        /// <summary>
        /// A camera whose world pixels are the back buffer's pixels.
        /// </summary>
        public static Camera ScreenCamera()
        {
            return new Camera(new Vector3(640, 360, 1), new Vector3(640, 360, 0), 1280, 720);
        }

        /// <summary>
        /// The 1280x720 picture that draw paints over black.
        /// </summary>
        public static Color[] RenderPixels(Action draw)
        {
            RenderTarget2D target = new RenderTarget2D(Graphics, 1280, 720);
            Graphics.SetRenderTarget(target);
            Graphics.Clear(Color.Black);
            draw();
            Graphics.SetRenderTarget(null);
            Color[] pixels = new Color[1280 * 720];
            target.GetData(pixels);
            return pixels;
        }
    }
}
