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
    public class TweenActor : Layer
    {
        protected TweenActor()
        {
        }
        public TweenActor(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
        {
        }
        public List<TweenAnimation> Anims { get; set; }
        public TweenAnimation CurrentAnim { get; set; }
        public int CurrentAnimIndex { get; set; }
        public Vector3 FaceLeftDev { get; set; }
        public bool FaceRight { get; set; }
        public bool IsChanged { get; set; }
        public List<Limb> Limbs { get; set; }
        public Vector2 Scale { get; set; }
        public Shader Shader { get; set; }
        public float TimeMultiplier { get; set; }
        public Matrix Transform { get; set; }
        public virtual Limb FindLimb(string name)
        {
            return default;
        }
        public virtual void SortLimbs()
        {
        }
        public virtual void UnattachLimb(Limb limb)
        {
        }
    }
}
