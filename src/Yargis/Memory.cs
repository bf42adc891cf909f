/*
 * Switches the runtime GC latency mode around each frame according to GCSwitchMode, and adds a
 * memory-pressure fallback. BeforeUpdate sets the mode before the update. AfterDraw resets it,
 * reads the heap size and may force collections. The static firing flag links the two calls: while
 * it is set, BeforeUpdate leaves the latency mode alone.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Yargis
{
    /// <summary>
    /// Handles switching between interactive and batch latency for GC calls by default
    /// each prune. Can also perform special memory tricks to invoke and optional
    /// GC if the computer is starving for memory.
    /// </summary>
    public static class Memory
    {
        public const long KB = 1024;
        public const long MB = 1048576;
        public const long GB = 1073741824;

        /// <summary>
        /// Set when memory passes MEMORY_BAD_LEVEL under LowLatency; cleared once it drops below
        /// MEMORY_OK_LEVEL.
        /// </summary>
        internal static bool firing = false;
        //Memory is constantly fluctuating, so we store the original latency
        //for later and restore it after we have checked the PRESSURE_LEVEL.
        private static System.Runtime.GCLatencyMode originalPressureLatency;

        private static GCSwitchMode gcMode;
        public static GCSwitchMode GCSwitchMode
        {
            get
            {
                return gcMode;
            }
            set
            {
                gcMode = value;
            }
        }

        /// <summary>
        /// A level of 0 turns its check off, since each comparison first tests for a non-zero
        /// level; with MEMORY_PRESSURE_LEVEL at 0, that extra collection is off.
        /// </summary>
        public static readonly long
            MEMORY_PRESSURE_LEVEL = 0 * GB;
        public static readonly long
            MEMORY_BAD_LEVEL = 100 * MB;
        public static readonly long
            MEMORY_OK_LEVEL = 100 * MB;

        public static void BeforeUpdate()
        {
            switch (GCSwitchMode)
            {
                case GCSwitchMode.Default:
                    if (!firing)
                    {
                        // Interactive while the session is active; Batch when it is inactive or
                        // there is no session.
                        bool focused = Global.Session != null && Global.Session.IsActive;
                        System.Runtime.GCSettings.LatencyMode = focused ?
                            System.Runtime.GCLatencyMode.Interactive :
                            System.Runtime.GCLatencyMode.Batch;
                    }
                    break;
                case GCSwitchMode.Frame:
                    if( !firing )
                        System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.LowLatency;
                    break;
                case GCSwitchMode.Never:
                default:
                    return;
            }
        }
        public static void AfterDraw()
        {
            // The GC monitor times the whole method, including any forced collections.
            Global.Perf.monitors[Metrics.GC].Start();
            switch (GCSwitchMode)
            {
                case Yargis.GCSwitchMode.Frame:
                    System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.Interactive;
                    break;
                case Yargis.GCSwitchMode.Never:
                    break;
                default:
                    break;
            }
            //Handle Memory Pressure
            if (firing)
            {
                // GetTotalMemory(false) reads the current size without first forcing a collection.
                long total = GC.GetTotalMemory(false);
                if (MEMORY_OK_LEVEL != 0 && total < MEMORY_OK_LEVEL)
                {
                    System.Runtime.GCSettings.LatencyMode = originalPressureLatency;
                    firing = false;
                    GC.Collect();
                }
            }
            else
            {
                // The pressure fallback starts only when the latency is LowLatency at this point.
                // It saves that mode, switches to Interactive and forces a full generation-2
                // collection.
                if (System.Runtime.GCSettings.LatencyMode == System.Runtime.GCLatencyMode.LowLatency)
                {
                    long total = GC.GetTotalMemory(false);
                    if (MEMORY_BAD_LEVEL != 0 && total > MEMORY_BAD_LEVEL)
                    {
                        originalPressureLatency = System.Runtime.GCSettings.LatencyMode;
                        System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.Interactive;

                        firing = true;
                        GC.Collect(2, GCCollectionMode.Forced);
                    }
                    if (MEMORY_PRESSURE_LEVEL != 0 && total > MEMORY_PRESSURE_LEVEL)
                    {
                        GC.Collect();
                    }
                }
            }

            Global.Perf.monitors[Metrics.GC].Stop();
        }
    }
}
