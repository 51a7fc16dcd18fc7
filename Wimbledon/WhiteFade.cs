using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A white flash over the whole screen: once activated, FillScreen brings it up to full white
    /// and then back down, after which it is no longer active.
    /// </summary>
    public class WhiteFade : Layer
    {
        private bool fading;

        /// <summary>
        /// Adds the (inactive) flash to the object layer's scene at the given depth.
        /// </summary>
        public WhiteFade(ObjectLayer objectLayer, Camera camera, int depth)
            : base(objectLayer.SceneManager, Vector3.Zero, camera, depth, "WhiteFade")
        {
            IsActive = false;
            sceneManager.AddLayer(this);
        }

        /// <summary>
        /// Opacity, 0 to 255.
        /// </summary>
        public float Alpha { get; private set; }

        /// <summary>
        /// Starts the flash from clear.
        /// </summary>
        public virtual void Activate()
        {
            IsActive = true;
            fading = false;
            Alpha = 0;
        }

        /// <summary>
        /// Moves the flash on by amount (of 255): up until full white, then down until clear.
        /// </summary>
        public virtual void FillScreen(float amount)
        {
            if (!IsActive)
                return;
            Alpha += fading ? -amount : amount;
            if (Alpha >= 255)
            {
                Alpha = 255;
                fading = true;
            }
            else if (Alpha <= 0 && fading)
            {
                Alpha = 0;
                IsActive = false;
            }
        }

        public override void Draw()
        {
            if (!IsActive)
                return;
            sceneManager.SpriteBatch.Begin();
            sceneManager.SpriteBatch.Draw(MediaManager.WhiteTexture, sceneManager.Graphics.Viewport.Bounds, Color.White * (Alpha / 255f));
            sceneManager.SpriteBatch.End();
        }
    }
}
