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
    // Server admin and the server list: the server window a joined player opens from its lobby
    // (admin login, remote Lua, broadcast, level change), and the metaserver's server list and bans.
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

        // Fills the box before the button of that text on an admin tab and clicks the button.
        static void Send(Control tab, string button, string text)
        {
            Control send = MultiplayerTests.FindByText(tab, button);
            ((TextBox)tab.Children.TakeWhile(c => c != send).Last()).Text = text;
            Click(send);
        }

        static Window ServerWindowShown()
        {
            return (Window)ControlSelector.Parse("#" + ByteReplace.vc(1083405955)).Get(Global.GUI.Screen);
        }

        // The joined player opens the server window from its lobby and, on its admin tab, the login.
        static bool GuestOpensTheAdminLogin()
        {
            Click(Global.GUI.Screen.Children.OfType<Button>().First(b => b.Text == Global.Network.Client.ServerName));
            Click(ControlSelector.Parse("#" + ByteReplace.vc(1083405685)).Get(ServerWindowShown()));
            return true;
        }

        // Enters the admin password on the login tab and logs in; returns what the box keeps.
        static string GuestLogsIn(string password)
        {
            Control login = ShownTab(ServerWindowShown());
            TextBox box = login.Children.OfType<TextBox>().Single(t => t.IsPassword);
            box.Text = password;
            Click(MultiplayerTests.FindByText(login, ByteReplace.vc(1083405719)));
            return box.Text;
        }

        // The admin tab (shown from the next update): remote Lua, a broadcast, then the level change.
        static bool GuestRunsLuaBroadcastsAndChangesTheLevel()
        {
            ServerWindowShown().Update(0f);
            Send(ShownTab(ServerWindowShown()), ByteReplace.vc(1083405749), "WriteLine('pong')");
            Send(ShownTab(ServerWindowShown()), ByteReplace.vc(1083405444), "Round two!");
            Send(ShownTab(ServerWindowShown()), ByteReplace.vc(1083405151), "Arena");
            return true;
        }

        static bool ArenaLoaded()
        {
            return Global.Session.Level != null && Global.Session.LoadedLevel.DisplayName == "Arena" && Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED);
        }

        static string CentreText()
        {
            return (string)typeof(CenterText).GetField("centText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Global.Game.CenterText);
        }

        [Fact]
        public void RemoteAdminLogsInRunsLuaBroadcastsToTheClientAndItsLevelChangeIsPickedInTheHostsLobbyAndFollowed()
        {
            var lastLevel = typeof(GameSetupScreen).GetField("g_levelName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object keptLevel = lastLevel.GetValue(null);
            lastLevel.SetValue(null, null); // the host's lobby picks no level by itself
            AppDomain domain;
            var guest = MultiplayerTests.RemotePlayer.Create(out domain);
            try
            {
                MultiplayerTests.WithNetwork("Host", () =>
                {
                    // A server that offers admin login and the remote console (its host sets both);
                    // a player joins it and logs in from the server window: a wrong password is
                    // denied, the right one accepted.
                    MultiplayerTests.ClickStartServer();
                    Assert.True(MultiplayerTests.Play(() => Global.GUI.Screen is GameSetupScreen), "the host did not enter the lobby");
                    Global.Network.Server.AdminPassword = "secret";
                    Global.Network.Server.AdminRemoteConsole = true;
                    guest.Join(Global.Network.Server.TCPServ.Port, "Guest");
                    Assert.True(MultiplayerTests.Until(guest, () => Global.GUI.Screen is GameSetupScreen), "the guest did not enter the lobby");
                    guest.Ask(GuestOpensTheAdminLogin);
                    guest.Ask(() => GuestLogsIn("wrong"));
                    Assert.True(MultiplayerTests.Until(guest, () => Global.Network.Client.IsAdmin == false), "a wrong admin password was not denied");
                    Assert.Equal(string.Empty, guest.Ask(() => GuestLogsIn("secret")));
                    Assert.True(MultiplayerTests.Until(guest, () => Global.Network.IsAdmin), "the guest's admin login was not accepted");

                    // The admin's remote Lua runs on the server, its output comes back as chat; its
                    // broadcast shows as centre text on the client; its level change is picked in
                    // the host's lobby (no level picked yet), and the client follows.
                    guest.Ask(GuestRunsLuaBroadcastsAndChangesTheLevel);
                    Assert.True(MultiplayerTests.Until(guest, () => MultiplayerTests.GotChat("pong")), "no answer to the remote Lua");
                    Assert.True(MultiplayerTests.Until(guest, () => CentreText() == string.Format(ByteReplace.vc(1083421468), "Guest", "Round two!")), "the broadcast did not reach the client");
                    Assert.True(MultiplayerTests.Play(ArenaLoaded), "the host's lobby did not switch to the level");
                    Assert.True(MultiplayerTests.Until(guest, ArenaLoaded), "the client did not follow the level change");
                }, loaded: true);
            }
            finally
            {
                guest.Leave();
                AppDomain.Unload(domain);
                lastLevel.SetValue(null, keptLevel);
            }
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
