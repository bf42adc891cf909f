/*
 * Builds and saves crash reports. InstallErrorHandler hooks the AppDomain's unhandled-exception
 * event; on a crash it restores the cursor, closes loading screens, hands the exception to
 * ReportError and exits the process. ReportError calls GenerateErrorMessage, which joins the
 * exception text with environment details and the output of each Get* probe, then writes the
 * result to a uniquely named file under the user's application-data folder and launches
 * explorer.exe on it. Each probe wraps its work in a try block and returns a fixed fallback string
 * on failure, so one broken subsystem cannot stop the report from being written.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using XEL.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Backing flag for TamperBit; starts false and, through that setter, can only ever become
        /// true.
        /// </summary>
        static bool hasTweekedDM = false;

        /// <summary>
        /// Do not set this bit unless you are modifying the global display mode in the
        /// application.  If it is set, there will be extra processing in the error handler.
        /// </summary>
        public static bool TamperBit
        {
            get { return hasTweekedDM; }
            // A false value is ignored, so once the flag is set it stays set for the life of the
            // process and every later report shows TamperBit= True.
            set { if (value) hasTweekedDM = value; }
        }

        /// <summary>
        /// Get a string of data pertaining to the currently installed build
        /// </summary>
        public static string GetChangesetData()
        {
            // Reads the build_id file from the application's base directory; a missing or
            // unreadable file leaves the fallback text in place.
            string str = "Failed to get build data!";
            try
            {
                str = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "build_id"));
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the currently running session
        /// </summary>
        public static string GetUptimeData()
        {
            string str = "Failed to get uptime data!";
            try
            {
                // Uptime is the local clock minus the process start time, printed as a TimeSpan,
                // e.g. 01:02:03.4567890 after one hour, two minutes and a little over three
                // seconds.
                str = "Uptime: " + (DateTime.Now - System.Diagnostics.Process.GetCurrentProcess().StartTime).ToString();
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the currently installed Lua version
        /// </summary>
        public static string GetLuaVersion()
        {
            string str = "Failed to get Lua compiler version!";
            try
            {
                // Reads the VERSION and _VERSION entries from Global.Lua; an exception from either
                // lookup leaves the fallback text.
                str = string.Format("LuaVer: Version: {0}; Versioned: {1}",
                    Global.Lua["VERSION"], Global.Lua["_VERSION"]);
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the active session (if possible)
        /// </summary>
        public static string GetSessionData()
        {
            string str = "Failed to get session data!";
            try
            {
                // A null session is reported explicitly, and a session with no loaded level
                // reports None for the level instead of failing the whole line.
                if (Global.Session == null)
                    str = "No session running";
                else
                    str = string.Format("Session: Type: {0}; ObjectsIn: {1}; Loaded: {2}",
                        Global.Session.GetType().Name, Global.Session.Objects.Count,
                        Global.Session.LoadedLevel != null ? Global.Session.LoadedLevel.FileName : "None");
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the active network (if possible)
        /// </summary>
        public static string GetNetworkData()
        {
            string str = "Failed to get network data!";
            try
            {
                if (Global.Network == null)
                    str = "No network";
                else
                    str = string.Format("Network: IsClient: {0}; IsServer: {1}",
                        Global.Network.IsClient, Global.Network.IsServer);
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the active GUI (if possible)
        /// </summary>
        public static string GetGUIData()
        {
            string str = "Failed to get GUI data!";
            try
            {
                // Both the GUI and its current screen must exist before controls are counted;
                // otherwise the line is just No GUI.
                if (Global.GUI == null || Global.GUI.Screen == null)
                    str = "No GUI";
                else
                    str = string.Format("GUI: Type: {0}; Controls: {1}",
                        Global.GUI.Screen.GetType().Name, Global.GUI.Screen.GetAllControls().Count);
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Get a string of data pertaining to the current graphics configuration
        /// </summary>
        public static string GetGraphicsData()
        {
            // Three independent try blocks fill the adapter list, the active device's profile and
            // the highest resolution, so a failure in one part still leaves the other two in the
            // result.
            string confStr = string.Empty;
            try
            {
                // Each adapter adds one line ending in a newline, naming the Windows Forms screen
                // found from its monitor handle; if any adapter throws, the whole list is replaced
                // by the fallback, including lines already built.
                foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters)
                {
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(adapter.MonitorHandle);
                    confStr += "Adapter='" + adapter.Description + "'; CDM='" + adapter.CurrentDisplayMode +
                        "'; DevID='" + adapter.DeviceId + "'; DevNme='" + adapter.DeviceName +
                        "'; DefaultAdapter=" + adapter.IsDefaultAdapter + "; WideScreen=" + adapter.IsWideScreen +
                        "; Rev=" + adapter.Revision + "; SubSys=" + adapter.SubSystemId +
                        "; VendID=" + adapter.VendorId + "; AttachedMonitor='";
                    confStr += screen;
                    confStr += "'\n";
                }
            }
            catch
            {
                confStr = "Adapterz: (Failed to find any!)";
            }

            string dataStr = string.Empty;
            try
            {
                dataStr = "Profil8: CDM=" + Global.Game.GraphicsDevice.DisplayMode +
                    "; GProf=" + Global.Game.GraphicsDevice.GraphicsProfile + "; FullScreen=" + Global.Settings.GraphicsFullScreen;
            }
            catch
            {
                dataStr = "Profil8: Unknown";
            }

            string hstr = string.Empty;
            try
            {
                hstr = "HiRes=" + Global.Settings.GetHighestResolution(Global.Game.GraphicsDevice);
            }
            catch
            {
                hstr = "Unable to get highest resolution";
            }

            // Trim drops the newline left after the last adapter line before the three parts are
            // joined.
            return confStr.Trim() + "\n" + dataStr + "\n" + hstr;
        }

        /// <summary>
        /// Get a string of data pertaining to the currently running thread
        /// </summary>
        public static string GetThreadData()
        {
            string threadData = "Failed to get thread data!";
            try
            {
                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                // Only the current thread's name is reported, which prints empty for an unnamed
                // thread.
                threadData = string.Format("Thread: Name: {0}", t.Name);
            }
            catch { }
            return threadData;
        }

        public static string GetMemoryData()
        {
            string str = "Failed to get memory data!";
            try
            {
                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                // GetTotalMemory(false) reads the heap size without forcing a collection, so
                // probing memory during a crash, including an out-of-memory one, does not add
                // garbage collection work.
                str = string.Format("Memory: Alloc: {0}; GCGen0: {1}, GCGen1: {2}, GCGen2: {3}, LatencyMode: {4}, XNA4L401: {5}, GCSwitchMode: {6}",
                    new object[]{GC.GetTotalMemory(false), GC.CollectionCount(0),
                                 GC.CollectionCount(1), GC.CollectionCount(2),
                                 System.Runtime.GCSettings.LatencyMode,
                                 Memory.firing, Memory.GCSwitchMode});
            }
            catch { }
            return str;
        }

        public static string GetCultureData()
        {
            string str = "Failed to get culture data!";
            try
            {
                str = string.Format("Cultures: C={0}, UI_C={1}, IUI_C={2}", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CultureInfo.CurrentUICulture, System.Globalization.CultureInfo.InstalledUICulture);
            }
            catch { }
            return str;
        }

        public static string GetStopwatchData()
        {
            string str = "Failed to get stopwatch data!";
            try
            {
                // MHz uses integer division and is truncated; NSTick is the tick length in
                // nanoseconds rounded to three places. A 10,000,000 Hz counter gives MHz= 10 and
                // NSTick= 100; a 3,579,545 Hz counter gives MHz= 3 and NSTick= 279.365.
                str = string.Format("Stopwatch: IsHiRes= {0}; MHz= {1}, NSTick= {2}", System.Diagnostics.Stopwatch.IsHighResolution ? "Yes" : "No",
                    System.Diagnostics.Stopwatch.Frequency / 1000 / 1000,
                    Math.Round((double)(1000000000L) / (double)System.Diagnostics.Stopwatch.Frequency, 3));
            }
            catch { }
            return str;
        }


        /// <summary>
        /// Starts from the exception's full text, or empty when e is null, and appends runtime, OS,
        /// assembly, path and probe sections, each trimmed and on its own line, ending with the
        /// TamperBit state.
        /// </summary>
        public static string GenerateErrorMessage(string company, string product, string component, Exception e)
        {
            //Get the exception data
            string message = e == null ? string.Empty : e.ToString();

            message += "\n" + component +
                " runtime: " + Environment.Version.ToString() + "; " + Environment.OSVersion +
                "; 64BitOS: " + Environment.Is64BitOperatingSystem +
                "; #Processors: " + Environment.ProcessorCount +
                "; assyVer: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() +
                "\n" + getLoadedAssemblies().Trim() +
                "\nPath: " + AppDomain.CurrentDomain.BaseDirectory +
                "\n" + GetGraphicsData().Trim() +
                "\n" + GetChangesetData().Trim() + "\n" + GetUptimeData().Trim() + "\n" + GetLuaVersion().Trim() +
                "\n" + GetSessionData().Trim() + "\n" + GetNetworkData().Trim() + "\n" + GetGUIData().Trim()
                + "\n" + GetThreadData().Trim() + "\n" + GetMemoryData().Trim()
                + "\n" + GetCultureData().Trim() + "\nTamperBit= " + TamperBit;

            return message;
        }

        /// <summary>
        /// Install the handler into the current AppDomain for the given product
        /// </summary>
        /// <param name="company">Company that makes the game</param>
        /// <param name="product">Product name of the game</param>
        /// <param name="component">Componet name of the game (version, etc.)</param>
        public static void InstallErrorHandler(string company, string product, string component)
        {
            string company1 = company, product1 = product, component1 = component;

            // The delegate captures the local copies of the arguments and runs for any exception
            // that no code in the AppDomain handles, on any thread.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(delegate(Object sender, UnhandledExceptionEventArgs args)
            {
                Cursor.Show();
                FrmLoadingScreen.CloseThem();
                // ExceptionObject need not be an Exception; anything else becomes null here, which
                // ReportError and GenerateErrorMessage turn into empty exception text.
                ReportError(company1, product1, component1, args.ExceptionObject as Exception);
                // Exits with code 1 once reporting is done, so the process ends here instead of
                // going on into the runtime's default crash handling.
                Environment.Exit(1);
            });
            
        }

        /// <summary>
        /// Save the error to a file and report it
        /// </summary>
        public static void ReportError(string company, string product, string component, Exception e)
        {
            try
            {
                string errorDetail = GenerateErrorMessage(company, product, component, e);


                //Craft the file name
                string fileName;
                DateTime now = DateTime.Now;
                // Name pattern is AUTO_year-month-day_hour_minute-guid.txt with unpadded date
                // parts; the 32-digit hyphenless GUID from format N keeps two crashes within the
                // same minute from sharing a file.
                fileName = string.Format("AUTO_{0}-{1}-{2}_{3}_{4}-{5}.txt",
                    new object[] {now.Year, now.Month,
                                  now.Day, now.Hour,
                                  now.Minute, Guid.NewGuid().ToString("N") });

                //Determine and create the path
                DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                // CreateSubdirectory returns the existing folder when it is already there, so
                // repeated crashes reuse the same company and product folder.
                dir = dir.CreateSubdirectory(company);
                dir = dir.CreateSubdirectory(product);

                //Write to said file
                string filePath = Path.Combine(dir.FullName, fileName);
                File.WriteAllText(filePath, errorDetail);

                //Show message box saying we got you, and feedback methods
                System.Diagnostics.Process.Start("explorer.exe", "\"" + filePath + "\" \"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"");
            }
            catch (Exception saveError)
            {
                // Any failure while building, saving or opening the report lands here; the
                // original exception goes to the console and the save error to a message box.
                Console.WriteLine("Exceptions generating exception handler report");
                Console.WriteLine(e == null ? string.Empty : e.ToString());
                // An out-of-memory failure also prints the GC figures, the detail most relevant
                // when saving the report itself ran out of memory.
                if (saveError is OutOfMemoryException)
                {
                    Console.WriteLine(GetMemoryData());
                }
                MessageBox.Show(component + " crashed and was unable to save a detailed crash report!\n\n" +
                    saveError.ToString(), "Whoa, PANIC! :O ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lists every assembly loaded in the AppDomain with its file location, then the names of
        /// the assemblies this one references.
        /// </summary>
        private static string getLoadedAssemblies()
        {
            string str = string.Empty;
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            int i;
            for (i = 0; i < loadedAssemblies.Length; i++)
            {
                // Dynamic assemblies have no file on disk and reading Location from them throws,
                // so they are labelled (dynamic) instead.
                str += "Loaded " + loadedAssemblies[i].ToString() + " from " + (loadedAssemblies[i].IsDynamic ? "(dynamic)" : loadedAssemblies[i].Location) + "; ";
            }

            var referencedAssemblies = System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies();
            for (i = 0; i < referencedAssemblies.Length; i++)
            {
                str += "Ref " + referencedAssemblies[i].ToString();
            }
            return str;
        }
    }
}
