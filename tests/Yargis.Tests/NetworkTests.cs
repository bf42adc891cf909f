using System;
using System.Threading;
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
                // The client queued its "UDP connected" step (then sending its player) for the game's
                // main thread: it is dropped here, as the server's join handler would need the whole
                // loaded game (catalogue, GUI) on its own thread.
                TestGame.DropQueuedWork();
                Global.Network = oldNetwork;
                Global.Session = oldSession;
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

                Assert.True(SpinWait.SpinUntil(() => client.ServerName != null, 5000), "no LOGINOK");
                Assert.Equal("TestServer", client.ServerName);
                Assert.Equal(NetworkManager.SoftwareVersion, client.RemoteVersion);
                Assert.False(client.AdminLoginEnabled);
                Assert.Empty(server.NonLoggedInClients);

                // The UDP login carries the key the server gave; the server accepts it and answers UDPCONNECTED.
                Assert.True(SpinWait.SpinUntil(() => client.UdpMessagesReceived > 0, 5000), "no UDPCONNECTED");
                Assert.Equal(1, server.UDPServ.GetActiveClientCount());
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

                    Assert.True(SpinWait.SpinUntil(() => Global.Network.DisconnectMessage != null, 5000), "no DISCONNECT for '" + attempt.Password + "'");
                    Assert.Equal(attempt.Reason, Global.Network.DisconnectMessage);
                    Assert.True(SpinWait.SpinUntil(() => !client.tcpClient.Connected, 5000));
                    Assert.Null(client.ServerName);
                    client.Dispose();
                    Global.Network.Client = null;
                }
            });
        }
    }
}
