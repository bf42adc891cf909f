// The game's default (English) texts of the connection screen, looked up by key.
using System.Collections.Generic;

namespace Yargis
{
    /// <summary>
    /// Holds a static key-to-text table that has no setter, so texts cannot be changed at run time
    /// through this class. GetKey is the only way to read it.
    /// </summary>
    public static class DefaultLanguage
    {
        /// <summary>
        /// The dictionary uses the default ordinal, case-sensitive comparer, so keys must match
        /// exactly: "connection_screen_title" is not found. The collection initializer calls Add,
        /// so a repeated key would throw when the class is first used, which means each key must
        /// appear once. Some values are composite format strings with {0} and {1} placeholders.
        /// </summary>
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "CONNECTION_SCREEN_TITLE", "Connections" },
            { "CONNECTION_SCREEN_DESCRIPTION", "Host a game or join one" },
            { "CONNECTION_SCREEN_YOU_DETAILS", "Your game" },
            { "CONNECTION_SCREEN_YOU_HAVENTSTARTEDAGAME", "You haven't started a game." },
            { "CONNECTION_SCREEN_STARTSERVER", "Start a server" },
            { "CONNECTION_SCREEN_STARTSERVER_IP", "Your address: " },
            { "CONNECTION_SCREEN_STARTSERVER_IP_NA", "not available" },
            { "CONNECTION_SCREEN_STARTSERVER_ERROR", "The server could not be started: " },
            { "CONNECTION_SCREEN_STARTINGUP", "Starting the server..." },
            { "CONNECTION_SCREEN_SETTINGS", "Settings" },
            { "CONNECTION_SCREEN_SERVERS", "Servers" },
            { "CONNECTION_SCREEN_SERVER_DETAILS", "Choose a server to join" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH", "Search:" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_LOCAL", "This computer" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_LAN", "Local network" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_INET", "Internet" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_INET_OFFICIAL", "Official servers" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_INET_MPK", "Password protected" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_INET_FULL", "Full servers" },
            { "CONNECTION_SCREEN_SERVERS_SEARCH_REFRESH", "Refresh" },
            // The server list caption is "host:port"; the address is split on ':' again later.
            { "CONNECTION_SCREEN_SERVERS_SEPERATOR", ":" },
            { "CONNECTION_SCREEN_SERVERS_SEPERATOR2", " / " },
            { "CONNECTION_SCREEN_SERVERS_NA", "n/a" },
            { "CONNECTION_SCREEN_LIST_IP", "Address" },
            { "CONNECTION_SCREEN_LIST_VERSION", "Version" },
            { "CONNECTION_SCREEN_LIST_MOD", "Mod" },
            { "CONNECTION_SCREEN_LIST_CAP", "Players" },
            { "CONNECTION_SCREEN_ENTER", "Direct connection" },
            { "CONNECTION_SCREEN_ENTER_DESCRIPTION", "Connect to a server by its address" },
            { "CONNECTION_SCREEN_ENTER_DETAILS", "Enter the server's address." },
            { "CONNECTION_SCREEN_ENTER_ADDY", "Address:" },
            { "CONNECTION_SCREEN_ENTER_PORT", "Port:" },
            { "CONNECTION_SCREEN_ENTER_PW", "Password:" },
            { "CONNECTION_SCREEN_ENTER_CONNECT", "Connect" },
            { "CONNECTION_SCREEN_CONNECTINGTO", "Connecting to {0}:{1}..." },
            { "CONNECTION_CONNECT_TO_SERVER", "Connecting to {0}..." },
            { "CONNECTION_SCREEN_FIREWALL_MSG_TITLE", "Firewall" },
            { "CONNECTION_SCREEN_FIREWALL_MSG_DETAILS", "The local firewall is not running or could not be checked. Other players may not be able to reach your server." },
        };

        /// <summary>The text for the key, or the key itself when there is none.</summary>
        public static string GetKey(string key)
        {
            // TryGetValue throws ArgumentNullException for a null key, so callers must pass a
            // non-null key.
            string text;
            // A missing key comes back unchanged, so GetKey("FOO") returns "FOO" and an
            // untranslated text shows up as its key rather than as an empty string. Placeholders
            // are returned unfilled: the CONNECTINGTO entry still reads "Connecting to
            // {0}:{1}...".
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
