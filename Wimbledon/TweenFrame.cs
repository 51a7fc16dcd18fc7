using System.Collections.Generic;

namespace Wimbledon
{
    /// <summary>
    /// A key frame of a tween animation: the limbs' poses at FrameTime from the start.
    /// </summary>
    public class TweenFrame
    {
        public TweenFrame(int frameTime)
        {
            FrameTime = frameTime;
            TweenTiles = new List<TweenTile>();
        }

        public int FrameTime { get; private set; }

        /// <summary>
        /// Poses in the same order in every key frame of an animation.
        /// </summary>
        public List<TweenTile> TweenTiles { get; private set; }
    }
}
