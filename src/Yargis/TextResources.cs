// The game's own texts of the work-in-progress screen and its announcements window.
namespace Yargis
{
    public static class TextResources
    {
        /// <summary> Screen name; BaseScreen turns it into the screen's Name "work-in-progress". </summary>
        public const string WorkInProgress = "Work in progress";
        public const string Announcements = "Announcements";
        public const string YargisFeedback = "This game is a work in progress. Choose a name for yourself and for your ship.";
        public const string YourName = "Your name:";
        public const string ShipName = "Ship name:";
        public const string Submit = "Submit";
    }
}
