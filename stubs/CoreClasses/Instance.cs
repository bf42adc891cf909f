// Stand-in for CoreClasses' db and bf helpers used by the game's start-up.
namespace CoreClasses
{
    /// <summary>Messages about the single running instance (plain values).</summary>
    public enum db
    {
        INSTANCE_CREATED = 1,
        NEW_INSTANCE_REQUESTED = 2
    }

    /// <summary>Obfuscated helper; its end-of-run call does nothing in the stand-in.</summary>
    public static class bf
    {
        public static void se()
        {
        }
    }
}
