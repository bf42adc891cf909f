using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using CoreServices;
using Newtonsoft.Json;
using PlazSharp.Network.Discovery;
using Yargis.Wrappers;

namespace Yargis.Network
{
    /// <summary>
    /// The client side of the server browser. Refresh searches the LAN (SSDP) and asks the metaserver for its list of servers
    /// in the background (an HTTP GET of {METASERVER_BASE}/serverlist answered with a JSON array of
    /// cs.ServerData); GetItems returns the servers found so far that pass the search settings.
    /// The metaserver is a web service of its own: NetworkManager.METASERVER_BASE (the
    /// NetMetaserver setting) points at this machine by default.
    /// </summary>
    public class ServerList
    {
        static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

        readonly object sync = new object();
        List<ServerData> servers = new List<ServerData>();
        /// <summary>Servers that answered the last LAN (SSDP) search.</summary>
        List<ServerData> lanServers = new List<ServerData>();

        /// <summary>
        /// Starts a new query of the metaserver when queryMetaserver is set; includeFull asks for
        /// full servers too. The list is replaced when the answer arrives.
        /// </summary>
        public void Refresh(bool queryMetaserver, bool includeFull)
        {
            SearchLan();
            if (!queryMetaserver)
            {
                lock (sync)
                    servers = new List<ServerData>();
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                List<ServerData> found = Query(includeFull);
                lock (sync)
                    servers = found;
            });
        }

        /// <summary>
        /// Asks the servers on the LAN (their SSDP announcers on the discovery port) to answer; each
        /// game server's answer is added to the LAN list as it arrives.
        /// </summary>
        void SearchLan()
        {
            lock (sync)
                lanServers = new List<ServerData>();
            if (Global.Settings.NetDiscoveryPort == null)
                return;

            SSDPClient search = new SSDPClient(YargisSSDPRequestUserData.CreateClientUserData,
                () => Global.Settings.NetPingStopwatch ? System.Diagnostics.Stopwatch.GetTimestamp() : DateTime.UtcNow.Ticks) { Port = Global.Settings.NetDiscoveryPort.Value };
            search.ResponseReceived += response =>
            {
                if (YargisSSDP.IsYargisServer(response))
                    lock (sync)
                        lanServers.Add(ServerData.FromSSDP(response));
            };
            search.Search(new YargisSSDPRequestUserData().CreateClientPerRequestUserData(), RequestTimeout);
        }

        /// <summary>
        /// The servers of the last answer that match the settings (a copy).
        /// </summary>
        internal List<ServerData> GetItems(ServerSettings settings)
        {
            List<ServerData> result = new List<ServerData>();
            lock (sync)
            {
                foreach (ServerData server in lanServers)
                    if (settings.Matches(server))
                        result.Add(server);
                foreach (ServerData server in servers)
                    if (settings.Matches(server))
                        result.Add(server);
            }
            return result;
        }

        /// <summary>
        /// Calls back, on a pool thread, with the listed details of the server at ip:port: maximum
        /// players, current players, ping (null when unknown) and level.
        /// </summary>
        public void GetDetailsAsync(string ip, int port, Action<int?, int, int?, string> callback)
        {
            ServerData? match = null;
            lock (sync)
            {
                foreach (ServerData server in servers)
                    if (server.IP == ip && server.Port == port)
                        match = server;
                foreach (ServerData server in lanServers)
                    if (server.IP == ip && server.Port == port)
                        match = server;
            }
            if (match == null)
                return;

            ServerData data = match.Value;
            ThreadPool.QueueUserWorkItem(_ => callback(data.MaxPlayers, data.Players, data.Ping, data.Level));
        }

        /// <summary>
        /// One request to the metaserver; a bad address, a failed request or an unreadable answer
        /// gives an empty list.
        /// </summary>
        static List<ServerData> Query(bool includeFull)
        {
            List<ServerData> found = new List<ServerData>();
            Uri uri;
            if (!Uri.TryCreate(NetworkManager.METASERVER_BASE.TrimEnd('/') + "/serverlist?full=" + (includeFull ? "1" : "0"), UriKind.Absolute, out uri))
                return found;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Timeout = (int)RequestTimeout.TotalMilliseconds;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    List<cs.ServerData> list = JsonConvert.DeserializeObject<List<cs.ServerData>>(reader.ReadToEnd());
                    if (list != null)
                        foreach (cs.ServerData data in list)
                            found.Add(ServerData.FromMetaserver(data));
                }
            }
            catch (WebException)
            {
            }
            catch (JsonException)
            {
            }
            return found;
        }
    }
}
