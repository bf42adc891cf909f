/*
 * Keeps bans in an in-memory set and mirrors them to a JSON file when BanFile is set. Each ban
 * call adds a record and then rewrites the whole file. Each query scans the set for a matching IP
 * or name whose expiry is still in the future. Assigning BanFile loads that file at once, and a
 * parsed list replaces the set, so any bans added before that assignment are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlazSharp.Serialization;

namespace Yargis.Network
{
	/// <summary>
	/// Handles bans stored locally.
	///
	/// This also serves as the base for MetaserverBanProvider, which sends bans up to the server aswell.
	/// </summary>
	public class LocalBanProvider : IBanProvider
	{
		private string _BanFile;

		/// <summary>
		/// Ban is a struct, so the set compares all its fields, and only fully identical records
		/// collapse into one.
		/// </summary>
		public HashSet<Ban> Bans;

		/// <summary>
		/// Path to local bans
		/// </summary>
		public string BanFile
		{
			get { return _BanFile; }
			set
			{
				// Setting the path reloads from disk immediately; an empty or null path skips the
				// load.
				_BanFile = value;
				LoadBans();
			}
		}

		public LocalBanProvider()
		{
			Bans = new HashSet<Ban>();
		}

		public virtual void BanIP(string player, string ip, string reason, TimeSpan banLength)
		{
			// Add the ban
			DateTime expire = DateTime.MaxValue;
			// A zero length means an indefinite ban, and expiry stays at DateTime.MaxValue. For
			// example, a one-hour ban issued at 12:00 UTC expires at 13:00 UTC.
			if (banLength != TimeSpan.Zero)
				expire = DateTime.UtcNow + banLength;
			var ban = new Ban()
			{
				IP = ip,
				Name = null,
				BanTime = DateTime.UtcNow,
				ExpireTime = expire,
				PlayerName = player,
				Reason = reason
			};
			Bans.Add(ban);

			SaveBans();
		}

		public virtual void BanName(string name, string reason, TimeSpan banLength)
		{
			// Add the ban
			DateTime expire = DateTime.MaxValue;
			if (banLength != TimeSpan.Zero)
				expire = DateTime.UtcNow + banLength;
			var ban = new Ban()
			{
				IP = null,
				Name = name,
				BanTime = DateTime.UtcNow,
				ExpireTime = expire,
				PlayerName = name,
				Reason = reason
			};
			Bans.Add(ban);

			SaveBans();
		}

		public virtual string IsIPBanned(string ip)
		{
			foreach (var ban in Bans)
			{
				if (ban.IP == ip)
				{
					// Expired bans stay in the set and are only skipped. The reason of the first
					// active match is returned, or null if there is none.
					if (DateTime.UtcNow < ban.ExpireTime)
						return ban.Reason;
				}
			}
			return null;
		}

		public virtual string IsNameBanned(string name)
		{
            foreach (var ban in Bans)
            {
                if (ban.Name == name)
                {
                    if (DateTime.UtcNow < ban.ExpireTime)
                        return ban.Reason;
                }
            }
            return null;
		}

		#region Storage

		/// <summary>
		/// Allows bans to be stored in the file.
		/// </summary>
		public bool ShouldSaveBans
		{
			get 
			{
				return !String.IsNullOrEmpty(this.BanFile);
			}
		}

		/// <summary>
		/// Gets the path to the ban file
		/// </summary>
		protected string BanFilePath
		{
			get
			{
				if (Path.IsPathRooted(BanFile))
					return BanFile;
				// A relative path is resolved under the storage container folder.
				return Path.Combine(FileNames.StorageContainerPath, BanFile);
			}
		}

		public void LoadBans()
		{
			if (!ShouldSaveBans)
				return;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(BanFilePath));
				// OpenOrCreate creates the file on first use. Only an IOException is caught and
				// logged.
				using (var fs = File.Open(BanFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
				{
					var list = JSON.DeserializeStream<HashSet<Ban>>(fs);
					if (list != null)
						Bans = list;
				}
			}
			catch (IOException)
			{
				Console.WriteLine("Failed to read ban file!");
			}
		}

		public void SaveBans()
		{
			if (!ShouldSaveBans)
				return;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(BanFilePath));
				// FileMode.Create truncates the file, so the whole set is written again on every
				// save.
				using (var fs = File.Open(BanFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					JSON.SerializeToStream(Bans, fs, true);
			}
			catch (IOException)
			{
				Console.WriteLine("Failed to write ban file!");
			}
		}

		#endregion
	}
}
