// Stand-in for XEL's GUI debug drawing switches (the engine library XEL can't be had): kept as settings.
namespace XEL.GUI.Debug
{
    public static class Draw
    {
        /// <summary>Whether repainted controls are flashed (nothing is drawn).</summary>
        public static bool RePaint { get; set; }

        /// <summary>The colour a repainted control is tinted with.</summary>
        public static IColor RePaintColor { get { return new HSL(0f, 1f, 0.5f, 0.3f); } }
    }
}
