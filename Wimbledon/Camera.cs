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
    public class Camera
    {
        protected Camera()
        {
        }
        public Camera(Vector3 pos, Vector3 target, int width, int height)
        {
        }
        public Vector2 BottomRightPos { get; set; }
        public Vector2 BottomRightTarget { get; set; }
        public bool IsFlat { get; set; }
        public bool LockedControls { get; set; }
        public float PersHeight { get; set; }
        public Vector2 Perspective { get; set; }
        public float PersWidth { get; set; }
        public Vector3 Position { get; set; }
        public float PosTargetX { get; set; }
        public float PosTargetY { get; set; }
        public float PosX { get; set; }
        public float PosY { get; set; }
        public RectangleF Rect { get; set; }
        public bool RestrictTo1PView { get; set; }
        public Vector3 Target { get; set; }
        public Vector2 TopLeftPos { get; set; }
        public Vector2 TopLeftTarget { get; set; }
        public virtual void Update(float timeDelta)
        {
        }
    }
}
