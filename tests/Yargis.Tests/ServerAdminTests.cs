using System;
using System.Linq;
using System.Net;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI;
using Yargis.GUI.Screens;
using Yargis.Network;
using Xunit;

namespace Yargis.Tests
{
    // Issue 13 (multiplayer), jobs D3, D7 and D8's metaserver bans: the server window a connected
    // client opens from its lobby, the metaserver's server list and bans, and LAN discovery.
    public class ServerAdminTests
    {
        static void Click(Control c)
        {
            c.Events.Invoke(c.Events.LeftClickEvent, c);
        }

        // The tab showing last (ServerWindow's tabs all carry one name).
        static Control ShownTab(Window window)
        {
            return window.GetAllControls().Last(c => c.Name == ByteReplace.vc(1083405615));
        }

        [Fact]
        public void AdminLogsInThroughTheServerWindowAndItsRemoteLuaIsAnsweredByTheServer()
        {
            MultiplayerTests.WithNetwork("Pilot", () =>
            {
                // A server that offers admin login and the remote console (its host sets both),
                // joined as the Connections screen joins one.
                GameSession.Switch(new VSession());
                var server = new YargisServer(Global.Settings.NetTCPPort, 0, "Arena host", string.Empty) { AdminPassword = "secret", AdminRemoteConsole = true };
                Global.Network.Server = server;
                server.StartServer();
                Global.Network.Client = new YargisClient();
                Global.Network.Client.StartClient("127.0.0.1", server.TCPServ.Port, "Pilot", string.Empty);
                Assert.True(MultiplayerTests.Pump(() => Global.GUI.Screen is GameSetupScreen), "the client did not enter the lobby");

                // The lobby's button with the server's name opens the server window.
                Click(MultiplayerTests.FindByText(Global.GUI.Screen, "Arena host"));
                var window = (Window)ControlSelector.Parse("#" + ByteReplace.vc(1083405955)).Get(Global.GUI.Screen);
                Assert.Equal("Arena host", window.Title);

                // Admin tab -> the login tab: a wrong password is denied, the right one accepted,
                // and the next update shows the admin tab.
                Click(ControlSelector.Parse("#" + ByteReplace.vc(1083405685)).Get(window));
                Control login = ShownTab(window);
                TextBox password = login.Children.OfType<TextBox>().Single(t => t.IsPassword);
                Control loginButton = MultiplayerTests.FindByText(login, ByteReplace.vc(1083405719));
                password.Text = "wrong";
                Click(loginButton);
                Assert.True(MultiplayerTests.Pump(() => Global.Network.Client.IsAdmin == false), "a wrong admin password was not denied");
                password.Text = "secret";
                Click(loginButton);
                Assert.Equal(string.Empty, password.Text);
                Assert.True(MultiplayerTests.Pump(() => Global.Network.Client.IsAdmin == true), "the admin login was not accepted");
                window.Update(0f);
                Control admin = ShownTab(window);
                Assert.NotSame(login, admin);

                // Remote Lua from the admin tab runs on the server; its output comes back as chat.
                TextBox lua = admin.Children.OfType<TextBox>().First();
                lua.Text = "WriteLine('pong')";
                Click(MultiplayerTests.FindByText(admin, ByteReplace.vc(1083405749)));
                ReceivedChatMessage msg = default(ReceivedChatMessage);
                Assert.True(MultiplayerTests.Pump(() => Global.Session.Messages.TryDequeue(out msg) && msg.Message == "pong"), "no answer to the remote Lua");
            }, loaded: true);
        }
        [Fact]
        public void ServerRegisteredWithTheMetaserverIsListedOnTheConnectionsScreenAndItsBansAreShared()
        {
            GameSettings s = Global.Settings;
            string oldMetaserver = s.NetMetaserver, oldBase = NetworkManager.METASERVER_BASE;
            using (var metaserver = new Metaserver.MetaserverListener(MultiplayerTests.FreeTcpPort()))
            {
                metaserver.Start();
                s.NetMetaserver = metaserver.Address; // the setting, taken by the next NetworkManager
                try
                {
                    MultiplayerTests.WithNetwork("Pilot", () =>
                    {
                        // Two game servers register with the metaserver, as their hosts do; one is full.
                        string token, fullToken;
                        using (var web = new WebClient())
                        {
                            web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                            token = web.UploadString(metaserver.Address + "/register", "name=Far+arena&port=1300&level=Arena&players=1&maxplayers=8");
                            web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                            fullToken = web.UploadString(metaserver.Address + "/register", "name=Packed&port=1301&level=Arena&players=8&maxplayers=8&passworded=1");
                        }

                        // The Connections screen's first refresh asks the metaserver; its list shows the
                        // server with its address and, full servers left out, not the full one.
                        var screen = new ConnectionsScreen();
                        Global.GUI.Screen = screen;
                        ((XEL.GUI.Controls.CheckBox)typeof(ConnectionsScreen).GetField("chkIncludeFull", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen)).IsChecked = false;
                        Assert.True(MultiplayerTests.Pump(() => { screen.Update(0f); return MultiplayerTests.FindByText(screen, "Far arena") != null; }), "the registered server is not listed");
                        Assert.Equal("127.0.0.1:1300", MultiplayerTests.FindByText(screen, "Far arena").Parent.Style.GetAs<string>("serverIP"));
                        Assert.Null(MultiplayerTests.FindByText(screen, "Packed"));

                        // A ban one server's MetaserverBanProvider sends up is seen by another's.
                        new MetaserverBanProvider { MetaserverAuthToken = token }.BanIP("Griefer", "127.0.0.5", "griefing", TimeSpan.FromHours(1));
                        var other = new MetaserverBanProvider { MetaserverAuthToken = fullToken };
                        Assert.True(System.Threading.SpinWait.SpinUntil(() => other.IsIPBanned("127.0.0.5") == "griefing", 5000), "the ban was not shared");
                        Assert.Null(other.IsIPBanned("127.0.0.6"));
                    });
                }
                finally
                {
                    s.NetMetaserver = oldMetaserver;
                    NetworkManager.METASERVER_BASE = oldBase;
                }
            }
        }
    }
}
