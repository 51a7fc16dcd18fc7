using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Key frames of limb poses; between two keys each limb's pose is blended by time. AnimTime
    /// runs from 0 to the last key's FrameTime, in frames of 1/60 s scaled by the time
    /// multipliers.
    /// </summary>
    public class TweenAnimation
    {
        public TweenAnimation(bool loop)
        {
            FrameList = new List<TweenFrame>();
            Loop = loop;
            Animate = true;
            TimeMultiplier = 1;
        }

        #region Properties

        /// <summary>
        /// Key frames in time order.
        /// </summary>
        public List<TweenFrame> FrameList { get; private set; }

        public float AnimTime { get; private set; }

        /// <summary>
        /// Whether the actor's update moves the time on.
        /// </summary>
        public bool Animate { get; set; }

        /// <summary>
        /// True once a one-shot animation has reached its end (its start when reversed).
        /// </summary>
        public bool Finished { get; private set; }

        public bool Loop { get; set; }

        public bool Reverse { get; set; }

        /// <summary>
        /// Speed of this animation on top of the actor's.
        /// </summary>
        public float TimeMultiplier { get; set; }

        public float Length
        {
            get { return FrameList.Count == 0 ? 0 : FrameList[FrameList.Count - 1].FrameTime; }
        }

        /// <summary>
        /// The last key frame reached.
        /// </summary>
        public TweenFrame CurrentFrame
        {
            get { return FrameList[CurrentIndex]; }
        }

        private int CurrentIndex
        {
            get
            {
                int index = 0;
                while (index < FrameList.Count - 1 && FrameList[index + 1].FrameTime <= AnimTime)
                    index++;
                return index;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Jumps to a time and plays on from there.
        /// </summary>
        public virtual void SetTime(float time)
        {
            AnimTime = MathHelper.Clamp(time, 0, Length);
            Finished = false;
        }

        /// <summary>
        /// Back to the start (the end when reversed).
        /// </summary>
        public void Reset()
        {
            SetTime(Reverse ? Length : 0);
        }

        /// <summary>
        /// Moves the time on; a looping animation wraps round, a one-shot stops and is Finished.
        /// </summary>
        public void Update(float time)
        {
            if (!Animate || Finished)
                return;
            float length = Length;
            AnimTime += Reverse ? -time * TimeMultiplier : time * TimeMultiplier;
            if (AnimTime >= 0 && AnimTime <= length)
                return;
            if (Loop && length > 0)
                AnimTime = (AnimTime % length + length) % length;
            else
            {
                AnimTime = Reverse ? 0 : length;
                Finished = true;
            }
        }

        /// <summary>
        /// Sets every posed limb's tween offset, turn and scale for the current time.
        /// </summary>
        public void Pose()
        {
            if (FrameList.Count == 0)
                return;
            int index = CurrentIndex;
            TweenFrame from = FrameList[index];
            TweenFrame to = FrameList[index + 1 < FrameList.Count ? index + 1 : index];
            float amount = to.FrameTime > from.FrameTime ? (AnimTime - from.FrameTime) / (to.FrameTime - from.FrameTime) : 0;
            for (int i = 0; i < from.TweenTiles.Count; i++)
            {
                TweenTile a = from.TweenTiles[i];
                TweenTile b = i < to.TweenTiles.Count ? to.TweenTiles[i] : a;
                a.Limb.tweenPos = Vector2.Lerp(a.Pos, b.Pos, amount);
                a.Limb.tweenRoll = MathHelper.Lerp(a.Rot.Z, b.Rot.Z, amount);
                a.Limb.tweenScale = Vector2.Lerp(a.Scale, b.Scale, amount);
            }
        }

        #endregion
    }
}
