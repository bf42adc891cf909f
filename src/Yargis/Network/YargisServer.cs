/*
 * Runs the host side of a networked match: a TCP server for reliable commands, a UDP server for
 * frequent state updates, and an optional discovery announcer. StartServer wires the handlers. A
 * new TCP connection is checked against bans and the server password and parked in
 * NonLoggedInClients until LOGIN. PLAYERSEND then adds the player to the session on the game
 * thread, may restore scores kept in Disconnected, and sends the session. A UDP connection is
 * accepted only if its password names a live TCP client, and the two are cross-linked through
 * Tag1. Most gameplay commands are applied locally through ReceiveNetworkGame and relayed to the
 * other clients, while admin commands need a prior successful ADMINLOGIN.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using PlazSharp.Network.Server;
using PlazSharp.Network.Helpers;
using NLua.Exceptions;
using PlazSharp.Network.Discovery;

using Yargis;
using Yargis.GUI.Screens;

namespace Yargis.Network
{
    /// <summary>
    /// Owns both transport servers and the discovery server. Dispose tells every TCP client to
    /// disconnect before tearing them down.
    /// </summary>
    public class YargisServer : IDisposable
    {
        /// <summary>
        /// Players kept after they leave, so a rejoin with the same PlayerID and IP can recover
        /// team and scores. It is touched by the TCP handler, RememberDisconnectedPlayer and
        /// StartGame, and each of them locks on this list.
        /// </summary>
        PlayerList Disconnected = new PlayerList();

        /// <summary>
        /// Connections that passed ADMINLOGIN. IsConnectionAdmin only tests membership here, and
        /// the idle kick checks it to spare admins.
        /// </summary>
        internal HashSet<IServerConnection> Admins = new HashSet<IServerConnection>();
        /// <summary>Connections that have connected but not logged in yet; NetworkManager drops the closed ones.</summary>
        internal List<IServerConnection> NonLoggedInClients = new List<IServerConnection>();

        /// <summary>
        /// Only stores settings and builds the servers. Nothing listens until StartServer attaches
        /// handlers and starts them.
        /// </summary>
        public YargisServer(int tcpPort, int udpPort, string serverName, string password)
        {
            // Defaults: the remote Lua console is off, and admin center messages last five
            // seconds.
            AdminRemoteConsole = false;
            AdminMessageTime = TimeSpan.FromSeconds(5);
            ServerName = serverName;
            Password = password;

            // Bans come from the file named by FileNames.Bans. ADMINRELOADBANS only works while
            // the provider stays a LocalBanProvider.
            BanProvider = new LocalBanProvider { BanFile = FileNames.Bans };

            // On by default, so a joining player is announced to the others.
            EnablePlayerSync = true;

            TCPServ = new TCPServer(tcpPort, DefaultNetworkSettings.DefaultTCPServerSettings, false);
            UDPServ = new UDPServer(udpPort, DefaultNetworkSettings.DefaultUDPServerSettings, false);

            // The discovery server exists only when a discovery port is configured. Otherwise it
            // stays null, and StartServer and Dispose skip it.
            if (Global.Settings.NetDiscoveryPort != null) discoveryServer = new DynamicSSDPServer(YargisSSDP.CreateServerUserData, DefaultNetworkSettings.DefaultServerSettings) { Port = Global.Settings.NetDiscoveryPort.Value };
        }

        /// <summary>
        /// Null unless the constructor found a discovery port setting.
        /// </summary>
        SSDPServerBase discoveryServer;

        /// <summary>
        /// Raised with a formatted line for each ADMINLOGIN attempt, successful or not, and only
        /// when something subscribes.
        /// </summary>
        public event Action<string> Log;

        bool enablePlayerSync;
        /// <summary>
        /// When false, PLAYERSEND still adds the player and sends it the session, but skips the
        /// PLAYERJOIN and join chat broadcast to the other clients.
        /// </summary>
        public bool EnablePlayerSync
        {
            get { return enablePlayerSync; }
            set { enablePlayerSync = value; }
        }

        long? idleTimeTicks;
        /// <summary>
        /// Idle threshold in ticks, compared with the idle time a client reports in the third field
        /// of a UDP PING. Null turns idle kicking off.
        /// </summary>
        public long? IdleTimeTicks
        {
            get { return idleTimeTicks; }
            set { idleTimeTicks = value; }
        }

        bool idleKickAdmins;
        /// <summary>
        /// When false, connections in Admins are never idle-kicked.
        /// </summary>
        public bool IdleKickAdmins
        {
            get { return idleKickAdmins; }
            set { idleKickAdmins = value; }
        }

        // Admin login is enabled only when a password is set.
        string adminPassword;
        /// <summary>
        /// Write-only. LOGINOK tells the client whether this is non-empty, and ADMINLOGIN compares
        /// the client's text with it exactly.
        /// </summary>
        public string AdminPassword { set { adminPassword = value; } }

        bool adminRemoteConsole;
        /// <summary>
        /// Gates ADMINREMOTE and is echoed to the client in ADMINOK, so the client knows whether
        /// the console is usable.
        /// </summary>
        public bool AdminRemoteConsole
        {
            get { return adminRemoteConsole; }
            set { adminRemoteConsole = value; }
        }

        TimeSpan adminMessageTime;
        /// <summary>
        /// Its Ticks value is sent as the display duration of the center text that ADMINMESSAGE
        /// broadcasts.
        /// </summary>
        public TimeSpan AdminMessageTime
        {
            get { return adminMessageTime; }
            set { adminMessageTime = value; }
        }

        /// <summary>
        /// Receives the level text from an admin's ADMINCHANGELEVEL. With no subscriber, the
        /// command does nothing.
        /// </summary>
        public event Action<string> OnAdminChangeLevel;

        bool onlyAdminsChat;
        /// <summary>
        /// When true, CHAT from a non-admin is not broadcast and the sender gets a notice back
        /// instead.
        /// </summary>
        public bool OnlyAdminsChat
        {
            get { return onlyAdminsChat; }
            set { onlyAdminsChat = value; }
        }

        IBanProvider banProvider;
        /// <summary>
        /// Queried on every TCP connect for IP and name bans, and written by ADMINBANIP.
        /// </summary>
        public IBanProvider BanProvider
        {
            get { return banProvider; }
            set { banProvider = value; }
        }

        string serverName;
        /// <summary>
        /// Sent to each client inside LOGINOK.
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        string password;
        /// <summary>
        /// Server join password. Null or empty means OnTcpClientConnected skips the password
        /// checks.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        TCPServer tcpServ;
        /// <summary>
        /// Private setter: only the constructor assigns it, and Dispose sets it to null.
        /// </summary>
        public TCPServer TCPServ
        {
            get { return tcpServ; }
            private set { tcpServ = value; }
        }

        UDPServer udpServ;
        /// <summary>
        /// Same lifetime as TCPServ. Its Port is sent in LOGINOK and in UDPCONNECTED.
        /// </summary>
        public UDPServer UDPServ
        {
            get { return udpServ; }
            private set { udpServ = value; }
        }

        /// <summary>
        /// Attaches every handler before starting the servers, so no message can arrive with no
        /// handler. Each call adds another set of handlers, so call it once.
        /// </summary>
        public void StartServer()
        {
            TCPServ.ClientConnected += OnTcpClientConnected;

            // TCP message handler. Unpacks the payload into string fields, where field 0 is the
            // numeric command code and the rest depend on the command.
            TCPServ.MessageReceived += (conn, buffer, offset, count) =>
            {
                var data = NetPack.Unpack2(buffer, offset, count);

                // int.Parse throws on a non-numeric first field, so every packet must start with a
                // command number.
                var command = (Command)int.Parse(data[0]);

                // Traffic logging happens only when a server log is configured.
                if (Global.Network.ServerLog != null) Global.Network.ServerLog.Log(string.Format(br.vc(1083422627), command, string.Join(br.vc(1083413241), data)));

                // A mod hook may consume the message. When it returns true, neither the switch nor
                // PostprocessServerMessage runs.
                if (NetworkModSupport.PreprocessServerMessage(conn, true, command, data)) return;

                switch (command)
                {
                    // Field order is protocol version, software version, username, password. The
                    // password field is read but not used in this branch.
                    case Command.LOGIN:
                        {
                            var clientProtocolVersion = data[1];
                            var clientSoftwareVersion = data[2];
                            var clientUsername = data[3];
                            var clientPassword = data[4];

                            // Joins during a running session are refused unless mid-game joins are
                            // allowed. The refusal goes through SendToClientAndDisconnect, the
                            // path that passes true to SendData.
                            if (Global.Session.IsActive && !Global.Settings.NetMidgameJoins)
                            {
                                SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083422087));
                            }
                            else if (!NetworkManager.ProtocolCompatible(clientSoftwareVersion, clientProtocolVersion))
                            {
                                SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083421787));
                            }
                            else
                            {
                                // Once logged in, the connection leaves the pending list, under
                                // the same lock that OnTcpClientConnected uses to add it.
                                lock (NonLoggedInClients) NonLoggedInClients.Remove(conn);
                                // LOGINOK field order matters to the client: protocol, software
                                // version, server name, UDP port, this client's TCP index, MOTD,
                                // admin-login-available flag, and conn.Tag3.
                                SendToClient(conn, Command.LOGINOK, NetworkManager.ProtocolVersion, NetworkManager.SoftwareVersion, ServerName, UDPServ.Port, TCPServ.IndexOfClient(conn), Global.Settings.NetMOTD, !string.IsNullOrEmpty(adminPassword), conn.Tag3);
                                // The first value is a rate per second derived from a delay in ms.
                                // For example, ShipSyncDelayMs 50 gives 1000f / 50 = 20. The 1000f
                                // keeps the division in floating point.
                                SendToClient(conn, Command.SETSYNCRATE, 1000f / Global.Network.ShipSyncDelayMs, Global.Settings.NetServerPingTimeMs, Global.Network.SmoothCoeff, Global.Network.SmoothClientObjsCoeff);
                            }
                        }
                        break;

                    // A client leaving on its own. The matching player is kicked with a reason
                    // built from the client's text.
                    case Command.DISCONNECT:
                        {
                            var reason = br.vc(1083421816);
                            // The client's reason is appended after a separator only when a second
                            // field exists and is not blank.
                            if (data.Length > 1) reason += string.IsNullOrWhiteSpace(data[1]) ? string.Empty : br.vc(1083394411) + data[1];
                            // The index is read on the network thread. The lambda below runs later
                            // on the game thread and matches players by it.
                            var connIndex = TCPServ.IndexOfClient(conn);
                            // Runs on the game thread. It kicks the first player whose
                            // NetPlayerConn equals the index, and the return stops after that one.
                            Global.Game.Invoker.Invoke(() =>
                            {
                                if (Global.Session != null)
                                {
                                    for (int i = 0; i < Global.Session.Players.Count; i++)
                                    {
                                        if (Global.Session.Players[i].NetPlayerConn == connIndex)
                                        {
                                            Global.Session.Players.KickPlayer(Global.Session.Players[i], br.vc(1083422387), reason);
                                            return;
                                        }
                                    }
                                }
                            });
                        }
                        break;

                    case Command.CHAT:
                        // Allowed chat goes to every TCP client, including the sender, as the same
                        // fields re-packed.
                        if (!OnlyAdminsChat || IsConnectionAdmin(conn))
                        {
                            Broadcast(data);
                        }
                        else
                        {
                            SendToClient(conn, Command.CHAT, br.vc(1083421798));
                        }
                        break;

                    // Player cap. A null or non-positive NetMaxPlayers means no limit. For
                    // example, a limit of 8 with 8 humans already present refuses the join.
                    case Command.PLAYERSEND:
                        if (Global.Settings.NetMaxPlayers != null 
                            && Global.Settings.NetMaxPlayers > 0
                            && Global.Session.Players.CachedHumanCount >= Global.Settings.NetMaxPlayers)
                        {
                            SendToClient(conn, Command.DISCONNECT, br.vc(1083421753));
                            return;
                        }

                        // The player object is decoded from field 1 onward and marked as a network
                        // player.
                        var player = ReceiveNetworkGame.DecodeCompressed<Player>(data, 1);
                        player.OnDeserialize();
                        player.Location = NetLocation.Network;

                        var renamed = false;
                        Guid? newId = null;
                        // An ID already in the session gets a fresh Guid. The client hears about
                        // it through PLAYERRENAME below.
                        if (Global.Session.Players.GetPlayerByID(player.PlayerID) != null)
                        {
                            newId = Guid.NewGuid();
                            player.PlayerID = newId.Value;
                        }

                        // A blank name is replaced by a default name and counts as a rename.
                        if (string.IsNullOrWhiteSpace(player.Name))
                        {
                            player.Name = br.vc(1083396632);
                            renamed = true;
                        }
                        // A clashing name gets a numbered suffix. It tries suffix 2, then 3, and
                        // so on. When suffix reaches PlayerList.RENAME_GIVEUP, the client gets
                        // DISCONNECT before that candidate is tested.
                        if (Global.Session.Players.GetPlayerByName(player.Name) != null)
                        {
                            var suffix = 2;
                            var candidate = player.Name + br.vc(1083387305) + suffix + br.vc(1083383572);
                            while (Global.Session.Players.GetPlayerByName(candidate) != null)
                            {
                                suffix++;
                                candidate = player.Name + br.vc(1083387305) + suffix + br.vc(1083383572);
                                if (suffix == PlayerList.RENAME_GIVEUP)
                                {
                                    SendToClient(conn, Command.DISCONNECT, br.vc(1083421732));
                                    return;
                                }
                            }
                            player.Name = candidate;
                            renamed = true;
                        }
                        // PLAYERRENAME carries the final name, plus the new ID formatted as text
                        // when the ID was replaced.
                        if (renamed || newId != null)
                        {
                            if (newId != null)
                            {
                                SendToClient(conn, Command.PLAYERRENAME, player.Name, newId.Value.ToString(br.vc(1083382169)));
                            }
                            else
                            {
                                SendToClient(conn, Command.PLAYERRENAME, player.Name);
                            }
                        }

                        // The IP is later compared during rejoin matching, and the TCP index is
                        // what the DISCONNECT handler searches for.
                        player.NetIpAddress = conn.IP.ToString();
                        player.NetPlayerConn = TCPServ.IndexOfClient(conn);

                        // Tag2 holds the Player, and the UDP idle kick reads it back from there.
                        conn.Username = player.Name;
                        conn.Tag2 = player;

                        ((TCPServerConnection)conn).SendDataJumpQueue(NetPack.Pack2(Command.STARTSESSIONSEND), false);

                        // The session's player list is only changed on the game thread.
                        Global.Game.Invoker.Invoke(() => Global.Session.Players.Add(player));

                        // If the invoker's Wait(10000) returns false, the client gets DISCONNECT
                        // and none of the setup below runs.
                        if (Global.Game.Invoker.Wait(10000))
                        {
                            // Resetting Team to -1 lets EnsurePlayerHasTeam pick a team. A matched
                            // earlier player may override it below.
                            player.Team = -1;
                            Teams.EnsurePlayerHasTeam(Global.Session, player);

                            // Holds the Disconnected lock for the whole restore, so
                            // RememberDisconnectedPlayer and StartGame cannot change the list in
                            // the middle.
                            lock (Disconnected)
                            {
                                player.PrepareForGame();
                                player.StartRound(Global.Session);

                                Player previous = null;
                                previous = Disconnected.GetPlayerByID(player.PlayerID);

                                var restoredRound = false;
                                // A restore needs both the same PlayerID and the same IP. An ID
                                // replaced above because of a collision will not match.
                                if (previous != null && previous.NetIpAddress == player.NetIpAddress)
                                {
                                    Disconnected.Remove(previous);

                                    // Mode 1 resumes the round: it copies game and round RoundsWon
                                    // and Objectives plus TempRewards, and keeps the round from
                                    // being reset below.
                                    if (Global.Settings.NetRememberDisconnectedPlayersMode == 1)
                                    {
                                        player.currentGameScores.RoundsWon = previous.currentGameScores.RoundsWon;
                                        player.currentGameScores.Objectives = previous.currentGameScores.Objectives;

                                        player.currentRoundScores.RoundsWon = previous.currentRoundScores.RoundsWon;
                                        player.currentRoundScores.Objectives = previous.currentRoundScores.Objectives;

                                        player.TempRewards = previous.TempRewards;

                                        restoredRound = true;
                                    }
                                    else if (Global.Settings.NetRememberDisconnectedPlayersMode == 2)
                                    {
                                        player.currentGameScores.RoundsWon = previous.currentTotalScores.RoundsWon;
                                        player.currentGameScores.Objectives = previous.currentTotalScores.Objectives;

                                        player.TempRewards = previous.TempRewards;
                                    }

                                    // Any match restores the team, whatever the remember mode is.
                                    player.Team = previous.Team;
                                }

                                // Without a mode 1 restore, round scores and rewards start fresh,
                                // but only when a level is loaded to supply its objectives.
                                if (!restoredRound && Global.Session.Level != null)
                                {
                                    player.currentRoundScores = new Scores(Global.Session.Level.Objectives);
                                    player.TempRewards = Reward.Zero;
                                }
                            }

                            // GUI work is done on the game thread. The lobby list refreshes only
                            // while the setup screen is showing.
                            Global.Game.Invoker.Invoke(() =>
                            {
                                var setupScreen = Global.GUI.Screen as GameSetupScreen;
                                if (setupScreen != null) setupScreen.RefreshPlayers();
                            });

                            // The player is encoded once and sent as PLAYERJOIN to everyone but
                            // the joiner, followed by a join chat line.
                            if (EnablePlayerSync)
                            {
                                int compression;
                                string encoded;
                                TransmitNetworkGame.EncodeCompressed(player, out compression, out encoded);

                                BroadcastExcluding(conn, Command.PLAYERJOIN, compression, encoded);
                                BroadcastExcluding(conn, Command.CHAT, player.Name + br.vc(1083421947));
                            }

                            // The full session is sent to the joiner last, after it has been added
                            // and its scores settled.
                            SessionSendHelper.SendSession(conn, Global.Session);
                        }
                        else SendToClient(conn, Command.DISCONNECT, br.vc(1083421929));

                        break;
                    // The reply is built entirely by TransmitNetworkGame from the request fields.
                    case Command.LEVELREQUEST:
                        TransmitNetworkGame.SendLevelSend(conn, data);
                        break;

                    // The pattern for the cases below: apply to the local session first, then
                    // re-pack the same fields to every other TCP client.
                    case Command.SCORECHANGE:
                        ReceiveNetworkGame.ReceiveScoreChange(data);
                        BroadcastExcluding(conn, data);
                        break;

                    case Command.PLAYEROPTIONS:
                        {
                            ReceiveNetworkGame.ReceivePlayerOptions(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.ENTITYUPDATE:
                        {
                            ReceiveNetworkGame.ReceiveEntityUpdate(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.ENTITYTELEPORT:
                        {
                            ReceiveNetworkGame.ReceiveEntityTeleport(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.PLAYERSPAWN:
                        {
                            ReceiveNetworkGame.ReceivePlayerSpawn(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.WEAPONFIRE:
                        {
                            ReceiveNetworkGame.ReceiveWeaponFire(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.WEAPONFIRE2:
                        {
                            ReceiveNetworkGame.ReceiveWeaponFire2(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    // Relayed over UDP, excluding the sender's linked UDP connection from Tag1.
                    // Before a UDP link exists, Tag1 holds a DateTime, the cast yields null, and
                    // every UDP client receives it.
                    case Command.AWARDPLAYER:
                        {
                            ReceiveNetworkGame.ReceiveAwardPlayer(data);
                            BroadcastExcludingUDP(conn.Tag1 as UDPServerConnection, data);
                        }
                        break;

                    // Applied locally only, with no relay.
                    case Command.SCOREBOARDUPDATE:
                        {
                            ReceiveNetworkGame.ReceiveScoreboardUpdate(data);
                        }
                        break;

                    case Command.COMPONENTCHANGE:
                        {
                            ReceiveNetworkGame.ReceiveComponentChange(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.ENTITYDEATH:
                        {
                            ReceiveNetworkGame.ReceiveEntityDeath(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.SLOTACTIVATE:
                        {
                            ReceiveNetworkGame.ReceiveSlotActivate(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.NEWENTITY:
                        {
                            ReceiveNetworkGame.ReceiveNewEntity(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    // Decided on the game thread. The pickup is accepted when field 1 is the empty
                    // Guid or the object in field 2 still exists. Otherwise, if DeepGet finds the
                    // entity, only the sender gets a pickup packet built from it.
                    case Command.PICKUP:
                        {
                            Global.Game.Invoker.Invoke(() =>
                            {
                                if (Guid.Parse(data[1]) == Guid.Empty || Global.Session.Objects.Get(Guid.Parse(data[2])) != null)
                                {
                                    ReceiveNetworkGame.ReceivePickup(data);
                                    BroadcastExcluding(conn, data);
                                }
                                else
                                {
                                    var entity = Global.Session.Objects.DeepGet(Guid.Parse(data[2]));
                                    if (entity != null) conn.SendData(TransmitNetworkGame.MakePickupPacket(entity), false);
                                }
                            });
                        }
                        break;

                    case Command.PICKUPCREATE:
                        {
                            ReceiveNetworkGame.ReceivePickupCreate(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.SETTIMELIMIT:
                        {
                            ReceiveNetworkGame.ReceiveTimeLimit(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.SETLOGICVALUE:
                        {
                            ReceiveNetworkGame.ReceiveLogicValue(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.DRAWTIMEDCENTERTEXT:
                        {
                            ReceiveNetworkGame.ReceiveDrawTimedCenterText(data);
                            BroadcastExcluding(conn, data);
                        }
                        break;

                    case Command.ADMINLOGIN:
                        {
                            // An empty admin password refuses every attempt. Both outcomes are
                            // logged with the IP and username.
                            if (!string.IsNullOrEmpty(adminPassword) && data[1] == adminPassword)
                            {
                                Admins.Add(conn);
                                SendToClient(conn, Command.ADMINOK, AdminRemoteConsole);
                                if (Log != null) Log(string.Format(br.vc(1083421836), conn.IP, conn.Username));
                            }
                            else
                            {
                                SendToClient(conn, Command.ADMINDENIED);
                                if (Log != null) Log(string.Format(br.vc(1083421531), conn.IP, conn.Username));
                            }
                        }
                        break;

                    // The target is looked up by name. The kick reason names the admin and appends
                    // the admin's reason after a separator.
                    case Command.KICK:
                        {
                            if (IsConnectionAdmin(conn) == true)
                            {
                                var targetName = data[1];
                                var reason = data[2];
                                Global.Session.Players.KickPlayer(
                                        Global.Session.Players.GetPlayerByName(targetName), 
                                        br.vc(1083421554) + conn.Username + br.vc(1083394411) + reason, 
                                        br.vc(1083421539));
                            }
                        }
                        break;

                    // Runs field 1 as a Lua chunk on the game thread. Lua debug output and
                    // exception text are written through a StringAsStream to the admin's
                    // connection.
                    case Command.ADMINREMOTE:
                        {
                            if (IsConnectionAdmin(conn) && AdminRemoteConsole)
                            {
                                Global.Game.Invoker.Invoke(() =>
                                {
                                    var writer = new StreamWriter(new StringAsStream(conn));
                                    try
                                    {
                                        LuaHelp.LuaDebugOutput = writer;
                                        Global.Lua.DoString(data[1], br.vc(1083422076));
                                    }
                                    catch (Exception ex)
                                    {
                                        writer.WriteLine(br.vc(1083421976), ex.ToString());
                                        if (ex.InnerException != null) writer.WriteLine(br.vc(1083421963) + ex.InnerException.ToString());
                                    }
                                    finally
                                    {
                                        writer.Flush();
                                        // Clearing the redirect in finally keeps later Lua output
                                        // from going to this connection, even after an error.
                                        LuaHelp.LuaDebugOutput = null;
                                    }
                                });
                            }
                        }
                        break;

                    case Command.ADMINMESSAGE:
                        {
                            if (IsConnectionAdmin(conn))
                            {
                                // Sent to every TCP client as a center text that names the admin,
                                // lasts AdminMessageTime and uses the default placement.
                                Broadcast(Command.DRAWTIMEDCENTERTEXT, string.Format(br.vc(1083421468), conn.Username, data[1]), AdminMessageTime.Ticks, CenterTextLocation.Default);
                            }
                        }
                        break;

                    case Command.ADMINCHANGELEVEL:
                        {
                            if (IsConnectionAdmin(conn) && OnAdminChangeLevel != null) OnAdminChangeLevel(data[1]);
                        }
                        break;

                    case Command.ADMINLISTIPS:
                        {
                            if (IsConnectionAdmin(conn))
                            {
                                // Sends one chat line per TCP client, holding its key, IP and
                                // username, only to the requesting admin.
                                TCPServ.ForEachClient((client) =>
                                {
                                    SendToClient(conn, Command.CHAT, string.Format(br.vc(1083421957), client.Key, client.Value.IP, client.Value.Username));
                                });
                            }

                        }
                        break;

                    case Command.ADMINBANIP:
                        {
                            if (IsConnectionAdmin(conn))
                            {
                                var targetName = data[1];
                                var reason = data[2];
                                // Field 3 holds the ban length in ticks. An unknown target name
                                // leaves nothing kicked or banned.
                                var duration = TimeSpan.FromTicks(Int64.Parse(data[3]));
                                var target = Global.Session.Players.GetPlayerByName(targetName);

                                if (target != null)
                                {
                                    Global.Session.Players.KickPlayer(
                                            target,
                                            br.vc(1083421502) + conn.Username,
                                            br.vc(1083421487));

                                    // The ban records both the player's name and the IP stored at
                                    // join time.
                                    BanProvider.BanIP(target.Name, target.NetIpAddress, reason, duration);
                                }
                            }
                        }
                        break;

                    case Command.ADMINRELOADBANS:
                        {
                            if (IsConnectionAdmin(conn))
                            {
                                var localBans = BanProvider as LocalBanProvider;
                                if (localBans != null)
                                {
                                    // Reloads the ban file and replies with the file name, the ban
                                    // count, and a plural suffix when the count is not 1.
                                    localBans.LoadBans();
                                    SendToClient(conn, Command.CHAT, string.Format(br.vc(1083421656), localBans.BanFile, localBans.Bans.Count, localBans.Bans.Count == 1 ? string.Empty : br.vc(1083407525)));
                                }
                            }
                        }
                        break;
                }

                // Runs after every branch that ends with break. The PLAYERSEND refusals return
                // early and skip it.
                NetworkModSupport.PostprocessServerMessage(conn, true, command, data);
            };

            UDPServ.ClientConnected += OnUdpClientConnected;

            // A UDP client must present, as its password, a number that is a key of a current TCP
            // client. For example, "abc" fails to parse and is refused.
            UDPServ.AllowConnection = (udpConn) =>
            {
                long key;
                return Int64.TryParse(udpConn.Password, out key) && TCPServ.ContainsClientKey(key);
            };

            UDPServ.MessageReceived += OnUdpMessageReceived;

            // TCP starts before UDP, and discovery is announced last, once both servers are
            // listening.
            TCPServ.StartServer();
            UDPServ.StartServer();

            if (discoveryServer != null) discoveryServer.StartAnnouncing();
        }

        /// <summary>
        /// The DISCONNECT broadcast has to happen first, while TCPServ still exists. Each server is
        /// then disposed and set to null.
        /// </summary>
        public void Dispose()
        {
            Broadcast(Command.DISCONNECT, br.vc(1083421999));

            if (TCPServ != null)
            {
                TCPServ.Dispose();
                TCPServ = null;
            }

            if (UDPServ != null)
            {
                UDPServ.Dispose();
                UDPServ = null;
            }

            if (discoveryServer != null)
            {
                discoveryServer.Dispose();
                discoveryServer = null;
            }
        }

        public bool IsConnectionAdmin(IServerConnection conn)
        {
            return Admins.Contains(conn);
        }

        /// <summary>
        /// Null is ignored. Kept players are matched on the next PLAYERSEND with the same ID and
        /// IP.
        /// </summary>
        public void RememberDisconnectedPlayer(Player p)
        {
            if (p == null) return;
            lock (Disconnected)
            {
                Disconnected.Add(p);
            }
        }

        /// <summary>
        /// Forgets every remembered player, so scores from an earlier game are not restored into a
        /// new one.
        /// </summary>
        public void StartGame()
        {
            lock (Disconnected)
            {
                Disconnected.Clear();
            }
        }

        /// <summary>
        /// Runs the IP ban, name ban and password checks in that order. A missing password and a
        /// wrong one get different messages. Tag1 is set to the connect time until a UDP link
        /// replaces it.
        /// </summary>
        void OnTcpClientConnected(IServerConnection conn)
        {
            string banReason;
            banReason = BanProvider.IsIPBanned(conn.IP.ToString());
            if (banReason != null) SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083422161) + banReason);
            banReason = BanProvider.IsNameBanned(conn.Username);
            if (banReason != null) SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083422161) + banReason);
            if (!string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(conn.Password)) SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083422200));
            else if (!string.IsNullOrEmpty(Password) && conn.Password != Password) SendToClientAndDisconnect(conn, Command.DISCONNECT, br.vc(1083405909));
            conn.Tag1 = Global.Now;
            lock (NonLoggedInClients) NonLoggedInClients.Add(conn);
        }

        int droppedPackets;

        /// <summary>
        /// Counts UDP ENTITYUPDATE and ENTITYTELEPORT packets dropped as expired.
        /// </summary>
        public int DroppedPackets
        {
            get { return droppedPackets; }
            internal set { droppedPackets = value; }
        }

        int droppedSerialPackets;

        /// <summary>
        /// Not changed by the code shown here. Its setter is internal.
        /// </summary>
        public int DroppedSerialPackets
        {
            get { return droppedSerialPackets; }
            internal set { droppedSerialPackets = value; }
        }

        /// <summary>
        /// Smooths the UDP packet age samples fed through AvgUDPAgeMs.
        /// </summary>
        VirtualCumulativeAverage udpAgeAverage = new VirtualCumulativeAverage(4, 0.0f);

        /// <summary>
        /// Setting adds a sample and getting returns the current average, so a read does not return
        /// the last value written.
        /// </summary>
        public float AvgUDPAgeMs
        {
            get { return udpAgeAverage.CurrentValue; }
            private set { udpAgeAverage.Add(value); }
        }

        /// <summary>
        /// AllowConnection already checked that the password parses as a TCP key. The link is made
        /// only if that TCP client is connected from the same IP; otherwise nothing is sent.
        /// </summary>
        void OnUdpClientConnected(IServerConnection conn)
        {
            long clientKey = Int64.Parse(conn.Password);

            TCPServerConnection tcpConn = TCPServ.GetClientByID(clientKey);

            if (tcpConn.Connected && tcpConn.IP.Equals(conn.IP))
            {
                // UDPCONNECTED confirms the link. The two Tag1 fields then point at each other,
                // and Tag2 starts the UDP activity time.
                SendToClient(conn, Command.UDPCONNECTED, UDPServ.Port.ToString());
                conn.Tag1 = tcpConn;
                tcpConn.Tag1 = conn;
                conn.Tag2 = Global.Now;
                conn.Tag3 = null;
            }
        }

        /// <summary>
        /// UDP handler. Unlike the TCP one, most relays forward the original bytes instead of
        /// re-packing them.
        /// </summary>
        void OnUdpMessageReceived(IServerConnection conn, byte[] buffer, int offset, int count)
        {
            var data = NetPack.Unpack2(buffer, offset, count);

            var command = (Command)int.Parse(data[0]);

            // Every UDP packet refreshes the activity time in Tag2 and clears Tag3, before the mod
            // hook can consume it.
            conn.Tag2 = Global.Now;
            conn.Tag3 = null;

            if (Global.Network.ServerLog != null) Global.Network.ServerLog.Log(string.Format(br.vc(1083422407), command, string.Join(br.vc(1083413241), data)));

            if (NetworkModSupport.PreprocessServerMessage(conn, false, command, data)) return;

            switch (command)
            {
                // Field 1 is a token echoed in PONG, and field 2 is the client's idle time in
                // ticks. For example, a 5-minute limit is 3,000,000,000 ticks, so a report of
                // 3,600,000,000 triggers a kick.
                case Command.PING:
                    {
                        if (data.Length > 2 && IdleTimeTicks != null)
                        {
                            var idleTicks = Int64.Parse(data[2]);
                            if (idleTicks >= IdleTimeTicks.Value)
                            {
                                Action kick = null;
                                if (conn.Tag1 is TCPServerConnection)
                                {
                                    var tcpConn = (TCPServerConnection)conn.Tag1;

                                    // The kick runs on the game thread against the Player stored
                                    // in the TCP connection's Tag2. Admins are spared unless
                                    // IdleKickAdmins is set.
                                    if (IdleKickAdmins || !Admins.Contains(tcpConn))
                                    {
                                        Global.Game.Invoker.Invoke(kick ?? (kick = () => 
                                        {
                                            var idlePlayer = tcpConn.Tag2 as Player;
                                            Global.Session.Players.KickPlayer(idlePlayer, br.vc(1083422373), br.vc(1083422017), tcpConn);
                                        }));
                                    }
                                }
                            }
                        }

                        // PONG is sent even when a kick was queued, carrying the token and the
                        // server time.
                        conn.SendData(NetPack.Pack2(Command.PONG, data[1], Global.Network.ServerTime.Ticks), false);
                    }
                    break;

                case Command.ENTITYUPDATE:
                    {
                        // Field 1 is the send time in ticks. Integer division gives the age:
                        // 250,000 ticks is 25 ms.
                        var sent = new DateTime(Int64.Parse(data[1]));
                        AvgUDPAgeMs = (Global.Now.Ticks - sent.Ticks) / TimeSpan.TicksPerMillisecond;

                        // Only when expiry is enabled, a packet older than the limit is counted
                        // and dropped unapplied. For example, with a 200 ms limit, a packet 250 ms
                        // old is dropped.
                        if (sent.AddMilliseconds(Global.Settings.NetExpirePacketsTimeMs) <= Global.Now && Global.Settings.NetExpirePacketsServer)
                        {
                            DroppedPackets++;
                            return;
                        }

                        ReceiveNetworkGame.ReceiveEntityUpdate(data);

                        // The raw packet bytes are forwarded unchanged to every other UDP client.
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.ENTITYTELEPORT:
                    {
                        var sent = new DateTime(Int64.Parse(data[1]));
                        // Same age sampling and expiry rule as ENTITYUPDATE.
                        AvgUDPAgeMs = (Global.Now.Ticks - sent.Ticks) / TimeSpan.TicksPerMillisecond;

                        if (sent.AddMilliseconds(Global.Settings.NetExpirePacketsTimeMs) <= Global.Now && Global.Settings.NetExpirePacketsServer)
                        {
                            DroppedPackets++;
                            return;
                        }

                        ReceiveNetworkGame.ReceiveEntityTeleport(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.WEAPONFIRE:
                    {
                        ReceiveNetworkGame.ReceiveWeaponFire(data);
                        // From here on, UDP relays apply locally and forward the original bytes to
                        // the other UDP clients.
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.WEAPONFIRE2:
                    {
                        ReceiveNetworkGame.ReceiveWeaponFire2(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.AWARDPLAYER:
                    {
                        ReceiveNetworkGame.ReceiveAwardPlayer(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.SCOREBOARDUPDATE:
                    {
                        // As over TCP, applied locally only.
                        ReceiveNetworkGame.ReceiveScoreboardUpdate(data);
                    }
                    break;

                case Command.ENTITYDEATH:
                    {
                        ReceiveNetworkGame.ReceiveEntityDeath(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.SLOTACTIVATE:
                    {
                        ReceiveNetworkGame.ReceiveSlotActivate(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.COMPONENTCHANGE:
                    {
                        ReceiveNetworkGame.ReceiveComponentChange(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.NEWENTITY:
                    {
                        ReceiveNetworkGame.ReceiveNewEntity(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                case Command.PICKUP:
                    {
                        Global.Game.Invoker.Invoke(() =>
                        {
                            // Same acceptance rule as the TCP PICKUP case, but an accepted pickup
                            // is relayed as raw bytes over UDP.
                            if (Guid.Parse(data[1]) == Guid.Empty || Global.Session.Objects.Get(Guid.Parse(data[2])) != null)
                            {
                                ReceiveNetworkGame.ReceivePickup(data);
                                UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                            }
                            else
                            {
                                var entity = Global.Session.Objects.DeepGet(Guid.Parse(data[2]));
                                if (entity != null) conn.SendData(TransmitNetworkGame.MakePickupPacket(entity), false);
                            }
                        });
                    }
                    break;

                case Command.PICKUPCREATE:
                    {
                        ReceiveNetworkGame.ReceivePickupCreate(data);
                        // These three commands are re-packed and relayed over TCP even when they
                        // arrive by UDP.
                        BroadcastExcluding(conn, data);
                    }
                    break;

                case Command.SETTIMELIMIT:
                    {
                        ReceiveNetworkGame.ReceiveTimeLimit(data);
                        BroadcastExcluding(conn, data);
                    }
                    break;

                case Command.SETLOGICVALUE:
                    {
                        ReceiveNetworkGame.ReceiveLogicValue(data);
                        BroadcastExcluding(conn, data);
                    }
                    break;

                case Command.DRAWTIMEDCENTERTEXT:
                    {
                        ReceiveNetworkGame.ReceiveDrawTimedCenterText(data);
                        UDPServ.BroadcastExclude(conn, Compression.ExtractRange(buffer, offset, count), false);
                    }
                    break;

                // These commands and any unknown code do nothing here, but still reach the
                // postprocess hook.
                case Command.PONG:
                case Command.PLAYERSPAWN:
                case Command.STARTROUND:
                case Command.ENDROUND:
                case Command.ENDSESSION:
                case Command.SCORECHANGE:
                default:
                    break;
            }

            NetworkModSupport.PostprocessServerMessage(conn, false, command, data);
        }

        /// <summary>
        /// Packs once and sends the same bytes to every UDP client.
        /// </summary>
        public void BroadcastUDP(params object[] data)
        {
            byte[] packed = NetPack.Pack2(data);
            UDPServ.Broadcast(packed, false);
        }

        /// <summary>
        /// Exclusion compares connection references. A null conn excludes no one.
        /// </summary>
        public void BroadcastExcludingUDP(IServerConnection conn, params object[] data)
        {
            byte[] packed = NetPack.Pack2(data);
            UDPServ.ForEachClient((client) =>
            {
                if (client.Value != conn) client.Value.SendData(packed, false);
            });
        }

        /// <summary>
        /// Reaches every TCP client, including any that sent the message being answered.
        /// </summary>
        public void Broadcast(params object[] data)
        {
            byte[] packed = NetPack.Pack2(data);
            TCPServ.Broadcast(packed, false);
        }

        /// <summary>
        /// For bytes already packed by the caller.
        /// </summary>
        public void BroadcastData(byte[] data)
        {
            TCPServ.Broadcast(data, false);
        }

        public void BroadcastExcluding(IServerConnection conn, params object[] data)
        {
            byte[] packed = NetPack.Pack2(data);
            TCPServ.ForEachClient((client) =>
            {
                if (client.Value != conn) client.Value.SendData(packed, false);
            });
        }      

        /// <summary>
        /// Passes false to SendData, the flag used for ordinary replies here.
        /// </summary>
        public static void SendToClient(IServerConnection conn, params object[] data)
        {
            conn.SendData(NetPack.Pack2(data), false);
        }

        /// <summary>
        /// Passes true to SendData. Every refusal path in this class that must also close the
        /// connection uses it.
        /// </summary>
        public static void SendToClientAndDisconnect(IServerConnection conn, params object[] data)
        {
            conn.SendData(NetPack.Pack2(data), true);
        }

        /// <summary>
        /// Username lookup ignoring case, so "Bob" and "bob" find the same client.
        /// </summary>
        public long IndexOfClientByName(string user)
        {
            return TCPServ.IndexOfClientByName(user, StringComparison.OrdinalIgnoreCase);
        }

        public TCPServerConnection ClientByName(string user)
        {
            return TCPServ.ClientByName(user, StringComparison.OrdinalIgnoreCase);
        }
    }
}
