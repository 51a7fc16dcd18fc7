namespace Wimbledon
{
    /// <summary>
    /// Ids of the states a character can hold in its state set. Game classes derive from this to
    /// add their own numbers above these.
    /// </summary>
    public abstract class State
    {
        public const int Jump = 1;
        public const int Fall = 3;
        /// <summary>
        /// An attack leap is tracked by the fall that ends it, so it shares the fall id.
        /// </summary>
        public const int Attack = Fall;
        public const int Slide = 9;
    }
}
