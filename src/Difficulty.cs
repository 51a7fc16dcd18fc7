using System;

namespace Invasion
{
    /// <summary>
    /// Enum that denotes the selectable difficulty levels of the game.
    /// </summary>
    public enum Difficulty
    {
        /// <summary>
        /// Listed from easiest to hardest, so the numeric values rise with difficulty.
        /// </summary>
        Easy,
        Normal,
        Hard
    }
}
