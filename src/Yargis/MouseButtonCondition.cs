/*
 * Wraps one mouse button as an input condition and tests it against the mouse's change state for a
 * requested trigger. Implicit conversions let a MouseButtons value and a condition stand in for
 * each other. Equality and hashing go by the button alone, so two conditions on the same button
 * match in sets and dictionaries.
 */
using Microsoft.Xna.Framework;
using System;
using XEL.Input;

namespace Yargis
{
	public class MouseButtonCondition : IInputCondition
	{
		public MouseButtons Button;

		public MouseButtonCondition() { }
		public MouseButtonCondition(MouseButtons b)
		{
			Button = b;
		}

		public bool Matches(MouseManager m, InputChange triggerState)
		{
			if (triggerState == InputChange.NotDown)
			{
				// NotDown is inverted here: the condition matches when the button's change state
				// is anything other than NotDown.
				return m.GetChangeState(Button) != triggerState;
			}
			else if (triggerState == InputChange.AnyDown)
			{
				// AnyDown ignores transitions and only reads whether the button is held in the
				// current mouse state.
				return m.Current[Button];
			}
			return m.GetChangeState(Button) == triggerState;
		}

		public bool Matches(XEL.Input.InputManager input, PlayerIndex? index, InputChange triggerState)
		{
			return Matches(input.Mouse, triggerState);
		}

		public bool HasButton(MouseButtons b)
		{
			return this.Button == b;
		}

		public void SetButton(MouseButtons b)
		{
			this.Button = b;
		}

		public override string ToString()
		{
			return Button.ToString();
		}

        /// <summary>
        /// Allows MouseButtonCondition to be treated as a MouseButton.
        /// </summary>
        public static implicit operator MouseButtons(MouseButtonCondition cond)
        {
            return cond.Button;
        }

        /// <summary>
        /// Allows MouseButton to be treated as a MouseButtonCondition
        /// </summary>
        public static implicit operator MouseButtonCondition(MouseButtons btn)
        {
            return new MouseButtonCondition(btn);
        }

		public override bool Equals(object obj)
		{
			MouseButtonCondition o = obj as MouseButtonCondition;
			return o != null && Button == o.Button;
		}

		public static bool operator ==(MouseButtonCondition c1, MouseButtonCondition c2)
		{
			// Two nulls are equal and a null never equals a non-null, so Equals only runs when
			// both sides are set.
			if (ReferenceEquals(c1, null))
			{
				return ReferenceEquals(c2, null);
			}
			if (ReferenceEquals(c2, null))
			{
				return ReferenceEquals(c1, null);
			}

			return c1.Equals(c2);
		}

		public static bool operator !=(MouseButtonCondition c1, MouseButtonCondition c2)
		{
			return !(c1 == c2);
		}

		public override int GetHashCode()
		{
			return Button.GetHashCode();
		}
	}
}
