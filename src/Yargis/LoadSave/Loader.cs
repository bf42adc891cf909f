using System;
using System.Linq;
using System.IO;
using XEL;
using Yargis.Wrappers;


namespace Yargis.LoadSave
{
	/// <summary>
	/// A Loader controls how Player and Level data are loaded off of disk.
	/// It's used behind the scenes by the main menu.
	/// </summary>
	public class Loader
	{
		/// <summary>
		/// Container opening and closing, and every read, go through this one storage manager.
		/// </summary>
		private StorageDeviceManager storage = new StorageDeviceManager();

		public Loader()
		{
		}


		/// <summary>
		/// Loads player data.
		/// When threaded, this runs in a background thread, so some tries need to be made to protect thread
		/// safety, and prevent asymmetric time use in the background thread and foreground thread.
		/// </summary>
		public void LoadPlayerData(bool alone, bool threaded, bool useProcess, bool setupProcess)
		{
			if (threaded)
			{
				// In the threaded case this returns before loading finishes, and load errors are
				// raised on the started thread, not to this caller.
				Threads.StartThread("MainMenu_LoadXml", () => this.LoadPlayerData(alone, useProcess, setupProcess));
			}
			else
			{
				this.LoadPlayerData(alone, useProcess, setupProcess);
			}
		}

		public void LoadPlayerData(bool alone, bool useProcess, bool setupProcess)
		{
			// DoNotVerify returns the path even when the folder does not exist, so the check below
			// is what reports a missing folder.
			string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);

			if (!Directory.Exists(dataPath))
				throw new MissingFileException("Storage directory does not exist: " + dataPath);

			// When alone, this call owns opening and closing the container; otherwise the caller
			// must already have it open.
			if (alone)
			{
				storage.UpdateStorageDevice();
			}
			LoadPlayerDataFromStorage();
			if (alone)
			{
				storage.ClearDevice();
			}
		}

		/// <summary>
		/// Attempts to load the settings for this game from storage.
		/// </summary>
		/// <returns></returns>
		public GameSettings LoadSettings()
		{
			// Reads settings without CorrectData or the version check done in
			// LoadPlayerDataFromStorage.
			return storage.ReadFromJSONFile<GameSettings>(FileNames.Settings);
		}

		/// <summary>
		/// Loads player data, using an externally maintained container.
		/// See LoadPlayerData - This loads player data without using
		/// a thread, so it's assumed the container is currently open.
		/// </summary>
		public void LoadPlayerDataFromStorage()
		{
			// Cleared first, so a missing or unreadable player file leaves no players rather than
			// the old ones.
			Global.Game.PlayersStore.Clear();

			PlayerList pl = storage.ReadFromJSONFile<PlayerList>(FileNames.Players);
			if (pl != null)
			{
				pl.OnDeserialize();
				Global.Game.PlayersStore=pl;
				// Saver moves the active player to index 0, so this restores them. The list must
				// not be empty here.
				Global.ActivePlayer = Global.Game.PlayersStore[0];
				pl.UnsetNetNames();
			}

			// Each file is optional; a null result keeps the list already in place.
			LevelCache lc = storage.ReadFromJSONFile<LevelCache>(FileNames.LevelCache);
			if (lc != null)
			{
				lc.OnDeserialize();
				Global.Game.MultiplayerLevelList = lc;
			}

			SinglePlayerLevelList slc = storage.ReadFromJSONFile<SinglePlayerLevelList>(FileNames.SinglePlayerLevelCache);
			if (slc != null)
			{
				slc.OnDeserialize();
				Global.Game.SinglePlayerLevelList = slc;
			}

			GameSettings gs = storage.ReadFromJSONFile<GameSettings>(FileNames.Settings);
			if (gs != null)
			{
				// Corrected before the version check. On a mismatch the settings are not applied,
				// but players and level lists have already been replaced.
				LoaderExtension.DoCompatibilityOperations(gs, this);
				if (gs.GameVersion!=Global.Settings.GameVersion)
				{
					// The save is moved aside as a backup (the message says so), so the next start
					// goes on without it.
					foreach (string file in new[] { FileNames.Players, FileNames.LevelCache, FileNames.SinglePlayerLevelCache, FileNames.Settings })
					{
						if (!storage.FileExists(file))
							continue;
						using (Stream from = storage.Container.OpenFile(file, FileMode.Open, FileAccess.Read, FileShare.Read))
						using (Stream to = storage.Container.CreateFile(file + ".bak"))
							from.CopyTo(to);
						storage.DeleteFile(file);
					}
					throw new IncompatibleSaveFileException("The game version of this save file is incompatible with the executing version.");
				}
				Global.Game.Settings = gs;
			}
		}
	}
}
