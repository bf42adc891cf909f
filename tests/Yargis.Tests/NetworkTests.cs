using System;
using Yargis.Network;
using Xunit;

namespace Yargis.Tests
{
    // Issue 6 (network): the game's server and client (YargisServer, YargisClient on PlazSharp)
    // log in over loopback: TCP login, LOGINOK, then the UDP login the server confirms.
    public class NetworkTests
    {
        static void WithServer(string password, Action<YargisServer> body)
        {
            YargisGame game = TestGame.Get();
            NetworkManager oldNetwork = Global.Network;
            GameSession oldSession = Global.Session;
            Player oldPlayer = Global.ActivePlayer;
            Global.ActivePlayer = new Player("Pilot");
            XEL.GUI.GUIManager oldGui = game.GUI;
            game.GUI = new XEL.GUI.GUIManager();
            int? oldDiscovery = Global.Settings.NetDiscoveryPort;
            Global.Settings.NetDiscoveryPort = null; // no SSDP announcer in tests
            Global.Network = new NetworkManager();
            Global.Session = new VSession();
            YargisServer server = new YargisServer(0, 0, "TestServer", password);
            try
            {
                Global.Network.Server = server;
                server.StartServer();
                body(server);
            }
            finally
            {
                if (Global.Network.Client != null) Global.Network.Client.Dispose();
                server.Dispose();
                // Drop the main-thread work the connection still queued (e.g. sending the session,
                // which needs the item catalogue this unloaded game lacks).
                while (game.Invoker.Count > 0)
                {
                    try { game.Invoker.Update(); } catch (Exception) { }
                }
                Global.Network = oldNetwork;
                Global.Session = oldSession;
                Global.ActivePlayer = oldPlayer;
                game.GUI = oldGui;
                Global.Settings.NetDiscoveryPort = oldDiscovery;
            }
        }

        [Fact]
        public void ClientLogsInWithPasswordAndGetsUdpConfirmed()
        {
            WithServer("pw", server =>
            {
                var client = new YargisClient();
                Global.Network.Client = client;
                client.StartClient("127.0.0.1", server.TCPServ.Port, "Pilot", "pw");

                Assert.True(TestGame.PumpUntil(() => client.ServerName != null), "no LOGINOK");
                Assert.Equal("TestServer", client.ServerName);
                Assert.Equal(NetworkManager.SoftwareVersion, client.RemoteVersion);
                Assert.False(client.AdminLoginEnabled);
                Assert.Empty(server.NonLoggedInClients);

                // The UDP login carries the key the server gave; the server accepts it and answers UDPCONNECTED.
                Assert.True(TestGame.PumpUntil(() => client.UdpMessagesReceived > 0), "no UDPCONNECTED");
                Assert.Equal(1, server.UDPServ.GetActiveClientCount());

                // Then the client sends its player (PLAYERSEND) and the server adds it to the session.
                Assert.True(TestGame.PumpUntil(() => Global.Session.Players.GetPlayerByName("Pilot") != null), "player not received");
                Player received = Global.Session.Players.GetPlayerByName("Pilot");
                Assert.Equal(NetLocation.Network, received.Location);
                Assert.Equal(Global.ActivePlayer.PlayerID, received.PlayerID);
            });
        }

        [Fact]
        public void ServerRefusesMissingOrWrongPassword()
        {
            WithServer("pw", server =>
            {
                foreach (var attempt in new[] { new { Password = "", Reason = ByteReplace.vc(1083422200) }, new { Password = "bad", Reason = ByteReplace.vc(1083405909) } })
                {
                    Global.Network.DisconnectMessage = null;
                    var client = new YargisClient();
                    Global.Network.Client = client;
                    client.StartClient("127.0.0.1", server.TCPServ.Port, "Pilot", attempt.Password);

                    Assert.True(TestGame.PumpUntil(() => Global.Network.DisconnectMessage != null), "no DISCONNECT for '" + attempt.Password + "'");
                    Assert.Equal(attempt.Reason, Global.Network.DisconnectMessage);
                    Assert.True(TestGame.PumpUntil(() => !client.tcpClient.Connected));
                    Assert.Null(client.ServerName);
                    client.Dispose();
                    Global.Network.Client = null;
                }
            });
        }
    }
}
