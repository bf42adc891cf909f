/*
 * Maps XNA keyboard keys to short display labels through a single switch extension method, which
 * KeyCondition.ToString uses to show its key. Keys without a special case fall back to their enum
 * name.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Phx;

namespace Yargis
{
    /// <summary>
    /// Stores friendly names for keyboard buttons
    /// </summary>
    public static class KeyNames
    {
        /// <summary>
        /// Converts a Key to a user-friendly key name
        /// </summary>
        /// <param name="k">Key to convert</param>
        /// <returns>User-friendly key name</returns>
        public static string ToKeysString(this Keys k)
        {
            switch (k)
            {
                // Any key not listed below shows its enum member name, so Keys.A becomes "A" and
                // Keys.Enter becomes "Enter".
                default: return k.ToString();

                case Keys.D0:
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                case Keys.D5:
                case Keys.D6:
                case Keys.D7:
                case Keys.D8:
                case Keys.D9:
                    // Relies on D0 through D9 having consecutive values: for Keys.D7 the offset
                    // from D0 is 7, and adding '0' gives the character '7'.
                    return ((char)((int)k - (int)Keys.D0 + '0')).ToString();

                case Keys.Multiply: return "Num *";
                // Labels are not unique. Add and OemPlus both give "+", Subtract and OemMinus both
                // give "-", and Decimal and OemPeriod both give ".", so a label cannot be turned
                // back into a single key.
                case Keys.Add: return "+";
                case Keys.Subtract: return "-";
                case Keys.Decimal: return ".";
                case Keys.Divide: return "Num /";
                case Keys.OemSemicolon: return ";";
                case Keys.OemPlus: return "+";
                case Keys.OemComma: return ",";
                case Keys.OemMinus: return "-";
                case Keys.OemPeriod: return ".";
                case Keys.OemQuestion: return "/";
                case Keys.OemOpenBrackets: return "[";
                case Keys.OemPipe: return "\\";
                case Keys.OemCloseBrackets: return "]";
                case Keys.OemQuotes: return "'";
                case Keys.OemTilde: return "`";
            }
        }
    }
}
