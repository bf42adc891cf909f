// Stand-in for XEL's keyboard manager (the engine library XEL can't be had): keeps this frame's and
// the previous frame's keyboard state (from XNA's Keyboard.GetState()) and reports changes between them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace XEL.Input
{
    /// <summary>The keys held down at one frame.</summary>
    public class KeyboardInfo
    {
        internal readonly HashSet<Keys> down;

        public KeyboardInfo() : this(new Keys[0]) { }

        public KeyboardInfo(KeyboardState state) : this(state.GetPressedKeys()) { }

        public KeyboardInfo(Keys[] pressed)
        {
            this.down = new HashSet<Keys>(pressed);
            this.Keys = pressed;
        }

        /// <summary>The keys down, in the order XNA reported them.</summary>
        public Keys[] Keys { get; private set; }

        public bool this[Keys key] { get { return this.down.Contains(key); } }

        public bool IsDown(Keys key) { return this.down.Contains(key); }

        public bool IsUp(Keys key) { return !this.down.Contains(key); }

        public bool Ctrl { get { return IsDown(Microsoft.Xna.Framework.Input.Keys.LeftControl) || IsDown(Microsoft.Xna.Framework.Input.Keys.RightControl); } }

        public bool Shift { get { return IsDown(Microsoft.Xna.Framework.Input.Keys.LeftShift) || IsDown(Microsoft.Xna.Framework.Input.Keys.RightShift); } }
    }

    public class KeyManager
    {
        public KeyManager()
        {
            this.Current = new KeyboardInfo();
            this.Previous = new KeyboardInfo();
        }

        public KeyboardInfo Current { get; private set; }

        public KeyboardInfo Previous { get; private set; }

        /// <summary>Moves Current to Previous and takes the new state. Returns true when any key changed.</summary>
        public bool Update(KeyboardState state)
        {
            this.Previous = this.Current;
            this.Current = new KeyboardInfo(state);
            return !this.Current.down.SetEquals(this.Previous.down);
        }

        public InputChange GetChangeState(Keys key)
        {
            return InputChanges.From(this.Previous.IsDown(key), this.Current.IsDown(key));
        }

        public bool IsDown(Keys key) { return this.Current.IsDown(key); }

        /// <summary>True on the frame the key went down.</summary>
        public bool WasPressed(Keys key) { return GetChangeState(key) == InputChange.Pressed; }

        /// <summary>True on the frame the key came up.</summary>
        public bool WasReleased(Keys key) { return GetChangeState(key) == InputChange.Released; }
    }
}
