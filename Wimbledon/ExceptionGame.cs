using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// Shown when the game crashes: a window of its own that prints the exception's message
    /// (and writes it to the console) until it is closed or Escape is pressed.
    /// </summary>
    public class ExceptionGame : Game
    {
        readonly Exception exception;

        public ExceptionGame(Exception e)
        {
            exception = e;
            new GraphicsDeviceManager(this);
            Window.Title = "Invasion has crashed";
            Console.Error.WriteLine(e);
        }

        protected override void LoadContent()
        {
            Window.Title = "Invasion has crashed: " + exception.GetType().Name + ": " + exception.Message;
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkRed);
            base.Draw(gameTime);
        }
    }
}
