/*
 * Win32 entry points for the game: reading the foreground window handle, and creating, attaching
 * to or releasing a console.
 */
using System;
using System.Runtime.InteropServices;

// Native Windows functions for window and console handling
internal static class NativeMethods
{
    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
    internal static extern IntPtr GetForegroundWindow();

    /// <summary>
    /// The console functions return a Win32 BOOL as int: nonzero on success. SetLastError lets
    /// Marshal.GetLastWin32Error report why a zero result failed.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "AllocConsole", SetLastError = true)]
    internal static extern int AllocConsole();

    [DllImport("kernel32.dll", EntryPoint = "AttachConsole", SetLastError = true)]
    internal static extern int AttachConsole(int processId);

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
    internal static extern int FreeConsole();
}
