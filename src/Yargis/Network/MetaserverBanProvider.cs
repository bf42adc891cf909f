/*
 * Extends the local ban store with a metaserver. IP bans are recorded locally first. When an auth
 * token is set, the ban is then posted as a form to the metaserver's banctl/add endpoint without
 * waiting for the reply. IP lookups check the local set first and ask the banquery endpoint only
 * when no local ban matches, blocking on its response. Name bans and name lookups stay local.
 */
using Newtonsoft.Json;
using PlazSharp.Serialization;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Yargis.Network
{
	/// <summary>
	/// Handles bans connected to a metaserver.
	/// </summary>
	public class MetaserverBanProvider : LocalBanProvider
	{
		private string _MetaserverAuthToken;

		public MetaserverBanProvider()
		{
		}

		/// <summary>
		/// Required for some metaserver functions.
		/// </summary>
		public string MetaserverAuthToken
		{
			get { return _MetaserverAuthToken; }
			set { _MetaserverAuthToken = value; }
		}

		public override void BanIP(string player, string ip, string reason, TimeSpan banLength)
		{
			base.BanIP(player, ip, reason, banLength);

			// Report to server...
			if (String.IsNullOrWhiteSpace(MetaserverAuthToken))
			{
				// We have no auth token, so forget giving the info to the server
				return;
			}

			const string query = "{0}/banctl/add";
			WebRequest request;

			request = WebRequest.Create(String.Format(query, NetworkManager.METASERVER_BASE));
			// Each field is escaped with Uri.EscapeDataString. The duration is sent in whole and
			// fractional seconds, so an indefinite ban goes out as 0.
			string ban_request = String.Format(
				"game={0}&ip={1}&reason={2}&name={3}&duration={4}",
				Uri.EscapeDataString(MetaserverAuthToken),
				Uri.EscapeDataString(ip),
				Uri.EscapeDataString(reason),
				Uri.EscapeDataString(player),
				banLength.TotalSeconds
				);
			byte[] data = System.Text.Encoding.UTF8.GetBytes(ban_request);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = data.Length;
			using (var sw = request.GetRequestStream())
				sw.Write(data, 0, data.Length);

			// Nobody cares about response... just send it.
			request.BeginGetResponse(new AsyncCallback((a) =>
			{
				try
				{
					// The response is only ended and disposed; any failure of the request is
					// ignored.
					using (request.EndGetResponse(a)) { }
				}
				catch
				{
				}
			}), null);
		}

		public override void BanName(string name, string reason, TimeSpan banLength)
		{
			base.BanName(name, reason, banLength);
		}

		public override string IsIPBanned(string ip)
		{
			string local = base.IsIPBanned(ip);
			if (local != null)
				return local;

			// Query the metaserver for a ban
			try
			{
				const string query = "{0}/banquery";
				WebRequest request;

				// The token is not checked here. With no token, Uri.EscapeDataString throws on
				// null and the catch returns null.
				request = WebRequest.Create(String.Format(query, NetworkManager.METASERVER_BASE));
				string ban_request = String.Format(
					"game={0}&ip={1}&version={2}",
					Uri.EscapeDataString(MetaserverAuthToken),
					Uri.EscapeDataString(ip),
					Global.Settings.GameVersion
					);
				byte[] data = System.Text.Encoding.UTF8.GetBytes(ban_request);
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				request.ContentLength = data.Length;
				using (var sw = request.GetRequestStream())
					sw.Write(data, 0, data.Length);

				// GetResponse is synchronous, so the caller waits for the metaserver's reply.
				using (var response = request.GetResponse())
				using (var strm = response.GetResponseStream())
				using (var reader = new StreamReader(strm))
				{
					string output = reader.ReadToEnd().Trim();

					// A reply starting with "ban" in any case carries the reason after its first
					// seven characters. For example, "banned: cheating" yields "cheating". A reply
					// shorter than seven characters throws and ends in the catch, which returns
					// null.
					if(output.StartsWith("ban", StringComparison.OrdinalIgnoreCase))
						return output.Substring(7).Trim();
				}
			}
			catch
			{
				// Don't care, just pass the error. 
			}

			return null;
		}

		public override string IsNameBanned(string name)
		{
			string local = base.IsNameBanned(name);
			if (local != null)
				return local;

			return null;
		}
	}
}
