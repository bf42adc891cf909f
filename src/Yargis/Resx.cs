// The game's own short strings used to build names and expressions (plain values from their names).
namespace Yargis
{
    public static class Resx
    {
        public const string COLON = ":";
        public const string COLON_SPACE = ": ";
        /// <summary>The component property an effect changes; setting it goes through the interceptors.</summary>
        public const string USE_UPDATE = "Value";
        /// <summary>Start and end of a Lua expression returning the value u (optionally times dt).</summary>
        public const string RETURN_U = "return u";
        public const string D = "";
    }
}
