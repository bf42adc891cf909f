/*
 * Connects a game client to a server over TCP, opens a UDP channel for fast game traffic, and
 * routes every received message to game handlers. StartClient opens TCP and sends the login. The
 * LOGINOK reply creates the UDP client and a background thread that repeats the UDP login until
 * UDPCONNECTED arrives; if it runs out of tries, it closes TCP. UDPCONNECTED stops that thread and
 * starts a ping thread whose PONG replies feed the ping average and the server-time offset. TCP
 * messages that follow STARTSESSIONSEND are recorded so they can be replayed after the session
 * arrives. Dispose stops both threads before it disposes either socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlazSharp.Network.Client;
using PlazSharp.Network.Helpers;
using XEL;
using XEL.GUI;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Globalization;
using PlazSharp.Network.Server;
using Yargis.GUI.Screens;
using System.Threading;

namespace Yargis.Network
{
    /// <summary>
    /// Owns both sockets and both background threads. Shared fields are written from the receive
    /// callbacks, the threads and the work handed to Global.Game.Invoker.
    /// </summary>
    public class YargisClient : IDisposable
    {
        /// <summary>
        /// Set by StartClient and copied onto the UDP client when LOGINOK arrives; a later
        /// PLAYERRENAME changes the sockets' usernames but not this field.
        /// </summary>
        private string username;
        /// <summary>
        /// StartClient turns a null password into an empty string, so this field is non-null once
        /// StartClient has run.
        /// </summary>
        private string password;
        /// <summary>
        /// Steady-state delay in milliseconds between UDP pings. It starts from the settings and
        /// can be replaced by the third SETSYNCRATE field. The ping thread reads it on every loop,
        /// so a new value applies from the next sleep.
        /// </summary>
        private double pingTimer;
        /// <summary>
        /// Volatile so the ping thread's loop sees a stop request made on another thread instead of
        /// a cached false.
        /// </summary>
        private volatile bool killPingThread;

        // Threads for UDP communication, the TCP client has built-in
        private Thread pingThread;

        /// <summary>
        /// Null until StartClient runs and null again after Dispose; RemoteHost, RemotePort and
        /// SendToServer all dereference it.
        /// </summary>
        internal TCPClient tcpClient;
        /// <summary>
        /// Created only when LOGINOK arrives, so UDP sends and PLAYERRENAME need the login to have
        /// completed.
        /// </summary>
        internal UDPClient udpClient;
        /// <summary>
        /// Non-null only while the UDP login is still waiting for UDPCONNECTED. ReceiveUDPConnected
        /// uses that to start the ping thread exactly once.
        /// </summary>
        private Thread udpPingThread;
        /// <summary>
        /// Checked by the UDP login loop between attempts; volatile for the same cross-thread
        /// reason as killPingThread.
        /// </summary>
        private volatile bool udpPingThreadStopped;

        // Receive helper (aggregates states)
        private SessionReceiveHelper recvHelper;

        // Network info
        internal int UdpMessagesReceived;
        /// <summary>
        /// MinValue means no UDP message has been received yet; each datagram updates it with the
        /// UTC time of arrival.
        /// </summary>
        internal DateTime LastUdpMessage = DateTime.MinValue;
        /// <summary>Sizes in bytes of the last message received from and sent to the server (TCP).</summary>
        internal int lastReceivedByteCount;
        /// <summary>
        /// Updated only by SendToServer; the LOGIN sent from StartClient and all UDP sends leave it
        /// unchanged.
        /// </summary>
        internal int lastSentByteCount;
        /// <summary>
        /// Counts ENTITYUPDATE and ENTITYTELEPORT datagrams that were dropped because they were
        /// older than the configured expiry.
        /// </summary>
        internal int UdpMessagesExpired;
        internal int UdpMessagesReplayed;

        // Ping info
        private VirtualCumulativeAverage pingpongAvg = new VirtualCumulativeAverage(4, 0f);
        /// <summary>
        /// Holds the latest round-trip time in milliseconds from PONG replies. The PingAverageTime
        /// setter overwrites its CurrentValue directly rather than adding a sample.
        /// </summary>
        protected VirtualCumulativeAverage PingAverage = new VirtualCumulativeAverage(3, 30f);

        /// <summary>
        /// CurrentValue of PingAverage just before the most recent PONG replaced it;
        /// PingCurrentDeviation measures against it.
        /// </summary>
        private float lastPingAverageTime;
        private bool adminLoginEnabled;
        /// <summary>
        /// Tri-state: null until the server answers an admin request, then true on ADMINOK or false
        /// on ADMINDENIED.
        /// </summary>
        private bool? isAdmin;
        private bool adminRemoteConsole;
        private string serverName;
        private string messageOfTheDay;
        private string remoteVersion;
        /// <summary>
        /// Random per instance, set in the constructor; nothing in this class sends it.
        /// </summary>
        private Guid clientID;

        /// <summary>
        /// Does not connect. It only clears the connection fields, reads the ping interval from
        /// settings and creates a fresh client ID; StartClient does the networking.
        /// </summary>
        public YargisClient()
        {
            // Initialize network
            udpClient = null;
            tcpClient = null;

            udpPingThread = null;
            recvHelper = null;

            // Null marks the admin status as not yet known.
            IsAdmin = null;

            // Retrieve client stats
            pingTimer = Global.Settings.NetPingTimeMs;
            ClientID = Guid.NewGuid();
        }

        /// <summary>
        /// Taken from the optional eighth LOGINOK field; false when the server sends fewer fields.
        /// </summary>
        public bool AdminLoginEnabled
        {
            get { return adminLoginEnabled; }
            private set { adminLoginEnabled = value; }
        }

        /// <summary>
        /// Read-only to outside callers; only message handling in this assembly changes it.
        /// </summary>
        public bool? IsAdmin
        {
            get { return isAdmin; }
            internal set { isAdmin = value; }
        }

        /// <summary>
        /// Meaningful only after ADMINOK, whose second field is parsed with bool.Parse.
        /// </summary>
        public bool AdminRemoteConsole
        {
            get { return adminRemoteConsole; }
            private set { adminRemoteConsole = value; }
        }

        /// <summary>
        /// Fourth field of LOGINOK.
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            private set { serverName = value; }
        }

        /// <summary>
        /// Empty when LOGINOK has no seventh field, so callers can test its length instead of null
        /// after login.
        /// </summary>
        public string MessageOfTheDay
        {
            get { return messageOfTheDay; }
            private set { messageOfTheDay = value; }
        }

        /// <summary>
        /// Reads the TCP client directly, so it requires StartClient to have run and Dispose not to
        /// have run; LOGINOK uses it to point UDP at the same host.
        /// </summary>
        internal string RemoteHost()
        {
            return tcpClient.RemoteHost;
        }

        /// <summary>
        /// Same precondition as RemoteHost: the TCP client must exist.
        /// </summary>
        internal int RemotePort()
        {
            return tcpClient.RemotePort;
        }

        /// <summary>
        /// Third field of LOGINOK, stored as received without comparison to the local version.
        /// </summary>
        public string RemoteVersion
        {
            get { return remoteVersion; }
            private set { remoteVersion = value; }
        }
        /// <summary>
        /// Outside code can read it, while derived classes may replace the random value assigned in
        /// the constructor.
        /// </summary>
        public Guid ClientID
        {
            get { return clientID; }
            protected set { clientID = value; }
        }

        /// <summary>
        /// Resets the server-time offset, opens TCP with the caller's credentials and, if
        /// connected, sends LOGIN. Everything after that is driven by the replies that reach
        /// tcp_MessageReceived.
        /// </summary>
        public void StartClient(string ip, int port, string username, string password)
        {
            // A zero offset makes ServerTime start from local time until the first PONG supplies a
            // measured difference.
            Global.Network.SetTimeBetween(TimeSpan.Zero);

            // Login to server
            tcpClient = new TCPClient(ip, port, DefaultNetworkSettings.DefaultTCPClientSettings);

            // Setup messagereceived
            this.username = username;
            this.password = password ?? string.Empty;

            // Attached before StartClient, so a reply arriving as soon as the connection opens
            // already reaches the handler.
            tcpClient.MessageReceived += new ClientMessageReceived(tcp_MessageReceived);
            tcpClient.Username = this.username;
            tcpClient.Password = this.password;
            tcpClient.StartClient();

            // If the connection failed, no login is sent, no exception is raised here and no UDP
            // client is ever created.
            if (tcpClient.Connected)
            {
                // The server's LOGINOK answer to this message creates the UDP channel; an error or
                // DISCONNECT reply goes through the same handler.
                tcpClient.SendData(NetPack.Pack2(Command.LOGIN, NetworkManager.ProtocolVersion, NetworkManager.SoftwareVersion, this.username, this.password));
            }
        }

        /// <summary>
        /// Stops the threads first and the sockets last, so neither thread is still using a socket
        /// while it is disposed. Every field is nulled, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            // The flag is set before Interrupt so the login loop also ends if the interrupt lands
            // between sleeps; Join then waits for the thread to finish.
            udpPingThreadStopped = true;
            if (udpPingThread != null)
            {
                // Interrupt wakes a thread blocked in Thread.Sleep with
                // ThreadInterruptedException, which the thread body catches and ends on.
                udpPingThread.Interrupt();
                udpPingThread.Join();
                udpPingThread = null;
            }

            // Same stop sequence for the ping thread: flag, interrupt, then wait for it to exit.
            killPingThread = true;
            if (pingThread != null)
            {
                pingThread.Interrupt();
                pingThread.Join();
                pingThread = null;
            }

            if (tcpClient != null)
            {
                // Closing TCP after both threads have stopped keeps the UDP login thread from
                // closing an already disposed client.
                tcpClient.Dispose();
                tcpClient = null;
            }

            if (udpClient != null)
            {
                udpClient.Dispose();
                udpClient = null;
            }
        }

        /// <summary>
        /// Handles each TCP message in order: parse, log, record for replay, mod preprocessing,
        /// dispatch on the command, optional replay, mod postprocessing. Work that touches the
        /// session or the GUI is wrapped in actions given to Global.Game.Invoker; the remaining
        /// work runs on the calling thread.
        /// </summary>
        private void tcp_MessageReceived(byte[] buffer, int index, int count)
        {
            // Raw payload size, kept for network statistics.
            lastReceivedByteCount = count;
            // Field 0 is the command number as decimal text, and the remaining fields depend on
            // the command; int.Parse throws FormatException on a non-numeric field.
            string[] data = NetPack.Unpack2(buffer, index, count);
            Command command = (Command)int.Parse(data[0]);

            // Logging happens only when a client log is set and covers every message, including
            // those a mod consumes later.
            if (Global.Network.ClientLog != null)
            {
                Global.Network.ClientLog.Log(string.Format(YargisStrings.YargisClient_ClientMessageReceived_Rec__0___1_, command, string.Join(YargisStrings.YargisClient_ClientMessageReceived__, data)));
            }

            // Replay-safety
            if (recvHelper != null)
            {
                // While a helper exists, every incoming TCP message is recorded before it is
                // handled. The STARTSESSIONSEND message that creates the helper is not recorded,
                // because the helper is still null at this check.
                recvHelper.RecvTCPMessage(command, buffer, index, count);
            }

            // A true result means a mod consumed the message. The switch, the replay check and the
            // postprocess hook are then skipped, but the message has already been recorded for
            // replay. The true argument marks the TCP channel.
            if (NetworkModSupport.PreprocessClientMessage(true, command, data))
            {
                return;
            }

            // Handle
            switch (command)
            {
                // Field layout: 1 protocol version, 2 server version, 3 server name, 4 UDP port, 5
                // UDP login key, then optional 6 message of the day and 7 admin flag. With six
                // fields, the message of the day is empty and admin login is false; with eight,
                // both are read.
                case Command.LOGINOK:
                    // 1 Secret code
                    string protocolVersion = data[1];
                    RemoteVersion = data[2];
                    ServerName = data[3];
                    // The UDP port comes from the server, while the host is reused from the TCP
                    // connection.
                    int serverPort = int.Parse(data[4]);
                    string clientKey = data[5];
                    if (data.Length > 6)
                    {
                        MessageOfTheDay = data[6];
                    }
                    else
                    {
                        MessageOfTheDay = string.Empty;
                    }
                    if (data.Length > 7)
                    {
                        AdminLoginEnabled = bool.Parse(data[7]);
                    }
                    else
                    {
                        AdminLoginEnabled = false;
                    }
                    // A new UDP client replaces any earlier one without disposing it, so LOGINOK
                    // is expected once per connection.
                    udpClient = new UDPClient(RemoteHost(), serverPort, DefaultNetworkSettings.DefaultUDPClientSettings);
                    // Runs for each UDP datagram: counts it, stamps its arrival, parses it, runs
                    // the mod hook, dispatches it and runs postprocessing. Expired entity messages
                    // return early and skip postprocessing.
                    udpClient.MessageReceived += new ClientMessageReceived(delegate (byte[] buffer2, int index2, int count2)
                        {
                            // Record number packets recv
                            this.UdpMessagesReceived++;

                            // Stamped before parsing, so a malformed datagram still counts as
                            // received traffic.
                            LastUdpMessage = DateTime.UtcNow;

                            string[] data2 = NetPack.Unpack2(buffer2, index2, count2);
                            Command command2 = (Command)int.Parse(data2[0]);

                            if (Global.Network.ClientLog != null)
                            {
                                Global.Network.ClientLog.Log(string.Format(YargisStrings.YargisClient_ClientMessageReceived_Rec__0___1_, command2, string.Join(YargisStrings.YargisClient_ClientMessageReceived__, data2)));
                            }

                            // The false argument tells mods this came over UDP; returning true
                            // skips dispatch and postprocessing.
                            if (NetworkModSupport.PreprocessClientMessage(false, command2, data2))
                            {
                                return;
                            }

                            switch (command2)
                            {
                                // Field 1 is echoed back unchanged, so the server can compare it
                                // with its own clock, and this client's ServerTime is added as the
                                // second field.
                                case Command.PING:
                                    // Echo back pong with timestamp
                                    udpClient.SendData(NetPack.Pack2(Command.PONG, data2[1], Global.Network.ServerTime.Ticks));
                                    break;
                                // Field 1 is the timestamp this client sent in UdpPing, echoed
                                // back, and field 2 is the server's clock in DateTime ticks when
                                // it replied.
                                case Command.PONG:
                                    // localtimestamp at ping packet send, remote timestamp at pong packet send

                                    DateTime remoteTime = new DateTime(long.Parse(data2[2]));
                                    // Local UTC minus the server's send time; it includes the
                                    // one-way travel time and becomes the new offset at the end of
                                    // this case.
                                    TimeSpan delta = DateTime.UtcNow - remoteTime;

                                    // Must match the mode UdpPing used when the ping left, because
                                    // the echoed value is either a Stopwatch timestamp or DateTime
                                    // ticks. For example, a difference of 500000 at a
                                    // Stopwatch.Frequency of 10000000 is 0.05 s, a 50 ms round
                                    // trip.
                                    if (Global.Settings.NetPingStopwatch)
                                    {
                                        long sentTimestamp = long.Parse(data2[1]);
                                        long diffTimestamp = Stopwatch.GetTimestamp() - sentTimestamp;
                                        PingAverageTime = TimeSpan.FromSeconds((double)diffTimestamp / Stopwatch.Frequency);
                                    }
                                    else
                                    {
                                        // Both values come from ServerTime, and the offset is only
                                        // changed after this line, so the round trip is measured
                                        // on one clock basis.
                                        PingAverageTime = (Global.Network.ServerTime - new DateTime(long.Parse(data2[1])));
                                    }

                                    // Each PONG replaces the offset with a single measurement
                                    // rather than averaging it.
                                    Global.Network.SetTimeBetween(delta);
                                    break;
                                // Can arrive on either channel; both paths share
                                // ReceiveUDPConnected, which guards against starting the ping
                                // thread twice.
                                case Command.UDPCONNECTED:
                                    ReceiveUDPConnected();
                                    break;
                                // Field 1 is the send time in ticks. The message age is recorded
                                // even when the message is then dropped as expired.
                                case Command.ENTITYUPDATE:
                                    DateTime entityUpdateSend = new DateTime(long.Parse(data2[1]));
                                    DateTime entityUpdateNow = Global.Now;
                                    // Integer division by 10000 ticks per millisecond truncates,
                                    // so 25999 ticks count as 2 ms.
                                    RecordUdpTime((entityUpdateNow.Ticks - entityUpdateSend.Ticks) / TimeSpan.TicksPerMillisecond);
                                    // For example, with a 100 ms expiry, an update sent 150 ms ago
                                    // is counted as expired and discarded. The setting
                                    // NetExpirePacketsClient turns this check on or off.
                                    if (entityUpdateSend.AddMilliseconds(Global.Settings.NetExpirePacketsTimeMs) <= Global.Now &&
                                        Global.Settings.NetExpirePacketsClient)
                                    {
                                        UdpMessagesExpired++;
                                        return;
                                    }
                                    // When this process is also the server, the update is not
                                    // applied again through the client path.
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveEntityUpdate(data2);
                                    }
                                    break;
                                // Same ageing, expiry and host rules as ENTITYUPDATE, applied to
                                // teleports.
                                case Command.ENTITYTELEPORT:
                                    DateTime entityTpSend = new DateTime(long.Parse(data2[1]));
                                    DateTime entityTpNow = Global.Now;
                                    RecordUdpTime((entityTpNow.Ticks - entityTpSend.Ticks) / TimeSpan.TicksPerMillisecond);
                                    if (entityTpSend.AddMilliseconds(Global.Settings.NetExpirePacketsTimeMs) <= Global.Now &&
                                        Global.Settings.NetExpirePacketsClient)
                                    {
                                        UdpMessagesExpired++;
                                        return;
                                    }
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveEntityTeleport(data2);
                                    }
                                    break;
                                // The remaining game commands are forwarded with all their fields,
                                // but only when this process is not hosting.
                                case Command.COMPONENTCHANGE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveComponentChange(data2);
                                    }
                                    break;
                                case Command.ENTITYDEATH:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveEntityDeath(data2);
                                    }
                                    break;
                                case Command.WEAPONFIRE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveWeaponFire(data2);
                                    }
                                    break;
                                case Command.WEAPONFIRE2:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveWeaponFire2(data2);
                                    }
                                    break;
                                case Command.AWARDPLAYER:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveAwardPlayer(data2);
                                    }
                                    break;
                                case Command.SCOREBOARDUPDATE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveScoreboardUpdate(data2);
                                    }
                                    break;
                                case Command.PICKUP:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceivePickup(data2);
                                    }
                                    break;
                                case Command.PICKUPCREATE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceivePickupCreate(data2);
                                    }
                                    break;
                                case Command.SETTIMELIMIT:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveTimeLimit(data2);
                                    }
                                    break;
                                case Command.SETLOGICVALUE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveLogicValue(data2);
                                    }
                                    break;
                                case Command.SLOTACTIVATE:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveSlotActivate(data2);
                                    }
                                    break;
                                case Command.NEWENTITY:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveNewEntity(data2);
                                    }
                                    break;
                                case Command.DRAWTIMEDCENTERTEXT:
                                    if (!Global.Network.IsServer)
                                    {
                                        ReceiveNetworkGame.ReceiveDrawTimedCenterText(data2);
                                    }
                                    break;
                                // These commands do nothing on UDP; the TCP handler is where they
                                // take effect. They still reach postprocessing.
                                case Command.PLAYERSPAWN:
                                    break;
                                case Command.STARTROUND:
                                    break;
                                case Command.ENDROUND:
                                    break;
                                case Command.ENDSESSION:
                                    break;
                                case Command.SCORECHANGE:
                                    break;
                            }

                            // Reached by every UDP message that no mod consumed and that was not
                            // dropped as expired.
                            NetworkModSupport.PostprocessClientMessage(false, command2, data2);
                        }
                    );
                    udpClient.Username = this.username;
                    // The UDP login uses the key from LOGINOK as its password, not the user's
                    // password.
                    udpClient.Password = clientKey;
                    udpClient.StartClient();

                    // Launch an UDP ping thread
                    udpPingThreadStopped = false;
                    // Sends the UDP login up to NetUDPConnectTries times, NetUDPConnectTimeMs
                    // apart. For example, 10 tries at 500 ms give about five seconds. If
                    // UDPCONNECTED never stops it, the thread sets a disconnect message and closes
                    // TCP through the invoker.
                    udpPingThread = new Thread(delegate (object sender)
                        {
                            try
                            {
                                for (int i = 0; i < Global.Settings.NetUDPConnectTries && !udpPingThreadStopped; i++)
                                {
                                    udpClient.SendLoginMessage();
                                    Thread.Sleep(TimeSpan.FromMilliseconds(Global.Settings.NetUDPConnectTimeMs));
                                }

                                // The loop also ends when tries run out, so the flag is checked
                                // again to tell a completed login from a timeout.
                                if (!udpPingThreadStopped)
                                {
                                    Global.Game.Invoker.Invoke((Action)delegate()
                                    {
                                        Global.Network.DisconnectMessage = YargisStrings.YargisClient_StartClient_UdpConnect__0__host_may_not_be_reached__check_port_forward_and_internet_;

                                        // No response on UDP, disconnect
                                        tcpClient.Close();
                                    });
                                }
                            }
                            catch (ThreadInterruptedException)
                            {
                            }
                        }
                    );
                    udpPingThread.Name = YargisStrings.YargisClient_StartClient_YargisUdpPingThread;
                    // A background thread does not keep the process alive while it sleeps between
                    // login attempts.
                    udpPingThread.IsBackground = true;
                    udpPingThread.Start();
                    break;
                // The TCP copy of UDPCONNECTED goes through the same guarded path as the UDP copy.
                case Command.UDPCONNECTED:
                    ReceiveUDPConnected();
                    break;
                // Field 1 is an optional reason that is stored for display; the TCP connection is
                // then closed.
                case Command.DISCONNECT:
                    // 1 reason if given
                    if (data.Length > 1)
                    {
                        Global.Network.DisconnectMessage = data[1];
                    }

                    tcpClient.Close();
                    break;
                // Chat receives the full field array, command included.
                case Command.CHAT:
                    ReceiveNetworkGame.ReceiveChatMessage(data);
                    break;
                // Fields: 1 kicked player name, 2 reason id, 3 name of the source. The chat notice
                // is posted at once, while removing the player and refreshing the setup screen are
                // handed to the invoker.
                case Command.KICK:
                    {
                        // 1 playername being kicked
                        string playerName = data[1];
                        // 2 reason
                        string reasonid = data[2];
                        // 3 source name of kick
                        string sourceName = data[3];

                        Action kickAction = new Action(delegate ()
                            {
                                // Remote and local kick (only used for system eg exit level, kick by server does a chat message)
                                if (!Global.Network.IsServer && Global.Session != null)
                                {
                                    Global.Session.Players.KickPlayer(Global.Session.Players.GetPlayerByName(playerName), reasonid, sourceName, null, false);
                                }

                                GameSetupScreen screen = Global.GUI.Screen as GameSetupScreen;
                                if (screen != null)
                                {
                                    screen.RefreshPlayers();
                                }
                            }
                        );

                        ReceiveNetworkGame.ReceiveChatMessage(playerName + YargisStrings.YargisClient_ClientMessageReceived_was_kicked_ + sourceName + YargisStrings.YargisClient_ClientMessageReceived_Kick_End);
                        // Invoke
                        Global.Game.Invoker.Invoke(kickAction);
                        break;
                    }
                // Ignored when hosting. Each field is optional and parsed with the invariant
                // culture, so "20.5" parses regardless of locale.
                case Command.SETSYNCRATE:
                    if (Global.Network.IsServer)
                    {
                        break;
                    }
                    if (data.Length > 1)
                    {
                        // Field 1 is updates per second, turned into a delay: 20 gives 50 ms. A
                        // value of 0 gives positive infinity rather than an exception.
                        Global.Network.ShipSyncDelayMs = 1000f / float.Parse(data[1], NumberFormatInfo.InvariantInfo);
                    }
                    if (data.Length > 2)
                    {
                        // Field 2 becomes the new ping interval in milliseconds, used from the
                        // ping thread's next sleep.
                        pingTimer = double.Parse(data[2], NumberFormatInfo.InvariantInfo);
                    }
                    if (data.Length > 3)
                    {
                        Global.Network.SmoothCoeff = float.Parse(data[3], NumberFormatInfo.InvariantInfo);
                    }
                    if (data.Length > 4)
                    {
                        Global.Network.SmoothClientObjsCoeff = float.Parse(data[4], NumberFormatInfo.InvariantInfo);
                    }
                    break;
                // The player is decoded inside the invoked action from field 1 onward, so the
                // captured field array is read when the action runs.
                case Command.PLAYERJOIN:
                    {
                        Action playerJoinAction = new Action(delegate ()
                        {
                            if (!Global.Network.IsServer && Global.Session != null)
                            {
                                Player player = ReceiveNetworkGame.DecodeCompressed<Player>(data, 1);
                                player.OnDeserialize();
                                Global.Session.Players.Add(player);

                                GameSetupScreen setup = Global.GUI.Screen as GameSetupScreen;
                                if (setup != null)
                                {
                                    setup.RefreshPlayers();
                                }
                            }
                        });

                        Global.Game.Invoker.Invoke(playerJoinAction);
                    }
                    break;
                // NetName keeps the name the player had before the first rename; later renames
                // leave it unchanged. Both socket usernames follow the new name, so the UDP client
                // must already exist.
                case Command.PLAYERRENAME:
                    {
                        if (Global.ActivePlayer.NetName == null)
                        {
                            Global.ActivePlayer.NetName = Global.ActivePlayer.Name;
                        }

                        Global.ActivePlayer.Name = data[1];
                        tcpClient.Username = data[1];
                        udpClient.Username = data[1];
                        if (data.Length > 2)
                        {
                            // The optional second field replaces the player ID; Guid.Parse throws
                            // on a malformed value.
                            Global.ActivePlayer.PlayerID = Guid.Parse(data[2]);
                        }
                        break;
                    }
                case Command.STARTSESSIONSEND:
                    // From here on, TCP messages are recorded. The helper's callback is this
                    // method, so a replay feeds each recorded message through this same handler.
                    recvHelper = new SessionReceiveHelper(new ClientMessageReceived(tcp_MessageReceived));
                    break;
                // Field 1 onward holds the compressed session and field 3 the reason. The server's
                // copy of the local player is replaced by Global.ActivePlayer, and its team, type,
                // scores and rewards are copied over.
                case Command.SESSIONSEND:
                    {
                        // Start session (compressed)
                        GameSession local = ReceiveNetworkGame.DecodeCompressed<GameSessionCapturePoint>(data, 1);
                        local.OnDeserialize();

                        // Replace active player
                        Player oldActive = local.Players.GetPlayerByID(Global.ActivePlayer.PlayerID);
                        if (oldActive != null)
                        {
                            local.Players.Remove(oldActive);
                        }

                        // Mark all network
                        for (int i = 0; i < local.Players.Count; i++)
                        {
                            // Every remaining player is marked as network-owned. The active player
                            // is added only after this loop, so it stays local.
                            local.Players[i].Location = NetLocation.Network;
                        }

                        // Add local
                        local.Players.Add(Global.ActivePlayer);
                        Global.ActivePlayer.Location = NetLocation.Local;
                        // A ship reference from an earlier session is not carried into the new
                        // one.
                        Global.ActivePlayer.CurrentShipInSession = null;

                        // Copy scores
                        if (oldActive != null)
                        {
                            Global.ActivePlayer.Team = oldActive.Team;
                            Global.ActivePlayer.PlayerType = oldActive.PlayerType;
                            Global.ActivePlayer.currentRoundScores = oldActive.currentRoundScores;
                            Global.ActivePlayer.currentGameScores = oldActive.currentGameScores;
                            Global.ActivePlayer.TempRewards = oldActive.TempRewards;
                        }

                        // The reason decides how the decoded session is entered. Every branch
                        // switches to it, and an unknown reason also throws.
                        switch (data[3])
                        {
                            case "GotoMultiplayer":
                                // Go to multiplayer
                                Action gotoAction = new Action(delegate ()
                                {
                                    GameSession.Switch(local);
                                }
                                );
                                // The switch is queued, while ReceiveGoToMultiplayer runs at once
                                // on this thread with the full field array.
                                Global.Game.Invoker.Invoke(gotoAction);

                                ReceiveNetworkGame.ReceiveGoToMultiplayer(data);
                                break;
                            case "PreLeaveSessionDisconnect":
                                // Enter combat with the received objects
                                Action preLeaveAction = new Action(delegate ()
                                {
                                    GameSession.Switch(local);
                                    Global.Game.GUI.Screen = new CombatScreen();
                                    // Each object is prepared, marked as network-owned and
                                    // relinked to the new session's players. This happens in the
                                    // same action, after the switch.
                                    for (int i = 0; i < local.Objects.Count; i++)
                                    {
                                        local.Objects[i].PrepareInstanceAfterDeserialize();
                                        local.Objects[i].NetLocation = NetLocation.Network;
                                        local.Objects[i].RelinkOwner(local.Players);
                                    }
                                });
                                Global.Game.Invoker.Invoke(preLeaveAction);
                                break;
                            case "PreLeaveSessionKick":
                                // Be ready to leave
                                Action preLeaveKAction = new Action(delegate ()
                                {
                                    GameSession.Switch(local);
                                });
                                Global.Game.Invoker.Invoke(preLeaveKAction);
                                // Unlike the other branches, the results screen is set on this
                                // thread after Invoker.Wait.
                                Global.Game.Invoker.Wait();
                                // Show the kick message
                                Global.Game.GUI.Screen = new ResultsScreen();
                                break;
                            default:
                                // Unknown reason
                                Action preLeaveUAction = new Action(delegate () {
                                    GameSession.Switch(local);
                                    });
                                Global.Game.Invoker.Invoke(preLeaveUAction);
                                // The exception leaves this method, so the replay check and
                                // postprocessing do not run for this message.
                                throw new ArgumentException(YargisStrings.YargisClient_ClientMessageReceived_Unknown_session_change_reason_ + data[3], YargisStrings.YargisClient_ClientMessageReceived_data);
                        }
                        break;
                    }
                // These commands are only forwarded to game handlers when this process is not
                // hosting.
                case Command.GOTOMULTIPLAYER:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveGoToMultiplayer(data);
                    }
                    break;
                case Command.PLAYEROPTIONS:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceivePlayerOptions(data);
                    }
                    break;
                case Command.LEVELSELECT:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveLevelSelect(data);
                    }
                    break;
                case Command.LEVELOPTIONS:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveLevelOptions(data);
                    }
                    break;
                case Command.LEVELSEND:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveLevelSend(data);
                    }
                    break;
                case Command.ENTITYUPDATE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveEntityUpdate(data);
                    }
                    break;
                case Command.ENTITYTELEPORT:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveEntityTeleport(data);
                    }
                    break;
                case Command.PLAYERSPAWN:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceivePlayerSpawn(data);
                    }
                    break;
                case Command.WEAPONFIRE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveWeaponFire(data);
                    }
                    break;
                case Command.WEAPONFIRE2:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveWeaponFire2(data);
                    }
                    break;
                case Command.AWARDPLAYER:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveAwardPlayer(data);
                    }
                    break;
                case Command.SCOREBOARDUPDATE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveScoreboardUpdate(data);
                    }
                    break;
                case Command.COMPONENTCHANGE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveComponentChange(data);
                    }
                    break;
                case Command.ENTITYDEATH:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveEntityDeath(data);
                    }
                    break;
                case Command.STARTSESSION:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveGameStarting(data);
                    }
                    break;
                // Fields: 1 round number, 2 level seed, optional 3 start time in ticks. Without
                // field 3, the start is the ServerTime at arrival, captured before the action is
                // queued.
                case Command.STARTROUND:
                    if (!Global.Network.IsServer)
                    {
                        DateTime roundStart = Global.Network.ServerTime;
                        if (data.Length > 3)
                        {
                            roundStart = new DateTime(long.Parse(data[3]));
                        }

                        // Scoreboard start
                        Action actionStartRound = new Action(delegate () {
                            GameSessionCapturePoint cp = Global.Session as GameSessionCapturePoint;
                            if (cp != null)
                            {
                                Global.Session.Round = Int32.Parse(data[1], NumberFormatInfo.InvariantInfo);
                                LevelGenerator.LevelGeneratorRandomSeed = Int32.Parse(data[2]);
                                cp.StartScoreboard(roundStart);
                            }
                        });
                        Global.Game.Invoker.Invoke(actionStartRound);
                    }
                    break;
                // Applied even when hosting, unlike STARTROUND; field 1 is read as a long for the
                // scoreboard end.
                case Command.ENDROUND:
                    Action actionEndRound = new Action(delegate () {
                        GameSessionCapturePoint cp = Global.Session as GameSessionCapturePoint;
                        if (cp != null)
                        {
                            cp.EndScoreboard(long.Parse(data[1]));
                        }
                    });
                    Global.Game.Invoker.Invoke(actionEndRound);
                    break;
                // The results screen's handler is attached before FinishGame, so it is in place
                // when the session ends.
                case Command.ENDSESSION:
                    if (!Global.Network.IsServer)
                    {
                        Action actionEndSession = new Action(delegate () {
                            GameSessionCapturePoint cp = Global.Session as GameSessionCapturePoint;
                            if (cp != null)
                            {
                                Global.Session.OnSessionEnd += new OnSessionEnd(ResultsScreen.OnSessionEnd);
                                cp.FinishGame();
                            }
                        });
                        Global.Game.Invoker.Invoke(actionEndSession);
                    }
                    break;
                case Command.SCORECHANGE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveScoreChange(data);
                    }
                    break;
                case Command.PICKUP:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceivePickup(data);
                    }
                    break;
                case Command.PICKUPCREATE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceivePickupCreate(data);
                    }
                    break;
                case Command.SETTIMELIMIT:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveTimeLimit(data);
                    }
                    break;
                case Command.SETLOGICVALUE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveLogicValue(data);
                    }
                    break;
                case Command.SLOTACTIVATE:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveSlotActivate(data);
                    }
                    break;
                case Command.NEWENTITY:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveNewEntity(data);
                    }
                    break;
                case Command.DRAWTIMEDCENTERTEXT:
                    if (!Global.Network.IsServer)
                    {
                        ReceiveNetworkGame.ReceiveDrawTimedCenterText(data);
                    }
                    break;
                case Command.ADMINDENIED:
                    // A denial settles the tri-state at false and leaves AdminRemoteConsole
                    // untouched.
                    IsAdmin = false;
                    break;
                case Command.ADMINOK:
                    IsAdmin = true;
                    AdminRemoteConsole = Boolean.Parse(data[1]);
                    break;
                default:
                    break;
            }

            // Replay-safety
            if (recvHelper != null && recvHelper.ShouldReplay)
            {
                if (Global.Network.ClientLog != null)
                {
                    Global.Network.ClientLog.Log(string.Format(YargisStrings.YargisClient_ClientMessageReceived_Replaying___));
                }

                // The helper is detached before Replay. Replayed messages then pass through this
                // method with no helper, so they are not recorded again and cannot start a second
                // replay.
                SessionReceiveHelper helpRef = recvHelper;
                recvHelper = null;

                helpRef.Replay();

                if (Global.Network.ClientLog != null)
                {
                    Global.Network.ClientLog.Log(string.Format(YargisStrings.YargisClient_ClientMessageReceived_Replay_completed_));
                }
            }

            // The true argument marks the TCP channel; postprocessing is skipped when a mod
            // consumed the message or a handler threw.
            NetworkModSupport.PostprocessClientMessage(true, command, data);
        }

        /// <summary>
        /// Running average, in milliseconds, of the age of ENTITYUPDATE and ENTITYTELEPORT messages
        /// on arrival, measured against Global.Now.
        /// </summary>
        internal float RemoteTimeNowAverageMs()
        {
            return pingpongAvg.CurrentValue;
        }
        /// <summary>
        /// Called for every entity update or teleport before the expiry check, so dropped messages
        /// are included in the average.
        /// </summary>
        internal void RecordUdpTime(float ms)
        {
            pingpongAvg.Add(ms);
        }

        /// <summary>
        /// Queued to the invoker. It returns early when TCP has disconnected, and it only acts
        /// while the login thread exists, so a second UDPCONNECTED does nothing. It stops the login
        /// thread, starts the ping thread and sends the local player.
        /// </summary>
        private void ReceiveUDPConnected()
        {
            Global.Game.Invoker.Invoke(new Action(delegate () {
                if (!tcpClient.Connected)
                {
                    return;
                }

                if (udpPingThread != null)
                {
                    // End UDP login thread
                    udpPingThreadStopped = true;
                    udpPingThread.Interrupt();
                    udpPingThread.Join();
                    udpPingThread = null;

                    // Cleared before the new thread starts, so a stop left over from a previous
                    // ping thread does not end this one.
                    killPingThread = false;
                    // Sends NetPingInitCount pings NetPingInitTimeMs apart, then one every
                    // pingTimer milliseconds until stopped. For example, 5 pings at 100 ms settle
                    // the estimate quickly before a steady 1000 ms rhythm.
                    pingThread = new Thread(delegate (object sender)
                        {
                            try
                            {
                                // First pings pack
                                for (int i = 0; i < Global.Settings.NetPingInitCount; i++)
                                {
                                    UdpPing();
                                    Thread.Sleep(TimeSpan.FromMilliseconds(Global.Settings.NetPingInitTimeMs));
                                }

                                while (!killPingThread)
                                {
                                    UdpPing();
                                    Thread.Sleep(TimeSpan.FromMilliseconds(pingTimer));
                                }
                            }
                            catch (NullReferenceException)
                            {
                                // A null reference while udpClient is null is treated as shutdown
                                // and ends the thread quietly; any other null reference is
                                // rethrown.
                                if (udpClient != null)
                                {
                                    throw;
                                }
                            }
                            catch (ThreadInterruptedException)
                            {
                            }
                        }
                    );
                    pingThread.Name = YargisStrings.YargisClient_ReceiveUDPConnected_YargisPingThread;
                    pingThread.IsBackground = true;
                    pingThread.Start();

                    // Send player now to server
                    Global.ActivePlayer.OnSerialize();
                    if (Global.Network.IsServer)
                    {
                        Global.Session.Players.Remove(Global.ActivePlayer);
                    }
                    int compression;
                    string playerString;
                    TransmitNetworkGame.EncodeCompressed(Global.ActivePlayer, out compression, out playerString);
                    SendToServer(Command.PLAYERSEND, compression, playerString);
                }
            }
            ));
        }

        /// <summary>
        /// The getter turns the stored milliseconds into a TimeSpan. The setter saves the old value
        /// for the deviation and then overwrites it, so each PONG replaces the estimate.
        /// </summary>
        public TimeSpan PingAverageTime
        {
            get { return TimeSpan.FromMilliseconds(PingAverage.CurrentValue); }
            protected set
            {
                lastPingAverageTime = PingAverage.CurrentValue;
                PingAverage.CurrentValue = (float)value.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Absolute change caused by the last PONG; for example, 30 ms followed by 42 ms gives 12.
        /// </summary>
        public float PingCurrentDeviation
        {
            get { return Math.Abs(PingAverage.CurrentValue - lastPingAverageTime); }
        }

        /// <summary>
        /// Sends a ping with this client's timestamp and the time since the last user input; the
        /// server echoes the timestamp back in PONG. It needs the UDP client, so it is only used
        /// after UDPCONNECTED.
        /// </summary>
        internal void UdpPing()
        {
            DateTime localNow = DateTime.UtcNow;
            TimeSpan idleTime = localNow - XEL.Xel.Input.LastInputUtc;
            // Idle time is sent in ticks; for example, the last input 2 s ago gives 20000000.
            long idleTicks = idleTime.Ticks;

            // The stamp type chosen here must match the one the PONG handler decodes.
            if (Global.Settings.NetPingStopwatch)
            {
                udpClient.SendData(NetPack.Pack2(Command.PING, Stopwatch.GetTimestamp(), idleTicks));
            }
            else
            {
                udpClient.SendData(NetPack.Pack2(Command.PING, Global.Network.ServerTime.Ticks, idleTicks));
            }
        }

        /// <summary>
        /// Packs the arguments as message fields, records the packed size and sends it over TCP;
        /// the TCP client must exist.
        /// </summary>
        public void SendToServer(params object[] data)
        {
            byte[] packed = NetPack.Pack2(data);
            lastSentByteCount = packed.Length;
            tcpClient.SendData(packed);
        }
    }
}
