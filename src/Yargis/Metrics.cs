// The game's own keys of its performance monitors (the rows of YargisPerformanceDebugger).
namespace Yargis
{
    public static class Metrics
    {
        /// <summary>The timer of the garbage collection work done after each draw.</summary>
        public const string GC = "Total Objects_GC (ms)";
    }
}
