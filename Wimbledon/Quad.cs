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
    public class Quad
    {
        protected Quad()
        {
        }
        public Quad(SceneManager sceneManager, Camera camera, Vector3 pos, int width, int height, Color colour)
        {
        }
        public Vector2 Dimensions { get; set; }
        public Vector3 Pos { get; set; }
        public virtual void MapVerts()
        {
        }
    }
}
