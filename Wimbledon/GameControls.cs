using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// A player's named controls, each bound to a key and a pad button and read from the
    /// frame states InputHelper keeps. Names are matched without regard to case; a name never
    /// added reads as not pressed.
    /// </summary>
    public class GameControls
    {
        #region Fields

        readonly Dictionary<string, InputKey> inputs = new Dictionary<string, InputKey>(StringComparer.OrdinalIgnoreCase);
        readonly PlayerDevice playerDevice;

        #endregion

        /// <summary>
        /// Controls for the device. The object layer is the one whose character they drive;
        /// reading input does not depend on it.
        /// </summary>
        public GameControls(PlayerDevice playerDevice, ObjectLayer objectLayer)
        {
            this.playerDevice = playerDevice;
            Enable = true;
            UseCheckInput = true;
        }

        #region Properties

        /// <summary>
        /// Disabled controls read as not pressed, except those a script feeds.
        /// </summary>
        public bool Enable { get; set; }

        public PlayerDevice PlayerDevice
        {
            get { return playerDevice; }
        }

        /// <summary>
        /// The pad of the device's player, as InputHelper binds it now.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return IsPlayer2 ? InputHelper.Player2Index : InputHelper.Player1Index; }
        }

        /// <summary>
        /// Reads only the pad at PlayerIndex; otherwise any pad drives the controls.
        /// </summary>
        public bool RestrictToPad { get; set; }

        /// <summary>
        /// New presses wait out InputHelper.InputTime (on by default).
        /// </summary>
        public bool UseCheckInput { get; set; }

        /// <summary>
        /// Whether the control is held.
        /// </summary>
        public bool this[string input]
        {
            get { return this[input, true]; }
        }

        /// <summary>
        /// Whether the control is held (held true) or was pressed this frame (held false).
        /// </summary>
        public bool this[string input, bool held]
        {
            get
            {
                InputKey key;
                if (!inputs.TryGetValue(input, out key))
                {
                    return false;
                }
                if (key.Fed)
                {
                    return true;
                }
                if (!Enable)
                {
                    return false;
                }
                if (held)
                {
                    return IsDown(key, false);
                }
                if (UseCheckInput && InputHelper.InputTime > 0)
                {
                    return false;
                }
                return IsDown(key, false) && !IsDown(key, true);
            }
        }

        bool IsPlayer2
        {
            get
            {
                return playerDevice == PlayerDevice.Device2 || playerDevice == PlayerDevice.Gamepad1 ||
                    playerDevice == PlayerDevice.Trooper || playerDevice == PlayerDevice.secondary;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Binds a named control; a name added again is bound anew.
        /// </summary>
        public virtual void AddInput(string name, Keys key, GamePadKeys button)
        {
            inputs[name] = new InputKey(key, button);
        }

        /// <summary>
        /// The named control, for scripts to feed.
        /// </summary>
        public virtual InputKey Keys(string name)
        {
            return inputs[name];
        }

        bool IsDown(InputKey key, bool lastFrame)
        {
            if (!IsPlayer2 && InputHelper.IsKeyDown(key.Key, lastFrame))
            {
                return true;
            }
            return InputHelper.IsButtonDown(key.Button, RestrictToPad ? PlayerIndex : (PlayerIndex?)null, lastFrame);
        }

        #endregion
    }
}
