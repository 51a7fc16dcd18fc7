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
    public class FrameAnimation
    {
        protected FrameAnimation()
        {
        }
        public FrameAnimation(int animCounter, bool loop)
        {
        }
        public float AnimCounter { get; set; }
        public int CurFrame { get; set; }
        public bool Finished { get; set; }
        public List<Frame> Frames { get; set; }
        public Frame LastFrame { get; set; }
        public bool Loop { get; set; }
        public int NumFrames { get; set; }
        public bool Reverse { get; set; }
        public virtual void AddDeviation(Vector2 dev)
        {
        }
        public virtual void AddFrame(Frame frame)
        {
        }
        public virtual void AppendFramesToAnim(Texture2D texture, Vector2 startPos, Vector2 size, int numFrames, int frameLength)
        {
        }
        public virtual void AppendFramesToAnim(Texture2D texture, Vector2 startPos, Vector2 size, int numFrames, int frameLength, bool mirror)
        {
        }
        public virtual void FrameLengthMultiplier(float multiplier)
        {
        }
        public virtual void Reset()
        {
        }
        public static void SetMirrorAnimation(FrameAnimation source, FrameAnimation mirror)
        {
        }
    }
}
