using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A textured quad: a rectangle of a texture placed by position, origin, scale, roll (in
    /// degrees) and mirror flags, then by Transform; its picture comes from the current frame of
    /// its frame animations (or the whole Dimensions of Texture when it has none), and each
    /// corner has its own colour. Tile builds on it.
    /// </summary>
    public class TexturedPrimitive : Entity2D
    {
        #region Declarations

        private Vector2 dimensions;
        private Texture2D texture;
        private readonly VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];

        #endregion

        protected TexturedPrimitive()
        {
            Animations = new List<FrameAnimation>();
            VertColors = new[] { Color.White, Color.White, Color.White, Color.White };
            Scale = Vector2.One;
            Transform = Matrix.Identity;
            Animate = true;
            AnimMul = 1;
        }

        #region Properties

        /// <summary>
        /// The tile's texture; a tile built only from frames has its current frame's.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture ?? (CurrentFrame != null ? CurrentFrame.Texture : null); }
            set { texture = value; }
        }

        public List<FrameAnimation> Animations { get; private set; }

        public int CurAnim { get; set; }

        /// <summary>
        /// Whether Update moves the frame animation on.
        /// </summary>
        public bool Animate { get; set; }

        /// <summary>
        /// Speed of the frame animation: 0.5 is half speed, 0 stops it.
        /// </summary>
        public float AnimMul { get; set; }

        public Vector3 Origin { get; set; }

        public Vector2 Scale { get; set; }

        /// <summary>
        /// Rotation about the origin, in degrees, clockwise on screen.
        /// </summary>
        public float Roll { get; set; }

        public bool MirrorHorizontal { get; set; }

        public bool MirrorVertical { get; set; }

        /// <summary>
        /// Applied after the tile's own placement, e.g. the world matrix of the body it rides on.
        /// </summary>
        public Matrix Transform { get; set; }

        /// <summary>
        /// Colours of the top left, top right, bottom left and bottom right corners.
        /// </summary>
        public Color[] VertColors { get; private set; }

        public FrameAnimation CurrentAnimation
        {
            get { return CurAnim >= 0 && CurAnim < Animations.Count ? Animations[CurAnim] : null; }
        }

        public Frame CurrentFrame
        {
            get { return CurrentAnimation == null ? null : CurrentAnimation.CurrentFrame; }
        }

        public Frame LastFrame
        {
            get { return CurrentAnimation == null ? null : CurrentAnimation.LastFrame; }
        }

        /// <summary>
        /// Unscaled size of the picture: the current frame's, or the tile's own without frames.
        /// </summary>
        public Vector2 Dimensions
        {
            get { return CurrentFrame == null ? dimensions : new Vector2(CurrentFrame.Width, CurrentFrame.Height); }
            set
            {
                if (CurrentFrame == null)
                    dimensions = value;
                else
                {
                    CurrentFrame.Width = (int)value.X;
                    CurrentFrame.Height = (int)value.Y;
                }
            }
        }

        /// <summary>
        /// Scaled width.
        /// </summary>
        public float Width
        {
            get { return Math.Abs(Dimensions.X * Scale.X); }
        }

        public float Height
        {
            get { return Math.Abs(Dimensions.Y * Scale.Y); }
        }

        /// <summary>
        /// The world rectangle round the drawn quad.
        /// </summary>
        public RectangleF Rect
        {
            get
            {
                ComputeVertices();
                Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
                foreach (VertexPositionColorTexture v in vertices)
                {
                    min = Vector2.Min(min, new Vector2(v.Position.X, v.Position.Y));
                    max = Vector2.Max(max, new Vector2(v.Position.X, v.Position.Y));
                }
                return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
            }
        }

        /// <summary>
        /// World centre of the drawn quad.
        /// </summary>
        public Vector2 Centre
        {
            get
            {
                ComputeVertices();
                Vector3 sum = Vector3.Zero;
                foreach (VertexPositionColorTexture v in vertices)
                    sum += v.Position;
                return new Vector2(sum.X, sum.Y) / 4f;
            }
        }

        /// <summary>
        /// The texture the current frame draws from.
        /// </summary>
        public Texture2D DrawTexture
        {
            get { return CurrentFrame != null && CurrentFrame.Texture != null ? CurrentFrame.Texture : Texture; }
        }

        /// <summary>
        /// The four corners (top left, top right, bottom left, bottom right) as of the last
        /// ComputeVertices, as a triangle strip.
        /// </summary>
        public VertexPositionColorTexture[] Vertices
        {
            get { return vertices; }
        }

        /// <summary>
        /// Where the picture's origin lands in the world: scale, roll, position, then Transform.
        /// </summary>
        protected virtual Matrix PlacementMatrix
        {
            get
            {
                return Matrix.CreateScale(Scale.X, Scale.Y, 1) * Matrix.CreateRotationZ(MathHelper.ToRadians(Roll))
                    * Matrix.CreateTranslation(PosX, PosY, 0) * Transform;
            }
        }

        #endregion

        #region Methods

        public virtual void AddAnimation(FrameAnimation animation)
        {
            Animations.Add(animation);
        }

        /// <summary>
        /// Switches to another animation and starts it from its beginning; the current one is
        /// left playing.
        /// </summary>
        public override void SetAnimation(int anim)
        {
            if (anim == CurAnim)
                return;
            CurAnim = anim;
            if (CurrentAnimation != null)
                CurrentAnimation.Reset();
        }

        /// <summary>
        /// Works out the corners' world positions, texture coordinates and colours.
        /// </summary>
        public virtual void ComputeVertices()
        {
            Frame frame = CurrentFrame;
            Vector2 size = Dimensions;
            Vector2 corner = frame == null ? Vector2.Zero : frame.TextureCoordinate;
            Vector2 offset = (frame == null ? Vector2.Zero : frame.Deviation) - new Vector2(Origin.X, Origin.Y);
            Texture2D texture = DrawTexture;
            Vector2 texel = texture == null ? Vector2.Zero : new Vector2(1f / texture.Width, 1f / texture.Height);
            bool flipX = MirrorHorizontal ^ (frame != null && frame.Mirror);
            Matrix placement = PlacementMatrix;
            for (int i = 0; i < 4; i++)
            {
                Vector2 local = new Vector2(i % 2, i / 2) * size;
                Vector2 source = new Vector2(flipX ? size.X - local.X : local.X, MirrorVertical ? size.Y - local.Y : local.Y);
                vertices[i] = new VertexPositionColorTexture(
                    new Vector3(Vector2.Transform(local + offset, placement), 0), VertColors[i], (corner + source) * texel);
            }
            if (frame != null)
                frame.IsChanged = false;
        }

        /// <summary>
        /// Sets the texture of the tile and of every frame of every animation.
        /// </summary>
        public virtual void SetAllTexture(Texture2D texture)
        {
            Texture = texture;
            foreach (FrameAnimation animation in Animations)
                foreach (Frame frame in animation.Frames)
                    frame.Texture = texture;
        }

        public virtual void SetAlpha(byte alpha)
        {
            for (int i = 0; i < 4; i++)
                VertColors[i].A = alpha;
        }

        /// <summary>
        /// Colours one corner (0 to 3), or all four for -1.
        /// </summary>
        public virtual void SetVertColour(int vertex, Color colour)
        {
            for (int i = 0; i < 4; i++)
                if (vertex == -1 || vertex == i)
                    VertColors[i] = colour;
        }

        /// <summary>
        /// Moves the frame animation on by timeDelta (frames of 1/60 s) and works out the
        /// vertices; Update(0) only refreshes them.
        /// </summary>
        public virtual void Update(float timeDelta)
        {
            if (Animate && CurrentAnimation != null)
                CurrentAnimation.Update(timeDelta * SceneManager.MillisecondsPerFrame * AnimMul);
            ComputeVertices();
        }

        #endregion
    }
}
