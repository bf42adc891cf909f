// Stand-in for XEL's performance display (the engine library XEL can't be had): named monitors that
// time code with a stopwatch, count, or show a text; written to a performance log as CSV. The
// on-screen display draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL.IO;

namespace XEL.GUI
{
    /// <summary>A monitor: times Start..Stop spans (milliseconds of the last span) or counts starts.</summary>
    public class SpeedMonitor
    {
        private readonly Stopwatch watch = new Stopwatch();

        public SpeedMonitor(string name) { Name = name; IsUpdate = true; }

        public string Name { get; private set; }

        /// <summary>Whether the monitor belongs to the update pass (else to the draw pass).</summary>
        public bool IsUpdate { get; set; }

        /// <summary>Starts since the last reset.</summary>
        public int Count { get; private set; }

        /// <summary>Milliseconds of the last Start..Stop span.</summary>
        public double LastMilliseconds { get; private set; }

        public virtual void Start() { Count++; watch.Restart(); }

        public virtual void Stop()
        {
            if (!watch.IsRunning) return;
            watch.Stop();
            LastMilliseconds = watch.Elapsed.TotalMilliseconds;
        }

        public virtual string Value { get { return LastMilliseconds.ToString("0.###"); } }
    }

    /// <summary>A timer the game starts and stops itself (Real*), not the engine's passes.</summary>
    public class ManualSpeedMonitor : SpeedMonitor
    {
        public ManualSpeedMonitor(string name) : base(name) { }
        public void RealReset() { base.Stop(); }
        public void RealStart() { base.Start(); }
        public void RealStop() { base.Stop(); }
    }

    /// <summary>A row that shows a text.</summary>
    public class TextMonitor : SpeedMonitor
    {
        public TextMonitor(string name, string text) : base(name) { Text = text; Color = Color.White; }
        public string Text { get; set; }
        public Color Color { get; set; }
        public override string Value { get { return Text; } }
    }

    /// <summary>The monitors by name (a missing name makes a timer) or by position.</summary>
    public class MonitorCollection : IEnumerable<SpeedMonitor>
    {
        private readonly List<SpeedMonitor> list = new List<SpeedMonitor>();

        public SpeedMonitor this[string name]
        {
            get
            {
                SpeedMonitor m = list.FirstOrDefault(x => x.Name == name);
                if (m == null) { m = new SpeedMonitor(name); list.Add(m); }
                return m;
            }
        }

        public SpeedMonitor this[int index] { get { return list[index]; } }

        public int Count { get { return list.Count; } }

        internal T Add<T>(T monitor) where T : SpeedMonitor { list.Add(monitor); return monitor; }

        public IEnumerator<SpeedMonitor> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PerformanceDebugger
    {
        public PerformanceDebugger()
        {
            monitors = new MonitorCollection();
            StartPosition = new Vector2(10, 10);
        }

        public MonitorCollection monitors { get; private set; }

        /// <summary>Where the display's first row goes on the screen.</summary>
        public Vector2 StartPosition { get; set; }

        private PerformanceMode mode;

        public SpeedMonitor AddText(string name, string text) { return monitors.Add(new TextMonitor(name, text)); }
        public SpeedMonitor AddTimer(string name) { return monitors.Add(new SpeedMonitor(name)); }
        public SpeedMonitor AddCounter(string name) { return monitors.Add(new SpeedMonitor(name)); }
        public SpeedMonitor AddCounterTimer(string name) { return monitors.Add(new SpeedMonitor(name)); }
        public SpeedMonitor AddManualTimer(string name) { return monitors.Add(new ManualSpeedMonitor(name)); }
        public void AddLineBreak() { monitors.Add(new TextMonitor(string.Empty, string.Empty)); }

        public void SetMode(PerformanceMode mode) { this.mode = mode; }

        /// <summary>Called once per update by the game.</summary>
        public void Update() { }

        /// <summary>Draws the rows: the stand-in renderer draws nothing.</summary>
        public virtual void Draw() { }

        /// <summary>Red for poor, yellow for fair, green for good (a rate like FPS when higherIsBetter).</summary>
        public static Color GetPerformanceColor(float value, bool higherIsBetter)
        {
            if (higherIsBetter) return value >= 55 ? Color.LightGreen : value >= 30 ? Color.Yellow : Color.Red;
            return value <= 10 ? Color.LightGreen : value <= 20 ? Color.Yellow : Color.Red;
        }

        /// <summary>A CSV column per named monitor, each name ended by a comma.</summary>
        public void WriteHeaderToPerformanceLog(TextWriter writer)
        {
            foreach (SpeedMonitor m in monitors.Where(m => m.Name.Length > 0)) writer.Write(m.Name.Trim() + ",");
        }

        /// <summary>The monitors' values in the header's columns, each ended by a comma.</summary>
        public void WriteToPerformanceLog(TextWriter writer)
        {
            foreach (SpeedMonitor m in monitors.Where(m => m.Name.Length > 0)) writer.Write(m.Value + ",");
        }
    }
}
