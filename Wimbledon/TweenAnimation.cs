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
    public class TweenAnimation
    {
        protected TweenAnimation()
        {
        }
        public bool Animate { get; set; }
        public float AnimTime { get; set; }
        public TweenFrame CurrentFrame { get; set; }
        public bool Finished { get; set; }
        public List<TweenFrame> FrameList { get; set; }
        public bool Loop { get; set; }
        public bool Reverse { get; set; }
        public float TimeMultiplier { get; set; }
        public virtual void SetTime(float time)
        {
        }
    }
}
