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
    public class Layer : Entity2D
    {
        protected Layer()
        {
        }
        public Layer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
        {
        }
        protected Camera camera;
        protected bool postProcessable;
        protected float timeDelta;
        public int Depth { get; set; }
        public Camera LayerCamera { get; set; }
        public Vector2 Parallax { get; set; }
        public bool PostProcessable { get; set; }
        public SceneManager SceneManager { get; set; }
        public float TimeDelta { get; set; }
        public virtual void Dispose()
        {
        }
        public virtual void Draw()
        {
        }
        public virtual void Import(XElement node)
        {
        }
    }
}
