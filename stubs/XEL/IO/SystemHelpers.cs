// Stand-in for XEL's system helpers (the engine library XEL can't be had): window focus and cursor
// confinement through Windows Forms, a video memory check for the stand-in device, and settings of the
// engine's performance overlay.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace XEL.IO
{
    /// <summary>How much the performance monitors record.</summary>
    public enum PerformanceMode
    {
        Off,
        Light,
        Normal,
        Full,
    }

    /// <summary>Video memory figures of a display adapter.</summary>
    public class MemoryStatusEx
    {
        public MemoryStatusEx(ulong availableVideoMemory)
        {
            this.AvailableVideoMemory = availableVideoMemory;
        }

        public ulong AvailableVideoMemory { get; private set; }

        public ulong GetAvailableVideoMemory()
        {
            return this.AvailableVideoMemory;
        }

        /// <summary>The level (an eighth of the available memory) under which memory counts as low.</summary>
        public ulong GetMemoryThreshold()
        {
            return this.AvailableVideoMemory / 8;
        }
    }

    public static class WindowFunctions
    {
        /// <summary>The stand-in device is not limited by video memory; it reports this much.</summary>
        public const ulong StandInVideoMemory = 2048UL * 1024 * 1024;

        /// <summary>The video memory needed to pass the check.</summary>
        public const ulong RequiredVideoMemory = 1900UL * 1024 * 1024;

        private static ulong gdiLowMemory;
        private static ulong vramLowMemory;
        private static ulong vramAvailMemory = StandInVideoMemory;

        /// <summary>Fills stats for the adapter on the monitor; true when it has enough video memory.</summary>
        public static bool GetExtendedMemoryStatus(IntPtr monitorHandle, out MemoryStatusEx stats)
        {
            stats = new MemoryStatusEx(vramAvailMemory);
            return stats.AvailableVideoMemory > RequiredVideoMemory;
        }

        public static void SetGDILowMemory(ulong threshold) { gdiLowMemory = threshold; }

        public static void SetVRAMLowMemory(ulong threshold) { vramLowMemory = threshold; }

        public static long GetVRAMLowMemory() { return (long)vramLowMemory; }

        public static long GetVRAMAvailMemory() { return (long)vramAvailMemory; }

        /// <summary>Measures again the video memory left on the monitor's adapter (the stand-in's stays the same).</summary>
        public static void UpdateVRAMAvailMemory(IntPtr monitorHandle)
        {
            vramAvailMemory = StandInVideoMemory;
        }
    }

    public static class WindowHelper
    {
        /// <summary>
        /// The handle of the application's active form. When Windows Forms reports none (as under X
        /// without a window manager), the game's window while XNA counts the game active, else zero.
        /// </summary>
        public static IntPtr GetActiveWindow()
        {
            var form = System.Windows.Forms.Form.ActiveForm;
            if (form != null)
            {
                return form.Handle;
            }
            var game = Xel.Game;
            return game != null && game.IsActive ? game.Window.Handle : IntPtr.Zero;
        }
    }

    public static class WindowsFeatures
    {
        /// <summary>While active, keeps the cursor inside the given screen rectangle; else frees it.</summary>
        public static void ConfineCursor(bool active, int x, int y, int width, int height)
        {
            if (active)
            {
                System.Windows.Forms.Cursor.Clip = new System.Drawing.Rectangle(x, y, width, height);
            }
            else
            {
                FreeCursor();
            }
        }

        public static void FreeCursor()
        {
            System.Windows.Forms.Cursor.Clip = System.Drawing.Rectangle.Empty;
        }
    }

    /// <summary>Settings of the engine's performance overlay.</summary>
    public static class PerformanceMonitors
    {
        public static SpriteFont Font { get; set; }

        /// <summary>Decimal places shown.</summary>
        public static int Resolution { get; set; }
    }
}
