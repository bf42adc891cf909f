/*
 * Checks that saving writes the player list and settings under the test home, and that loading
 * brings them back with the active player first. Also checks that a session setup finds a cached
 * level by the SHA-1 of its text, even when the requested file name is different. Both tests run
 * inside WithTempHome. It swaps fresh settings, a new player store and new level lists onto the
 * shared game, then restores the old ones and empties the home folder after the body, even if the
 * body throws.
 */
using System;
using System.IO;
using Yargis.LoadSave;
using Xunit;

namespace Yargis.Tests
{
    // Saves: the game's Saver writes players and settings through its storage wrapper
    // (StorageDeviceManager, FileNames) on the XNA storage stand-in; its Loader reads them back; a
    // level is found in the level cache by its SHA-1.
    public class SaveLoadTests
    {
        // HOME is the test output's own folder (see Yargis.Tests.csproj): Mono reads it once per process.
        static GameSettings NewSettings()
        {
            var settings = new GameSettings(); // as the YargisGame constructor makes them
            settings.SetVersionNumber();
            return settings;
        }

        /// <summary>
        /// The five pieces of game and global state are captured before the try so the finally can
        /// put them back. Without this, later tests on the same TestGame instance would inherit
        /// this test's players, settings and levels.
        /// </summary>
        internal static void WithTempHome(Action<YargisGame, string> body)
        {
            YargisGame game = TestGame.Get();
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // This check must pass before the finally block recursively deletes the folder.
            Assert.EndsWith("testhome", home); // never the user's own home
            Directory.CreateDirectory(home);
            PlayerList oldPlayers = game.PlayersStore;
            Player oldActive = Global.ActivePlayer;
            GameSettings oldSettings = game.Settings;
            LevelCache oldMulti = game.MultiplayerLevelList;
            SinglePlayerLevelList oldSingle = game.SinglePlayerLevelList;
            try
            {
                game.Settings = NewSettings();
                game.PlayersStore = new PlayerList();
                game.MultiplayerLevelList = new LevelCache();
                game.SinglePlayerLevelList = new SinglePlayerLevelList();
                body(game, home);
            }
            finally
            {
                game.PlayersStore = oldPlayers;
                Global.ActivePlayer = oldActive;
                game.Settings = oldSettings;
                game.MultiplayerLevelList = oldMulti;
                game.SinglePlayerLevelList = oldSingle;
                if (Directory.Exists(home)) Directory.Delete(home, true);
                Directory.CreateDirectory(home); // the game's start needs its home
            }
        }

        [Fact]
        public void SavedPlayersAndSettingsLoadBackWithTheActivePlayerFirst()
        {
            WithTempHome((game, home) =>
            {
                game.PlayersStore.Add(new Player("Alpha"));
                game.PlayersStore.Add(new Player("Beta"));
                Global.ActivePlayer = game.PlayersStore[1];
                game.Settings.NetMOTD = "saved motd";

                new Saver().SavePlayerData(false, false);
                Assert.True(File.Exists(Path.Combine(FileNames.StorageContainerPath, FileNames.Players)));
                // The storage path has to lie under the temp home, so the saved file is removed
                // with the folder afterwards.
                Assert.StartsWith(home, FileNames.StorageContainerPath);

                // The in-memory state is cleared, so anything the asserts see afterwards can only
                // have come from the saved file.
                game.PlayersStore = new PlayerList();
                Global.ActivePlayer = null;
                game.Settings = NewSettings();
                new Loader().LoadPlayerData(true, false, false);

                // Beta was saved at index 1 as the active player and is loaded at index 0, so
                // loading moves the active player to the front.
                Assert.Equal(new[] { "Beta", "Alpha" }, new[] { game.PlayersStore[0].Name, game.PlayersStore[1].Name });
                Assert.Same(game.PlayersStore[0], Global.ActivePlayer);
                Assert.Equal("saved motd", Global.Settings.NetMOTD);
            });
        }

        [Fact]
        public void SessionSetupFindsALevelInTheLevelCacheBySha1()
        {
            WithTempHome((game, home) =>
            {
                string data = "{ \"Name\": \"Arena\" }";
                Directory.CreateDirectory(FileNames.LevelCachePath);
                File.WriteAllText(Path.Combine(FileNames.LevelCachePath, "Arena.lvl"), data);
                string sha;
                using (var sha1 = System.Security.Cryptography.SHA1.Create())
                    sha = BitConverter.ToString(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data))).Replace("-", "");

                var setup = new SessionSetupManager(new GameSession());
                // The requested name is not the file's name, so only the hash can match. The
                // lookup also fills the multiplayer level list, which the next line checks.
                Assert.True(setup.CanLoadLevel(new LoadableMemory("Other name.lvl", sha, null)));
                Assert.Contains(game.MultiplayerLevelList.Levels, l => l.FileName == "Arena.lvl" && l.Location == DataLocation.Cache);
                Assert.False(setup.CanLoadLevel(new LoadableMemory("Arena.lvl", new string('0', 40), null)));
            });
        }
    }
}
