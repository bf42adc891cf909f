/*
 * Wraps a single gamepad button as an input condition that matches against the pad's change state.
 * It converts implicitly to and from Buttons, and equality depends on the button alone.
 */
using System;

namespace Yargis
{
    using Microsoft.Xna.Framework.Input;
    using XEL.Input;
    using Microsoft.Xna.Framework;
    public class ButtonCondition : IInputCondition
    {
        public Buttons Button;

        public ButtonCondition()
        {
        }

        public ButtonCondition(Buttons b)
        {
            Button = b;
        }

        public bool Matches(GamePadManager pad, InputChange triggerState)
        {
            // None acts as any change: the result is true whenever the button's change state is
            // anything other than None.
            if (triggerState == InputChange.None)
                return triggerState != pad.GetChangeState(Button);
            // DoubleUp is answered from the button's current held state, not from its change
            // state.
            if (triggerState == InputChange.DoubleUp)
                return pad.Current[Button];
            return pad.GetChangeState(Button) == triggerState;
        }

        public bool Matches(InputManager input, PlayerIndex? index, InputChange triggerState)
        {
            // Without a player index there is no pad to read, so the condition fails.
            return index != null && Matches(input.GamePad[index.Value], triggerState);
        }

        public bool HasButton(Buttons b)
        {
            return Button == b;
        }

        public void SetButton(Buttons b)
        {
            Button = b;
        }

        public override string ToString()
        {
            return Button.ToString();
        }

        /// <summary>
        /// cond must not be null, because the conversion reads its field directly.
        /// </summary>
        public static implicit operator Buttons(ButtonCondition cond)
        {
            return cond.Button;
        }

        public static implicit operator ButtonCondition(Buttons b)
        {
            return new ButtonCondition(b);
        }

        public override bool Equals(object obj)
        {
            ButtonCondition cond = obj as ButtonCondition;
            return cond != null && Button == cond.Button;
        }

        public static bool operator ==(ButtonCondition c1, ButtonCondition c2)
        {
            // Two nulls are equal and a null never equals a non-null; otherwise Button decides.
            if (object.ReferenceEquals(c1, null))
                return object.ReferenceEquals(c2, null);
            if (object.ReferenceEquals(c2, null))
                return object.ReferenceEquals(c1, null);
            return c1.Equals(c2);
        }

        public static bool operator !=(ButtonCondition c1, ButtonCondition c2)
        {
            return !(c1 == c2);
        }

        public override int GetHashCode()
        {
            return Button.GetHashCode();
        }
    }
}
