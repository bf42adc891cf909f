/*
 * Manages loading the session's level on a worker thread and reports progress through three
 * volatile flags and an error string. LoadLevel clears these, then starts LoadLevelThread, which
 * hands its results and the final clear of IsLevelLoading back through Global.Game.Invoker.
 * ReceiveLevelSelection loads at once when the level is known locally. Otherwise it requests the
 * level over the network and marks loading, and only a later load thread clears that.
 * BlockLevelLoadFinished polls these flags until loading ends.
 */
using br=Yargis.ByteReplace;
using System;
using System.Threading;
using Yargis;
using Yargis.Network;

namespace Yargis
{
	public class SessionSetupManager
	{
		private GameSession session;

		/// <summary>
		/// These flags are volatile because the load thread's actions set them and other threads
		/// poll them.
		/// </summary>
		private volatile bool isLevelLoading;

		private volatile bool isLevelLoaded;

		private volatile bool isLevelFailed;

		private string levelLoadError;

		public bool IsLevelLoading
		{
			get
			{
				return isLevelLoading;
			}
			private set
			{
				isLevelLoading = value;
			}
		}

		public bool IsLevelLoaded
		{
			get
			{
				return isLevelLoaded;
			}
			private set
			{
				isLevelLoaded = value;
			}
		}

		public bool IsLevelFailed
		{
			get
			{
				return isLevelFailed;
			}
			private set
			{
				isLevelFailed = value;
			}
		}

		public string LevelLoadError
		{
			get
			{
				return levelLoadError;
			}
			private set
			{
				levelLoadError = value;
			}
		}

		public SessionSetupManager(GameSession target)
		{
			IsLevelLoading = false;
			IsLevelLoaded = false;
			IsLevelFailed = false;
			session = target;
		}

		public void ReceiveLevelSelection(LoadableLevel level)
		{
			if (CanLoadLevel(level))
			{
				LoadLevel(level);
				return;
			}
			// Loading stays true here until a later LoadLevel run reaches its finally block.
			IsLevelLoading = true;
			IsLevelFailed = false;
			IsLevelLoaded = false;
			TransmitNetworkGame.SendLevelRequest(level);
		}

		public bool CanLoadLevel(LoadableLevel level)
		{
			LevelCache multiplayerLevelList = Global.Game.MultiplayerLevelList;
			for (int i = 0; i < multiplayerLevelList.Levels.Count; i++)
			{
				if (multiplayerLevelList.Levels[i].Equals(level))
				{
					return true;
				}
			}
			// A level replaced through the ref parameter only changes this method's local copy.
			return multiplayerLevelList.FindCachedLevel(ref level);
		}

		public void LoadLevel(LoadableLevel level)
		{
			LevelCache levelCache = Global.Game.MultiplayerLevelList;
			IsLevelLoading = true;
			IsLevelFailed = false;
			IsLevelLoaded = false;
			// The old level is cleared before the thread starts, so during the load GetGameRules
			// returns the defaults.
			session.Level = null;
			LevelLoadError = null;
			Threads.StartThread(br.vc(1083404078), new ThreadStart(() => LoadLevelThread(level)));
		}

		private void LoadLevelThread(LoadableLevel level)
		{
			try
			{
				try
				{
					// The hash is computed before SendLevelName runs.
					level.CalculateSHA();
					TransmitNetworkGame.SendLevelName(level);
					Level loaded = Level.LoadDeserializeAndUpdate(level, Global.Game.MultiplayerLevelList);
					Global.Game.Invoker.Invoke(new Action(() =>
					{
						session.Level = loaded;
						session.LoadedLevel = level;
						IsLevelLoaded = true;
					}));
				}
				catch (Exception ex)
				{
					Global.Game.Invoker.Invoke(new Action(() =>
					{
						IsLevelFailed = true;
						LevelLoadError = ex.ToString();
					}));
					// Returning here skips the team step, but the finally block still clears
					// IsLevelLoading.
					return;
				}
				Global.Game.Invoker.Invoke(new Action(() =>
				{
					// Runs when the game is not a client or is also the server, so a pure client
					// leaves team setup to the host.
					if (!Global.Network.IsClient || Global.Network.IsServer)
					{
						Teams.ResequenceTeams(session, session.Players);
						Teams.EnsureReasonable(session.Players);
						TransmitNetworkGame.SendPlayerOptions(session.Players);
					}
				}));
			}
			finally
			{
				Global.Game.Invoker.Invoke(new Action(() =>
				{
					IsLevelLoading = false;
				}));
			}
		}

		public GameRules GetGameRules()
		{
			if (session.Level != null)
			{
				return session.Level.Rules;
			}
			return GameRules.Default;
		}

		public void SetGameRules(GameRules rules)
		{
			if (session.Level != null)
			{
				// Stores a new GameRules built from the argument. When no level is loaded, the
				// call does nothing.
				session.Level.Rules = new GameRules(rules);
			}
		}

		/// <summary>
		/// Sleeps for 1 ms between checks until loading ends. It returns true only if the load
		/// succeeded. When the flags were never set, or the load failed, it returns false.
		/// </summary>
		public bool BlockLevelLoadFinished()
		{
			while (IsLevelLoading)
			{
				Thread.Sleep(1);
			}
			if (IsLevelFailed)
			{
				return false;
			}
			if (IsLevelLoaded)
			{
				return true;
			}
			return false;
		}
	}
}
