namespace Wimbledon
{
    /// <summary>
    /// A character's heads-up display.
    /// </summary>
    public interface IHud
    {
        /// <summary>
        /// Shows or hides the display.
        /// </summary>
        void SetVisible(bool visible);
    }
}
