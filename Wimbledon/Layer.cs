using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// One layer of the scene, seen through its camera. The SceneManager updates active layers
    /// and draws visible ones in order of Depth, lowest first.
    /// </summary>
    public class Layer : Entity2D
    {
        protected SceneManager sceneManager;
        protected Camera camera;
        protected bool postProcessable;
        protected float timeDelta;

        public Layer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
        {
            this.sceneManager = sceneManager;
            this.camera = camera;
            Pos = new Vector2(pos.X, pos.Y);
            Depth = depth;
            Name = name;
            postProcessable = true;
        }

        #region Properties

        public SceneManager SceneManager
        {
            get { return sceneManager; }
        }

        public Camera LayerCamera
        {
            get { return camera; }
        }

        public int Depth { get; set; }

        /// <summary>
        /// How far the layer moves with the camera: 0 is fixed in the world, 1 fixed on screen.
        /// A point at x on the layer is seen at world x + camera left * Parallax.X.
        /// </summary>
        public Vector2 Parallax { get; set; }

        /// <summary>
        /// Whether the layer is drawn through the rendering chain (the scene picture) or over it.
        /// </summary>
        public bool PostProcessable
        {
            get { return postProcessable; }
            set { postProcessable = value; }
        }

        /// <summary>
        /// Time of the current update, in frames of 1/60 s.
        /// </summary>
        public float TimeDelta
        {
            get { return timeDelta; }
            set { timeDelta = value; }
        }

        /// <summary>
        /// From the layer's space to back-buffer pixels: parallax, then the camera's view.
        /// </summary>
        public Matrix View
        {
            get
            {
                return Matrix.CreateTranslation(Parallax.X * camera.TopLeftPos.X, Parallax.Y * camera.TopLeftPos.Y, 0) * camera.View;
            }
        }

        #endregion

        /// <summary>
        /// Stops the layer being updated or drawn; RemoveAndDisposeLayer calls it.
        /// </summary>
        public virtual void Dispose()
        {
            IsActive = false;
            Visible = false;
        }

        /// <summary>
        /// A plain layer has nothing of its own to draw.
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// Reads the Depth and Parallax ("x,y") attributes where present.
        /// </summary>
        public virtual void Import(XElement node)
        {
            if (node.Attribute("Depth") != null)
                Depth = (int)node.Attribute("Depth");
            if (node.Attribute("Parallax") != null)
                Parallax = MathFunctions.Vector2FromString((string)node.Attribute("Parallax"));
        }
    }
}
