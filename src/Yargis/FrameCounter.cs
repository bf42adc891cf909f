using System;
using System.Diagnostics;

namespace Yargis
{
    /// <summary>
    /// FrameCounter provides much more accurate frame counting that XNA's default framerate
    /// counter, since it uses Stopwatch instead of just counting frames per second.
    /// </summary>
    public class FrameCounter
    {
        /// <summary>
        /// Both stopwatches are created stopped; each starts on the first call of its own counting
        /// method, so the rate covers time since the first counted frame, not since construction.
        /// </summary>
        public FrameCounter()
        {
            UpdateStopWatch = new Stopwatch();
            DrawStopWatch = new Stopwatch();
        }

        /// <summary>
        /// Gets the current draws per second
        /// </summary>
        public long DrawsPerSecond
        {
            get
            { return drawsPerSecond; } 
            protected set
            { drawsPerSecond = value; }
        }

        /// <summary>
        /// Gets the current updates per second
        /// </summary>
        public long UpdatesPerSecond
        {
            get
            { return updatesPerSecond; }
            protected set
            { updatesPerSecond = value; }
        }

        /// <summary>
        /// Call this method once per update.
        /// </summary>
        public void Update()
        {
            UpdateFrameCount++;
            if (!UpdateStopWatch.IsRunning) UpdateStopWatch.Start();
            
            // Until the first full second has passed, the reported rate is just the raw count so
            // far, so it climbs from 1 instead of showing 0.
            if (!isUpdateInitialized)
            {
                UpdatesPerSecond = UpdateFrameCount;
            }

            #region UPS Update

            if (UpdateStopWatch.Elapsed.TotalMilliseconds >= 1000)
            {
                // Elapsed time is read before the restart so the rate divides by the true window,
                // which is usually a little over 1000 ms. Example: 61 frames in 1016 ms gives
                // round(61000 / 1016) = 60.
                var update_time = UpdateStopWatch.Elapsed.TotalMilliseconds;
                UpdateStopWatch.Restart();
 
                UpdatesPerSecond = (long) Math.Round((UpdateFrameCount * 1000d) / update_time);
                // The count resets with the stopwatch, so each window is measured on its own;
                // frames counted after the restart belong to the next window.
                UpdateFrameCount = 0;
                isUpdateInitialized = true;
            }

            #endregion
        }

        /// <summary>
        /// Call this method once per draw.
        /// </summary>
        public void UpdateDraw()
        {
            DrawFrameCount++;
            if (!DrawStopWatch.IsRunning) DrawStopWatch.Start();

            // Same warm-up as updates: the raw draw count stands in for the rate until one full
            // second has been measured.
            if (!isDrawInitialized)
            {
                DrawsPerSecond = DrawFrameCount;
            }

            #region DPS Update

            if (DrawStopWatch.Elapsed.TotalMilliseconds >= 1000)
            {
                var draw_time = DrawStopWatch.Elapsed.TotalMilliseconds;
                DrawStopWatch.Restart();

                DrawsPerSecond = (long)Math.Round(DrawFrameCount * 1000d / draw_time);
                DrawFrameCount = 0;
                isDrawInitialized = true;
            }

            #endregion
        }

        public override string ToString()
        {
            return String.Format("UPS: {0}/s DPS: {1}/s", UpdatesPerSecond, DrawsPerSecond);
        }

         #region ForAP

        private bool isDrawInitialized = false;
        private Stopwatch DrawStopWatch;
        private long DrawFrameCount;

        private bool isUpdateInitialized = false;
        private Stopwatch UpdateStopWatch;
        private long UpdateFrameCount;

        private long drawsPerSecond;
        private long updatesPerSecond;

        #endregion
    }
}
