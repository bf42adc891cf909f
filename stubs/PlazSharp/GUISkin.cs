// Stand-in for PlazSharp's GUISkin (PlazSharp): the stand-in GUI draws nothing, so there is no skin to apply.
namespace PlazSharp
{
    public static class GUISkin
    {
        /// <summary>Applies the maker's skin to a GUI manager; a no-op here (any manager is accepted).</summary>
        public static void init(object guiManager)
        {
        }
    }
}
