using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion.Tests
{
    /// <summary>
    /// One hidden MonoGame window for the whole test run, so that tests can make textures and
    /// draw (.ci/run runs the tests under xvfb-run).
    /// </summary>
    static class TestDevice
    {
        static readonly object sync = new object();
        static Game game;

        class DeviceGame : Game
        {
            public DeviceGame()
            {
                new GraphicsDeviceManager(this);
            }
        }

        public static GraphicsDevice Graphics
        {
            get
            {
                lock (sync)
                {
                    if (game == null)
                    {
                        game = new DeviceGame();
                        game.RunOneFrame();
                    }
                    return game.GraphicsDevice;
                }
            }
        }
    }
}
