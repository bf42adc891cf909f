using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Yargis
{
    /// <summary>
    /// Describes the debug flags of DebugFlag for the cheat console's help.
    /// </summary>
    public static class GameInformation
    {
        /// <summary>
        /// Heading line of FlagDescriptionLog.
        /// </summary>
        public static readonly string FlagDescription = "Debug flags:" + Environment.NewLine;

        /// <summary>
        /// FlagDescription followed by one "index: name" line per flag of DebugFlag, in index order.
        /// </summary>
        public static string FlagDescriptionLog
        {
            get
            {
                var sb = new StringBuilder(FlagDescription);
                foreach (FieldInfo flag in typeof(DebugFlag).GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(f => (int)f.GetValue(null)))
                {
                    sb.AppendLine(string.Format("{0}: {1}", flag.GetValue(null), flag.Name));
                }
                return sb.ToString();
            }
        }
    }
}
