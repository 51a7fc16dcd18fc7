using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The base of a hero's heads-up display: a tile layer seen through a fixed flat camera of
    /// HudScale.CameraDimensions (icons and bars, placed with HudScale.ConvertCameraPosition)
    /// and a text layer in screen pixels (placed with HudScale.ConvertScreenPosition), both
    /// drawn above the scene. The base shows the owner's health as a red bar; subclasses add
    /// their elements in InitBars, which the constructor calls, and refresh them in UpdateBars,
    /// which Update calls every frame.
    /// </summary>
    public class CharacterHud
    {
        #region Fields

        /// <summary>
        /// The HUD's layers draw above every scene layer but the tutorial's button layer.
        /// </summary>
        const int HudDepth = 2147483600;

        protected TileLayer tLayer;
        protected TextLayer fLayer;
        protected BipedalCharacter owner;

        HudBar healthBar;

        #endregion

        public CharacterHud(BipedalCharacter ownerHero)
        {
            owner = ownerHero;
            // A trooper-type hero (its class is named for it) shows weapons and fuel.
            IsTropper = owner.GetType().Name.EndsWith("Trooper");

            SceneManager scene = owner.ObjectLayer.SceneManager;
            Vector2 view = HudScale.CameraDimensions;
            Camera camera = new Camera(new Vector3(view / 2, 1f), new Vector3(view / 2, 0f), (int)view.X, (int)view.Y);
            camera.IsFlat = true;
            tLayer = new TileLayer(scene, Vector3.Zero, camera, HudDepth, "HudLayer");
            tLayer.PostProcessable = false;

            Vector2 screen = new Vector2(HudScale.ViewportWidth, HudScale.ViewportHeight);
            Camera screenCamera = new Camera(new Vector3(screen / 2, 1f), new Vector3(screen / 2, 0f), (int)screen.X, (int)screen.Y);
            screenCamera.IsFlat = true;
            fLayer = new TextLayer(scene, Vector3.Zero, screenCamera, HudDepth + 1, "HudTextLayer");
            fLayer.PostProcessable = false;

            InitBars();
            scene.AddLayer(tLayer);
            scene.AddLayer(fLayer);
        }

        /// <summary>
        /// The owner is a trooper (sic): a hero with weapon icons and a fuel gauge.
        /// </summary>
        public bool IsTropper { get; private set; }

        /// <summary>
        /// Takes the HUD's layers out of the scene.
        /// </summary>
        public virtual void Dispose()
        {
            owner.ObjectLayer.SceneManager.RemoveAndDisposeLayer(tLayer);
            owner.ObjectLayer.SceneManager.RemoveAndDisposeLayer(fLayer);
        }

        /// <summary>
        /// Builds the health bar: below the other bars, at camera Y 26 for player 2 and 146 for
        /// player 1 (whose HUD sits lower), with the safe-region margin held at 8 as the
        /// subclass does for player 1.
        /// </summary>
        protected virtual void InitBars()
        {
            bool player1 = ((Hero)owner).PlayerDevice == PlayerDevice.Player1;
            Vector2 pos = Vector2.Zero;
            HudScale.ConvertCameraPosition(new Vector2(0, player1 ? 146 : 26), ref pos);
            if (player1)
            {
                pos.Y -= HudScale.CameraScaleSafeRegionTL.Y - 8;
            }
            healthBar = new HudBar(owner.ObjectLayer, tLayer, new Color(224, 0, 0), pos, 1, 10, true);
        }

        /// <summary>
        /// Shows or hides the health bar; subclasses hide their own elements.
        /// </summary>
        public virtual void SetVisible(bool isVisible)
        {
            healthBar.SetVisible(isVisible);
        }

        /// <summary>
        /// Refreshes the HUD from its owner; runs every frame.
        /// </summary>
        public virtual void Update()
        {
            UpdateBars();
        }

        /// <summary>
        /// Sets the health bar from the owner's health: full (10) at maximum health.
        /// </summary>
        protected virtual void UpdateBars()
        {
            healthBar.UpdateBar(10 * MathHelper.Clamp(owner.Health / owner.MaxHealth, 0, 1));
        }
    }
}
