// The game's own text and name tables of the game setup screen (plain English from their names).
namespace Yargis
{
    /// <summary>
    /// Groups string constants into nested static classes by use: texts shown to the player, names
    /// of controls and style values, an event name, a font, line-break symbols, an error prefix, a
    /// thread name and a kick message. Every member is a const, so code in another assembly that
    /// uses one holds its value fixed at build time and sees a change only after it is rebuilt.
    /// </summary>
    public static class Language
    {
        /// <summary>Texts shown to the player.</summary>
        public static class GUIStrings
        {
            public const string MULTIPLAYER = "Multiplayer";
            public const string GAME_SETUP = "Game setup";
            public const string PLAYERS = "Players";
            public const string OPTIONS = "Options";
            public const string DISCONNECT = "Disconnect";
            public const string OTHER_DEVICES_CONNECT_HERE = "Other devices connect here:";
            public const string NAME = "Name";
            public const string LV = "Lv";
            public const string SHIP = "Ship";
            public const string TYPE = "Type";
            public const string TEAM = "Team";
            public const string KICK = "Kick";
            public const string KEYS = "Keys";
            public const string ADD_A_NEW_PLAYER = "Add a new player";
            public const string PLEASE_WAIT = "Please wait";
            public const string LOADING_LEVEL = "Loading the level...";
            public const string LOAD_LEVEL_FAILURE = "The level could not be loaded";
            public const string YES = "Yes";
            public const string NO = "No";
            /// <summary>
            /// Names ending in an underscore here mostly hold labels with trailing punctuation,
            /// such as the colon of "Battle type:"; BATTLE_TYPE_1 holds a different text.
            /// </summary>
            public const string BATTLE_TYPE_ = "Battle type:";
            public const string BATTLE_TYPE_1 = "Battle type chosen by the host";
            public const string SELECT_A_BATTLE_TYPE = "Select a battle type";
            public const string MAP_NAME_ = "Map name:";
            public const string BATTLE_ROUNDS_ = "Battle rounds:";
            public const string SCORE_PER_ROUND_ = "Score per round:";
            public const string GAME_LIMIT_ = "Game limit:";
            public const string FRIENDLY_FIRE_ = "Friendly fire:";
            public const string START_ = "Start!";
        }

        /// <summary>Names of controls, groups, selectors and style values.</summary>
        public static class GUIStyle
        {
            /// <summary>
            /// The two values below extend this one with one more colon-separated part, ":hover" or
            /// ":down".
            /// </summary>
            public const string ENABLED = "Button:enabled";
            public const string ENABLED_MOUSE_HOVER = "Button:enabled:hover";
            public const string ENABLED_MOUSE_DOWN = "Button:enabled:down";
            /// <summary>
            /// These panel names differ from GUIStrings.PLAYERS and GUIStrings.OPTIONS, which hold
            /// the shown texts.
            /// </summary>
            public const string PLAYERS_ = "PlayersPanel";
            public const string OPTIONS_ = "OptionsPanel";
            public const string PLAYER = "Player";
            public const string PLAYER_OBJ = "player-obj";
            public const string PLAYER_TYPE = "player-type";
            /// <summary>
            /// Same value as GUIStrings.TEAM, yet a separate constant, so changing one leaves the
            /// other as it is.
            /// </summary>
            public const string TEAM = "Team";
            public const string MNU_NEW_PLAYER = "MnuNewPlayer";
            public const string LST_PLAYERS = "LstPlayers";
            public const string LOADABLE_LEVEL = "loadable-level";
            public const string LEVEL_LOADED = "level-loaded";
            public const string MNU_BATTLE_TYPE = "MnuBattleType";
            public const string LBL_MAP_NAME = "LblMapName";
            public const string TXT_ROUNDS = "TxtRounds";
            public const string TXT_SCORE = "TxtScore";
            public const string TXT_GAME_LIMIT = "TxtGameLimit";
            public const string CHK_FRIENDLY_FIRE = "ChkFriendlyFire";
            public const string LBL_SCALE_FORBIDDEN = "LblScaleForbidden";
            public const string MNU_SCALE = "MnuScale";
            public const string SCALE_FACTOR = "scale-factor";
            public const string PNL_EVENTS = "PnlEvents";
            public const string LBL_EVENTS = "LblEvents";
            public const string CNV_MAP_PREVIEW = "CnvMapPreview";
            public const string BTN_START = "BtnStart";
        }

        public static class GUIEvent
        {
            /// <summary>
            /// Spelled like the OnLeftClick event of a control's Events used by the screens above.
            /// </summary>
            public const string ON_LEFT_CLICK = "OnLeftClick";
        }

        public static class Fonts
        {
            public const string _16 = "Verdana";
        }

        /// <summary>A written "\n" in a level description stands for a line break.</summary>
        public static class UserSymbols
        {
            /// <summary>
            /// In C# "\\n" is two characters, a backslash and an n, as typed in a description;
            /// RETURN below is one newline character. Replacing ESCAPE with RETURN turns "Line
            /// one\nLine two" into two lines.
            /// </summary>
            public const string ESCAPE = "\\n";
            public const string RETURN = "\n";
        }

        public static class Messages
        {
            /// <summary>
            /// Ends with a colon and a space so the reason can follow it directly, for example
            /// "Couldn't load the level: " + "file not found".
            /// </summary>
            public const string COULDNT_LOAD_LEVEL = "Couldn't load the level: ";
        }

        public static class ThreadNames
        {
            public const string LOAD_LEVEL = "LoadLevel";
        }

        public static class WholeMessageVersions
        {
            public const string KICK_PLAYER = "Kicked by the host.";
        }
    }
}
