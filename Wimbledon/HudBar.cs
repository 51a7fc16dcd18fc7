using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A plain coloured bar on a HUD tile layer whose length shows a value: UpdateBar(10) is a
    /// full bar, BarUnit camera units long per unit of width (times the bar's scale).
    /// </summary>
    public class HudBar
    {
        /// <summary>
        /// Camera units of bar per unit of width.
        /// </summary>
        public const float BarUnit = 3.5f;

        readonly Tile bar;
        readonly float scale;

        /// <summary>
        /// Adds the bar, empty, to the tile layer at pos, height camera units high. The object
        /// layer is the one of the character the bar reports on; the bar does not need it.
        /// </summary>
        public HudBar(ObjectLayer oLayer, TileLayer tLayer, Color colour, Vector2 pos, float scale, int height, bool visible)
        {
            this.scale = scale;
            bar = new Tile(tLayer, MediaManager.WhiteTexture, new Rectangle(0, 0, 1, 1), pos);
            bar.Dimensions = new Vector2(BarUnit, height);
            bar.Scale = new Vector2(0f, 1f);
            bar.SetVertColour(-1, colour);
            bar.Visible = visible;
            tLayer.AddTile(bar);
        }

        /// <summary>
        /// The bar's tile (callers recolour it).
        /// </summary>
        public Tile Bar
        {
            get { return bar; }
        }

        public virtual void SetVisible(bool isVisible)
        {
            bar.Visible = isVisible;
        }

        /// <summary>
        /// Sets the bar's length: width units of BarUnit, times the bar's scale.
        /// </summary>
        public virtual void UpdateBar(float width)
        {
            bar.Scale = new Vector2(width * scale, 1f);
        }
    }
}
