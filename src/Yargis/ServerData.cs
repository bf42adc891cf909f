/*
 * Holds one entry of the server browser list, built either from an SSDP discovery response or from
 * a metaserver record and tagged with the source that produced it. FromSSDP pulls name, level,
 * player counts, password flag and ping out of the response headers, and in one case prefers the
 * responder's own address over the advertised one. FromMetaserver copies a record field for field
 * and leaves Ping empty. Since this is a struct with public fields, each copy is independent.
 */
using br=Yargis.ByteReplace;
namespace Yargis
{
    using System;
    using System.Net;
    using PlazSharp.Network.Discovery;
    using CoreServices;
    using Yargis.Network;

    internal struct ServerData
    {
        public enum ServerListServerSource
        {
            SSDP,
            Metaserver
        }

        public ServerListServerSource Source;
        public string Auth;
        public string ServerName;
        public string IP;
        public int Port;
        public string Level;
        public int Players;
        public int? MaxPlayers;
        public bool Passworded;
        public int? Ping;

        /// <summary>
        /// Leaves Ping null; FromMetaserver uses this constructor.
        /// </summary>
        public ServerData(ServerListServerSource serverListServerSource, string serverName, string ip, int port, string level, string auth, int players, int? maxPlayers, bool passworded)
            : this(serverListServerSource, serverName, ip, port, level, auth, players, maxPlayers, passworded, null)
        { }

        public ServerData(ServerListServerSource serverListServerSource, string serverName, string ip, int port, string level, string auth, int players, int? maxPlayers, bool passworded, int? ping)
        {
            Source = serverListServerSource;
            Auth = auth;
            ServerName = serverName;
            Port = port;
            IP = ip;
            Level = level;
            Players = players;
            MaxPlayers = maxPlayers;
            Passworded = passworded;
            Ping = ping;
        }

        public bool IsSecure()
        {
            // Auth is compared with a fixed string using string equality, so a null Auth, as
            // FromSSDP sets it, does not throw.
            return this.Auth == br.vc(1083422501);
        }

        public string GetPlayerCount()
        {
            if (MaxPlayers.HasValue)
            {
                // Produces text such as "3/8" when a maximum is known, and otherwise just "3".
                return string.Format("{0}/{1}", Players, MaxPlayers);
            }
            else
            {
                return Players.ToString();
            }
        }

        public static Tuple<int, int?> ParsePlayerCounts(string data)
        {
            // Examples: "5/16" gives (5,16) and "5" gives (5,null). "x/16" gives (0,16), because a
            // failed TryParse leaves 0. "1/2/3" gives (1,null), since a maximum needs exactly two
            // parts. A null string throws on Split.
            string[] split = data.Split('/');
            int players = 0;
            int? maxplayers = null;
            if (split.Length > 0)
            {
                int.TryParse(split[0], out players);
            }

            int maxp;
            if (split.Length == 2 && int.TryParse(split[1], out maxp))
            {
                maxplayers = maxp;
            }

            return new Tuple<int, int?>(players, maxplayers);
        }

        public static ServerData FromSSDP(SSDPResponse response)
        {
            string server = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_SERVER);
            string[] serverSplit = server.Split(':');
            IPAddress serverIP;
            // If the advertised host part equals a fixed marker and the response came from an
            // IPEndPoint, the address the response actually arrived from is used instead.
            // Otherwise the host part must parse as an IP address, or IPAddress.Parse throws.
            if (serverSplit.Length == 2 && serverSplit[0] == br.vc(1083422663) && response.host is IPEndPoint)
            {
                IPEndPoint ip = response.host as IPEndPoint;
                server = ip.Address + ":" + serverSplit[1];
                serverIP = ip.Address;
            }
            else
            {
                serverIP = IPAddress.Parse(serverSplit[0]);
            }

            // This throws if the header had no colon, so there is no second part, or if the port
            // is not numeric.
            int serverPort = int.Parse(serverSplit[1]);

            string serverName = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_ANNOUNCE);
            string level = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_LEVEL);
            string players = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_PLAYERS);
            // Only presence matters here: any non-null value of this header marks the server as
            // passworded.
            bool passworded = response.ExtractHeader(YargisSSDP.HEADER_YARGIS_PASSWORDED) != null;
            var playerCounts = ParsePlayerCounts(players);
            // This is the only path that fills Ping; metaserver entries have none.
            int ping = YargisSSDP.GetPingTime(response);
            return new ServerData(ServerListServerSource.SSDP, serverName, serverIP.ToString(), serverPort, 
                level, null, playerCounts.Item1, playerCounts.Item2, passworded, ping);
        }

        public static ServerData FromMetaserver(cs.ServerData data)
        {
            return new ServerData(ServerListServerSource.Metaserver, data.ServerName, data.IP, data.Port, data.Level, data.Auth, data.Players, data.MaxPlayers, data.Passworded);
        }
    }
}
