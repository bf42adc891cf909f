// The game's list of level files with their cached entries (play count, last change, hash, preview).
using System;
using System.Collections.Generic;
using System.IO;

namespace Yargis
{
    /// <summary>
    /// The levels found on disk, each kept as a CachedLoadableFile. Saved with the player data
    /// and brought up to date with Update.
    /// </summary>
    public class LevelList : IGameSerializable
    {
        private List<CachedLoadableFile> levels = new List<CachedLoadableFile>();

        public List<CachedLoadableFile> Levels
        {
            get { return levels; }
            set { levels = value; }
        }

        public LevelList()
        {
        }

        /// <summary>
        /// Every level file: those in the content level folder (DataLocation.Content) and those in
        /// the level folder of the storage container (DataLocation.Storage), by display name.
        /// </summary>
        public static List<LoadableFile> GetCompleteLevelList()
        {
            var list = new List<LoadableFile>();
            string contentLevels = Path.Combine(XEL.Xel.Assets.Content.RootDirectory, FileNames.ContentLevelPath);
            foreach (string file in FilesIn(contentLevels))
                list.Add(new LoadableFile(Path.GetFileName(file), DataLocation.Content));
            string storageLevels = Path.Combine(FileNames.StorageContainerPath, FileNames.ContentLevelPath);
            foreach (string file in FilesIn(storageLevels))
                list.Add(new LoadableFile(Path.Combine(FileNames.ContentLevelPath, Path.GetFileName(file)), DataLocation.Storage));
            list.Sort((a, b) => a.CompareTo(b));
            return list;
        }

        /// <summary>The files in a folder, or none when the folder is missing.</summary>
        protected static string[] FilesIn(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        /// <summary>The level files this list holds; by default every level file.</summary>
        public virtual List<LoadableFile> GetLevelListFromDisk()
        {
            return GetCompleteLevelList();
        }

        /// <summary>
        /// Adds the files new on disk, drops the entries whose file is gone, and takes the hash
        /// and time again of the files changed since they were cached.
        /// </summary>
        public void Update()
        {
            List<LoadableFile> onDisk = GetLevelListFromDisk();
            levels.RemoveAll(entry => !onDisk.Exists(file => SameFile(file, entry)));
            foreach (LoadableFile file in onDisk)
            {
                CachedLoadableFile entry = levels.Find(e => SameFile(file, e));
                if (entry == null)
                {
                    entry = new CachedLoadableFile { FileName = file.FileName, DisplayName = file.DisplayName, Location = file.Location };
                    levels.Add(entry);
                }
                else if (entry.SHASum != null && entry.LastModified == new FileInfo(entry.RawFileName).GetSafeLastWriteTimeUtc())
                {
                    continue;
                }
                entry.SHASum = null;
                entry.CalculateSHA();
                entry.UpdateLastModified();
            }
            levels.Sort((a, b) => a.CompareTo(b));
        }

        private static bool SameFile(LoadableFile a, LoadableFile b)
        {
            return a.Location == b.Location && string.Equals(a.FileName, b.FileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Forgets the cached entries and reads the level files again.</summary>
        public void Reset()
        {
            levels.Clear();
            Update();
        }

        /// <summary>
        /// Called after the level at idx was loaded: keeps its hash, its preview and the time of
        /// its file. levelData holds the level's data from the start.
        /// </summary>
        public virtual void UpdateCacheEntry(int idx, string levelData, Level level)
        {
            CachedLoadableFile entry = levels[idx];
            entry.SHASum = levelData.SHA1();
            entry.Preview = level.Preview;
            entry.UpdateLastModified();
        }

        public virtual void UpdateCacheEntry(int idx, Stream levelData, Level level)
        {
            CachedLoadableFile entry = levels[idx];
            entry.SHASum = levelData.SHA1();
            entry.Preview = level.Preview;
            entry.UpdateLastModified();
        }

        public void OnSerialize()
        {
            foreach (CachedLoadableFile entry in levels)
                entry.OnSerialize();
        }

        public void OnDeserialize()
        {
            if (levels == null)
                levels = new List<CachedLoadableFile>();
            levels.RemoveAll(entry => entry == null);
            foreach (CachedLoadableFile entry in levels)
                entry.OnDeserialize();
        }
    }
}
