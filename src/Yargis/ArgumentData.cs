using System;

namespace Yargis
{
    /// <summary>
    /// Contains a series of string arguments that are passed to the program.
    /// </summary>
    public abstract class ArgumentData
    {
        /// <summary>
        /// The command line arguments.
        /// </summary>
        protected readonly string[] args;

        protected ArgumentData()
        {
            // Keeps args non-null when no arguments are given. The other constructor stores
            // whatever array it receives.
            args = new string[0];
        }

        protected ArgumentData(string[] args)
        {
            this.args = args;
        }

        /// <summary>
        /// Matches toTest bare or with a "--", "-" or "/" prefix, ignoring case. For example,
        /// "verbose" matches "/VERBOSE". A null text throws.
        /// </summary>
        protected static bool IsArg(string text, string toTest)
        {
            return text.Equals("--" + toTest, StringComparison.OrdinalIgnoreCase) ||
                text.Equals("-" + toTest, StringComparison.OrdinalIgnoreCase) ||
                text.Equals("/" + toTest, StringComparison.OrdinalIgnoreCase) ||
                text.Equals(toTest, StringComparison.OrdinalIgnoreCase);
        }
    }
}
