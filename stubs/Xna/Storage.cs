// Stand-in for XNA's StorageDevice and StorageContainer (Microsoft.Xna.Framework.Storage): real files under the user's Personal folder, SavedGames/<title>/<container>.
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>An operation that is finished when it is returned.</summary>
    sealed class CompletedResult : IAsyncResult
    {
        internal CompletedResult(object asyncState, object value)
        {
            AsyncState = asyncState;
            Value = value;
        }

        internal object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    /// <summary>The one device: the folder SavedGames/&lt;title&gt; in the user's Personal folder.</summary>
    public sealed class StorageDevice
    {
        readonly string root;

        StorageDevice(string root) { this.root = root; }

        /// <summary>The title is the entry assembly's name (the game's exe).</summary>
        internal static string TitleName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry == null ? "Game" : entry.GetName().Name;
            }
        }

        internal static string SavedGamesRoot
        {
            get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SavedGames"), TitleName); }
        }

        /// <summary>
        /// Always true in this stub, since the folder is on the local disk; XNA reports false once
        /// the device has been removed.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state, new StorageDevice(SavedGamesRoot));
            if (callback != null) callback(result);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            CompletedResult completed = result as CompletedResult;
            if (completed == null) throw new ArgumentException("Not a result of BeginShowSelector.", "result");
            return completed.Value as StorageDevice;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            if (string.IsNullOrEmpty(displayName)) throw new ArgumentNullException("displayName");
            if (displayName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new ArgumentException("Not a valid container name.", "displayName");
            IAsyncResult result = new CompletedResult(state, new StorageContainer(this, displayName, Path.Combine(root, displayName)));
            if (callback != null) callback(result);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            CompletedResult completed = result as CompletedResult;
            if (completed == null) throw new ArgumentException("Not a result of BeginOpenContainer.", "result");
            return completed.Value as StorageContainer;
        }
    }

    /// <summary>A folder of files; names are relative to it and may not leave it.</summary>
    public sealed class StorageContainer : IDisposable
    {
        readonly string path;

        internal StorageContainer(StorageDevice device, string displayName, string path)
        {
            StorageDevice = device;
            DisplayName = displayName;
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public StorageDevice StorageDevice { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsDisposed { get; private set; }

        string Full(string name)
        {
            if (IsDisposed) throw new ObjectDisposedException("StorageContainer");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("file");
            string full = Path.GetFullPath(Path.Combine(path, name.Replace('\\', Path.DirectorySeparatorChar)));
            string rootFull = Path.GetFullPath(path);
            if (!full.StartsWith(rootFull, StringComparison.Ordinal)) throw new ArgumentException("The path leaves the container.", "file");
            return full;
        }

        public Stream CreateFile(string file) { return File.Create(Full(file)); }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess, FileShare fileShare) { return File.Open(Full(file), fileMode, fileAccess, fileShare); }

        public bool FileExists(string file) { return File.Exists(Full(file)); }
        public void DeleteFile(string file) { File.Delete(Full(file)); }

        /// <summary>
        /// Only marks the container as disposed, so later file calls throw; the files are already
        /// on disk, whereas XNA guarantees that changes are committed to the device only once the
        /// container is disposed.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }
}
