/*
 * Produces the client side of the discovery exchange. It builds a per-request header that names
 * the server being queried, and a ping header stamped with the current time, which the server
 * echoes back for GetPingTime to measure.
 */
using System;
using System.Diagnostics;

using br=Yargis.ByteReplace;

namespace Yargis.Network
{
	public class YargisSSDPRequestUserData
	{
		public YargisSSDPRequestUserData()
		{}

		private String targetServer;
		public String TargetServer { get { return targetServer; } set { targetServer = value; } }

		public String CreateClientPerRequestUserData()
		{
			// A null TargetServer yields an empty string, so no server header is sent with the
			// request.
			return (TargetServer != null) ? (String)(YargisSSDP.HEADER_YARGIS_SERVER + br.vc(1083394411) + TargetServer) : String.Empty;
		}

		public static String CreateClientUserData()
		{
			return (String)(YargisSSDP.HEADER_YARGIS_PING + br.vc(1083394411) +
					((Global.Settings.NetPingStopwatch) ? Stopwatch.GetTimestamp() : DateTime.UtcNow.Ticks));
		}
	}
}
