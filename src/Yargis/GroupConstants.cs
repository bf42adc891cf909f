// The game's own names of the control groups of its menu screens.
namespace Yargis
{
    public static class GroupConstants
    {
        /// <summary>The main panels of a menu screen.</summary>
        public const string MAIN_MENU = "MainMenu";
        /// <summary>A panel inside a main menu panel.</summary>
        public const string MAIN_SUBMENU = "MainSubmenu";
    }
}
