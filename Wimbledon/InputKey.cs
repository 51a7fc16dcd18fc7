using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// One named control: its keyboard key, its pad button, and whether a script is feeding it
    /// (a fed control reads as held whatever the devices say).
    /// </summary>
    public class InputKey
    {
        internal InputKey(Keys key, GamePadKeys button)
        {
            Key = key;
            Button = (Buttons)button;
        }

        internal Keys Key { get; private set; }

        internal Buttons Button { get; private set; }

        internal bool Fed { get; private set; }

        /// <summary>
        /// Holds the control down, for scripted walks.
        /// </summary>
        public virtual void FeedInput()
        {
            Fed = true;
        }

        /// <summary>
        /// Lets the control go again.
        /// </summary>
        public virtual void UnfeedInput()
        {
            Fed = false;
        }
    }
}
