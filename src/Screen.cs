using Microsoft.Xna.Framework;

namespace Invasion
{
    /// <summary>
    /// A screen drawn over the game: it may hold one menu overlay on top of itself, which is
    /// updated and drawn in its place.
    /// </summary>
    public class Screen
    {
        protected Parasitus game;

        /// <summary>
        /// Set once the screen has finished, so its owner may take it away.
        /// </summary>
        protected bool isReady;

        protected MenuScreen overlay;

        public Screen(Parasitus game)
        {
            this.game = game;
            isReady = false;
        }

        /// <summary>
        /// Updates the overlay, if any. Returns MainGame once this screen has finished, Started
        /// while it is still showing.
        /// </summary>
        public virtual GameState Update(GameTime gameTime)
        {
            if (overlay != null)
            {
                overlay.Update(gameTime);
            }
            return isReady ? GameState.MainGame : GameState.Started;
        }

        /// <summary>
        /// Draws the overlay, if any, inside the caller's SpriteBatch.Begin/End.
        /// </summary>
        public virtual void Render(GameTime gameTime)
        {
            if (overlay != null)
            {
                overlay.Render(gameTime);
            }
        }
    }
}
