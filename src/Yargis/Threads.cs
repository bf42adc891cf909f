using System;
using System.Threading;
using System.Globalization;

namespace Yargis
{
    /// <summary>
    /// Yargis Thread handling
    /// </summary>
    public static class Threads
    {
        private static CultureInfo globalCulture;
        /// <summary>
        /// The global culture for all yargis threads
        /// </summary>
        public static CultureInfo GlobalCulture
        {
            get { return globalCulture; }
            set { globalCulture = value; }
        }
        /// <summary>
        /// Initializes the thread class with a culture for all threads
        /// </summary>
        static Threads()
        {
            try
            {
                // "en-us" is set so that number and date formatting match on every machine.
                GlobalCulture = CultureInfo.GetCultureInfo("en-us");
            }
            catch (Exception ex)
            {
                // If the culture lookup fails, GlobalCulture stays null and SetThreadCulture does
                // nothing.
                Console.WriteLine("Exception while fetching culture: " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the function in a new newly created thread with the given name and a true   for background
        /// </summary>
        /// <param name="threaded">Indicates that the function should be run in a new thread</param>
        /// <param name="function">Thread function</param>
        /// <param name="name">Thread name</param>
        /// <param name="background">Thread background</param>
        public static void RunOrThread(bool threaded, string name, bool background, ThreadStart function)
        {
            // When threaded is false, the function runs synchronously on the caller's thread and
            // its exceptions reach the caller.
            if (threaded)
                StartThread(name, background, function);
            else
                function();
        }

        /// <summary>
        /// Runs the function in a new newly created thread with the given name and a true   for background
        /// </summary>
        /// <param name="threaded">Indicates that the function should be run in a new thread</param>
        /// <param name="function">Thread function</param>
        /// <param name="name">Thread name</param>
        public static void RunOrThread(bool threaded, string name, ThreadStart function)
        {
            RunOrThread(threaded, name, true, function);
        }

        /// <summary>
        /// Runs the function in a new newly created thread with the given name and a true   for background
        /// </summary>
        /// <param name="threaded">Indicates that the function should be run in a new thread</param>
        /// <param name="function">Thread function</param>
        public static void RunOrThread(bool threaded, ThreadStart function)
        {
            RunOrThread(threaded, "Yargis Thread", true, function);
        }

        /// <summary>
        /// Starts a new thread
        /// </summary>
        /// <param name="function">Method a new thread runs</param>
        /// <returns>The thread</returns>
        public static Thread StartThread(ThreadStart function)
        {
            return StartThread("Yargis Thread", function);
        }

        /// <summary>
        /// Starts a new thread
        /// </summary>
        /// <param name="function">Method a new thread runs</param>
        /// <param name="name">Name of thread</param>
        /// <returns>The thread</returns>
        public static Thread StartThread(string name, ThreadStart function)
        {
            return StartThread(name, true, function);
        }

        /// <summary>
        /// Starts a new thread
        /// </summary>
        /// <param name="function">Method a new thread runs</param>
        /// <param name="name">Name of thread</param>
        /// <param name="background">If the thread should run in the background</param>
        /// <returns>The thread</returns>
        public static Thread StartThread(string name, bool background, ThreadStart function)
        {
            Thread thread = new Thread(function);
            thread.Name = name;
            // Background threads do not keep the process alive once the foreground threads have
            // ended.
            thread.IsBackground = background;
            // The new thread does not take on GlobalCulture; the function must call
            // SetThreadCulture itself.
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Starts a new thread
        /// </summary>
        /// <param name="function">Method a new thread runs</param>
        /// <returns>The thread</returns>
        public static Thread StartThread(ParameterizedThreadStart function, Object parameter)
        {
            return StartThread("Yargis Thread", true, function, parameter);
        }

        /// <summary>
        /// Starts a new thread
        /// </summary>
        /// <param name="function">Method a new thread runs</param>
        /// <param name="parameter">Parameter to send to method when run</param>
        /// <param name="name">Name of thread</param>
        /// <param name="background">If the thread should run in the background</param>
        /// <returns>The thread</returns>
        public static Thread StartThread(string name, bool background, ParameterizedThreadStart function, Object parameter)
        {
            Thread thread = new Thread(function);
            thread.Name = name;
            thread.IsBackground = background;
            thread.Start(parameter);
            return thread;
        }

        /// <summary>
        /// Sets a single thread to use the yargis culture
        /// </summary>
        public static void SetThreadCulture()
        {
            // A null culture leaves the thread's current cultures unchanged.
            if (GlobalCulture != null)
            {
                // This affects only the calling thread.
                Thread.CurrentThread.CurrentCulture = GlobalCulture;
                Thread.CurrentThread.CurrentUICulture = GlobalCulture;
            }
        }
    }
}
