using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XEL;
using XEL.GUI;
using Yargis.Wrappers;


namespace Yargis.LoadSave
{
    /// <summary>
    /// A Saver controls how Player and Level data are stored to disk.
    /// </summary>
    public class Saver
    {
        /// <summary>
        /// Container opening and closing, and every write, go through this one storage manager.
        /// </summary>
        private StorageDeviceManager storage = new StorageDeviceManager();

        public Saver()
        {
        }


        /// <summary>
        /// Saves player data.
        /// </summary>
        public void SavePlayerData(bool threaded, bool useProcess)
        {
            if (threaded)
            {
                // Registered on the current screen before the thread starts, so destroying that
                // screen blocks until this save signals completion.
                SerializableData serializeDone = new SerializableData(Global.GUI.Screen);
                Threads.StartThread("SaveWriter", false, SaveGameData, serializeDone);
            }
            else
            {
                // Passing null means no wait handle exists to signal.
                SaveGameData(null);
            }
        }

        /// <summary>
        /// Deletes player data from disk.
        /// </summary>
        public void DeleteGameData()
        {
            // Deletes only the players file; settings and level caches stay on disk.
            storage.DeleteFile(FileNames.Players);
        }

        /// <summary>
        /// Writes the game data to storage.
        /// Takes an Object due to the way Threads.StartThread works.
        /// </summary>
        /// <param name="saveDoneObj"></param>
        public void SaveGameData(Object saveDoneObj)
        {
            SerializableData serializeData = saveDoneObj as SerializableData;
            try
            {
                // Tagging and OnSerialize run before any write, so the files hold the prepared
                // state.
                Global.Game.TagXmlData();

                Global.Game.PlayersStore.OnSerialize();
                Player activePlayer = Global.ActivePlayer;
                // Move this player to the beginning of the list.
                if (Global.Game.PlayersStore.Remove(Global.ActivePlayer))
                {
                    Global.Game.PlayersStore.Insert(0, activePlayer);
                }

                Global.Game.MultiplayerLevelList.OnSerialize();

                this.storage.UpdateStorageDevice();
                this.storage.SaveAsJSONToFile(Global.Game.PlayersStore, FileNames.Players);
                this.storage.SaveAsJSONToFile(Global.Game.Settings, FileNames.Settings);

                this.storage.SaveAsJSONToFile(Global.Game.MultiplayerLevelList, FileNames.LevelCache);
                this.storage.SaveAsJSONToFile(Global.Game.SinglePlayerLevelList, FileNames.SinglePlayerLevelCache);
                this.storage.ClearDevice();
                Yargis.GUI.GUIHelp.OnGameSaved();
            }
            finally
            {
                // Must do this in the finally call so that, if an exception gets thrown,
                // the GUI does not constantly wait for save to complete forever.
                if (serializeData != null)
                {
                    serializeData.SaveDone();
                }
            }
        }

        /// <summary>
        /// This is used to delay destruction of the screen until the save file component is completed.
        /// </summary>
        private sealed class SerializableData
        {
            /// <summary>
            /// A manual reset event stays signaled once set, so WaitForSave returns at once if the
            /// save finished before the screen was destroyed.
            /// </summary>
            private ManualResetEvent saveWaiter;

            internal SerializableData(Control menu)
            {
                this.saveWaiter = new ManualResetEvent(false);
                menu.Events.OnDestroy += WaitForSave;

            }

            public void WaitForSave(Control menu)
            {
                // Blocks whichever thread raises OnDestroy until the save thread calls SaveDone.
                saveWaiter.WaitOne();
                // The handler detaches itself after the wait, so it runs at most once per screen.
                menu.Events.OnDestroy -= WaitForSave;
            }

            public void SaveDone()
            {
                saveWaiter.Set();
            }
        }
    }
}
