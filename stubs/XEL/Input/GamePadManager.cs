// Stand-in for XEL's game pad manager (the engine library XEL can't be had): keeps this frame's and the
// previous frame's state of one pad (from XNA's GamePad.GetState()) and reports changes between them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XEL.Input
{
    /// <summary>The buttons and sticks of one pad at one frame.</summary>
    public class GamePadInfo
    {
        private static readonly Buttons[] AllButtons = (Buttons[])Enum.GetValues(typeof(Buttons));

        public GamePadInfo()
        {
            this.Buttons = new Buttons[0];
        }

        public GamePadInfo(GamePadState state)
        {
            this.LeftThumbStick = state.ThumbSticks.Left;
            this.RightThumbStick = state.ThumbSticks.Right;
            var down = new List<Buttons>();
            foreach (Buttons b in AllButtons)
            {
                if (state.IsButtonDown(b))
                {
                    down.Add(b);
                }
            }
            this.Buttons = down.ToArray();
        }

        public Vector2 LeftThumbStick { get; private set; }
        public Vector2 RightThumbStick { get; private set; }

        /// <summary>The buttons down.</summary>
        public Buttons[] Buttons { get; private set; }

        public bool this[Buttons button] { get { return IsDown(button); } }

        public bool IsDown(Buttons button) { return Array.IndexOf(this.Buttons, button) >= 0; }

        public bool IsUp(Buttons button) { return !IsDown(button); }

        internal bool SameAs(GamePadInfo other)
        {
            if (Buttons.Length != other.Buttons.Length || LeftThumbStick != other.LeftThumbStick || RightThumbStick != other.RightThumbStick)
            {
                return false;
            }
            for (int i = 0; i < Buttons.Length; i++)
            {
                if (Buttons[i] != other.Buttons[i]) return false;
            }
            return true;
        }
    }

    public class GamePadManager
    {
        public GamePadManager(PlayerIndex index)
        {
            this.Index = index;
            this.Current = new GamePadInfo();
            this.Previous = new GamePadInfo();
        }

        public PlayerIndex Index { get; private set; }

        public GamePadInfo Current { get; private set; }

        public GamePadInfo Previous { get; private set; }

        /// <summary>Moves Current to Previous and takes the new state. Returns true when anything changed.</summary>
        public bool Update(GamePadState state)
        {
            this.Previous = this.Current;
            this.Current = new GamePadInfo(state);
            return !this.Current.SameAs(this.Previous);
        }

        public InputChange GetChangeState(Buttons button)
        {
            return InputChanges.From(this.Previous.IsDown(button), this.Current.IsDown(button));
        }

        public bool IsDown(Buttons button) { return this.Current.IsDown(button); }

        public bool WasPressed(Buttons button) { return GetChangeState(button) == InputChange.Pressed; }

        public bool WasReleased(Buttons button) { return GetChangeState(button) == InputChange.Released; }
    }
}
