using System;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A flat 2D camera. Its position is the centre of the view and it sees Perspective (width by
    /// height) world pixels, stretched over the back buffer. Moving the camera (PosX, PosY,
    /// Position) moves its target with it; setting only the target (PosTargetX, PosTargetY) makes
    /// Update glide the camera there.
    /// </summary>
    public class Camera
    {
        #region Declarations

        private Vector3 position;
        private Vector3 target;

        #endregion

        public Camera(Vector3 pos, Vector3 target, int width, int height)
        {
            position = pos;
            this.target = target;
            Perspective = new Vector2(width, height);
        }

        #region Properties

        /// <summary>
        /// Width and height of the view in world pixels.
        /// </summary>
        public Vector2 Perspective { get; private set; }

        public float PersWidth
        {
            get { return Perspective.X; }
        }

        public float PersHeight
        {
            get { return Perspective.Y; }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                target += new Vector3(value.X - position.X, value.Y - position.Y, 0);
                position = value;
            }
        }

        public float PosX
        {
            get { return position.X; }
            set { Position = new Vector3(value, position.Y, position.Z); }
        }

        public float PosY
        {
            get { return position.Y; }
            set { Position = new Vector3(position.X, value, position.Z); }
        }

        /// <summary>
        /// Where the camera is heading; it equals the position once Update has caught up.
        /// </summary>
        public Vector3 Target
        {
            get { return target; }
        }

        public float PosTargetX
        {
            get { return target.X; }
            set { target.X = value; }
        }

        public float PosTargetY
        {
            get { return target.Y; }
            set { target.Y = value; }
        }

        public Vector2 TopLeftPos
        {
            get { return new Vector2(position.X, position.Y) - Perspective / 2f; }
        }

        public Vector2 BottomRightPos
        {
            get { return TopLeftPos + Perspective; }
        }

        public Vector2 TopLeftTarget
        {
            get { return new Vector2(target.X, target.Y) - Perspective / 2f; }
        }

        public Vector2 BottomRightTarget
        {
            get { return TopLeftTarget + Perspective; }
        }

        /// <summary>
        /// The world rectangle in view.
        /// </summary>
        public RectangleF Rect
        {
            get { return new RectangleF(TopLeftPos.X, TopLeftPos.Y, PersWidth, PersHeight); }
        }

        /// <summary>
        /// From world pixels to back-buffer pixels.
        /// </summary>
        public Matrix View
        {
            get
            {
                Vector2 stretch = WimbledonSettings.Display.BackBufferDimensions / Perspective;
                return Matrix.CreateTranslation(-TopLeftPos.X, -TopLeftPos.Y, 0) * Matrix.CreateScale(stretch.X, stretch.Y, 1);
            }
        }

        /// <summary>
        /// Every camera here draws flat (orthographic); kept as the caller set it.
        /// </summary>
        public bool IsFlat { get; set; }

        /// <summary>
        /// Set while scripted scenes hold the heroes' controls.
        /// </summary>
        public bool LockedControls { get; set; }

        /// <summary>
        /// Set when the view should follow the first player only.
        /// </summary>
        public bool RestrictTo1PView { get; set; }

        #endregion

        /// <summary>
        /// Glides the camera a tenth of the way to its target per frame of 1/60 s.
        /// </summary>
        public virtual void Update(float timeDelta)
        {
            float amount = 1f - (float)Math.Pow(0.9, timeDelta);
            position.X = MathHelper.Lerp(position.X, target.X, amount);
            position.Y = MathHelper.Lerp(position.Y, target.Y, amount);
        }
    }
}
