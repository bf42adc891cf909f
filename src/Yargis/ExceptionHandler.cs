using System;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Yargis
{
    /// <summary>
    /// Handles first-chance exceptions that happen to show context
    /// </summary>
    public static class ExceptionHandler
    {
        static DebugLog log;
        static long numExcept = 0;
        static long lastExcept = 0;

        static object myLock = new object();

        public static long ExceptionCount
        {
            get { return numExcept; }
            private set { numExcept = value; }
        }

        /// <summary>
        /// Reads the count and resets the baseline under the same lock, so each exception is
        /// counted in exactly one delta.
        /// </summary>
        public static long DeltaExceptionCount
        {
            get
            {
                long delta;
                lock (myLock)
                {
                    delta = ExceptionCount - lastExcept;
                    lastExcept = ExceptionCount;
                }
                return delta;
            }
        }

        /// <summary>
        /// This will install a handler to CurrentDomain.FirstChanceException to catch all
        /// exceptions of all types happening in the app domain.  This can be done prior to/at
        /// game initialization to show deeper information debugging program errors.
        /// </summary>
        public static void InstallExceptionHandler()
        {
            AppDomainHook(new EventHandler<FirstChanceExceptionEventArgs>(onFirstChanceException));
        }

        /// <summary>
        /// Runs for every thrown exception, including ones that are caught later, so this count
        /// covers more than real failures.
        /// </summary>
        static void onFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            lock (myLock)
            {
                ExceptionCount++;
            }
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(string.Format("[ExceptionHandler] {0}: {1} on {2}",
                AppDomain.CurrentDomain.FriendlyName, e.Exception.ToString(),
                System.Threading.Thread.CurrentThread.Name));
            Console.ResetColor();
        }

        /// <summary>
        /// The log must be assigned before the hook is attached, because onFirstChanceLog reads it.
        /// </summary>
        public static void InstallExceptionLog(string logName)
        {
            log = new DebugLog(logName);
            AppDomainHook(new EventHandler<FirstChanceExceptionEventArgs>(onFirstChanceLog));
        }

        static void onFirstChanceLog(object sender, FirstChanceExceptionEventArgs e)
        {
            log.Log(string.Format("[ExceptionHandler] {0}: {1} on {2}",
                AppDomain.CurrentDomain.FriendlyName, e.Exception.ToString(),
                System.Threading.Thread.CurrentThread.Name));
        }

        /// <summary>
        /// A MissingMethodException from hooking the event is swallowed, which leaves the handler
        /// unhooked without an error.
        /// </summary>
        static void AppDomainHook(EventHandler<FirstChanceExceptionEventArgs> handler)
        {
            try
            {
                HookFirstChanceException(handler);
            }
            catch (MissingMethodException)
            {
               //Might be running in silverlight or some other SecurityTransparent situation
            }
        }

        /// <summary>
        /// The hook sits in its own method so a missing FirstChanceException member throws when
        /// this method is compiled at call time, where AppDomainHook can catch it.
        /// </summary>
        static void HookFirstChanceException(EventHandler<FirstChanceExceptionEventArgs> handler)
        {
            AppDomain.CurrentDomain.FirstChanceException += handler;
        }
    }
}
