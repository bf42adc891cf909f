// The game's multiplayer level list: the level files plus the levels received from servers, kept in the level cache folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Yargis
{
    public class LevelCache : LevelList
    {
        public LevelCache()
            : base()
        {
        }

        /// <summary>Every level file, and the levels in the level cache folder (DataLocation.Cache).</summary>
        public override List<LoadableFile> GetLevelListFromDisk()
        {
            List<LoadableFile> list = base.GetLevelListFromDisk();
            foreach (string file in FilesIn(FileNames.LevelCachePath))
                list.Add(new LoadableFile(Path.GetFileName(file), DataLocation.Cache));
            return list;
        }

        /// <summary>
        /// Looks for a level with the same content hash among the entries and in the level cache
        /// folder. When found, level becomes that entry and true is returned.
        /// </summary>
        public bool FindCachedLevel(ref LoadableLevel level)
        {
            if (level == null || level.SHASum == null)
                return false;
            CachedLoadableFile found = FindByHash(level.SHASum);
            if (found == null)
            {
                foreach (string file in FilesIn(FileNames.LevelCachePath))
                {
                    string name = Path.GetFileName(file);
                    if (Levels.Exists(e => e.Location == DataLocation.Cache && string.Equals(e.FileName, name, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    var entry = new CachedLoadableFile { FileName = name, DisplayName = LoadableLevel.FilterDisplayName(name), Location = DataLocation.Cache };
                    entry.CalculateSHA();
                    if (string.Equals(entry.SHASum, level.SHASum, StringComparison.OrdinalIgnoreCase))
                    {
                        entry.UpdateLastModified();
                        Levels.Add(entry);
                        found = entry;
                        break;
                    }
                }
            }
            if (found == null)
                return false;
            level = found;
            return true;
        }

        /// <summary>
        /// Keeps a level received from the server: its data is written to the level cache folder
        /// (once per content) and level becomes its entry. False when the data doesn't match the
        /// level's hash.
        /// </summary>
        public bool ReceiveLevel(ref LoadableLevel level, string levelData)
        {
            string sha = levelData.SHA1();
            if (level.SHASum != null && !string.Equals(level.SHASum, sha, StringComparison.OrdinalIgnoreCase))
                return false;
            CachedLoadableFile entry = FindByHash(sha);
            if (entry == null)
            {
                Directory.CreateDirectory(FileNames.LevelCachePath);
                string name = level.DisplayName + "." + sha + Path.GetExtension(level.FileName ?? string.Empty);
                File.WriteAllText(Path.Combine(FileNames.LevelCachePath, name), levelData);
                entry = new CachedLoadableFile { FileName = name, DisplayName = level.DisplayName, Location = DataLocation.Cache, SHASum = sha };
                entry.UpdateLastModified();
                Levels.Add(entry);
            }
            level = entry;
            return true;
        }

        private CachedLoadableFile FindByHash(string sha)
        {
            return Levels.Find(e => e.SHASum != null && string.Equals(e.SHASum, sha, StringComparison.OrdinalIgnoreCase));
        }
    }
}
