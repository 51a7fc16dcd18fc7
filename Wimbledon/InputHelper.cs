using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// The keyboard and the four pads as they are this frame and were last frame, which pad
    /// belongs to which player, and the menu input delay. The host calls Update once a frame;
    /// every GameControls reads its state from here.
    /// </summary>
    public static class InputHelper
    {
        #region Fields

        static KeyboardState keyboard, lastKeyboard;
        static readonly GamePadState[] pads = new GamePadState[4];
        static readonly GamePadState[] lastPads = new GamePadState[4];

        #endregion

        #region Properties

        /// <summary>
        /// Frames left during which controls that use the check ignore new presses. A menu sets
        /// it (30 is half a second) so the press that opened it does not also choose an entry.
        /// </summary>
        public static int InputTime { get; set; }

        /// <summary>
        /// The keyboard plus every connected pad.
        /// </summary>
        public static int NumDevicesConnected
        {
            get
            {
                int count = 1;
                foreach (GamePadState pad in pads)
                {
                    if (pad.IsConnected)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public static PlayerIndex Player1Index { get; set; } = PlayerIndex.One;

        public static PlayerIndex Player2Index { get; set; } = PlayerIndex.Two;

        #endregion

        #region Methods

        /// <summary>
        /// Gives player 1 the first pad and player 2 the second again.
        /// </summary>
        public static void ResetControllerIndexBindings()
        {
            Player1Index = PlayerIndex.One;
            Player2Index = PlayerIndex.Two;
        }

        /// <summary>
        /// Takes this frame's keyboard and pad states and counts the input delay down.
        /// </summary>
        public static void Update()
        {
            Update(Keyboard.GetState());
        }

        /// <summary>
        /// As Update, with the keyboard state given (tests drive the keyboard through this).
        /// </summary>
        public static void Update(KeyboardState keyboardState)
        {
            lastKeyboard = keyboard;
            keyboard = keyboardState;
            for (int i = 0; i < pads.Length; i++)
            {
                lastPads[i] = pads[i];
                pads[i] = GamePad.GetState((PlayerIndex)i);
            }
            if (InputTime > 0)
            {
                InputTime--;
            }
        }

        /// <summary>
        /// Whether the key is down this frame, or last frame.
        /// </summary>
        internal static bool IsKeyDown(Keys key, bool lastFrame)
        {
            return (lastFrame ? lastKeyboard : keyboard).IsKeyDown(key);
        }

        /// <summary>
        /// Whether the button is down on the given pad, or on any pad when pad is null; this
        /// frame, or last frame.
        /// </summary>
        internal static bool IsButtonDown(Buttons button, PlayerIndex? pad, bool lastFrame)
        {
            GamePadState[] states = lastFrame ? lastPads : pads;
            if (pad.HasValue)
            {
                return states[(int)pad.Value].IsButtonDown(button);
            }
            foreach (GamePadState state in states)
            {
                if (state.IsButtonDown(button))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
