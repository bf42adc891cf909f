// Stands in for the game's hidden-string table (callers write `br.vc(n)`): it decodes nothing and gives back the key's own digits behind a Lua comment mark.
namespace Yargis
{
    /// <summary>
    /// The game's strings were replaced by numbers; their text is not part of this build.
    /// Each lookup returns the key itself as text, so the code around it keeps running. Some
    /// hidden strings are Lua chunks that are compiled when the catalogue is built, so the text
    /// is a Lua comment ("--" and the digits): an empty chunk that still tells the keys apart
    /// when it is used as a name.
    /// </summary>
    public static class ByteReplace
    {
        /// <summary>Returns "--" and the number's own digits, e.g. "--2163".</summary>
        public static string vc(int n)
        {
            return "--" + n.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Returns the given text unchanged.</summary>
        public static string vc(string s)
        {
            return s;
        }
    }
}
