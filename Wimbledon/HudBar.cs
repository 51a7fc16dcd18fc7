using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A plain coloured bar on a HUD tile layer whose length shows a value: a one-pixel white
    /// tile stretched BarUnit camera units per unit of width (times the bar's scale), so
    /// UpdateBar(10), a full bar, is 35 units long at scale 1.
    /// </summary>
    public class HudBar
    {
        /// <summary>
        /// Camera units of bar per unit of width.
        /// </summary>
        public const float BarUnit = 3.5f;

        readonly Tile bar;
        readonly float scale;
        readonly int height;

        /// <summary>
        /// Adds the bar, empty, to the tile layer at pos, height camera units high. The object
        /// layer is the one of the character the bar reports on; the bar does not need it.
        /// </summary>
        public HudBar(ObjectLayer oLayer, TileLayer tLayer, Color colour, Vector2 pos, float scale, int height, bool visible)
        {
            this.scale = scale;
            this.height = height;
            bar = new Tile(tLayer, MediaManager.WhiteTexture, new Rectangle(0, 0, 1, 1), pos);
            bar.Scale = new Vector2(0f, height);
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
            bar.Scale = new Vector2(width * scale * BarUnit, height);
        }
    }
}
