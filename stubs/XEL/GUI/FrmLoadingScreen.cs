// Stand-in for XEL's loading-screen windows (the engine library XEL can't be had): the stand-in
// opens no loading window, so there is none to close.
namespace XEL.GUI
{
    public static class FrmLoadingScreen
    {
        /// <summary>Closes the open loading windows (the stand-in opens none).</summary>
        public static void CloseThem() { }
    }
}
