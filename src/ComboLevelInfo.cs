namespace Invasion
{
    /// <summary>
    /// This structure contains information regarding the classification of a combo level such as "Great",
    /// "Excellent", "Awesome" etc.
    /// 
    /// </summary>
    public struct ComboLevelInfo
    {
        /// <summary>
        /// A combo level is bounded by a floor and a ceiling, with separate rates for rising and
        /// falling.
        /// </summary>
        public float fFloor;
        public float fCeiling;
        public float fUpRate;
        public float fDownRate;
    }
}
