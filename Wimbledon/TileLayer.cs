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
    public class TileLayer : Layer
    {
        protected TileLayer()
        {
        }
        public TileLayer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
        {
        }
        public Blend BlendMode { get; set; }
        public Vector2 Deviation { get; set; }
        public List<Tile> Tiles { get; set; }
        public virtual void AddTile(Tile tile)
        {
        }
        public virtual void RemoveTile(Tile tile)
        {
        }
    }
}
