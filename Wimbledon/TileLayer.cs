using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A layer of tiles, drawn in the order they were added.
    /// </summary>
    public class TileLayer : Layer
    {
        public TileLayer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            Tiles = new List<Tile>();
            BlendMode = Blend.InverseSourceAlpha;
        }

        public List<Tile> Tiles { get; private set; }

        /// <summary>
        /// How the tiles' colour is kept under them: InverseSourceAlpha blends, One adds.
        /// </summary>
        public Blend BlendMode { get; set; }

        /// <summary>
        /// Offset of every tile, on top of the layer's position.
        /// </summary>
        public Vector2 Deviation { get; set; }

        public virtual void AddTile(Tile tile)
        {
            Tiles.Add(tile);
        }

        public virtual void RemoveTile(Tile tile)
        {
            Tiles.Remove(tile);
        }

        /// <summary>
        /// Moves every active tile's animation on by the layer's TimeDelta.
        /// </summary>
        public override void Update()
        {
            foreach (Tile tile in Tiles.ToArray())
                if (tile.IsActive)
                    tile.Update(timeDelta);
        }

        public override void Draw()
        {
            Matrix view = Matrix.CreateTranslation(PosX + Deviation.X, PosY + Deviation.Y, 0) * View;
            sceneManager.DrawPrimitives(Tiles, view, BlendMode);
        }

        public override void Dispose()
        {
            Tiles.Clear();
            base.Dispose();
        }
    }
}
