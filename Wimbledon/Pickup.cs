using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// An item lying on the object layer, drawn from the hud sheet. The first living hero whose
    /// body touches it collects it, once; the pickup then leaves the layer.
    /// </summary>
    public abstract class Pickup
    {
        protected ObjectLayer owner;
        protected Tile tile;

        /// <summary>
        /// A pickup at origPos cut from hud.png at texturePos, dimensions in size.
        /// </summary>
        public Pickup(Vector2 origPos, ObjectLayer objectLayer, Vector2 texturePos, Vector2 dimensions)
        {
            owner = objectLayer;
            size = dimensions;
            Rectangle source = new Rectangle((int)texturePos.X, (int)texturePos.Y, (int)dimensions.X, (int)dimensions.Y);
            tile = new Tile(owner.TileLayer, owner.SceneManager.Media.CreateTexture2DFromFile("hud.png"), source, origPos);
            owner.TileLayer.AddTile(tile);
        }

        /// <summary>
        /// Has been collected and taken off the layer.
        /// </summary>
        public bool IsCollected { get; private set; }

        readonly Vector2 size;

        protected abstract void OnCollect(BipedalCharacter hero);

        public virtual void Update()
        {
            if (IsCollected)
            {
                return;
            }
            RectangleF rect = new RectangleF(tile.PosX, tile.PosY, size.X, size.Y);
            foreach (Hero hero in owner.Heroes)
            {
                if (!hero.IsDead && RectangleF.IsCollision(hero.Character.MainRect, rect))
                {
                    IsCollected = true;
                    owner.TileLayer.RemoveTile(tile);
                    OnCollect(hero.Character);
                    return;
                }
            }
        }
    }
}
