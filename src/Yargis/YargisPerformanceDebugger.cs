/*
 * Game-specific performance overlay. The constructor registers an ordered set of text, timer and
 * counter monitors on the base debugger. Draw refreshes the three text monitors, FPS, updates per
 * second and current updates, from live values before the base class renders them. The draw timer
 * is exposed through DrawMonitor so code outside this class can reach it.
 */
using System;
using Microsoft.Xna.Framework;
using XEL.GUI;
using XEL;

namespace Yargis
{
    // The Yargis custom performance debugger display
    public class YargisPerformanceDebugger : PerformanceDebugger
    {
        #region Data Members
        /// <summary>
        /// Smooths the FPS readout across frames. Draw adds samples to it, and the base class never
        /// reads it.
        /// </summary>
        private VirtualCumulativeAverage fpsAverage;
        #endregion
        #region Ctors
        // Initializes the performance display
        public YargisPerformanceDebugger()
        {
            fpsAverage = new VirtualCumulativeAverage(60, 60);
            StartPosition = new Vector2(10, 500);
            // The three text monitors are created empty and get their text and color only in Draw.
            AddText("FPS", "");
            AddText("Update/Sec", "");
            AddText("Current Updates", "");
            AddCounterTimer("UPS");
            AddCounterTimer("Draw Count");
            AddCounterTimer("State Changes");
            AddTimer("Update (ms)");
            AddTimer("    Level (ms)");
            // The variable is reused only to reach each monitor returned by AddTimer or AddCounter
            // and set IsUpdate.
            var monitor = AddTimer("    Network Rec (ms)");
            monitor.IsUpdate = false;
            monitor = AddTimer("    Network Send (ms)");
            monitor.IsUpdate = false;
            AddCounterTimer("Entities");
            AddCounter("Objects");
            monitor = AddTimer("Level Objects_GC (ms)");
            monitor.IsUpdate = false;
            monitor = AddCounter("Object Gens_GC");
            monitor.IsUpdate = false;
            AddTimer("Objects_GC (ms)");
            // The cast throws if AddManualTimer returns any monitor type other than
            // ManualSpeedMonitor.
            DrawMonitor = (ManualSpeedMonitor)AddManualTimer("Draw (ms)");
            monitor = AddTimer(Metrics.GC);
            monitor.IsUpdate = false;
            AddLineBreak();
        }
        #endregion
        #region Public API
        // The draw monitor
        public ManualSpeedMonitor DrawMonitor {get;private set;}
        #endregion
        #region Overrides
        // Update and draw the debugger
        public override void Draw()
        {
            // Each lookup uses as, so a monitor that is not a TextMonitor gives null and its block
            // is skipped rather than throwing.
            TextMonitor fps = monitors["FPS"] as TextMonitor;
            if (fps != null)
            { // Update FPS display
                // Only readings above zero are sampled, so zero or negative FPS readings do not
                // drag the average down.
                if (Xel.FPS > 0)
                    fpsAverage.Add(Xel.FPS);
                // The value is rounded to PerformanceResolution decimal places. With 2, an average
                // of 59.8763 shows as 59.88. GetPerformanceColor then colors it from the rounded
                // value.
                float fpsIterAvg = (float)Math.Round(fpsAverage.CurrentValue, Global.Settings.PerformanceResolution);
                fps.Text = fpsIterAvg.ToString();
                // Update text color
                fps.Color = PerformanceDebugger.GetPerformanceColor(fpsIterAvg, true);
            }
            TextMonitor updateSec = monitors["Update/Sec"] as TextMonitor;
            if (updateSec != null)
            { // Update UPS display
                float ups = (float)Math.Round(Xel.UpdatesPerSecondFloat, Global.Settings.PerformanceResolution);
                updateSec.Text = ups.ToString();
                // Update text color
                updateSec.Color = PerformanceDebugger.GetPerformanceColor(ups, true);
            }
            TextMonitor current = monitors["Current Updates"] as TextMonitor;
            if (current != null)
            { // Update Current Update display
                // Read as a whole count straight from the frame counter, with no smoothing or
                // rounding.
                long cups = Global.Game.FrameCounter.UpdatesPerSecond;
                current.Text = cups.ToString();
                // Update text color
                current.Color = PerformanceDebugger.GetPerformanceColor(cups, true);
            }
            // Runs last, so the base class draws the text and colors set above in this same frame.
            base.Draw();
        }
        #endregion
    }
}
