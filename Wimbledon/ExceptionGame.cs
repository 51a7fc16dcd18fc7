using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// Shown when the game crashes: a window of its own that prints the exception's message
    /// (and writes it to the console) until it is closed or Escape is pressed. The text is drawn
    /// with the content's Fonts/MenuFont.
    /// </summary>
    public class ExceptionGame : Game
    {
        readonly Exception exception;
        SpriteBatch spriteBatch;
        SpriteFont font;

        public ExceptionGame(Exception e)
        {
            exception = e;
            // The crashed game's GL context is still queued for deletion at the next present,
            // but its window and display are gone: MonoGame would crash deleting it. Drop it.
            ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.Static | BindingFlags.NonPublic)
                .GetValue(null)).Clear();
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Window.Title = "Invasion has crashed";
            Console.Error.WriteLine(e);
        }

        protected override void LoadContent()
        {
            Window.Title = "Invasion has crashed: " + exception.GetType().Name + ": " + exception.Message;
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/MenuFont");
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
            spriteBatch.Begin();
            string text = "The game has crashed.\n\n" + exception.GetType().Name + ":\n" + exception.Message + "\n\nPress Escape to close.";
            spriteBatch.DrawString(font, Wrap(text, GraphicsDevice.Viewport.Width - 80), new Vector2(40, 40), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Breaks the text into lines that fit the width at the drawing scale.
        /// </summary>
        string Wrap(string text, float width)
        {
            System.Text.StringBuilder wrapped = new System.Text.StringBuilder();
            foreach (string line in text.Split('\n'))
            {
                string current = "";
                foreach (string word in line.Split(' '))
                {
                    string next = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && font.MeasureString(next).X * 0.8f > width)
                    {
                        wrapped.AppendLine(current);
                        next = word;
                    }
                    current = next;
                }
                wrapped.AppendLine(current);
            }
            return wrapped.ToString();
        }
    }
}
