using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace RenderClient.Control
{
    /// <summary>
    /// Class with helper methods for keyboard input.
    /// </summary>
    public class KeyboardHelper
    {
        /// <summary>
        /// Raw key code compared in IsDot(Key, int). It matches whatever the Shift state.
        /// </summary>
        public const int OemPeriod = 190;
        /// <summary>
        /// In WPF, Next and PageDown are the same Key value, as are Prior and PageUp. Listing both
        /// adds no extra keys.
        /// </summary>
        private static readonly List<Key> _controlKeys = new List<Key> { Key.Back, Key.CapsLock, Key.Down, Key.End, Key.Enter, Key.Escape, Key.Home, Key.Insert, Key.Left, Key.Next, Key.PageDown, Key.PageUp, Key.Prior, Key.Right, Key.Tab, Key.Up };

        /// <summary>
        /// Checks whether a key input is a digit.
        /// </summary>
        /// <param name="key">The pressed key.</param>
        /// <returns>A value indicating whether the pressed key is a digit.</returns>
        public static bool IsDigit(Key key)
        {
            // Top-row digits with Shift held type symbols, so they are rejected. Numpad digits
            // pass regardless of Shift.
            bool isShift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            bool isDigit;
            if (key >= Key.D0 && key <= Key.D9 && !isShift)
            {
                isDigit = true;
            }
            //numpad key check
            else if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                isDigit = true;
            }
            else
            {
                isDigit = false;
            }

            return isDigit;
        }

        /// <summary>
        /// Check whether a key input is a control key.
        /// </summary>
        /// <param name="key">The pressed key.</param>
        /// <returns>A value indicating whether the pressed key is a control key.</returns>
        public static bool IsControlKeys(Key key)
        {
            return _controlKeys.Contains(key);
        }

        /// <summary>
        /// Checks whether a key input is a dot.
        /// </summary>
        /// <param name="key">The pressed key.</param>
        /// <returns>A value indicating whether the pressed key is a dot.</returns>
        public static bool IsDot(Key key)
        {
            bool isShift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool isDot = false;
            // Key.Decimal counts as a dot regardless of Shift. OemPeriod counts only without
            // Shift.
            if (key == Key.Decimal)
            {
                isDot = true;
            }
            if (key == Key.OemPeriod && !isShift)
            {
                isDot = true;
            }

            return isDot;
        }

        /// <summary>
        /// Checks whether a key input is a dot.
        /// </summary>
        /// <param name="key">The pressed key.</param>
        /// <param name="keyCode">The key code of the pressed key.</param>
        /// <returns>A value indicating whether the pressed key is a dot.</returns>
        public static bool IsDot(Key key, int keyCode)
        {
            // The keyCode test ignores Shift, so a code of 190 passes even when IsDot(key) alone
            // would reject it.
            return IsDot(key) || keyCode == OemPeriod;
        }

        /// <summary>
        /// Checks whether a key input is a character.
        /// </summary>
        /// <param name="key">The pressed key.</param>
        /// <returns>A value indicating whether the key input is a character.</returns>
        public static bool IsCharacter(Key key)
        {
            // Relies on Key.A to Key.Z being contiguous in the enum. Case, Shift, digits and OEM
            // keys are not considered.
            return key >= Key.A && key <= Key.Z;
        }
    }
}
