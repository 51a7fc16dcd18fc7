using System;
using System.Diagnostics;

namespace Wimbledon
{
    /// <summary>
    /// Clock readings for timers and random offsets.
    /// </summary>
    public static class TimeHelper
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly float randomOffset = (float)(new Random().NextDouble() * 100000);

        /// <summary>
        /// Milliseconds since the program started.
        /// </summary>
        public static float GetTotalTicks
        {
            get { return (float)clock.Elapsed.TotalMilliseconds; }
        }

        /// <summary>
        /// Milliseconds since the program started plus an offset drawn once at random, so that
        /// bobbing and wobbling driven by it differ from run to run.
        /// </summary>
        public static float GetRandTicks
        {
            get { return GetTotalTicks + randomOffset; }
        }
    }
}
