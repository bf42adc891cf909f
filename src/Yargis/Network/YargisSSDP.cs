/*
 * Builds and reads the custom SSDP headers that let game servers be found on a LAN and let a
 * client measure round-trip time. A client request carries a ping header holding its send
 * timestamp. CreateServerUserData answers on the server side: it copies that timestamp into a pong
 * header and adds the server's address and port, name, player count, level and a password flag.
 * GetPingTime then subtracts the echoed timestamp from the response's receive time. The client
 * must read the pong with the same NetPingStopwatch setting it used to stamp the ping, because
 * that setting decides whether timestamps are Stopwatch ticks or DateTime ticks.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using PlazSharp.Network.Discovery;
using PlazSharp.Network.Helpers;

using br=Yargis.ByteReplace;

namespace Yargis.Network
{
	public static class YargisSSDP
	{
		/// <summary>
		/// Header names are read from br.vc once, when the type initializes; every header written
		/// or matched below goes through these fields.
		/// </summary>
		public static readonly String HEADER_YARGIS_SERVER      = br.vc(1083421688);
		public static readonly String HEADER_YARGIS_ANNOUNCE    = br.vc(1083421666);
		public static readonly String HEADER_YARGIS_PING        = br.vc(1083421579);
		public static readonly String HEADER_YARGIS_PONG        = br.vc(1083421631);
		public static readonly String HEADER_YARGIS_LEVEL       = br.vc(1083421603);
		public static readonly String HEADER_YARGIS_PLAYERS     = br.vc(1083421268);
		public static readonly String HEADER_YARGIS_PASSWORDED  = br.vc(1083421311);

		/// <summary>
		/// A response counts as a game server whenever it carries the server header at all; the
		/// header's value is not checked.
		/// </summary>
		public static bool IsYargisServer(SSDPResponse response)
		{
			return (response.ExtractHeader(YargisSSDP.HEADER_YARGIS_SERVER) != null);
		}

		/// <summary>
		/// Returns the round trip in milliseconds, or 0 when the pong header is missing or is not
		/// an integer.
		/// </summary>
		public static int GetPingTime(SSDPResponse response)
		{
			String pongHeader = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_PONG);
			if(pongHeader != null)
			{
				long sentTicks = 0;
				if(Int64.TryParse(pongHeader, out sentTicks))
				{
					// With Stopwatch timestamps the tick difference is divided by
					// Stopwatch.Frequency, so 5,000,000 ticks at a frequency of 10,000,000 gives
					// 500 ms. Otherwise the difference is in 100 ns DateTime ticks, and 5,000,000
					// ticks is also 500 ms.
					if(Global.Settings.NetPingStopwatch)
						return (int)Math.Round( (double)(response.recvTime-sentTicks) / (double)Stopwatch.Frequency*1000.0 );
					else
						return (int)Math.Round((new TimeSpan(response.recvTime-sentTicks)).TotalMilliseconds);
				}
			}
			return 0;
		}

		public static String CreateServerUserData(String request)
		{
			// When the server is bound to every interface, the advertised address falls back to
			// the machine's own IP from IPHelper. If that is null too, a br.vc placeholder is sent
			// in its place.
			IPAddress ip = (DefaultNetworkSettings.ServerIP.Equals(IPAddress.Any)
					? IPHelper.GetOwnIP() : DefaultNetworkSettings.ServerIP);

			String serverUserData = ((ip != null) ? ip.ToString() : br.vc(1083422663)) + br.vc(1083392559) +
						Global.Network.Server.TCPServ.Port;

			// Each line that starts with the ping header name and a br.vc separator supplies the
			// text after its first colon, so colons inside the value are kept. If several lines
			// match, the last one wins. If none match, the pong header is sent empty.
			String[] requestHeader = request.Split('\n');
			String ping = String.Empty;

			for(int i=0; i<requestHeader.Length; ++i)
			{
				if(requestHeader[i].StartsWith(HEADER_YARGIS_PING+br.vc(1083392559)))
				{
					ping = requestHeader[i].Split(new Char[]{':'}, 2)[1].Trim();
				}
				else if(requestHeader[i].StartsWith(HEADER_YARGIS_SERVER+br.vc(1083392559)))
				{
					String tmp = requestHeader[i].Split(new Char[]{':'}, 2)[1].Trim();
				}
			}

			String level = (Global.Session.LoadedLevel != null) ? Global.Session.LoadedLevel.DisplayName : String.Empty;
			// The maximum is appended to the human count only when it is set and positive;
			// otherwise the count alone is sent.
			String maxPlayers = (Global.Settings.NetMaxPlayers != null && Global.Settings.NetMaxPlayers.Value > 0) ?
						(br.vc(1083377718) + Global.Settings.NetMaxPlayers) : String.Empty;
			String passworded = String.Empty;
			// The password header is added only when the password is not empty, so a missing
			// header marks an open server.
			if(!String.IsNullOrEmpty(Global.Network.Server.Password))
				passworded = HEADER_YARGIS_PASSWORDED + br.vc(1083421283);
			// Each header is written as its name, a br.vc separator and its value, followed by a
			// br.vc line terminator.
			return (string)(HEADER_YARGIS_SERVER + br.vc(1083394411) + serverUserData + br.vc(1083387365) +
				HEADER_YARGIS_ANNOUNCE + br.vc(1083394411) + Global.Network.Server.ServerName + br.vc(1083387365) +
				HEADER_YARGIS_PONG + br.vc(1083394411) + ping + br.vc(1083387365) +
				HEADER_YARGIS_PLAYERS + br.vc(1083394411) + Global.Session.Players.CachedHumanCount + maxPlayers + br.vc(1083387365) +
				HEADER_YARGIS_LEVEL + br.vc(1083394411) + level + br.vc(1083387365) +
				passworded);
		}
	}
}
