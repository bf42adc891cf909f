using System;
using System.IO;
using System.Threading;

namespace Yargis
{
    /// <summary>
    /// Writes to a text document on the desktop for debug information.
    /// </summary>
    /// <remarks>Do not forget to dispose this.</remarks>
    public class DebugLog : IDisposable
    {
        /// <summary>
        /// A sortable timestamp written at the start of every line.
        /// </summary>
        internal static readonly string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// Serializes writes and disposal, so lines from different threads do not interleave.
        /// </summary>
        object locking; // Thread locking.
        TextWriter writer; // TextWriter.
        bool writeStackTrace;
        /// <summary>
        /// Instantiates a new debug log with filename-timestamp in a folder named "TALLEFEN CubicleWarz Debug".
        /// </summary>
        /// <param name="component">The component of the game engine this debug log will be used for. This is
        /// used to identify the file for future reading purposes.</param>
        public DebugLog(string component)
            : this(component, true)
        { }
        /// <summary>
        /// Instantiates a new debug log with filename-timestamp in a folder named "TALLEFEN CubicleWarz Debug".
        /// </summary>
        /// <param name="component">The component of the game engine this debug log will be used for. This is
        /// used to identify the file for future reading purposes.</param>
        /// <param name="_writeStackTrace">Whether to write a stack trace every time an exception is recorded.</param>
        public DebugLog(string component, bool _writeStackTrace)
        {
            locking = new object();
            // The folder is created if missing; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "VAA CubicleWarz Debug"));
            // The name uses milliseconds since midnight, so two logs for one component created in
            // the same millisecond collide.
            writer = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "VAA CubicleWarz Debug", component + "-" + DateTime.Now.TimeOfDay.TotalMilliseconds + ".txt"));
            writeStackTrace = _writeStackTrace;
        }

        /// <summary>
        /// Logs a string as its own line with a timestamp.
        /// </summary>
        /// <param name="text">The text to log.</param>
        public void Log(string text)
        {
            if (writer != null)
            {
                lock (locking)
                {
                    writer.WriteLine(DateTime.Now.ToString(TIME_FORMAT) + ": " + text);
                    // When enabled, every logged line is followed by the current stack, not only
                    // exceptions.
                    if (writeStackTrace)
                    {
                        writer.WriteLine("---- STACK ----");
                        writer.WriteLine(Environment.StackTrace);
                    }
                    // Flushed after each entry so the file keeps its contents if the process dies.
                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// Disposes this DebugLog and closes its file.
        /// </summary>
        public void Dispose()
        {
            if (writer != null)
            {
                lock (locking)
                {
                    writer.Dispose();
                }
            }
        }
    }
}
