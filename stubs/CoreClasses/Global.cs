// Stand-in for CoreClasses' Global: the splash form shared by the game and Activation.
using System.Windows.Forms;

namespace CoreClasses
{
    public static class Global
    {
        /// <summary>The splash form currently shown (the game may set its own), or null.</summary>
        public static Form frmSplash;
    }
}
