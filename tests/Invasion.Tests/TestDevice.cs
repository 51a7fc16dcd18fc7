using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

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
    }
}
