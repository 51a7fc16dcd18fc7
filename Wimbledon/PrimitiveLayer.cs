/*
 * Holds Quads and draws each one as the white texture stretched over its Bounds and tinted its
 * Colour, in the order they were added, through the layer's View with non-premultiplied alpha
 * blending.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A layer of coloured rectangles (Quads).
    /// </summary>
    public class PrimitiveLayer : Layer
    {
        private readonly List<Quad> quads = new List<Quad>();

        public PrimitiveLayer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
        }

        public virtual void AddObject(Quad quad)
        {
            quads.Add(quad);
        }

        public virtual void RemoveObject(Quad quad)
        {
            quads.Remove(quad);
        }

        public override void Draw()
        {
            sceneManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, View);
            // Bounds changes only when the quad's MapVerts runs, so a quad moved through Pos is
            // still drawn at its old place until MapVerts is called.
            foreach (Quad quad in quads)
                sceneManager.SpriteBatch.Draw(MediaManager.WhiteTexture, quad.Bounds, quad.Colour);
            sceneManager.SpriteBatch.End();
        }

        public override void Dispose()
        {
            quads.Clear();
            base.Dispose();
        }
    }
}
