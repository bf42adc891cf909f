// Stand-in for CoreClasses' stxUpdater: no update server; looks for an update only at the location given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace CoreClasses
{
    public enum UpdateState
    {
        None,
        Required,
        Prompted,
        Running,
        RequiredAndFinished
    }

    /// <summary>Where the update stands, shared with the game's menus.</summary>
    public static class UpdateVar
    {
        public static UpdateState UpdateRequiredState = UpdateState.None;
    }

    /// <summary>News that came with the update information.</summary>
    public class UpdateInfo
    {
        public int newsVersion;
        public string news;
    }

    /// <summary>
    /// The update location is a local path (or file:// URL) of an update information file made of
    /// "key=value" lines: "package" (the update file, absolute or beside the information file),
    /// "newsVersion" (a number) and "news". An update is reported only when that file exists and
    /// names a package that exists; then UpdateRequiredState becomes Required (if it was None) and
    /// the handler is called, once. Any other location, e.g. a web address, finds nothing. The
    /// location is checked when made and then every updateInterval minutes.
    /// </summary>
    public class stxUpdater
    {
        public delegate void UpdateAvailableSub();

        private readonly string updateLocation;
        private readonly string downloadPath;
        private readonly UpdateAvailableSub updateAvailable;
        private readonly Timer timer; // kept so the repeating check is not collected
        private string packagePath;
        private DateTime downloadStarted;

        /// <param name="name">A hidden string of the caller's; not used by the stand-in.</param>
        public stxUpdater(string updateLocation, int updateInterval, string downloadPath, UpdateAvailableSub updateAvailable, string name)
        {
            this.updateLocation = updateLocation;
            this.downloadPath = downloadPath;
            this.updateAvailable = updateAvailable;
            updateInfo = new UpdateInfo();
            CheckForUpdate();
            if (updateInterval > 0)
                timer = new Timer(_ => CheckForUpdate(), null, TimeSpan.FromMinutes(updateInterval), TimeSpan.FromMinutes(updateInterval));
        }

        public UpdateInfo updateInfo { get; private set; }

        private void CheckForUpdate()
        {
            string infoFile = LocalPath(updateLocation);
            if (infoFile == null || !File.Exists(infoFile))
                return;

            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(infoFile))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }

            var info = new UpdateInfo();
            string text;
            if (values.TryGetValue("newsVersion", out text))
                int.TryParse(text, out info.newsVersion);
            values.TryGetValue("news", out info.news);
            updateInfo = info;

            if (packagePath != null || !values.TryGetValue("package", out text))
                return;
            string package = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(infoFile)), text);
            if (!File.Exists(package))
                return;
            packagePath = package;
            if (UpdateVar.UpdateRequiredState == UpdateState.None)
                UpdateVar.UpdateRequiredState = UpdateState.Required;
            if (updateAvailable != null)
                updateAvailable();
        }

        /// <summary>The file path of a location, or null if it is not on this machine.</summary>
        private static string LocalPath(string location)
        {
            if (string.IsNullOrEmpty(location))
                return null;
            Uri uri;
            if (Uri.TryCreate(location, UriKind.Absolute, out uri) && !uri.IsFile)
                return null;
            return uri != null ? uri.LocalPath : location;
        }

        /// <summary>
        /// Copies the update package found to the download path on a background thread, then calls
        /// progress (description, fraction done: 1) and completed. Does nothing if no update was found.
        /// </summary>
        public void PerformUpdate(string description, Action<string, double> progress, Action completed)
        {
            if (packagePath == null)
                return;
            downloadStarted = DateTime.UtcNow;
            var thread = new Thread(() =>
            {
                File.Copy(packagePath, downloadPath, true); // keeps the file's mode: a runnable package stays runnable
                progress(description, 1);
                completed();
            }) { IsBackground = true, Name = "Updater download" };
            thread.Start();
        }

        /// <summary>Whole seconds left for the download at this fraction done, from the time taken so far.</summary>
        public int GetTimeRemaining(double progress)
        {
            double elapsed = (DateTime.UtcNow - downloadStarted).TotalSeconds;
            return (int)Math.Round(elapsed / progress * (1 - progress));
        }

        /// <summary>Starts the downloaded update file, if there is one.</summary>
        public void RunDownloadedUpdate()
        {
            if (File.Exists(downloadPath))
                Process.Start(downloadPath);
        }
    }
}
