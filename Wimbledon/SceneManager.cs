using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public class SceneManager
    {
        protected SceneManager()
        {
        }
        public Bloom Bloom { get; set; }
        public GraphicsDevice Graphics { get; set; }
        public List<Layer> Layers { get; set; }
        public MediaManager Media { get; set; }
        public RenderingChain RenderingChain { get; set; }
        public virtual void AddLayer(Layer layer)
        {
        }
        public virtual Shader AddPass(string effectFile, string technique)
        {
            return default;
        }
        public virtual Layer FindLayer(string name, bool recursive)
        {
            return default;
        }
        public virtual void RemoveAndDisposeLayer(Layer layer)
        {
        }
        public virtual void RemoveLayer(Layer layer)
        {
        }
        public virtual void SetCaptionText(string text)
        {
        }
    }
}
