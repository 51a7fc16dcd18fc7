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
    public class Tile : Entity2D
    {
        protected Tile()
        {
        }
        public Tile(TileLayer owner)
        {
        }
        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos)
        {
        }
        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin)
        {
        }
        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin, Vector2 scale, Vector3 rotation)
        {
        }
        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin, Vector2 scale, Vector3 rotation, bool mirrorHorizontal, bool mirrorVertical)
        {
        }
        public bool Animate { get; set; }
        public List<FrameAnimation> Animations { get; set; }
        public float AnimMul { get; set; }
        public Vector2 Centre { get; set; }
        public int CurAnim { get; set; }
        public FrameAnimation CurrentAnimation { get; set; }
        public Frame CurrentFrame { get; set; }
        public Vector2 Dimensions { get; set; }
        public float Height { get; set; }
        public Frame LastFrame { get; set; }
        public bool MirrorHorizontal { get; set; }
        public bool MirrorVertical { get; set; }
        public Vector3 Origin { get; set; }
        public TileLayer Owner { get; set; }
        public RectangleF Rect { get; set; }
        public float Roll { get; set; }
        public Vector2 Scale { get; set; }
        public Texture2D Texture { get; set; }
        public Matrix Transform { get; set; }
        public Color[] VertColors { get; set; }
        public float Width { get; set; }
        public virtual void AddAnimation(FrameAnimation animation)
        {
        }
        public virtual void CloneInfo(Tile source)
        {
        }
        public virtual void ComputeVertices()
        {
        }
        public virtual void Import(XElement node)
        {
        }
        public virtual void SetAllTexture(Texture2D texture)
        {
        }
        public virtual void SetAlpha(byte alpha)
        {
        }
        public virtual void SetVertColour(int vertex, Color colour)
        {
        }
        public virtual void Update(float timeDelta)
        {
        }
    }
}
