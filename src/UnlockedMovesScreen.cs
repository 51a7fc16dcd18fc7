/*
 * Shows the combo-unlock image centred on the viewport, scaled by HudScale and cropped to a height
 * of 32 pixels per Parasitus.CurrentUnlockedCombo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    public class UnlockedMovesScreen : MenuScreen
    {
        Texture2D helpTex;
        private Vector2 centreRect;
        private Vector2 scale;
        Rectangle sourceRect;

        public UnlockedMovesScreen(Parasitus game, bool CanCloseMenu, MenuScreen myParent)
            : base(game, myParent)
        {
            canCloseMenu = CanCloseMenu;
            centreRect = Vector2.Zero;
            helpTex = game.Content.Load<Texture2D>("Bitmaps\\combounlock");

            Vector2 rawDims = new Vector2(helpTex.Width, helpTex.Height);
            Vector2 newDims = Vector2.Zero;
            HudScale.ConvertScreenDimensions(rawDims, ref newDims);
            scale = Vector2.Zero;
            // The scale is set per axis, as the HudScale size over the texture's own size, so the
            // image can stretch unevenly.
            scale.X = newDims.X / rawDims.X;
            scale.Y = newDims.Y / rawDims.Y;

            centreRect = new Vector2();
            // Centring uses the scaled size, as the image is drawn.
            centreRect.X = game.GraphicsDevice.Viewport.Width / 2 - newDims.X / 2;
            centreRect.Y = game.GraphicsDevice.Viewport.Height / 2 - newDims.Y / 2;

            // Only the top 512 by 32·n pixels are drawn: with CurrentUnlockedCombo 3 that is 96
            // rows, and with 0 it is nothing. The value is read once, here, so a later unlock
            // needs a new screen.
            sourceRect = new Rectangle(0, 0, 512, 32 * Parasitus.CurrentUnlockedCombo);
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            
        }

        public override GameState Update(GameTime gameTime)
        {
            return base.Update(gameTime);
        }

        public override void Render(GameTime gameTime)
        {
            // The image is drawn before the base render, so the base menu output lies over it.
            game.SpriteBatch.Draw(helpTex, centreRect, sourceRect, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            base.Render(gameTime);
        }
    }
}
