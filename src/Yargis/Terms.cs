// The game's own names of components, entities and Lua terms (plain values from their names).
namespace Yargis
{
    public static class Terms
    {
        public const string ALPHA_ANIMATION = "Animation - Alpha";
        public const string INVINCIBILITY = "Invincibility";
        public const string SHIELD = "Shield";
        public const string TARGETED = "targeted";
        /// <summary>Lua factor by the frame time, appended to an expression.</summary>
        public const string DELTA_TIME = " * dt";
    }
}
