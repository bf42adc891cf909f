// The game's own text constants of the settings screen (plain English from their names).
namespace Yargis
{
    /// <summary>
    /// These are const fields, so their values are compiled into every assembly that uses them, and
    /// changing one requires rebuilding those callers. Unlike DefaultLanguage they are not looked
    /// up by key.
    /// </summary>
    public static class Defines
    {
        // Screen, panels and groups.
        public const string MENU_SETTINGS = "Settings";
        public const string MENU_SETTINGS_DESC = "Gameplay, video and audio options";
        public const string MENU_OPTION_GAMEPLAY = "Gameplay";
        public const string MENU_OPTION_VIDEO = "Video";
        public const string MENU_OPTION_AUDIO = "Audio";
        public const string MENU_SETTINGS_RESET = "Reset to defaults";
        public const string GENERAL = "General";
        public const string GROUP_ACTIONS = "Actions";
        /// <summary>
        /// Unlike the other constants, these two values are single CamelCase words with no spaces
        /// or punctuation.
        /// </summary>
        public const string GROUP_GAMEPLAY_OPT = "GameplayOption";
        public const string GROUP_GAMEPLAY_OPT_TEXT = "GameplayOptionText";

        // Gameplay.
        public const string CONFIGURE_KEY_BINDING = "Configure keys";
        /// <summary>
        /// A complete sentence ending in a period, while most labels here end in a colon.
        /// </summary>
        public const string CONFIGURE_KEY_BINDING_TEXT = "Choose the player whose keys to configure.";
        public const string PAUSE_WHEN_NOT_IN_FOCUSED = "Pause when not in focus";
        /// <summary>
        /// The trailing colon makes this a label meant to stand before a value.
        /// </summary>
        public const string MSG_MOUSE_SENSITIVITY = "Mouse sensitivity:";
        public const string TOUCH_CONTROLS = "Touch controls";
        public const string TOUCH_CONTROLLER_LOCATION = "Touch controller location";
        public const string TOUCH_BOOSTER = "Touch booster";
        public const string SERVER_MODS = "Server mods:";

        // Audio.
        public const string MSG_MIC_DENIED = " (audio not available)";
        public const string MUSIC_VOLUME = "Music volume:";
        public const string SFX_VOLUME = "Sound effects volume:";
        public const string INTERFACE_VOLUME = "Interface volume:";
        public const string MESSAGE_VOLUME = "Message volume:";
        public const string MUTED = "Muted";

        // Video.
        public const string GRAPHICS_SETTINGS_CUSTOM = "Custom";
        /// <summary>
        /// The colon form is the label; GRAPHICS_RESOLUTION_INIT below is the prompt without a
        /// colon.
        /// </summary>
        public const string GRAPHICS_SETTINGS_RESOLUTION = "Resolution:";
        public const string GRAPHICS_RESOLUTION_INIT = "Choose a resolution";
        public const string GRAPHICS_SETTINGS_FULLSCREEN = "Full screen";
        public const string GRAPHICS_SETTINGS_VSYNC = "Vertical sync";
        public const string GRAPHICS_SETTINGS_FRAMERATE = "Frame rate:";
        public const string GRAPHICS_SETTINGS_ANTIALIASING = "Anti-aliasing:";
        public const string GRAPHICS_ANTIALIASING_INIT = "Choose anti-aliasing";
        public const string GRAPHICS_SETTINGS_MULTISAMPLING = "Multisampling";
        public const string GRAPHICS_SETTINGS_SMAA_LOW = "SMAA low";
        public const string GRAPHICS_SETTINGS_SMAA_MEDIUM = "SMAA medium";
        public const string GRAPHICS_SETTINGS_SMAA_HIGH = "SMAA high";
        public const string GRAPHICS_SETTINGS_SMAA_ULTRA = "SMAA ultra";
        public const string GRAPHICS_AMOUNT_COLORS = "Colors:";
        public const string GRAPHICS_COLORS_INIT = "Choose the colors";
        /// <summary>
        /// This value also starts with a space so it can follow a setting's name directly.
        /// </summary>
        public const string GRAPHICS_SETTINGS_NOT_SUPPORTED = " (not supported)";
        public const string GRAPHICS_AMOUNT_SE_PARTICLES_STUFF = "Choose the amount of particles";
        /// <summary>
        /// It has the same value as THEME_AUTOMATIC but is a separate constant, so changing one
        /// leaves the other as it is.
        /// </summary>
        public const string GRAPHICS_SETTINGS_PARTICLES_AUTO = "Automatic";
        /// <summary>
        /// These four levels run from Low to Ultra, in the same order as the four SMAA entries
        /// above.
        /// </summary>
        public const string GRAPHICS_LEVEL_LOW = "Low";
        public const string GRAPHICS_LEVEL_MEDIUM = "Medium";
        public const string GRAPHICS_LEVEL_HIGH = "High";
        public const string GRAPHICS_LEVEL_ULTRA = "Ultra";
        public const string GRAPHICS_SCORE_OVERLAY = "Score overlay:";
        public const string GRAPHICS_HUD = "Show HUD";
        /// <summary>
        /// The trailing space separates the label from whatever is appended after it.
        /// </summary>
        public const string GRAPHICS_PROFILE = "Graphics profile: ";
        public const string GRAPHICS_SETTINGS_TCP_DEFAULT = "Default";
        public const string GRAPHICS_SETTINGS_TCP_RIGHT = "Right";
        public const string THEME_AUTOMATIC = "Automatic";
        public const string THEME_NONE = "None";

        // The prompt after a change of display mode: "Returning to the old settings in 5 seconds."
        public const string DONEToConfirm = "Keep these display settings?";
        /// <summary>
        /// This is a complete sentence with no count in it, unlike the pieces that follow.
        /// </summary>
        public const string MSG_CANCEL_IN_N_SECONDS = "Returning to the old settings.";
        /// <summary>
        /// Joined in order with a count, these pieces read: this text + "5" + CONGENERAL +
        /// SUBMESSAGE_PLURAL + MGENERAL = "Returning to the old settings in 5 seconds." Leaving out
        /// SUBMESSAGE_PLURAL gives "... in 1 second."
        /// </summary>
        public const string GRAPHICS_SETTINGS_RETURN_TO_DEFAULT = "Returning to the old settings in ";
        public const string CONGENERAL = " second";
        /// <summary>
        /// This is only the letter that turns " second" into " seconds".
        /// </summary>
        public const string SUBMESSAGE_PLURAL = "s";
        /// <summary>
        /// The closing period of the countdown sentence.
        /// </summary>
        public const string MGENERAL = ".";
        public const string OK = "OK";

        // Version label: "Version 1.8.6.9", with the device suffix when a platform is reported.
        public const string PRODUCT_VERSION = "Version ";
        /// <summary>
        /// The leading space lets this suffix follow the version number directly, giving "Version "
        /// + number + " for this device".
        /// </summary>
        public const string GENERAL_GAME_VERSION_FOR_DEVICE = " for this device";
    }
}
