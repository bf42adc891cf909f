/*
 * Tracks whether this game runs a server, a client, or both, and keeps their shared timing and
 * sync settings. StartServer and ConnectToSelf create the endpoints, and Disconnect tears them
 * down. Update is polled to ping idle connections, drop dead ones and end the client session, and
 * it shows an error screen when the client goes away. On a server, the sync properties live in
 * Global.Settings and are re-sent to clients when set; on a pure client, they are stored locally.
 * NetworkModSupport lets registered mods inspect messages in registration order.
 */
using br=Yargis.ByteReplace;
#region USINGZ

using System;
using System.Collections.Generic;
using System.Net.Cache;
using PlazSharp.Network.Server;
using PlazSharp.Network;
using PlazSharp.Network.Helpers;
using XEL.GUI;
using Yargis;
using Yargis.GUI.Screens;
using Microsoft.Xna.Framework;
using PlazSharp;

#endregion

namespace Yargis.Network
{
    public class NetworkManager
    {
        /// <summary>
        /// The constructor overwrites this with Global.Settings.NetMetaserver, so the initial value
        /// only holds until the first NetworkManager is built.
        /// </summary>
        public static string METASERVER_BASE = br.vc(1083423474);

        public static readonly string ProtocolVersion = br.vc(1083423365) + Global.Settings.NetworkProtocolVersion;
        public static readonly string SoftwareVersion = br.vc(1083423365) + Global.Settings.GameVersion;

        /// <summary>
        /// Compatibility is an exact, case-sensitive comparison of the protocol string, which is a
        /// fixed prefix followed by Global.Settings.NetworkProtocolVersion.
        /// </summary>
        public static bool ProtocolCompatible(string otherSoftware, string otherProtocol)
        {
            return otherProtocol.Equals(ProtocolVersion);
        }
        public YargisServer Server;
        public YargisClient Client;
        internal Checksums checksums;
        /// <summary>The server browser's list of servers from the LAN and the metaserver.</summary>
        public ServerList ServerList = new ServerList();

        /// <summary>
        /// Both logs start as null and are not assigned in this class.
        /// </summary>
        internal DebugLog ServerLog = null;
        internal DebugLog ClientLog = null;

        public NetworkManager()
        {
            // This changes a shared static default of the networking library rather than a setting
            // of one server instance.
            DefaultNetworkSettings.DefaultUDPServerSettings.UDPServer_RaiseConnectAlways = true;
            METASERVER_BASE = Global.Settings.NetMetaserver;
            checksums = new Checksums();
        }

        /// <summary>
        /// IsServer and IsClient can both be true after ConnectToSelf, because the host then also
        /// runs a client.
        /// </summary>
        public bool IsServer { get { return Server != null; } }
        public bool IsClient { get { return Client != null; } }
        public bool IsAdmin { get { return Client != null && Client.IsAdmin == true; } }

        public string DisconnectMessage;

        /// <summary>
        /// The offset subtracted from local UTC to estimate server time; only SetTimeBetween
        /// changes it.
        /// </summary>
        private TimeSpan _timeBetween;
        internal TimeSpan TimeBetween() { return _timeBetween; }
        internal void SetTimeBetween(TimeSpan ts) { _timeBetween = ts; }

        /// <summary>
        /// A host, or a game with no client, uses local UTC directly. A pure client subtracts the
        /// offset: with a 2 s offset, a local time of 12:00:05 gives 12:00:03.
        /// </summary>
        public DateTime ServerTime
        {
            get
            {
                if (IsServer || !IsClient)
                    return DateTime.UtcNow;

                return DateTime.UtcNow.Subtract(TimeBetween());
            }
        }

        private float _clientDelayMs;
        /// <summary>
        /// A server converts between its sync rate and a delay: a rate of 20 gives 1000/20 = 50 ms,
        /// and setting 50 stores a rate of 20. Setting 0 stores a float infinity rather than
        /// throwing. Each server-side set also calls SendSetSyncRate.
        /// </summary>
        public float ShipSyncDelayMs
        {
            get
            {
                if (IsServer)
                    return 1000f / Global.Settings.NetServerSyncRate;
                else
                    return _clientDelayMs;
            }
            set
            {
                if (IsServer)
                {
                    Global.Settings.NetServerSyncRate = 1000f / value;
                    TransmitNetworkGame.SendSetSyncRate();
                }
                else
                    _clientDelayMs = value;
            }
        }

        private float _clientSmoothCoeff;
        /// <summary>
        /// This follows the same server-or-client split as ShipSyncDelayMs, and a server-side set
        /// also calls SendSetSyncRate.
        /// </summary>
        public float SmoothCoeff
        {
            get
            {
                if (IsServer)
                    return Global.Settings.NetSmoothCoeff;
                else
                    return _clientSmoothCoeff;
            }
            set
            {
                if (IsServer)
                {
                    Global.Settings.NetSmoothCoeff = value;
                    TransmitNetworkGame.SendSetSyncRate();
                }
                else
                    _clientSmoothCoeff = value;
            }
        }

        /// <summary>
        /// This also follows the server-or-client split, and a server-side set calls
        /// SendSetSyncRate as well.
        /// </summary>
        private float _clientSmoothClientObjsCoeff;
        public float SmoothClientObjsCoeff
        {
            get
            {
                if (IsServer)
                    return Global.Settings.NetSmoothClientObjsCoeff;
                else
                    return _clientSmoothClientObjsCoeff;
            }
            set
            {
                if (IsServer)
                {
                    Global.Settings.NetSmoothClientObjsCoeff = value;
                    TransmitNetworkGame.SendSetSyncRate();
                }
                else
                    _clientSmoothClientObjsCoeff = value;
            }
        }

        public void StartServer(string serverName)
        {
            // The session is switched before the server exists, so the new server starts against a
            // fresh VSession.
            GameSession.Switch(new Yargis.VSession());

            Server = new YargisServer(Global.Settings.NetTCPPort, Global.Settings.NetUDPPort, serverName, string.Empty);
            // The handler is attached before StartServer, so no admin level change can arrive
            // unhandled. This method does not create a client; ConnectToSelf does that.
            Server.OnAdminChangeLevel += GameSetupScreen.AdminChangeLevel;
            Server.StartServer();
        }

        public void ConnectToSelf()
        {
            // This does nothing unless a server is running. When one is, the client connects to
            // this machine's own IP on the configured TCP port.
            if (Server != null)
            {
                Client = new YargisClient();
                Client.StartClient(IPHelper.GetOwnIP().ToString(), Global.Settings.NetTCPPort, Global.ActivePlayer.Name, string.Empty);
            }
        }

        /// <summary>
        /// Disconnect and show the reason
        /// </summary>
        public void Disconnect(string message)
        {
            // The message is stored before teardown so that Update can show it on the error screen
            // once Client is null.
            DisconnectMessage = message;
            Disconnect();
        }

        /// <summary>
        /// Close any client or server we're running, and make sure we're no longer connected.
        /// </summary>
        public void Disconnect()
        {
            // The client is closed before the server, so a self-connected client's DISCONNECT
            // still reaches a live server.
            if (Client != null)
            {
                Client.SendToServer(Command.DISCONNECT, string.Empty); // Attempt to disconnect gracefully - there is some backup code in the server to detect ungraceful, too
                Client.Dispose();
                Client = null;
            }

            if (Server != null)
            {
                Server.Dispose();
                Server = null;
            }

            // Clear network names on all players
            Global.Game.PlayersStore.UnsetNetNames();
        }

        public void Update()
        {
            if (Server != null)
            {
                Server.UDPServ.ForEachClient(a =>
                {
                    var userConnection = a.Value;
                    // Tag2 holds the connection's last activity time, and connections without a
                    // DateTime there are skipped. A non-null Tag3 marks a ping already sent, which
                    // limits pings to one until Tag3 is cleared. With a 5000 ms ping setting and a
                    // 15000 ms disconnect setting, an idle client is pinged after 5 s and closed
                    // after 15 s.
                    var lastActivity = (a.Value.Tag2 as DateTime?);
                    if (lastActivity != null)
                    {
                        if (Global.Settings.NetServerIdlePingMs > 0 && (userConnection.Tag3) == null)
                            if (Global.Now > lastActivity.Value.AddMilliseconds(Global.Settings.NetServerIdlePingMs))
                            {
                                // The ping carries either a Stopwatch timestamp or server-time
                                // ticks, depending on NetPingStopwatch.
                                userConnection.SendData(NetPack.Pack2(Command.PING, Global.Settings.NetPingStopwatch ? System.Diagnostics.Stopwatch.GetTimestamp() : Global.Network.ServerTime.Ticks), false);
                                userConnection.Tag3 = new object();
                            }
                        // Disconnect if client has been idle too long
                        if (Global.Settings.NetServerIdleDisconnectMs > 0)
                            if (Global.Now > lastActivity.Value.AddMilliseconds(Global.Settings.NetServerIdleDisconnectMs))
                            {
                                // Tag1 links the UDP connection to its TCP connection, so both are
                                // closed together.
                                var uTcp = userConnection.Tag1 as TCPServerConnection;
                                if (uTcp != null)
                                    uTcp.Close();
                                userConnection.Close();
                            }
                    }
                });
                // Check for dead TCP (logged in) clients
                Server.TCPServ.ForEachClientDelete(a =>
                {
                    var client = a.Value;
                    if (client.Connected)
                        return false;
                    // Returning true deletes the entry. A disconnected client's player, held in
                    // Tag2, is kicked, and the username and Tag2 are cleared so the connection no
                    // longer refers to it.
                    Global.Session.Players.KickPlayer(client.Tag2 as Player, "ungracefully disconnected", br.vc(1083423185), client, false);
                    client.Username = null;
                    client.Tag2 = null;
                    return true;
                });
                // Check for dead (not logged in) clients
                Server.UDPServ.ForEachClientDelete(a =>
                {
                    var client = a.Value;
                    if (client.IsActive())
                    {
                        // An active UDP client's Password holds the key of its TCP client. If no
                        // TCP client has that key, the UDP client is closed and removed. Inactive
                        // clients are removed without Close.
                        long key = long.Parse(client.Password);
                        if (!Server.TCPServ.ContainsClientKey(key))
                        {
                            client.Close();
                            return true;
                        }
                        return false;
                    }
                    else
                        return true;
                });
                // Removes at most one stale entry per update and then leaves the loop, since
                // removing while enumerating would invalidate the foreach; any others are cleared
                // on later updates. The lock keeps the server's network threads from adding or
                // removing a login meanwhile.
                lock (Server.NonLoggedInClients)
                    foreach (IServerConnection c in Server.NonLoggedInClients)
                        if (!Server.TCPServ.ContainsClient(c as TCPServerConnection))
                        {
                            Server.NonLoggedInClients.Remove(c);
                            break;
                        }
            }

            // Dispose client that closed
            if (Client != null && Client.tcpClient != null)
            {
                // Checks run in priority order: enabled cheats first, then a UDP silence timeout,
                // then a silent TCP drop. The timeout only applies once some UDP message has
                // arrived, because MinValue means none has. With a 10000 ms timeout and a last
                // message at 12:00:00, the client disconnects after 12:00:10.
                if (Global.Game.DebugFlags.HasCheatsEnabled())
                    Disconnect(br.vc(1083423415));
                else if (Client.LastUdpMessage != DateTime.MinValue &&
                         DateTime.UtcNow > Client.LastUdpMessage.AddMilliseconds(Global.Settings.NetPingTimeoutMs))
                    Disconnect(br.vc(1083423048));
                else if (!Client.tcpClient.Connected)
                    Disconnect();

                // Any branch above nulls Client through Disconnect. The stored message is shown
                // and then cleared so a later disconnect cannot reuse it.
                if (Client == null)
                {
                    Global.Game.GUI.Screen = new ErrorScreen(DisconnectMessage, br.vc(1083423080));
                    DisconnectMessage = null;
                }
            }
        }

        public override string ToString()
        {
            // The result reports IsClient and IsServer through a format string.
            return string.Format(br.vc(1083422994), IsClient, IsServer);
        }
    }

    /// <summary>
    /// Keeps a static, process-wide list of mods, which is consulted in the order they were
    /// registered.
    /// </summary>
    public static class NetworkModSupport
    {
        static NetworkModSupport()
        {
            // The static constructor creates the list before any RegisterMod call can add to it.
            _modSupport = new List<INetworkMod>();
        }

        private static List<INetworkMod> _modSupport;
        /// <summary>
        /// Duplicates are not checked, so registering the same mod twice makes it run twice per
        /// message.
        /// </summary>
        public static void RegisterMod(INetworkMod mod) {_modSupport.Add(mod);}

        /// <summary>
        /// This returns true as soon as any mod returns true, and later mods are not asked. With no
        /// mods registered, it returns false.
        /// </summary>
        internal static bool PreprocessClientMessage(bool tcp, Command command, string[] args)
        {
            for (int i = 0; i < _modSupport.Count; i++)
                if (_modSupport[i].PreprocessClientMessage(tcp, command, args))
                    return true;
            return false;
        }

        internal static bool PreprocessServerMessage(IServerConnection connection, bool tcp, Command command, string[] args)
        {
            for (int i = 0; i < _modSupport.Count; i++)
                if (_modSupport[i].PreprocessServerMessage(connection, tcp, command, args))
                    return true;
            return false;
        }

        /// <summary>
        /// Unlike preprocessing, every registered mod is called and none can stop the others.
        /// </summary>
        internal static void PostprocessClientMessage(bool tcp, Command command, string[] args)
        {
            for (int i = 0; i < _modSupport.Count; i++)
                _modSupport[i].PostprocessClientMessage(tcp, command, args);
        }

        internal static void PostprocessServerMessage(IServerConnection connection, bool tcp, Command command, string[] args)
        {
            for (int i = 0; i < _modSupport.Count; i++)
                _modSupport[i].PostprocessServerMessage(connection, tcp, command, args);
        }
    }
}
