using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using XEL.GUI;
using Yargis.GUI;
using Yargis.GUI.Screens;
using Yargis.Network;
using Xunit;

namespace Yargis.Tests
{
    // Multiplayer over loopback: hosting from the Connections screen through the game's NetworkManager,
    // joining by that screen and the serverurl switch, level download by name and SHA, play in sync
    // with chat and a pickup, a refused password, a kick and a ban.
    public class MultiplayerTests
    {
        internal static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs body as the player "name" with a fresh NetworkManager, the game's ports set to ones
        // the OS has free; puts back Global's network, session, player, GUI and port settings.
        // With loaded set, what YargisGame.LoadContent loads first (Lua, models, sprites, the item
        // catalogue) and a default player with a ship, as the lobby lists players with their ships.
        internal static void WithNetwork(string name, Action body, bool loaded = false)
        {
            YargisGame game = TestGame.Get();
            NetworkManager oldNetwork = Global.Network;
            GameSession oldSession = Global.Session;
            Player oldPlayer = Global.ActivePlayer;
            PlayerList oldStore = game.PlayersStore;
            LevelCache oldLevels = game.MultiplayerLevelList;
            EntityList oldTypes = game.ObjectTypesStore;
            NLua.Lua oldLua = Global.Lua;
            var oldMods = game.Mods;
            GUIManager oldGui = game.GUI, oldXelGui = XEL.Xel.GUI;
            GameSettings s = Global.Settings;
            int oldTcp = s.NetTCPPort, oldUdp = s.NetUDPPort;
            int? oldDiscovery = s.NetDiscoveryPort;
            bool oldFirewall = s.NetCheckFirewall;
            try
            {
                game.GUI = XEL.Xel.GUI = new GUIManager(); // as LoadContent joins them
                game.PlayersStore = new PlayerList();
                game.MultiplayerLevelList = new LevelCache(); // the lobby's level list
                s.NetTCPPort = FreeTcpPort();
                s.NetUDPPort = 0;
                s.NetDiscoveryPort = null;
                s.NetCheckFirewall = false;
                Global.Network = new NetworkManager();
                if (loaded)
                {
                    game.Mods = new System.Collections.Generic.List<IYargisMod>();
                    typeof(YargisGame).GetMethod("LoadLua", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(game, null);
                    Yargis.Components.ModelComponent.LoadAllModels();
                    Yargis.Components.SpriteComponent.LoadAllSprites();
                    game.ObjectTypesStore = new EntityManager(Types.BuildTypes());
                    Global.ActivePlayer = PlayerSetup.CreateDefaultPlayer(null);
                    Global.ActivePlayer.Name = name;
                }
                else
                    Global.ActivePlayer = new Player(name);
                game.PlayersStore.Add(Global.ActivePlayer);
                body();
            }
            finally
            {
                Global.Network.Disconnect();
                TestGame.DropQueuedWork();
                Global.Network = oldNetwork;
                Global.Session = oldSession;
                Global.ActivePlayer = oldPlayer;
                game.PlayersStore = oldStore;
                game.MultiplayerLevelList = oldLevels;
                game.ObjectTypesStore = oldTypes;
                if (Global.Lua != null && Global.Lua != oldLua) Global.Lua.Dispose();
                Global.Lua = oldLua;
                game.Mods = oldMods;
                game.GUI = oldGui;
                XEL.Xel.GUI = oldXelGui;
                s.NetTCPPort = oldTcp;
                s.NetUDPPort = oldUdp;
                s.NetDiscoveryPort = oldDiscovery;
                s.NetCheckFirewall = oldFirewall;
            }
        }

        // Runs the game's queued main-thread work, as its Update does, until cond holds (5 s at most).
        // Work that needs the content this unloaded game lacks (the session send needs the item
        // catalogue) fails; its errors count only when cond never holds.
        internal static bool Pump(Func<bool> cond)
        {
            return Repeat(cond, () => TestGame.Get().Invoker.Update(), 5, "queued work");
        }

        // Runs step until cond holds (seconds at most); the step's errors count only when it never holds.
        static bool Repeat(Func<bool> cond, Action step, int seconds, string what)
        {
            var errors = new System.Collections.Generic.List<Exception>();
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!cond())
            {
                if (DateTime.UtcNow > end)
                {
                    if (errors.Count > 0) throw new AggregateException("The condition never held; " + what + " failed.", errors);
                    return false;
                }
                try { step(); }
                catch (Exception e) { errors.Add(e); }
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        internal static Control FindByText(Control root, string text)
        {
            if (root.Text == text) return root;
            foreach (Control c in root.Children)
            {
                Control found = FindByText(c, text);
                if (found != null) return found;
            }
            return null;
        }

        // Connections -> Start server, as the button's click runs it.
        internal static void ClickStartServer()
        {
            var screen = new ConnectionsScreen();
            Global.GUI.Screen = screen;
            TestGame.Get().Invoker.Update(); // the screen's first frame (its server list)
            Control start = FindByText(screen, DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER"));
            start.Events.Invoke(start.Events.LeftClickEvent, start);
        }

        // Connections -> address 127.0.0.1, port and password -> Connect, as the player enters them.
        static void ClickConnect(int port, string password)
        {
            var screen = new ConnectionsScreen();
            Global.GUI.Screen = screen;
            TestGame.Get().Invoker.Update(); // the screen's first frame (its server list)
            ((XEL.GUI.Controls.TextBox)ControlSelector.Parse("#txtAddress").Get(screen)).Text = "127.0.0.1";
            ((XEL.GUI.Controls.TextBox)ControlSelector.Parse("#txtPort").Get(screen)).Text = port.ToString();
            ((XEL.GUI.Controls.TextBox)ControlSelector.Parse("#txtPassword").Get(screen)).Text = password;
            Control connect = FindByText(screen, DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_CONNECT"));
            connect.Events.Invoke(connect.Events.LeftClickEvent, connect);
        }

        [Fact]
        public void ServerurlSwitchJoinsThePasswordedServerAtStart()
        {
            AppDomain domain;
            RemotePlayer host = RemotePlayer.Create(out domain);
            try
            {
                int port = host.Host("Switch host", "pw");
                TestGame.Play(game =>
                {
                    // Joined once the server's lobby is shown (its session and players received).
                    string joined = null;
                    for (int i = 0; i < 200 && joined != "Switch host"; i++, System.Threading.Thread.Sleep(50))
                        joined = TestGame.OnGame(game, () => Global.Network.Client == null || !(Global.GUI.Screen is GameSetupScreen) ? null : Global.Network.Client.ServerName);
                    Assert.Equal("Switch host", joined);
                }, "serverurl", "gameserver://:pw@127.0.0.1:" + port);
            }
            finally
            {
                host.Leave();
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ServerRefusesALevelTheLobbyDoesNotOffer()
        {
            WithNetwork("Host", () =>
            {
                ClickStartServer();
                Assert.True(Pump(() => Global.GUI.Screen is GameSetupScreen), "the host did not enter the lobby");

                // A joiner's connection, as YargisClient makes it, asks for a level by a SHA that the
                // lobby's list doesn't hold, and is sent away.
                var received = new System.Collections.Concurrent.BlockingCollection<string[]>();
                var joiner = new PlazSharp.Network.Client.TCPClient("127.0.0.1", Global.Network.Server.TCPServ.Port, DefaultNetworkSettings.DefaultTCPClientSettings) { Username = "Joiner", Password = string.Empty };
                joiner.MessageReceived += (b, o, c) => received.Add(PlazSharp.Network.Server.NetPack.Unpack2(b, o, c));
                joiner.StartClient();
                try
                {
                    joiner.SendData(PlazSharp.Network.Server.NetPack.Pack2(Command.LEVELREQUEST, new LoadableFile("Arena.json") { SHASum = "0000" }));
                    string[] refused = null;
                    Assert.True(Pump(() => received.TryTake(out refused) && refused[0] == ((int)Command.DISCONNECT).ToString()), "bad request not refused");
                }
                finally
                {
                    joiner.Dispose();
                }
            }, loaded: true);
        }

        [Fact]
        public void ClientDownloadsALevelOnlyTheHostHasAndItsLobbyChatsAfter()
        {
            var lastLevel = typeof(GameSetupScreen).GetField("g_levelName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object keptLevel = lastLevel.GetValue(null);
            string levels = System.IO.Path.Combine(FileNames.StorageContainerPath, FileNames.ContentLevelPath);
            AppDomain domain;
            RemotePlayer guest = RemotePlayer.Create(out domain);
            try
            {
            WithNetwork("Host", () =>
            {
                HostAndJoin(guest);
                // A changed copy of Arena in the host's storage, after the guest's lobby listed its
                // levels; the host's lobby lists it on opening again, and the host picks it.
                System.IO.Directory.CreateDirectory(levels);
                System.IO.File.WriteAllText(System.IO.Path.Combine(levels, "Download.json"), System.IO.File.ReadAllText(System.IO.Path.Combine(XEL.Xel.Assets.Content.RootDirectory, FileNames.ContentLevelPath, "Arena.json")) + " ");
                Global.GUI.Screen = new GameSetupScreen(false);
                var menu = (XEL.GUI.Controls.DropDownMenu)ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE).Get(Global.GUI.Screen);
                Control download = menu.Items.First(c => c.Text == "Download");
                download.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, download);

                // The guest asks for it, waits in the download dialog, and selects it once it is in.
                Assert.True(Until(guest, () => Global.Session.LoadedLevel != null && Global.Session.LoadedLevel.DisplayName == "Download"
                    && Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED)), "the guest did not load the downloaded level");
                Assert.True(guest.Ask(() => ControlSelector.Parse("LevelDownloadWait").Get(Global.GUI.Screen) == null), "the download dialog stayed open");

                // The lobby's chat box takes the pointer again: a line sent with its button reaches the host.
                guest.Ask(() =>
                {
                    ((XEL.GUI.Controls.TextBox)ControlSelector.Parse("#" + ByteReplace.vc(1083384114)).Get(Global.GUI.Screen)).Text = "level in";
                    XEL.Xel.GUI.Update(0.016f); // lays out the lobby
                    TestGame.Click(ControlSelector.Parse("#" + ByteReplace.vc(1083384097)).Get(Global.GUI.Screen));
                    return true;
                });
                Assert.True(Play(() => GotChat("level in")), "the guest's chat did not reach the host");
            }, loaded: true);
            }
            finally
            {
                guest.Leave();
                AppDomain.Unload(domain);
                lastLevel.SetValue(null, keptLevel);
                System.IO.File.Delete(System.IO.Path.Combine(levels, "Download.json"));
                if (System.IO.Directory.Exists(FileNames.LevelCachePath))
                    foreach (string cached in System.IO.Directory.GetFiles(FileNames.LevelCachePath, "Download.*")) System.IO.File.Delete(cached);
            }
        }

        [Fact]
        public void MissingOrWrongPasswordFromConnectionsScreenIsRefused()
        {
            WithNetwork("Pilot", () =>
            {
                Global.Session = new VSession();

                // Connect button of the Connections screen without the password, then with a wrong
                // one: the server refuses, and the network update shows the reason on the error screen.
                var locked = new YargisServer(0, 0, "Locked", "pw");
                try
                {
                    locked.StartServer();
                    foreach (var attempt in new[] { new { Password = "", Reason = ByteReplace.vc(1083422200) }, new { Password = "bad", Reason = ByteReplace.vc(1083405909) } })
                    {
                        ClickConnect(locked.TCPServ.Port, attempt.Password);
                        Assert.True(Global.Network.IsClient);
                        Assert.True(Pump(() => { Global.Network.Update(); return Global.GUI.Screen is ErrorScreen; }), "no error screen");
                        Assert.Equal(attempt.Reason, ((ErrorScreen)Global.GUI.Screen).Message);
                        Assert.False(Global.Network.IsClient);
                    }
                }
                finally
                {
                    locked.Dispose();
                }
            });
        }

        // Connections -> Start server on the host (on the port its settings give); the remote
        // player "Guest" joins its lobby.
        static void HostAndJoin(RemotePlayer guest)
        {
            ClickStartServer();
            Assert.True(Play(() => Global.GUI.Screen is GameSetupScreen), "the host did not enter the lobby");
            guest.Join(Global.Settings.NetTCPPort, "Guest");
            Assert.True(Until(guest, () => Global.GUI.Screen is GameSetupScreen && Global.Session.Players.GetPlayerByName("Host") != null), "the guest did not enter the lobby");
        }

        static Entity Ship(string player)
        {
            Player p = Global.Session.Players.GetPlayerByName(player);
            return p == null || p.CurrentShipInSession == null || !Global.Session.Objects.Contains(p.CurrentShipInSession) ? null : p.CurrentShipInSession;
        }

        static int Kills(string player)
        {
            return Global.Session.Players.GetPlayerByName(player).currentRoundScores.Objectives.GetObjectiveByName("Kills").CurrentValue;
        }

        internal static bool GotChat(string text)
        {
            ReceivedChatMessage msg;
            while (Global.Session.Messages.TryDequeue(out msg))
                if (msg.Message == text) return true;
            return false;
        }

        [Fact]
        public void ClientFollowsTheHostsStartPlaysInSyncChatsLeavesAndALateJoinerGetsTheGame()
        {
            var lastLevel = typeof(GameSetupScreen).GetField("g_levelName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object keptLevel = lastLevel.GetValue(null);
            AppDomain domain;
            RemotePlayer guest = RemotePlayer.Create(out domain);
            try
            {
            WithNetwork("Host", () =>
            {
                HostAndJoin(guest);
                Assert.True(Play(() => Global.Session.Players.GetPlayerByName("Guest") != null), "the guest's player did not join");

                // The host picks the shipped level; the guest's lobby selects it (same SHA).
                var levels = (XEL.GUI.Controls.DropDownMenu)ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE).Get(Global.GUI.Screen);
                Control arena = levels.Items.First(c => c.Text == "Arena");
                arena.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, arena);
                arena.Select();
                Assert.True(Play(() => Global.Session.Level != null && Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED)), "the host's level did not load");
                Assert.True(Until(guest, () => Global.Session.Level != null && Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED)), "the guest did not load the host's level");

                // START in the host's lobby: both enter combat on the level.
                Control start = ControlSelector.Parse(Language.GUIStyle.BTN_START).Get(Global.GUI.Screen);
                start.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, start);
                Assert.True(Global.GUI.Screen is CombatScreen && Global.Session.IsActive, "the host did not start");
                Assert.True(Until(guest, () => Global.GUI.Screen is CombatScreen && Global.Session.IsActive && Global.Session.Round == 1), "the guest did not follow the host's START");

                // Each side spawns its own ship and sees the other's.
                Assert.True(Play(() => Ship("Host") != null && Ship("Guest") != null), "the host does not see both ships");
                Assert.True(Until(guest, () => Ship("Host") != null && Ship("Guest") != null), "the guest does not see both ships");
                Assert.Equal(Ship("Host").ID, guest.Ask(() => Ship("Host").ID));
                Assert.Equal(Ship("Guest").ID, guest.Ask(() => Ship("Guest").ID));

                // Where the host's ship goes, the guest's copy follows, and the other way round.
                Ship("Host").GetComp<Yargis.Components.WorldComponent>().Location = new Microsoft.Xna.Framework.Vector3(1234, 0, 0);
                Assert.True(Until(guest, () => Math.Abs(Ship("Host").GetComp<Yargis.Components.WorldComponent>().Location.X - 1234) < 1), "the host's ship did not move on the guest");
                guest.Ask(() => { Ship("Guest").GetComp<Yargis.Components.WorldComponent>().Location = new Microsoft.Xna.Framework.Vector3(-777, 0, 0); return true; });
                Assert.True(Play(() => Math.Abs(Ship("Guest").GetComp<Yargis.Components.WorldComponent>().Location.X + 777) < 1), "the guest's ship did not move on the host");

                // A shot of the host's ship reaches the guest.
                var gun = Ship("Host").Objects.Select(part => part.GetComp<Yargis.Components.WeaponFire>()).First(w => w != null && w.FireAcrossNetwork);
                Assert.NotNull(gun.EmitBulletForced());
                Assert.True(Until(guest, () => Global.Session.Objects.Any(o => o.Owner != null && o.Owner.Name == "Host" && o != o.Owner.CurrentShipInSession)), "the host's shot did not reach the guest");

                // A pickup the host makes in open space shows up in the guest's world.
                var crate = new Entity("dropped crate", CompFactory.World());
                crate.GetComp<Yargis.Components.WorldComponent>().Location = new Microsoft.Xna.Framework.Vector3(300, 200, 0);
                TransmitNetworkGame.SendPickupCreate(crate);
                Assert.True(Until(guest, () => Global.Session.Objects.Any(o => o.Name == "dropped crate")), "the host's pickup did not show up on the guest");

                // Scores as the level's kill script gives them, and the time limit, on both sides.
                LuaGamePlay.GiveScore(Global.Session.Players.GetPlayerByName("Host"), "Kills", 1);
                Assert.True(Until(guest, () => Kills("Host") == 1), "the host's score did not reach the guest");
                guest.Ask(() => { LuaGamePlay.GiveScore(Global.ActivePlayer, "Kills", 2); return true; });
                Assert.True(Play(() => Kills("Guest") == 2), "the guest's score did not reach the host");
                LuaGamePlay.StartCountdown(TimeSpan.FromMinutes(7));
                TimeSpan limit = Global.Session.Level.Rules.TimeLimit.Value;
                Assert.True(Until(guest, () => Global.Session.Level.Rules.TimeLimit >= TimeSpan.FromMinutes(7)), "the time limit did not reach the guest");
                Assert.Equal(limit, guest.Ask(() => Global.Session.Level.Rules.TimeLimit.Value));
                Assert.True(Until(guest, () => Global.Network.Client.PingAverageTime < TimeSpan.FromMilliseconds(30)), "the guest measured no ping");

                // Chat in game, both ways.
                TransmitNetworkGame.SendChat("hello guest");
                Assert.True(Until(guest, () => GotChat("hello guest")), "the host's chat did not reach the guest");
                guest.Ask(() => { TransmitNetworkGame.SendChat("hello host"); return true; });
                Assert.True(Play(() => GotChat("hello host")), "the guest's chat did not reach the host");

                // The guest leaves: the host drops its player and ship.
                guest.Leave();
                Assert.True(Play(() => Global.Session.Players.GetPlayerByName("Guest") == null), "the host kept the guest who left");
                Assert.True(guest.Errors.Count == 0, string.Join("\n", guest.Errors));

                // A late joiner gets the running game (its objects and ships) and plays in it.
                AppDomain lateDomain;
                RemotePlayer late = RemotePlayer.Create(out lateDomain);
                try
                {
                    late.Join(Global.Network.Server.TCPServ.Port, "Late");
                    Assert.True(Until(late, () => Global.GUI.Screen is CombatScreen && Global.Session.IsActive && Ship("Host") != null), "the late joiner did not get the running game");
                    Assert.Equal(Ship("Host").ID, late.Ask(() => Ship("Host").ID));
                    Guid[] lateObjects = late.Ask(() => Global.Session.Objects.Select(o => o.ID).ToArray());
                    Assert.All(Global.Session.Objects.Where(o => o.Owner == null), o => Assert.Contains(o.ID, lateObjects));
                    Assert.True(Play(() => Ship("Late") != null), "the late joiner's ship did not reach the host");

                    // The time limit ends the round, and the game (one round): both see the results.
                    LuaGamePlay.StartCountdown(TimeSpan.Zero);
                    Assert.True(Until(late, () => Global.GUI.Screen is ResultsScreen), "the client did not reach the results");
                    Assert.True(Play(() => Global.GUI.Screen is ResultsScreen), "the host did not reach the results");

                    // The host closes its server: the client's game shows why.
                    Global.Network.Disconnect();
                    Assert.True(Until(late, () => ErrorShown() == ByteReplace.vc(1083421999)), "the client was not told the server closed");
                    late.Leave();
                    Assert.True(late.Errors.Count == 0, string.Join("\n", late.Errors));
                }
                finally
                {
                    late.Leave();
                    AppDomain.Unload(lateDomain);
                }
            }, loaded: true);
            }
            finally
            {
                guest.Leave();
                AppDomain.Unload(domain);
                lastLevel.SetValue(null, keptLevel);
            }
        }

        static string ErrorShown()
        {
            var error = Global.GUI.Screen as ErrorScreen;
            return error == null ? null : error.Message;
        }

        [Fact]
        public void HostKicksTheClientFromTheLobbyThenBansItAndTheBanOutlivesTheServer()
        {
            string bans = System.IO.Path.Combine(FileNames.StorageContainerPath, FileNames.Bans);
            string keptBans = System.IO.File.Exists(bans) ? System.IO.File.ReadAllText(bans) : null;
            AppDomain domain;
            RemotePlayer guest = RemotePlayer.Create(out domain);
            try
            {
            WithNetwork("Host", () =>
            {
                HostAndJoin(guest);
                int port = Global.Network.Server.TCPServ.Port;

                // The kick button on the guest's row of the host's lobby.
                var rows = (XEL.GUI.Controls.ListView)ControlSelector.Parse(Language.GUIStyle.LST_PLAYERS).Get(Global.GUI.Screen);
                Assert.True(Play(() => rows.Children.Any(r => FindByText(r, "Guest") != null)), "the guest is not in the host's lobby");
                Control kick = FindByText(rows.Children.First(r => FindByText(r, "Guest") != null), Language.GUIStrings.KICK);
                kick.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, kick);
                Assert.Null(Global.Session.Players.GetPlayerByName("Guest"));
                Assert.False(rows.Children.Any(r => FindByText(r, "Guest") != null));
                Assert.True(Until(guest, () => ErrorShown() == "You have been kicked"), "the guest was not told of the kick");

                // A kick is no ban: the guest comes back. A ban (as the server window's ban button
                // sends it) is ignored before the host's admin login; after it, the guest is kicked
                // and refused from then on.
                guest.Connect(port);
                Assert.True(Until(guest, () => Global.GUI.Screen is GameSetupScreen), "the kicked guest could not come back");
                Global.Network.Server.AdminPassword = "admin";
                Global.Network.Client.SendToServer(Command.ADMINBANIP, "Guest", "griefing", TimeSpan.FromHours(1).Ticks);
                TransmitNetworkGame.SendAdminLogin("admin");
                Assert.True(Play(() => Global.Network.IsAdmin), "admin login not accepted");
                Assert.NotNull(Global.Session.Players.GetPlayerByName("Guest"));
                Global.Network.Client.SendToServer(Command.ADMINBANIP, "Guest", "griefing", TimeSpan.FromHours(1).Ticks);
                Assert.True(Play(() => Global.Session.Players.GetPlayerByName("Guest") == null), "the host kept the banned guest");
                Assert.True(Until(guest, () => ErrorShown() != null && ErrorShown().StartsWith(ByteReplace.vc(1083421502))), "the guest was not told of the ban");
                string refused = ByteReplace.vc(1083422161) + "griefing";
                guest.Connect(port);
                Assert.True(Until(guest, () => ErrorShown() != null), "the banned guest was let in");
                Assert.Equal(refused, guest.Ask(() => ErrorShown()));

                // The ban list is a file in the save folder: a new server keeps the ban.
                Assert.Contains("griefing", System.IO.File.ReadAllText(bans));
                Global.Network.Disconnect();
                Global.Network.Server = new YargisServer(0, 0, "Host", string.Empty);
                Global.Network.Server.StartServer();
                guest.Connect(Global.Network.Server.TCPServ.Port);
                Assert.True(Until(guest, () => ErrorShown() != null), "the restarted server let the banned guest in");
                Assert.Equal(refused, guest.Ask(() => ErrorShown()));
                Assert.Null(Global.Session.Players.GetPlayerByName("Guest"));
            }, loaded: true);
            }
            finally
            {
                guest.Leave();
                AppDomain.Unload(domain);
                if (keptBans == null) System.IO.File.Delete(bans);
                else System.IO.File.WriteAllText(bans, keptBans);
            }
        }

        // A 60th of a second of the game's main-thread work as YargisGame.Update runs it (no
        // drawing, no GUI).
        static void Frame()
        {
            float oldDelta = XEL.Xel.DeltaTime;
            XEL.Xel.DeltaTime = 1 / 60f;
            try
            {
                YargisGame game = TestGame.Get();
                game.Deferrer.Update();
                game.Invoker.Update();
                game.Updater.Update();
                game.TimedActions.Update();
                Global.Network.Update();
                if (Global.Session != null) Global.Session.Update();
            }
            finally
            {
                XEL.Xel.DeltaTime = oldDelta;
            }
        }

        // Runs the host's frames until cond holds (10 s at most); frame errors count only when it never holds.
        internal static bool Play(Func<bool> cond)
        {
            return Repeat(cond, Frame, 10, "frames");
        }

        // Runs the host's frames until the question holds on the remote player's game.
        internal static bool Until(RemotePlayer guest, Func<bool> question)
        {
            return Play(() => guest.Ask(question));
        }

        // The joining player's game in an AppDomain of its own (the game keeps its state in
        // statics): its own game, network, session and screens, joined from its Connections screen
        // and run frame by frame on a thread of its own; Ask runs a question between its frames.
        public class RemotePlayer : MarshalByRefObject
        {
            volatile bool leave;
            System.Threading.Thread frames;
            public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();

            public static RemotePlayer Create(out AppDomain domain)
            {
                domain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
                return (RemotePlayer)domain.CreateInstanceAndUnwrap(typeof(RemotePlayer).Assembly.FullName, typeof(RemotePlayer).FullName);
            }

            public void Join(int port, string name)
            {
                Start(name);
                Connect(port);
            }

            // Connections -> Start server (the host joins itself) with the given password; returns its port.
            public int Host(string name, string password)
            {
                Start(name);
                int port = Ask(() => { ClickStartServer(); return Global.Network.Server.TCPServ.Port; });
                for (int i = 0; i < 500 && !Ask(() => Global.Network.Client.ServerName == name); i++) System.Threading.Thread.Sleep(10);
                return Ask(() => { Global.Network.Server.Password = password; return port; }); // once the host has joined itself
            }

            void Start(string name)
            {
                var joining = new System.Threading.ManualResetEvent(false);
                frames = new System.Threading.Thread(() => WithNetwork(name, () =>
                {
                    joining.Set();
                    while (!leave)
                    {
                        try { Frame(); }
                        catch (Exception e) { lock (Errors) Errors.Add(e.ToString()); }
                        System.Threading.Thread.Sleep(10);
                    }
                }, loaded: true)) { IsBackground = true };
                frames.Start();
                Assert.True(joining.WaitOne(30000), "the client's game did not load");
            }

            public void Connect(int port)
            {
                Ask(() => { ClickConnect(port, string.Empty); return true; });
            }

            public T Ask<T>(Func<T> question)
            {
                T answer = default(T);
                var done = new System.Threading.ManualResetEvent(false);
                TestGame.Get().Invoker.Invoke(() => { answer = question(); done.Set(); });
                Assert.True(done.WaitOne(10000), "the client ran no frame");
                return answer;
            }

            // Ends the player's game (its network disconnects); once it has ended, does nothing.
            public void Leave()
            {
                leave = true;
                frames.Join();
            }
        }
    }
}
