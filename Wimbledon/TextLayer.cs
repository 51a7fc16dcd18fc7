using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A layer of texts placed in screen pixels, so they stay put as the camera moves.
    /// </summary>
    public class TextLayer : Layer
    {
        private readonly List<AnimatedText> texts = new List<AnimatedText>();

        public TextLayer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
        }

        public virtual void AddText(AnimatedText text)
        {
            texts.Add(text);
        }

        public override void Draw()
        {
            sceneManager.SpriteBatch.Begin();
            foreach (AnimatedText text in texts)
                text.Draw(sceneManager.SpriteBatch);
            sceneManager.SpriteBatch.End();
        }

        public override void Dispose()
        {
            texts.Clear();
            base.Dispose();
        }
    }
}
