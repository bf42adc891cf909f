// The game's own file and folder names for saves, settings and levels.
using System;
using System.IO;
using System.Reflection;

namespace Yargis
{
    public static class FileNames
    {
        /// <summary>Saved players (PlayerList), in the storage container.</summary>
        public const string Players = "Players.json";
        /// <summary>Saved game settings (GameSettings), in the storage container.</summary>
        public const string Settings = "Settings.json";
        /// <summary>The multiplayer level list (LevelCache), in the storage container.</summary>
        public const string LevelCache = "LevelCache.json";
        /// <summary>The single player level list, in the storage container.</summary>
        public const string SinglePlayerLevelCache = "SinglePlayerLevelCache.json";

        /// <summary>The server's local ban list (LocalBanProvider), in the storage container.</summary>
        public const string Bans = "Bans.json";

        /// <summary>Folder of the level files below the content root.</summary>
        public const string ContentLevelPath = "Levels";

        /// <summary>Name of a story level without its number: level 3 is "Story3".</summary>
        public const string StoryLevel = "Story";
        /// <summary>Extension of the story level files.</summary>
        public const string extStory = ".story";

        /// <summary>
        /// The folder of the storage container StorageDeviceManager opens ("SaveData"): it lies in
        /// SavedGames/&lt;game title&gt; in the user's Personal folder, the title being the name of
        /// the game's executable.
        /// </summary>
        public static string StorageContainerPath
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                string title = entry == null ? "Game" : entry.GetName().Name;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "SavedGames", title, "SaveData");
            }
        }

        /// <summary>Folder of the levels received from servers.</summary>
        public static string LevelCachePath
        {
            get { return Path.Combine(StorageContainerPath, "LevelCache"); }
        }

        /// <summary>File name of a story level, relative to the content level folder: 3 gives "Story3.story".</summary>
        public static string FromStoryLevel(int level)
        {
            return StoryLevel + level + extStory;
        }
    }
}
