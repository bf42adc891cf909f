/*
 * Keeps a static registry of session mods and broadcasts each session event to the active ones in
 * registration order. The bool notifiers stop at the first mod that returns true and report that
 * result. A mod registered twice appears twice in both lists and receives each event twice.
 */
using System.Collections.Generic;
using Yargis;
using Yargis.GUI;

namespace Yargis
{
	public static class SessionModSupport
	{
		private static List<ISessionMod> mods;

		private static List<ISessionMod> active;

		public static List<ISessionMod> Mods
		{
			get
			{
				return mods;
			}
			private set
			{
				mods = value;
			}
		}

		public static List<ISessionMod> Active
		{
			get
			{
				return active;
			}
			private set
			{
				active = value;
			}
		}

		/// <summary>
		/// Both lists exist before any call, so the notifiers work even when no mod is registered.
		/// </summary>
		static SessionModSupport()
		{
			Mods = new List<ISessionMod>();
			Active = new List<ISessionMod>();
		}

		/// <summary>
		/// A new mod goes into both lists, so it starts out active.
		/// </summary>
		public static void RegisterMod(ISessionMod mod)
		{
			Mods.Add(mod);
			Active.Add(mod);
		}

		internal static void NotifySessionStart()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionStart();
			}
		}

		internal static void NotifySessionStartRound()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionStartRound();
			}
		}

		internal static void NotifySessionEnd()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionEnd();
			}
		}

		internal static void NotifySessionEndRound()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionEndRound();
			}
		}

		internal static void NotifySessionUpdate()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionUpdate();
			}
		}

		internal static void NotifySessionDraw()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionDraw();
			}
		}

		internal static void NotifySessionKill(Entity killer, Entity killed)
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionKill(killer, killed);
			}
		}

		/// <summary>
		/// Stops at the first mod that returns true, so mods later in the list are not called for
		/// this death. With no mods the result is false.
		/// </summary>
		internal static bool NotifySessionDeath(Entity dead)
		{
			for (int i = 0; i < Active.Count; i++)
			{
				if (Active[i].SessionDeath(dead))
				{
					return true;
				}
			}
			return false;
		}

		internal static void NotifySessionPlayerSpawn(Player player, Entity ship)
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionPlayerSpawn(player, ship);
			}
		}

		/// <summary>
		/// The first true ends the loop, as in NotifySessionDeath. False means no mod reported that
		/// the time limit expired.
		/// </summary>
		internal static bool NotifySessionTimeLimitExpired()
		{
			for (int i = 0; i < Active.Count; i++)
			{
				if (Active[i].SessionTimeLimitExpired())
				{
					return true;
				}
			}
			return false;
		}

		internal static void NotifySessionChatMessageReceived(ReceivedChatMessage chat)
		{
			for (int i = 0; i < Active.Count; i++)
			{
				Active[i].SessionChatMessageReceived(chat);
			}
		}
	}
}
