using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XEL;

namespace Yargis
{
    /// <summary>
    /// A general purpose class for defining and examining debug flags.
    /// </summary>
    public class DebugSwitcher
    {
        /// <summary>
        /// 48 slots cover F1–F12 with no modifier, Shift, Ctrl and Shift+Ctrl (0–47). Other indexes
        /// throw IndexOutOfRangeException.
        /// </summary>
        private bool[] switches = new bool[48]; // To include with shift/ctrl.

        /// <summary>
        /// The indexer for the debug switcher, which can implement debug flags.
        /// </summary>
        /// <param name="ind">The index to examine or modify.</param>
        /// <returns>Whether the index is set to true.</returns>
        public bool this[int ind]
        {
            get { return switches[ind]; }
            set { Set(ind, value); }
        }

        /// <summary>
        /// Gets whether the specified index is on.
        /// </summary>
        /// <param name="i">The index to check.</param>
        /// <returns>Whether it's on.</returns>
        public bool Get(int i)
        {
            return switches[i];
        }

        /// <summary>
        /// Sets the specified index to the specified value.
        /// </summary>
        /// <param name="i">The index to set.</param>
        /// <param name="val">Whether or not to set the value. If true, the index will be set to on.</param>
        public void Set(int i, bool val)
        {
            switches[i] = val;
        }

        /// <summary>
        /// Toggles the specified index on/off.
        /// </summary>
        /// <param name="i">The index to toggle.</param>
        public void Toggle(int i)
        {
            switches[i] = !switches[i];
        }
        /// <summary>
        /// Turns the indexed flag off.
        /// </summary>
        /// <param name="i">The index of the flag to turn off.</param>
        public void Off(int i)
        {
            switches[i] = false;
        }

        /// <summary>
        /// Turns the indexed flag on.
        /// </summary>
        /// <param name="i">The index of the flag to turn on.</param>
        public void On(int i)
        {
            switches[i] = true;
        }

        /// <summary>
        /// Turns off all flags.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < switches.Length; i++)
            {
                switches[i] = false;
            }
        }

        /// <summary>
        /// Examines the Xel input provider and toggles keys that are pressed for this frame.
        /// </summary>
        public void CheckInput()
        {
            var km = Xel.Input.Keyboard;

            if (Global.Settings.cheatKeys)
            {
                for (int i = 0; i < 12; i++)
                {
                    // A key toggles only on the frame it goes down, so holding it does not flip it
                    // every frame.
                    if (km.Current.IsDown(Keys.F1 + i) && km.Previous.IsUp(Keys.F1 + i))
                    {
                        // Shift and Ctrl offsets add together, so Shift+Ctrl+F12 reaches index 47.
                        int shift = km.Current.Shift ? 12 : 0;
                        int ctrl = km.Current.Ctrl ? 24 : 0;
                        switches[i + shift + ctrl] = !switches[i + shift + ctrl];
                    }
                }
            }

            // These two flags act as one-shot commands: the setting flips and the switch clears at
            // once.
            if (switches[DebugFlag.ToggleDebugShown])
            {
                Global.Settings.PerformanceShown = !Global.Settings.PerformanceShown;
                switches[DebugFlag.ToggleDebugShown] = false;
            }
            if (switches[DebugFlag.ToggleGUIDebugShown])
            {
                Global.Settings.PerformanceGUIShown = !Global.Settings.PerformanceGUIShown;
                switches[DebugFlag.ToggleGUIDebugShown] = false;
            }
        }

        public bool HasCheatsEnabled()
        {
            // True when any gameplay-altering flag is on, not only when the display flags are.
            return switches[DebugFlag.NoCollisions] || switches[DebugFlag.NoGravity] || switches[DebugFlag.Invincibility];
        }

        public override string ToString()
        {
            // Lists only the true values, so the output shows how many flags are on but not which
            // ones.
            return @"[" + string.Join<bool>(", ", switches.Where(a => a)) + @"]";
        }
    }
}
