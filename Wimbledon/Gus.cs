using System;

namespace Wimbledon
{
    /// <summary>
    /// The engine's random numbers.
    /// </summary>
    public static class Gus
    {
        static readonly Random random = new Random();

        /// <summary>
        /// A random whole number from min up to, not including, max.
        /// </summary>
        public static int NextInt(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }
}
