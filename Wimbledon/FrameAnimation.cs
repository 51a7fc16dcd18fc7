using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A list of frames shown one after another, each for its AnimLength in milliseconds, looping
    /// or stopping on the last.
    /// </summary>
    public class FrameAnimation
    {
        /// <param name="animCounter">Milliseconds already spent on the first frame.</param>
        public FrameAnimation(int animCounter, bool loop)
        {
            Frames = new List<Frame>();
            AnimCounter = animCounter;
            Loop = loop;
        }

        /// <summary>
        /// Milliseconds spent on the current frame.
        /// </summary>
        public float AnimCounter { get; set; }

        public int CurFrame { get; set; }

        /// <summary>
        /// True once a one-shot animation has shown its last frame for its full length.
        /// </summary>
        public bool Finished { get; private set; }

        public List<Frame> Frames { get; private set; }

        public bool Loop { get; set; }

        /// <summary>
        /// Plays the frames from last to first.
        /// </summary>
        public bool Reverse { get; set; }

        public int NumFrames
        {
            get { return Frames.Count; }
        }

        /// <summary>
        /// Null for an animation with no frames.
        /// </summary>
        public Frame CurrentFrame
        {
            get { return Frames.Count > 0 ? Frames[MathHelper.Clamp(CurFrame, 0, Frames.Count - 1)] : null; }
        }

        public Frame LastFrame
        {
            get { return Frames.Count > 0 ? Frames[Frames.Count - 1] : null; }
        }

        /// <summary>
        /// A copy with copies of the frames, so edits to one do not reach the other.
        /// </summary>
        public FrameAnimation Clone()
        {
            FrameAnimation copy = new FrameAnimation(0, Loop);
            copy.Reverse = Reverse;
            copy.CurFrame = CurFrame;
            copy.AnimCounter = AnimCounter;
            foreach (Frame frame in Frames)
                copy.AddFrame(new Frame(frame));
            return copy;
        }

        public virtual void AddDeviation(Vector2 dev)
        {
            foreach (Frame frame in Frames)
                frame.Deviation += dev;
        }

        public virtual void AddFrame(Frame frame)
        {
            Frames.Add(frame);
        }

        public virtual void AppendFramesToAnim(Texture2D texture, Vector2 startPos, Vector2 size, int numFrames, int frameLength)
        {
            AppendFramesToAnim(texture, startPos, size, numFrames, frameLength, false);
        }

        /// <summary>
        /// Adds numFrames frames cut side by side from the sheet, starting at startPos and going
        /// on at the start of the next row when a row runs out.
        /// </summary>
        public virtual void AppendFramesToAnim(Texture2D texture, Vector2 startPos, Vector2 size, int numFrames, int frameLength, bool mirror)
        {
            Vector2 pos = startPos;
            for (int i = 0; i < numFrames; i++)
            {
                if (pos.X + size.X > texture.Width)
                    pos = new Vector2(0, pos.Y + size.Y);
                Frames.Add(new Frame(texture, pos, size, Vector2.Zero, frameLength, mirror, true));
                pos.X += size.X;
            }
        }

        /// <summary>
        /// Scales every frame's length, e.g. 2 plays the animation at half speed.
        /// </summary>
        public virtual void FrameLengthMultiplier(float multiplier)
        {
            foreach (Frame frame in Frames)
                frame.AnimLength = (int)(frame.AnimLength * multiplier);
        }

        /// <summary>
        /// Back to the first frame (the last when reversed), not finished.
        /// </summary>
        public virtual void Reset()
        {
            CurFrame = Reverse ? Frames.Count - 1 : 0;
            AnimCounter = 0;
            Finished = false;
        }

        /// <summary>
        /// Moves the animation on by the given milliseconds.
        /// </summary>
        public virtual void Update(float milliseconds)
        {
            if (Frames.Count == 0 || Finished)
                return;
            AnimCounter += milliseconds;
            while (CurrentFrame.AnimLength > 0 && AnimCounter >= CurrentFrame.AnimLength)
            {
                int next = CurFrame + (Reverse ? -1 : 1);
                if (next < 0 || next >= Frames.Count)
                {
                    if (!Loop)
                    {
                        Finished = true;
                        return;
                    }
                    next = Reverse ? Frames.Count - 1 : 0;
                }
                AnimCounter -= CurrentFrame.AnimLength;
                CurFrame = next;
            }
        }

        /// <summary>
        /// Fills mirror with copies of source's frames drawn flipped left to right.
        /// </summary>
        public static void SetMirrorAnimation(FrameAnimation source, FrameAnimation mirror)
        {
            mirror.Frames.Clear();
            foreach (Frame frame in source.Frames)
            {
                Frame copy = new Frame(frame);
                copy.Mirror = !frame.Mirror;
                mirror.AddFrame(copy);
            }
            mirror.Loop = source.Loop;
        }
    }
}
