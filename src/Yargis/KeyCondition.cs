using System;
using Yargis;
using XEL.Input;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// Stores a condition for keyboard inputs
    /// </summary>
    public class KeyCondition : IInputCondition
    {
        /// <summary>
        /// The key associated with this condition
        /// </summary>
        public Keys Key;

        /// <summary>
        /// Default constructor
        /// </summary>
        public KeyCondition()
        { }

        /// <summary>
        /// Constructor for setting targeted key
        /// </summary>
        /// <param name="k">The key to check against</param>
        public KeyCondition(Keys k)
        {
            Key = k;
        }

        /// <summary>
        /// Checks if the specified key is in the targeted state
        /// </summary>
        /// <param name="kb"></param>
        /// <param name="triggerState"></param>
        /// <returns>true if match</returns>
        public bool Matches(KeyManager kb, InputChange triggerState)
        {
            // if we're looking for KeyUp
            if (triggerState == InputChange.None)
            {
                // see if the key is not in the targeted state
                return !(triggerState == kb.GetChangeState(this.Key));
            }
            // if we're looking for continuous presses
            else if (triggerState == InputChange.Pressing)
            {
                // returns true if the key is pressed
                return kb.Current[this.Key];
            }
            // see if the key is in the targeted state
            return kb.GetChangeState(this.Key) == triggerState;
        }

        /// <summary>
        /// The player index is ignored, so a keyboard condition matches the one shared keyboard
        /// whatever player slot is asked for.
        /// </summary>
        public bool Matches(InputManager input, PlayerIndex? index, InputChange triggerState)
        {
            return Matches(input.Keyboard, triggerState);
        }

        public bool HasKey(Keys k)
        {
            return this.Key == k;
        }

        public void SetKey(Keys k)
        {
            this.Key = k;
        }

        public override string ToString()
        {
            return Key.ToKeysString();
        }

        /// <summary>
        /// cond must not be null, since reading Key from a null reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator Keys(KeyCondition cond)
        {
            return cond.Key;
        }

        /// <summary>
        /// Lets a bare Keys value stand wherever a KeyCondition is expected. Each conversion
        /// creates a new instance, so compare with == or Equals rather than by reference.
        /// </summary>
        public static implicit operator KeyCondition(Keys key)
        {
            return new KeyCondition(key);
        }

        /// <summary>
        /// Equality rests on Key alone, so two separate conditions for the same key are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            KeyCondition k = obj as KeyCondition;
            if (k == null) return false;
            return this.Key == k.Key;
        }

        /// <summary>
        /// Null is handled before Equals is called: two nulls are equal, and one null against a
        /// condition is not equal.
        /// </summary>
        public static bool operator ==(KeyCondition c1, KeyCondition c2)
        {
            if (ReferenceEquals(c1, null)) return ReferenceEquals(c2, null);
            if (ReferenceEquals(c2, null)) return ReferenceEquals(c1, null);
            return c1.Equals(c2);
        }

        public static bool operator !=(KeyCondition c1, KeyCondition c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Hashes on Key only, to stay consistent with Equals when conditions are used as
        /// dictionary or set keys.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
