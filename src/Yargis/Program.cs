/*
 * Starts the game process. After calling HandleXNANotInstalled, Run sets the working directory,
 * thread name and culture, and installs exception and error handlers as the command-line arguments
 * ask. Unless disabled, it shows a splash screen. A named mutex stops a second instance unless the
 * arguments override that check. Only after activation succeeds does Run create the optional
 * updater, build the game, apply any requested GC latency mode and run the game; the splash closes
 * once content has loaded. OnUpdateAvailable only records in instanceStatus that a new instance
 * was requested.
 */
using br=Yargis.ByteReplace;
using System;
using System.Threading;
using System.Runtime;
using System.Windows.Forms;
using System.Reflection;
using CoreClasses;
using System.IO;

namespace Yargis
{
    internal static class Program
    {
        /// <summary>
        /// Stays null unless activation succeeds and the NoUpdate argument is absent.
        /// </summary>
        internal static stxUpdater updater = null;

        internal static db instanceStatus = db.INSTANCE_CREATED;

        /// <summary>
        /// Held in a static field so the mutex that marks this instance stays referenced for the
        /// life of the process.
        /// </summary>
        private static Mutex instanceMutex;

        /// <summary>
        /// Cached so the updater receives a single delegate instance.
        /// </summary>
        private static stxUpdater.UpdateAvailableSub updateAvailableHandler;

        [STAThread]

        private static void Main(string[] args)
        {
            XNAInstallStatus.HandleXNANotInstalled();
            Run(args);
        }

        private static void Run(string[] args)
        {
            MiscUtils.SetCurrentDirectory();
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = br.vc(1083428466);
            }
            var arguments = new YargisArguments(args);
            Threads.SetThreadCulture();
            if (arguments.DumpExceptions)
            {
                ExceptionHandler.InstallExceptionHandler();
            }
            if (arguments.LogExceptions)
            {
                ExceptionHandler.InstallExceptionLog(br.vc(1083428379));
            }
            ErrorHandler.InstallErrorHandler(br.vc(1083383951), br.vc(1083384922), br.vc(1083384922));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            arguments.ProcessNativeInstructions();
            YargisGame game = null;
            if (!arguments.NoSplash)
            {
                var splashForm = new YargisSplashForm();
                CoreClasses.Global.frmSplash = splashForm;
                splashForm.LaunchSplashScreenThreaded();
            }
            if (arguments.ReleaseInstance)
            {
                // Creating, releasing (if this thread got it) and at once disposing the named mutex releases
                // this process's handle only; the instance check below makes its own mutex.
                var mutex = new Mutex(true, br.vc(1083428360), out bool owned);
                if (owned) mutex.ReleaseMutex();
                mutex.Dispose();
            }
            // The splash has already been launched by this point, so it is closed before the
            // message box is shown.
            if (!arguments.OverrideInstance && !IsFirstInstance())
            {
                Activation.CloseSplash();
                MessageBox.Show(br.vc(1083428545), br.vc(1083428582), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            var extractIcon = new ExtractIcon(Assembly.GetExecutingAssembly().Location);
            var activation = new Activation(br.vc(1083384922), 9, 10, br.vc(1083428493), extractIcon.Icon, br.vc(1083428526), Application.StartupPath +
                br.vc(1083428179), br.vc(1083428210), null, true, true);
            if (activation.Activated())
            {
                // Runs only when a splash was shown earlier; a new splash form is then launched in
                // its place and given a load status.
                if (CoreClasses.Global.frmSplash != null)
                {
                    CoreClasses.Global.frmSplash = new YargisSplashForm();
                    ((YargisSplashForm)CoreClasses.Global.frmSplash).LaunchSplashScreenThreaded();
                    ((YargisSplashForm)CoreClasses.Global.frmSplash).SetLoadStatus(br.vc(1083428197));
                }
                if (!arguments.NoUpdate)
                {
                    var updateLocation = br.vc(1083428111);
                    var updateInterval = 30;
                    var downloadPath = Path.GetTempPath() + br.vc(1083428302);
                    if (updateAvailableHandler == null)
                    {
                        updateAvailableHandler = OnUpdateAvailable;
                    }
                    updater = new stxUpdater(updateLocation, updateInterval, downloadPath, updateAvailableHandler, br.vc(1083428323));
                }
                game = new YargisGame(arguments);
                try
                {
                    try
                    {
                        var gcLatency = arguments.GCLatency;
                        if (gcLatency != null)
                        {
                            // The mode lasts only for game.Run, because the finally below resets
                            // it to Interactive even if Run throws.
                            GCSettings.LatencyMode = arguments.GCLatency.Value;
                        }

                        game.LoadContentDone += delegate
                        {
                            Activation.CloseSplash();
                        };
                        game.Run();
                    }
                    finally
                    {
                        GCSettings.LatencyMode = GCLatencyMode.Interactive;
                    }
                }
                finally
                {
                    // Disposed even when the latency setup or Run throws; the call after this
                    // block is skipped when an exception leaves it.
                    game.Dispose();
                }
                bf.se();
            }
            // Reached after both successful and failed activation; the early return for a second
            // instance exits before the icon is created.
            extractIcon.Dispose();
        }

        private static bool IsFirstInstance()
        {
            var createdNew = true;
            // createdNew is false when another process already holds a mutex of this name;
            // instanceMutex keeps the handle in both cases.
            instanceMutex = new Mutex(true, br.vc(1083428360), out createdNew);
            return createdNew;
        }

        private static void OnUpdateAvailable()
        {
            instanceStatus = db.NEW_INSTANCE_REQUESTED;
        }
    }
}
