/*
 * Records one player's share of damage as a value type: the player's ID, team, name and amount,
 * with text output that shows the amount negated.
 */
using System;
using Newtonsoft.Json;

namespace Yargis.Components
{
	[JsonNoToString]
	public struct EntityDamage
	{
		public EntityDamage(System.Guid i, long t, string n, float d)
			: this()
		{
			PlayerID = i;
			PlayerTeam = t;
			PlayerName = n;
			Damage = d;
		}

		public EntityDamage(EntityDamage toCopy)
			: this()
		{
			PlayerID = toCopy.PlayerID;
			PlayerTeam = toCopy.PlayerTeam;
			PlayerName = toCopy.PlayerName;
			Damage = toCopy.Damage;
		}

		public Guid PlayerID { get; set; }

		public long PlayerTeam { get; set; }

		public string PlayerName { get; set; }

		public float Damage { get; set; }

		public override string ToString()
		{
			// The damage is shown with its sign flipped, so a Damage of 5 prints as the name
			// followed by "(-5)".
			return string.Format("{0} ({1})", PlayerName, -Damage);
		}
	}
}
