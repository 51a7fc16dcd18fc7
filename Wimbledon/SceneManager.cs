using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// The scene: its layers, the media they draw with, and the rendering chain. Layers that are
    /// PostProcessable are drawn, lowest Depth first, into the scene picture, which goes to the
    /// screen through the chain; the other layers are then drawn over it, also by Depth.
    /// </summary>
    public class SceneManager
    {
        #region Declarations

        /// <summary>
        /// Length of one frame at 60 frames a second: the unit of the layers' TimeDelta.
        /// </summary>
        public const float MillisecondsPerFrame = 1000f / 60f;

        private readonly BasicEffect quadEffect;
        private readonly Dictionary<Blend, BlendState> blendStates = new Dictionary<Blend, BlendState>();
        private RenderTarget2D scenePicture;
        private string captionText;

        #endregion

        public SceneManager(GraphicsDevice graphics)
        {
            Graphics = graphics;
            Media = new MediaManager(graphics);
            SpriteBatch = new SpriteBatch(graphics);
            Layers = new List<Layer>();
            RenderingChain = new RenderingChain();
            Bloom = new Bloom();
            quadEffect = new BasicEffect(graphics);
            quadEffect.TextureEnabled = true;
            quadEffect.VertexColorEnabled = true;
        }

        #region Properties

        public GraphicsDevice Graphics { get; private set; }

        public MediaManager Media { get; private set; }

        public SpriteBatch SpriteBatch { get; private set; }

        public List<Layer> Layers { get; private set; }

        public RenderingChain RenderingChain { get; private set; }

        public Bloom Bloom { get; private set; }

        /// <summary>
        /// The font captions are drawn in; without one they are not drawn.
        /// </summary>
        public SpriteFont CaptionFont { get; set; }

        #endregion

        #region Layers

        public virtual void AddLayer(Layer layer)
        {
            if (!Layers.Contains(layer))
                Layers.Add(layer);
        }

        /// <summary>
        /// The first layer with that name, or null. Every layer sits directly in the scene, so a
        /// recursive search finds the same.
        /// </summary>
        public virtual Layer FindLayer(string name, bool recursive)
        {
            return Layers.Find(layer => layer.Name == name);
        }

        public virtual void RemoveLayer(Layer layer)
        {
            Layers.Remove(layer);
        }

        public virtual void RemoveAndDisposeLayer(Layer layer)
        {
            Layers.Remove(layer);
            layer.Dispose();
        }

        /// <summary>
        /// Adds a pass to the end of the rendering chain.
        /// </summary>
        public virtual Shader AddPass(string effectFile, string technique)
        {
            Shader pass = new Shader(effectFile, technique);
            RenderingChain.Passes.Add(pass);
            return pass;
        }

        /// <summary>
        /// A line shown centred low on the screen; empty or null hides it.
        /// </summary>
        public virtual void SetCaptionText(string text)
        {
            captionText = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates every active layer, giving each the time in frames of 1/60 s. Layers added
        /// during the update wait for the next one; layers removed during it are skipped.
        /// </summary>
        /// <param name="timeDelta">Milliseconds since the last update.</param>
        public virtual void Update(float timeDelta)
        {
            float frames = timeDelta / MillisecondsPerFrame;
            Bloom.Update(frames);
            foreach (Layer layer in Layers.ToArray())
            {
                if (layer.IsActive && Layers.Contains(layer))
                {
                    layer.TimeDelta = frames;
                    layer.Update();
                }
            }
        }

        /// <summary>
        /// Draws the scene over the whole screen; the game draws its screens after it.
        /// </summary>
        public virtual void Draw()
        {
            List<Layer> visible = Layers.Where(layer => layer.Visible).OrderBy(layer => layer.Depth).ToList();
            Point size = WimbledonSettings.Display.BackBufferDimensions.ToPoint();
            if (scenePicture == null || scenePicture.Width != size.X || scenePicture.Height != size.Y)
                scenePicture = new RenderTarget2D(Graphics, size.X, size.Y);

            Graphics.SetRenderTarget(scenePicture);
            Graphics.Clear(Color.Black);
            foreach (Layer layer in visible.Where(layer => layer.PostProcessable))
                layer.Draw();
            Graphics.SetRenderTarget(null);

            // The chain's passes are stand-ins drawing with SpriteBatch's default, so the picture
            // goes through as one copy; the bloom adds it again while it glows.
            Rectangle screen = Graphics.Viewport.Bounds;
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            SpriteBatch.Draw(scenePicture, screen, Color.White);
            SpriteBatch.End();
            if (Bloom.Intensity > 0)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                SpriteBatch.Draw(scenePicture, screen, Color.White * (Bloom.Intensity * 0.5f));
                SpriteBatch.End();
            }

            foreach (Layer layer in visible.Where(layer => !layer.PostProcessable))
                layer.Draw();

            if (CaptionFont != null && !string.IsNullOrEmpty(captionText))
            {
                Vector2 measure = CaptionFont.MeasureString(captionText);
                SpriteBatch.Begin();
                SpriteBatch.DrawString(CaptionFont, captionText, new Vector2((screen.Width - measure.X) / 2f, screen.Height * 0.8f), Color.White);
                SpriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the visible primitives as textured quads, in list order, through a view from
        /// their layer's space to back-buffer pixels. Their colour is blended with
        /// SourceAlpha over the given destination blend.
        /// </summary>
        internal void DrawPrimitives(IEnumerable<TexturedPrimitive> primitives, Matrix view, Blend destination)
        {
            BlendState blend;
            if (!blendStates.TryGetValue(destination, out blend))
            {
                blend = new BlendState();
                blend.ColorSourceBlend = blend.AlphaSourceBlend = Blend.SourceAlpha;
                blend.ColorDestinationBlend = blend.AlphaDestinationBlend = destination;
                blendStates[destination] = blend;
            }
            Vector2 size = WimbledonSettings.Display.BackBufferDimensions;
            Graphics.BlendState = blend;
            Graphics.DepthStencilState = DepthStencilState.None;
            Graphics.RasterizerState = RasterizerState.CullNone;
            Graphics.SamplerStates[0] = SamplerState.PointClamp;
            quadEffect.View = view;
            quadEffect.Projection = Matrix.CreateOrthographicOffCenter(0, size.X, size.Y, 0, 0, 1);
            foreach (TexturedPrimitive primitive in primitives)
            {
                if (!primitive.Visible || primitive.DrawTexture == null)
                    continue;
                primitive.ComputeVertices();
                quadEffect.Texture = primitive.DrawTexture;
                quadEffect.CurrentTechnique.Passes[0].Apply();
                Graphics.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitive.Vertices, 0, 2);
            }
        }

        #endregion
    }
}
