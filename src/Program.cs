/*
 * Runs the game. Without a debugger, any exception escaping Parasitus is caught and ExceptionGame
 * is run with it instead. Under a debugger, exceptions propagate uncaught so the debugger stops on
 * them.
 */
using System;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                using (Parasitus game = new Parasitus())
                {
                    game.Run();
                }
            }
            else
            {
                try
                {
                    using (Parasitus game = new Parasitus())
                    {
                        game.Run();
                    }
                }

                catch (Exception e)
                {
                    // Each game is disposed by its using block once Run returns.
                    using (ExceptionGame game = new ExceptionGame(e))
                    {
                        game.Run();
                    }
                }
            }
        }
    }
}
