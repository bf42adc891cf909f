using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.Input;
using Yargis.GUI.Screens;
using XEL.GUI;
using NLua;

namespace Yargis {
    #region Singleplayer
    /// <summary>
    /// Contains various functions to manage single player campaign
    /// </summary>
    public static class SinglePlayer {

        /// <summary>
        /// The Android UI opens the campaign screen for choosing; other platforms go straight into
        /// level 0.
        /// </summary>
        public static void GoToLevelSelect() {
            if (Global.Settings.UIAndroid) {
                Global.Game.Invoker.Invoke(delegate {
                    GameSession.SwitchToNew();
                    Global.GUI.Screen = new CampaignScreen();
                });
            } else {
                EnterSinglePlayerLevel(0);
            }
        }

        /// <summary>
        /// Have the Global Session enter a single-player level, level 0 is the first level
        /// </summary>
        public static void EnterSinglePlayerLevel(int level) {
            
            //Load new single player level on Global Thread
            Global.Game.Invoker.Invoke(delegate {

                //Remove the current Screen and Enter a new Loading Screen
                Global.Game.GUI.Screen = new LoadingScreen(false, "Loading...");

                // A new session is made before the existence check, so a missing level leaves a
                // fresh empty session behind the error screen.
                var newSession = GameSession.SwitchToNew();

                //Check if level exists
                if (!SinglePlayerLevelExists(level)) {
                    Global.Game.GUI.Screen = new ErrorScreen("The level chosen could not be found (level" + level + ")");
                    return;
                }

                newSession.Level = Level.LoadDeserializeAndUpdate(new LoadableFile(FileNames.FromStoryLevel(level)), Global.Game.SinglePlayerLevelList);
                newSession.Level._singlePlayerLevel = level;

                // The game over handler either shows results or reloads this same level, so a lost
                // level repeats until it is won.
                newSession.OnSessionEnd += SinglePlayerGameOver;

                Global.Game.Invoker.Invoke(delegate {
                    newSession.StartSession();
                    Global.Game.GUI.Screen = new CombatScreen();
                });
            });
        }

        public static void SinglePlayerGameOver() {

            if (Global.Session == null)
                return;

            // Read before any reload, since entering a level replaces the global session.
            int level = Global.Session.Level._singlePlayerLevel;

            if (Global.ActivePlayer.currentTotalScores.IsGameWinner(Global.Session.Players))
            {
                // If winner, record the completion and show the results screen (which saves it)
                Global.ActivePlayer.CampaignData.SetLevelCompletion(level);
                Global.Game.GUI.Screen = new ResultsScreen();
            }
            else
                // If not a winner, repeat the level
                EnterSinglePlayerLevel(level);
        }

        /// <summary>
        /// Compares against the cached display names ignoring case; the level number is appended
        /// directly, for example level 3 becomes the story prefix followed by 3.
        /// </summary>
        public static bool SinglePlayerLevelExists(int level) {
            string levelName = FileNames.StoryLevel + level;

            foreach (CachedLoadableFile file in Global.Game.SinglePlayerLevelList.Levels)
                if (levelName.Equals(file.DisplayName, StringComparison.OrdinalIgnoreCase))
                    return true;

            return false;
        }
    }
    #endregion

    /// <summary>
    /// A LevelList which only contains a list of single player levels
    /// </summary>
    public class SinglePlayerLevelList : LevelList {
        public SinglePlayerLevelList()
            : base() {

        }

        /// <summary>
        /// Only files with the story extension are kept, so ordinary levels never appear in the
        /// campaign.
        /// </summary>
        public override List<LoadableFile> GetLevelListFromDisk() {
            var list = LevelList.GetCompleteLevelList();

            //Exclude all files that are not story levels
            list.RemoveAll((f) => !f.FileName.EndsWith(FileNames.extStory, StringComparison.OrdinalIgnoreCase));

            return list;
        }

        /// <summary>
        /// Only the modified time is refreshed; the given level data is not stored in the cache.
        /// </summary>
        public override void UpdateCacheEntry(int idx, string levelData, Level level) {
            Levels[idx].UpdateLastModified();
        }

        public override void UpdateCacheEntry(int idx, System.IO.Stream levelData, Level level) {
            Levels[idx].UpdateLastModified();
        }
    }
}
