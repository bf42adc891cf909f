namespace Yargis.Rendering
{
    public static class Renderer
    {
        /// <summary>
        /// Post-processing choices stored as the ints GraphicsPostProcess and GraphicsPostProcessGUI;
        /// None is 0, and the defaults there are SMAA (1) for the world and SMAAGUI (2) for the GUI.
        /// </summary>
        public enum PostProcessingMethod
        {
            None,
            SMAA,
            SMAAGUI
        }
    }
}
