using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Yargis
{
    /// <summary>
    /// Represents how to unlock a hangar item.
    /// </summary>
    [JsonNoToString]
    public struct UnlockReqs : IComparable<UnlockReqs>
    {
        /// <summary>
        /// Creates a new instance of an UnlockReqs
        /// </summary>
        /// <param name="playerLv">the PlayerLevel required to unlock this</param>
        public UnlockReqs(int playerLv) : this(0, playerLv) { }

        /// <summary>
        /// Creates a new instance of an UnlockReqs
        /// </summary>
        /// <param name="spLv">if greater than zero, can be unlocked <b>only</b> in single player mode when the required level is reached</param>
        /// <param name="playerLv">the PlayerLevel required to unlock this</param>
        public UnlockReqs(int spLv, int playerLv) : this(spLv, playerLv, null) { }

        /// <summary>
        /// Creates a new instance of an UnlockReqs
        /// </summary>
        /// <param name="achieves">path to a .txt file containing the list of achievements required to unlock this.</param>
        public UnlockReqs(string achieves) : this(0, 0, achieves) { }

        /// <summary>
        /// Creates a new instance of an UnlockReqs
        /// </summary>
        /// <param name="spLv">if greater than zero, can be unlocked in single player mode when the required level is reached</param>
        /// <param name="playerLv">the PlayerLevel required to unlock this</param>
        /// <param name="achieves">path to a .txt file containing the list of achievements required to unlock this.</param>
        public UnlockReqs(int spLv, int playerLv, string achieves)
            : this()
        {
            // SinglePlayer greater than 0 restricts unlocking to single player at that level; 0
            // means there is no such restriction.
            SinglePlayer = spLv;
            PlayerLevel = playerLv;
            // Achievements is a path to a file that lists the required achievements; null means
            // none are required.
            Achievements = achieves;
        }

        /// <summary>
        /// if this is greater than 0 then it will only be unlockable in single player at this level
        /// </summary>
        [Description("if this is greater than 0 then it can be unlocked in single player ONLY.")]
        public int SinglePlayer { get; set; }
        /// <summary>
        /// player level when unlocked
        /// </summary>
        public int PlayerLevel { get; set; }
        /// <summary>
        /// path to a file containing a list of achievements that must be
        /// unlocked for this to unlock
        /// </summary>
        public string Achievements { get; set; }
        /// <summary>
        /// Compares two UnlockReqs based on their Player level for sorting
        /// purposes.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(UnlockReqs other)
        {
            // Ordering uses only PlayerLevel, so two requirements with different SinglePlayer or
            // Achievements values still compare equal.
            return PlayerLevel.CompareTo(other.PlayerLevel);
        }
        /// <summary>
        /// Gets a string representation of this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Achievements prints as nothing, so (0, 5, null) gives "0, 5, ".
            return SinglePlayer + ", " + PlayerLevel + ", " + Achievements;
        }
    }
}
