/*
 * Reads video memory figures through native helpers in YargisNativeUtils.dll and judges them
 * against a 220 MB minimum. QueryVideoMemory tries DXGI first and falls back to DxDiag when DXGI
 * returns a negative result. Any exception, such as a missing DLL or entry point, makes it return
 * null. UpdateD3D9Memory tracks the latest and peak D3D9 readings, and stops querying for good
 * after its first failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Yargis
{
    internal static class VideoMemoryDetection
    {
        private static uint peakD3D9Memory;

        private static uint lastD3D9Memory;

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetVideoMemoryViaDxDiag")]
        private static extern int GetVideoMemoryViaDxDiag(IntPtr device, out uint memory);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetVideoMemoryViaDirectDraw")]
        private static extern int GetVideoMemoryViaDirectDraw(IntPtr device, out uint memory);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetVideoMemoryViaWMI")]
        private static extern int GetVideoMemoryViaWMI(IntPtr device, out uint memory);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetVideoMemoryViaDXGI")]
        private static extern int GetVideoMemoryViaDXGI(IntPtr device, out uint dedicatedVideo, out uint dedicatedSystem, out uint sharedSystem);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetVideoMemoryViaD3D9")]
        private static extern int GetVideoMemoryViaD3D9(IntPtr device, out uint memory);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "GetHMonitorFromD3D9Device")]
        private static extern int GetHMonitorFromD3D9Device(IntPtr device, out uint monitor);

        [DllImport("YargisNativeUtils.dll", EntryPoint = "PrintVideoMemory")]
        private static extern int PrintVideoMemory();

        internal static readonly uint MinimumVideoMemoryMegabytes = 220u;

        private static bool d3d9QueryAvailable = true;

        internal static bool HasEnoughVideoMemory(IntPtr device)
        {
            var info = QueryVideoMemory(device);
            // Passes when no info could be read, or when either the reported or the total memory
            // reaches 220 MB (230,686,720 bytes); it fails only when both fall short.
            return info == null || !(info.GetReportedMemory() < MinimumVideoMemoryMegabytes * 1048576u) || !(info.GetTotalMemory() < MinimumVideoMemoryMegabytes * 1048576u);
        }

        /// <summary>
        /// Same test as the overload above, and it also hands back the info, which is null when the
        /// query threw.
        /// </summary>
        internal static bool HasEnoughVideoMemory(IntPtr device, out VideoMemoryInfo info)
        {
            info = QueryVideoMemory(device);
            return info == null || !(info.GetReportedMemory() < MinimumVideoMemoryMegabytes * 1048576u) || !(info.GetTotalMemory() < MinimumVideoMemoryMegabytes * 1048576u);
        }

        internal static uint GetPeakD3D9Memory() => peakD3D9Memory;

        internal static void SetPeakD3D9Memory(uint value) => peakD3D9Memory = value;

        internal static uint GetLastD3D9Memory() => lastD3D9Memory;

        internal static void SetLastD3D9Memory(uint value) => lastD3D9Memory = value;

        internal static void UpdateD3D9Memory(IntPtr device)
        {
            // After one call has thrown, later calls return at once without calling native code.
            if (!d3d9QueryAvailable)
            {
                return;
            }

            try
            {
                GetVideoMemoryViaD3D9(device, out var memory);
                // The peak only rises: readings of 300, 250 and 400 leave the peak at 400 and the
                // last value at 400.
                if (GetPeakD3D9Memory() < memory)
                {
                    SetPeakD3D9Memory(memory);
                }

                SetLastD3D9Memory(memory);
            }
            catch
            {
                d3d9QueryAvailable = false;
            }
        }

        internal static VideoMemoryInfo QueryVideoMemory(IntPtr device)
        {
            try
            {
                // The reported figure is always passed as 0, so the threshold test depends on the
                // sum of the other three figures.
                var reported = 0u;
                if (GetVideoMemoryViaDXGI(device, out var dedicatedVideo, out var dedicatedSystem, out var sharedSystem) < 0)
                {
                    // DxDiag gives a single figure, so both system parts are zeroed and the total
                    // becomes just the dedicated video memory.
                    dedicatedSystem = 0u;
                    sharedSystem = 0u;
                    GetVideoMemoryViaDxDiag(device, out dedicatedVideo);
                }

                return new VideoMemoryInfo(reported, dedicatedVideo, dedicatedSystem, sharedSystem);
            }
            catch
            {
                return null;
            }
        }

        internal static int TryPrintVideoMemory()
        {
            try
            {
                return PrintVideoMemory();
            }
            catch
            {
                // -2 marks that the native call threw, kept apart from the values PrintVideoMemory
                // itself returns.
                return -2;
            }
        }
    }
}
