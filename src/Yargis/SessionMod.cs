/*
 * Lets session mods subclass and override only the session events they need, because every hook
 * here is a no-op by default. The two bool hooks return false, which lets SessionModSupport go on
 * to ask the next active mod.
 */
using Yargis;
using Yargis.GUI;

namespace Yargis
{
	public abstract class SessionMod : ISessionMod
	{
		public abstract string Name { get; }

		public abstract string Description { get; }

		public virtual bool SessionCanConfigure
		{
			get
			{
				return false;
			}
		}

		protected SessionMod()
		{
		}

		public virtual void SessionStart()
		{
		}

		public virtual void SessionStartRound()
		{
		}

		public virtual void SessionEnd()
		{
		}

		public virtual void SessionEndRound()
		{
		}

		public virtual void SessionKill(Entity killer, Entity killed)
		{
		}

		/// <summary>
		/// When this returns true, SessionModSupport stops and no later mod receives the death.
		/// </summary>
		public virtual bool SessionDeath(Entity dead)
		{
			return false;
		}

		public virtual void SessionPlayerSpawn(Player player, Entity ship)
		{
		}

		public virtual void SessionChatMessageReceived(ReceivedChatMessage chat)
		{
		}

		public virtual bool SessionTimeLimitExpired()
		{
			return false;
		}

		public virtual void SessionUpdate()
		{
		}

		public virtual void SessionDraw()
		{
		}

		public virtual void SessionConfigure()
		{
		}
	}
}
