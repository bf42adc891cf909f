using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.DirectoryServices.AccountManagement;

namespace Yargis.Network
{
	/// <summary>
	/// A single ban on an IP address or name.
	/// </summary>
	[JsonNoToString]
	public struct Ban
	{
		/// <summary>
		/// The name banned from the server.
		/// </summary>
		[Description("The name banned from the server.")]
		public string Name { get; set; }

		/// <summary>
		/// The IP address banned from the server.
		/// </summary>
		[Description("The IP address banned from the server.")]
		public string IP { get; set; }

		/// <summary>
		/// The time the ban occurred.
		/// </summary>
		[Browsable(false)]
		public DateTime BanTime { get; set; }

		/// <summary>
		/// The time the ban will expire. Will show a date in the year 9999 if the ban is indefinite.
		/// </summary>
		[Browsable(false)]
		public DateTime ExpireTime { get; set; }

		/// <summary>
		/// The player name connecting from the IP when the ban was issued.
		/// </summary>
		[Description("The player name connecting from the IP when the ban was issued.")]
		public string PlayerName { get; set; }

		/// <summary>
		/// The reason entered by the admin when banning the player, shown to the player.
		/// </summary>
		[Description("The reason entered by the admin when banning the player, shown to the player.")]
		public string Reason { get; set; }

		/// <summary>
		/// The time the ban occurred.
		/// </summary>
		[IgnoreDataMember]
		[Description("The time the ban occurred.")]
		public DateTime BanTimeLocal
		{
			get
			{
				return this.BanTime.ToLocalTime();
			}
			set
			{
				// Stored as UTC so BanTime always holds UTC, whatever time zone the editor runs
				// in.
				this.BanTime = value.ToUniversalTime();
			}
		}

		/// <summary>
		/// The time the ban will expire. Will show a date in the year 9999 if the ban is indefinite.
		/// </summary>
		[Description("The time the ban will expire. Will show a date in the year 9999 if the ban is indefinite.")]
		[IgnoreDataMember]
		public DateTime ExpireTimeLocal
		{
			get
			{
				return this.ExpireTime.ToLocalTime();
			}
			set
			{
				// Converted to UTC, which Expired and the ban checks compare against.
				this.ExpireTime = value.ToUniversalTime();
			}
		}

		/// <summary>
		/// Shows True if the ban is expired.
		/// </summary>
		[Description("Shows True if the ban is expired.")]
		public bool Expired
		{
			get
			{
				// Compared in UTC. An indefinite ban, which holds DateTime.MaxValue, never reports
				// expired.
				return this.ExpireTime < DateTime.UtcNow;
			}
		}

		public override string ToString()
		{
			// Produces, for example, "(Expired) Bob - spamming". The prefix and name part are
			// dropped when they don't apply.
			return string.Format(
				"{0}{1}{2}",
				Expired ? "(Expired) " : string.Empty,
				string.IsNullOrEmpty(PlayerName) ? string.Empty : PlayerName + " - ",
				Reason);
		}
	}
}
