/*
 * Builds the menu screen for joining or hosting a networked game, from three panels laid out side
 * by side. The host panel starts a local server and connects to it. The server list panel filters
 * `Global.Network.ServerList` through a search box and check boxes and rebuilds its rows. The
 * enter panel takes an address, port and password and starts a `YargisClient`. The panels share
 * the screen's text box and check box fields: list rows write the "ip:port" caption into the enter
 * panel's boxes, and the refresh methods read the filter controls, so those fields must be built
 * before any refresh or click reaches them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using XEL.GUI;
using XEL.GUI.Controls;

using Yargis.Network;

using PlazSharp;
using PlazSharp.Network.Helpers;

using System.Net;

namespace Yargis.GUI.Screens
{
    public class ConnectionsScreen : MenuScreen
    {
        /// <summary>
        /// One-shot timer that re-enables the refresh button after `refreshWait`. Its own callback
        /// disposes it and sets it back to null, and each manual refresh replaces it.
        /// </summary>
        System.Threading.Timer refreshTimeout;
        /// <summary>
        /// Cooldown during which the refresh button stays disabled after a manual refresh.
        /// </summary>
        static readonly TimeSpan refreshWait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Assigned in `EnterServerPanel`. `SelectAddress` overwrites them when a server row is
        /// clicked.
        /// </summary>
        TextBox txtAddress;
        TextBox txtPort;
        TextBox txtPassword;

        /// <summary>
        /// Assigned in `SelectServerPanel` and read by both `RefreshServerList` overloads whenever
        /// the list is rebuilt.
        /// </summary>
        CheckBox chkMultiplayer;
        CheckBox chkLocal;
        CheckBox chkLAN;
        CheckBox chkInternet;
        CheckBox chkIncludeFull;
        TextBox txtSearch;

        /// <summary>
        /// Drops any existing connection and switches to a new session before building the panels.
        /// </summary>
        public ConnectionsScreen() :
            base(DefaultLanguage.GetKey("CONNECTION_SCREEN_TITLE"), DefaultLanguage.GetKey("CONNECTION_SCREEN_DESCRIPTION"))
        {
            Global.Network.Disconnect();
            GameSession.SwitchToNew();

            Create();
        }

        /// <summary>
        /// The panels are built in order because later positions are computed from earlier
        /// rectangles. The list panel's width is 100% minus 347. With the list at x=10 on width W,
        /// its right edge is W-337, so the 317-wide enter panel starts at W-327 and ends 10 short
        /// of the right edge. Both lower panels take the full height minus the host panel's height,
        /// minus 50 and 20.
        /// </summary>
        public void Create()
        {
            var hostPnl = HostPanel(CreatePanel(DefaultLanguage.GetKey("CONNECTION_SCREEN_YOU_DETAILS"), DefaultLanguage.GetKey("CONNECTION_SCREEN_DESCRIPTION"), 10, 50, new Scalar(1, -20), 120));
            Add(hostPnl);

            var listPnl = SelectServerPanel(CreatePanel(DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS"), DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVER_DETAILS"),
                10, hostPnl.Style.Rectangle.Bottom + 10, new Scalar(1, -347), Scalar.Pct(1) - hostPnl.DisplayRectangle.Height - 50 - 20));
            Add(listPnl);

            Panel pnlEnter = EnterServerPanel(CreatePanel(DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER"), DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_DESCRIPTION"),
                listPnl.Style.Rectangle.Right + 10, hostPnl.Style.Rectangle.Bottom + 10, 317, Scalar.Pct(1) - hostPnl.DisplayRectangle.Height - 50 - 20));
            Add(pnlEnter);

            //Local Firewall?
            if (Global.Settings.NetCheckFirewall && !Firewall.IsLocalFirewallRunning())
            {
                DialogWindow.Alert(this, DefaultLanguage.GetKey("CONNECTION_SCREEN_FIREWALL_MSG_TITLE"), DefaultLanguage.GetKey("CONNECTION_SCREEN_FIREWALL_MSG_DETAILS"), Scalar._50, Scalar._50);
            }
        }

        /// <summary>
        /// Static because it touches no screen state. It chains the start button, a status label
        /// and the settings button in one row 30 from the panel top, each placed relative to `last`
        /// where needed.
        /// </summary>
        protected static Panel HostPanel(Panel pnl)
        {
            pnl.Group = "statusbox";

            Control last = null;

            Button btnStart = new Button() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER") };
            btnStart.Style.Location = new Scalar2(10, 30);
            btnStart.Style.Size = new Scalar2(200, 60);
            btnStart.Events.OnLeftClick += HostScreen_StartClicked;
            last = pnl.Add(btnStart);


            // `GetOwnIP` may return null, in which case the label shows the not-available text
            // instead of an address.
            var ipAddy = IPHelper.GetOwnIP();
            Label lblStatus = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER_IP") + (ipAddy != null ? ipAddy.ToString() : DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER_IP_NA")) };
            lblStatus.Style.TextAlignVert = VerticalAlign.Center;
            lblStatus.Style.Location = last.Style.Rectangle.TopRight + new Scalar2(10, 0);
            // The label fills from its own X to 30 short of the panel's right edge, so it shrinks
            // as the button before it widens.
            lblStatus.Style.Size = new Scalar2(Scalar.Pct(1) - lblStatus.Style.Location.X - 30, 60);
            last = pnl.Add(lblStatus);

            Button btnSettings = new Button() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_SETTINGS") };
            // Right-aligned: 100% minus a 10 margin minus its 200 width.
            btnSettings.Style.Location = new Scalar2(Scalar._100 - 10 - 200, 30);
            btnSettings.Style.Size = new Scalar2(200, 60);
            btnSettings.Events.OnLeftClick += HostScreen_OptionsClicked;
            last = pnl.Add(btnSettings);

            return pnl;
        }

        /// <summary>
        /// Builds the server list plus two rows of filters beneath it. Each control is positioned
        /// from the previous one via `last`. Every filter change forces a rebuild, and this method
        /// also schedules the first manual refresh.
        /// </summary>
        protected Panel SelectServerPanel(Panel pnl)
        {
            pnl.Group = "statusbox";

            Control last = null;

            Label lblStatus = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_YOU_HAVENTSTARTEDAGAME") };
            lblStatus.Style.TextAlignVert = VerticalAlign.Center;
            lblStatus.Style.Location = new Scalar2(220, -6);
            lblStatus.Style.Size = new Scalar2(300, 20);
            lblStatus.Style.TextWrap = true;
            last = pnl.Add(lblStatus);

            var lstServers = new ListView()
            {
                Name = "lstServers"
            };
            lstServers.Style.Location = new Scalar2(0, 30);
            // A height of 100% minus 130 leaves room below the list for the two filter rows.
            lstServers.Style.Size = new Scalar2(Scalar._100, new Scalar(1, -130));
            lstServers.SetItemHeight(30);
            // Runs a non-forced refresh on every update of the list. That refresh rebuilds only
            // when the number of rows no longer matches the number of filtered servers.
            lstServers.Events.OnUpdate += c => RefreshServerList(false);
            last = pnl.Add(lstServers);

            // The header must be the list's first child. `RefreshServerList(bool)` treats child 0
            // as the header and never removes it.
            AddServerListHeader(lstServers);

            Label l1 = new Label() { Group = "serverListHeader" };
            l1.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 10);
            l1.Style.Size = new Scalar2(60, 30);
            l1.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH");
            last = pnl.Add(l1);

            txtSearch = new TextBox();
            txtSearch.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            txtSearch.Style.Size = new Scalar2(120, 30);
            // Every key press in the search box forces a full rebuild.
            txtSearch.Events.OnKeyPress += c => RefreshServerList(true);
            last = pnl.Add(txtSearch);

            Label l2 = new Label() { Group = "serverListHeader" };
            l2.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 20, last.Style.Y);
            l2.Style.Size = new Scalar2(47, 30);
            l2.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_LOCAL");
            last = pnl.Add(l2);


            // Local and LAN end up in one combined flag (LAN or Local), so either box alone keeps
            // those servers in the filter.
            chkLocal = new CheckBox() { Group = "toggleButton" };
            chkLocal.Style.Location = new Scalar2(last.Style.Rectangle.Right + 10, last.Style.Y);
            chkLocal.IsChecked = true;
            chkLocal.Events.OnCheckChanged += c => RefreshServerList(true);
            last = pnl.Add(chkLocal);

            Label l3 = new Label() { Group = "serverListHeader" };
            l3.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            l3.Style.Size = new Scalar2(57, 30);
            l3.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_LAN");
            last = pnl.Add(l3);

            chkLAN = new CheckBox() { Group = "toggleButton" };
            chkLAN.Style.Location = new Scalar2(last.Style.Rectangle.Right + 10, last.Style.Y);
            chkLAN.IsChecked = true;
            chkLAN.Events.OnCheckChanged += c => chkLAN_CheckChanged(c);
            last = pnl.Add(chkLAN);

            Label l4 = new Label() { Group = "serverListHeader" };
            l4.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            l4.Style.Size = new Scalar2(40, 30);
            l4.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_INET");
            last = pnl.Add(l4);

            chkInternet = new CheckBox() { Group = "toggleButton" };
            // Starts the second filter row back at x=10, below the labels of the first row.
            chkInternet.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 10);
            chkInternet.IsChecked = true;
            chkInternet.Events.OnCheckChanged += c => RefreshServerList(true);
            last = pnl.Add(chkInternet);

            Label l5 = new Label() { Group = "serverListHeader" };
            l5.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            l5.Style.Size = new Scalar2(175, 30);
            l5.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_INET_OFFICIAL");
            last = pnl.Add(l5);

            // Besides forcing a rebuild, this box's state is passed as the first argument to
            // `ServerList.Refresh` on a manual refresh.
            chkMultiplayer = new CheckBox() { Group = "toggleButton" };
            chkMultiplayer.Style.Location = new Scalar2(last.Style.Rectangle.Right + 10, last.Style.Y);
            chkMultiplayer.IsChecked = true;
            chkMultiplayer.Events.OnCheckChanged += chkMultiplayer_CheckChanged;
            last = pnl.Add(chkMultiplayer);

            Label l6 = new Label() { Group = "serverListHeader" };
            l6.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            l6.Style.Size = new Scalar2(70, 30);
            l6.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_INET_MPK");
            last = pnl.Add(l6);

            chkIncludeFull = new CheckBox() { Group = "toggleButton" };
            chkIncludeFull.Style.Location = new Scalar2(last.Style.Rectangle.Right + 10, last.Style.Y);
            chkIncludeFull.IsChecked = true;
            chkIncludeFull.Events.OnCheckChanged += chk_CheckChanged;
            last = pnl.Add(chkIncludeFull);

            Label l7 = new Label() { Group = "serverListHeader" };
            l7.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right, last.Style.Y);
            l7.Style.Size = new Scalar2(40, 30);
            l7.Style.TextValue = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_INET_FULL");
            last = pnl.Add(l7);


            Button btnRefresh = new Button() { Name = "btnRefresh", Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEARCH_REFRESH") };
            // Right-aligned in the second row: 100% minus its 130 width.
            btnRefresh.Style.Location = new Scalar2(new Scalar(1, -130), last.Style.Y);
            btnRefresh.Style.Size = new Scalar2(130, 30);
            btnRefresh.Events.OnLeftClick += c => RefreshServerList();
            last = pnl.Add(btnRefresh);



            // Runs through the game's invoker rather than being called directly. The panel is only
            // added to the screen after this method returns, and the refresh looks up its controls
            // from the screen by name.
            Global.Game.Invoker.Invoke(new Action(RefreshServerList));

            return pnl;
        }

        /// <summary>
        /// Manual refresh: asks the server list to refresh with the multiplayer and include-full
        /// flags, disables the button for `refreshWait`, then forces a rebuild from whatever items
        /// are available now.
        /// </summary>
        private void RefreshServerList()
        {
            if (Global.Network.ServerList != null)
                Global.Network.ServerList.Refresh(chkMultiplayer.IsChecked, chkIncludeFull.IsChecked);

            var btn = ControlSelector.Parse("#btnRefresh").Get(this);
            btn.Style.Enabled = false;

            // Disposing any pending timer first means only the newest timer can re-enable the
            // button.
            if (refreshTimeout != null) refreshTimeout.Dispose();
            // The callback runs on a thread-pool thread, so enabling the button is marshalled back
            // through the invoker. A period of -1 ms makes the timer fire once.
            refreshTimeout = new System.Threading.Timer((o) =>
                {
                    Global.Game.Invoker.Invoke((Action)(() => { btn.Style.Enabled = true; }));
                    refreshTimeout.Dispose();
                    refreshTimeout = null;
                }, null, refreshWait, TimeSpan.FromMilliseconds(-1));

            RefreshServerList(true);
        }

        /// <summary>
        /// Gathers the filtered servers and rebuilds the rows when forced or when the count
        /// differs. For example, a header plus 3 rows gives 4 children: 3 items leaves the list
        /// untouched unless forced, while 5 items rebuilds it. A non-forced call does not notice
        /// changed server details when the count stays the same.
        /// </summary>
        private void RefreshServerList(bool force)
        {
            ListView lstServers = ControlSelector.Parse("#lstServers").Get(this) as ListView;

            // Stays empty when there is no server list, which clears every row on the next
            // rebuild.
            List<ServerData> items = new List<ServerData>();
            if (Global.Network.ServerList != null)
            {
                // Built from the search text, the include-full flag, two fixed true values, the
                // Internet flag, and LAN or Local combined.
                Wrappers.ServerSettings settings = new Wrappers.ServerSettings(txtSearch.Text, chkIncludeFull.IsChecked, true, true, chkInternet.IsChecked, chkLAN.IsChecked || chkLocal.IsChecked);

                items = Global.Network.ServerList.GetItems(settings);
            }

            if (force || lstServers.Children.Count - 1 != items.Count)
            {
                // Always removes index 1 so the header at index 0 survives. The loop relies on
                // `Destroy` taking the child out of `Children`.
                while (lstServers.Children.Count > 1)
                {
                    lstServers.Children[1].Destroy();
                }

                foreach (var item in items)
                {
                    // The caption is IP, a language separator and the port. `IPAddress.Parse`
                    // throws `FormatException` for an IP that is not a numeric address literal. An
                    // empty version and the item's level are passed as the third and fourth
                    // columns. The row shows the full badge when `MaxPlayers` is set and `Players`
                    // is at or above it.
                    AddServerListServer(lstServers, item.IP + DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEPERATOR") + item.Port, IPAddress.Parse(item.IP), item.ServerName, string.Empty, item.Level, item.MaxPlayers, (ip, lbl1, lbl2, lbl3) =>
                    {
                        // Fetched only when a row is clicked. The callback may arrive off the game
                        // thread, so label updates go through the invoker. Because
                        // `AddServerListServer` passes its labels as (lbl3, lbl4, lbl2), the
                        // max-player count goes to the third column, players and ping to the last,
                        // and the mission to the second.
                        Global.Network.ServerList.GetDetailsAsync(item.IP, item.Port, (maxPlayers, curPlayers, ping, mission) =>
                        {
                            Global.Game.Invoker.Invoke(new Action(() =>
                            {
                                lbl1.Style.TextValue = maxPlayers.ToString();
                                string playersText = curPlayers.ToString();
                                // The ping is appended only when one was reported, so the column
                                // may show just the player count.
                                if (ping != null) playersText += DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_SEPERATOR2") + ping;
                                lbl2.Style.TextValue = playersText;
                                lbl3.Style.TextValue = mission;
                            }));
                        });
                    }, item.Source == ServerData.ServerListServerSource.Metaserver, item.Passworded, item.MaxPlayers.HasValue && item.Players >= item.MaxPlayers.Value);
                }
            }
        }

        /// <summary>
        /// Builds one row in the same four columns as the header, after one or two 16-pixel badges.
        /// A single click selects the row, copies its address into the enter panel and runs
        /// `additionalAction`. A double click connects at once.
        /// </summary>
        private Control AddServerListServer(ListView serverList, string caption, IPAddress ip, string name, string version, string modname, int? maxPlayers, Action<IPAddress, Control, Control, Control> additionalAction, bool serverFromMetaserver, bool requiresPw, bool isFull)
        {
            Control itm = serverList.AddItem(string.Empty);
            // Stores the caption on the row's style under "serverIP". Nothing here reads it back.
            itm.Style.Set("serverIP", caption);


            Control imgLarge = new Control() { AcceptsInput = false };
            imgLarge.Style.Location = new Scalar2(2, 4);
            imgLarge.Style.Size = new Scalar2(16, 16);
            // The first badge depends only on whether the server came from the metaserver.
            imgLarge.Style.BackImage = new ImageStyle(@"textures\badge\" + (serverFromMetaserver ? "mpk.png" : "local.png"));
            itm.Add(imgLarge);

            // A second badge appears when the server is full or needs a password. If both apply,
            // the full badge wins.
            if (requiresPw || isFull)
            {
                Control imgSmall = new Control() { AcceptsInput = false };
                imgSmall.Style.Location = new Scalar2(20, 4);
                imgSmall.Style.Size = new Scalar2(16, 16);
                imgSmall.Style.BackImage = new ImageStyle(@"textures\badge\" + (isFull ? "full.png" : "locked.png"));
                itm.Add(imgSmall);
            }

            Label lbl1 = new Label() { AcceptsInput = false };
            // Column geometry matches `AddServerListHeader` exactly (40 / 50%, 100%-110, 100%-45),
            // which keeps rows aligned under their headings.
            lbl1.Style = new Style() { Size = new Scalar2(Scalar._50 - 50, Scalar.Pct(1)), Location = new Scalar2(40, 0) };
            lbl1.Text = name;
            itm.Add(lbl1);

            Label lbl2 = new Label() { AcceptsInput = false };
            lbl2.Style = new Style() { Size = new Scalar2(Scalar._50 - 120, Scalar.Pct(1)), Location = new Scalar2(Scalar._50, 0) };
            lbl2.Text = version;
            itm.Add(lbl2);

            Label lbl3 = new Label() { AcceptsInput = false };
            lbl3.Style = new Style() { Size = new Scalar2(60, Scalar.Pct(1)), Location = new Scalar2(new Scalar(1, -110), 0) };
            lbl3.Text = modname;
            itm.Add(lbl3);

            Label lbl4 = new Label() { AcceptsInput = false };
            lbl4.Style = new Style() { Size = new Scalar2(40, Scalar.Pct(1)), Location = new Scalar2(new Scalar(1, -45), 0) };
            lbl4.Text = maxPlayers != null ? maxPlayers.ToString() : DefaultLanguage.GetKey("CONNECTION_SCREEN_SERVERS_NA");
            itm.Add(lbl4);

            // Clears the previous selection before selecting this row and filling the address
            // boxes, then triggers the detail fetch.
            ControlEventHandler hostClick = c =>
            {
                serverList.DeselectAll();
                itm.Select();

                SelectAddress(caption);

                additionalAction(ip, lbl3, lbl4, lbl2);
            };
            ControlEventHandler clientClick = c =>
            {
                ClientConnect(caption);
            };
            itm.Events.OnLeftClick += hostClick;
            // A double click bypasses the enter panel and always connects with an empty password.
            itm.Events.OnDoubleLeftClick += clientClick;

            return itm;
        }

        /// <summary>
        /// Adds the header row, whose labels share the column geometry used by every server row.
        /// </summary>
        private Control AddServerListHeader(ListView serverList)
        {
            Control itm = serverList.AddItem(string.Empty);
            itm.Group = "serverListHeader";

            Label ipAddy = new Label() { AcceptsInput = false };
            ipAddy.Style = new Style() { Size = new Scalar2(Scalar._50 - 50, Scalar.Pct(1)), Location = new Scalar2(40, 0) };
            ipAddy.Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_LIST_IP");
            itm.Add(ipAddy);

            var portNVersion = new Label() { AcceptsInput = false };
            portNVersion.Style = new Style() { Size = new Scalar2(Scalar._50 - 120, Scalar.Pct(1)), Location = new Scalar2(Scalar._50, 0) };
            portNVersion.Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_LIST_VERSION");
            itm.Add(portNVersion);

            Label modname = new Label() { AcceptsInput = false };
            modname.Style = new Style() { Size = new Scalar2(60, Scalar.Pct(1)), Location = new Scalar2(new Scalar(1, -110), 0) };
            modname.Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_LIST_MOD");
            itm.Add(modname);

            Label players = new Label() { AcceptsInput = false };
            players.Style = new Style() { Size = new Scalar2(40, Scalar.Pct(1)), Location = new Scalar2(new Scalar(1, -45), 0) };
            players.Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_LIST_CAP");
            itm.Add(players);

            return itm;
        }

        /// <summary>
        /// Splits on ':' and reads the first two parts. A caption without a colon, or with a
        /// non-numeric second part, throws here. Parsing and reprinting the port normalises it, so
        /// "0080" becomes "80". The password box is cleared because it belonged to the previous
        /// server.
        /// </summary>
        private void SelectAddress(string addy)
        {
            string[] hostNport = addy.Split(new char[] { ':' });
            string host = hostNport[0];
            int port = int.Parse(hostNport[1]);
            txtAddress.Text = host;
            txtPort.Text = port.ToString();
            txtPassword.Text = string.Empty;
        }

        /// <summary>
        /// Switches to the loading screen before the client starts. The host and port come from
        /// splitting the caption on ':', and the password is always empty.
        /// </summary>
        private static void ClientConnect(string addy)
        {
            string[] hostNport = addy.Split(new char[] { ':' });

            GUI.Screen = new LoadingScreen(true, String.Format(DefaultLanguage.GetKey("CONNECTION_CONNECT_TO_SERVER"), addy));
            Global.Network.Client = new YargisClient();
            Global.Network.Client.StartClient(hostNport[0], int.Parse(hostNport[1]), Global.ActivePlayer.Name, string.Empty);
        }

        /// <summary>
        /// Builds the manual entry form: address, port and password boxes plus a connect button.
        /// Enter in any of the three boxes acts as a click on that button.
        /// </summary>
        protected Panel EnterServerPanel(Panel pnl)
        {
            pnl.Group = "statusbox";

            Control last = null;

            Label lblStatus = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_DETAILS") };
            lblStatus.Style.TextAlignVert = VerticalAlign.Center;
            lblStatus.Style.Location = new Scalar2(10, 30);
            lblStatus.Style.Size = new Scalar2(Scalar.Pct(1) - lblStatus.Style.X - 30, 85);
            lblStatus.Style.TextWrap = true;
            last = pnl.Add(lblStatus);

            Label l1 = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_ADDY") };
            l1.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 20);
            l1.Style.Size = new Scalar2(110, 30);
            l1.Style.TextAlign = HorizontalAlign.Right;
            last = pnl.Add(l1);

            txtAddress = new TextBox() { Name = "txtAddress" };
            txtAddress.Style.Location = last.Style.Rectangle.TopRight + new Scalar2(10, 0);
            txtAddress.Style.Size = new Scalar2(150, 30);
            var myIp = IPHelper.GetOwnIP();
            if (myIp != null)
            {
                string strMyIP = myIp.ToString();
                while (strMyIP.Length > 1 && Char.IsDigit(strMyIP[strMyIP.Length - 1])) strMyIP = strMyIP.Substring(0, strMyIP.Length - 1);
                txtAddress.Text = strMyIP;
            }
            last = pnl.Add(txtAddress);

            Label l2 = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_PORT") };
            l2.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 20);
            l2.Style.Size = new Scalar2(110, 30);
            l2.Style.TextAlign = HorizontalAlign.Right;
            last = pnl.Add(l2);

            // The port starts at the configured TCP port.
            txtPort = new TextBox() { Name = "txtPort", Text = Global.Settings.NetTCPPort.ToString() };
            txtPort.Style.Location = last.Style.Rectangle.TopRight + new Scalar2(10, 0);
            txtPort.Style.Size = new Scalar2(150, 30);
            last = pnl.Add(txtPort);


            Label l3 = new Label() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_PW") };
            l3.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 20);
            l3.Style.Size = new Scalar2(110, 30);
            l3.Style.TextAlign = HorizontalAlign.Right;
            last = pnl.Add(l3);

            txtPassword = new TextBox() { Name = "txtPassword", Text = "", IsPassword = true };
            txtPassword.Style.Location = last.Style.Rectangle.TopRight + new Scalar2(10, 0);
            txtPassword.Style.Size = new Scalar2(150, 30);
            last = pnl.Add(txtPassword);



            Button btnStart = new Button() { Text = DefaultLanguage.GetKey("CONNECTION_SCREEN_ENTER_CONNECT") };
            btnStart.Style.Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 20);
            btnStart.Style.Size = new Scalar2(150, 30);
            // Disconnects first, then connects only if the port parses as an integer. A
            // non-numeric port leaves the screen unchanged after the disconnect, and the host text
            // is passed on as typed.
            btnStart.Events.OnLeftClick += c => {
                Global.Network.Disconnect();

                string host = txtAddress.Text;
                string port = txtPort.Text;
                string pw = txtPassword.Text;
                int portInt;
                if (int.TryParse(port, out portInt))
                {
                    GUI.Screen = new LoadingScreen(true, String.Format(DefaultLanguage.GetKey("CONNECTION_SCREEN_CONNECTINGTO"), host, port));
                    Global.Network.Client = new YargisClient();
                    Global.Network.Client.StartClient(host, portInt, Global.ActivePlayer.Name, pw);
                }
            };
            last = pnl.Add(btnStart);


            // Fires on every key press but acts only while Enter is held down. It replays the
            // connect button's left click and sets `SkipUIInput`, so the same Enter press is not
            // handled again by the UI.
            ControlEventHandler connectOnEnter = c =>
                {
                    if (XEL.Xel.Input.Keyboard.Current.IsDown(Microsoft.Xna.Framework.Input.Keys.Enter))
                    {
                        btnStart.Events.Invoke(Events.LeftClickEvent, c);
                        UIInput.SkipUIInput = true;
                    }
                };
            txtAddress.Events.OnKeyPress += connectOnEnter;
            txtPort.Events.OnKeyPress += connectOnEnter;
            txtPassword.Events.OnKeyPress += connectOnEnter;

            return pnl;
        }

        /// <summary>
        /// Disconnects, shows the loading screen, starts a server under the active player's name
        /// and connects to it. Any exception from either call replaces the loading screen with an
        /// error screen that carries the exception message.
        /// </summary>
        private static void HostScreen_StartClicked(Control obj)
        {
            Global.Network.Disconnect();

            GUI.Screen = new LoadingScreen(true, DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTINGUP"));
            try
            {
                Global.Network.StartServer(Global.ActivePlayer.Name);
                Global.Network.ConnectToSelf();
            }
            catch (Exception ex)
            {
                GUI.Screen = new ErrorScreen(DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER_ERROR") + ex.Message);
            }
        }

        /// <summary>
        /// Opens notepad. The settings file is passed only if "settings.yms" exists relative to the
        /// current working directory; otherwise notepad opens empty.
        /// </summary>
        private static void HostScreen_OptionsClicked(Control obj)
        {
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = "notepad.exe";
            if (System.IO.File.Exists("settings.yms")) myProcess.StartInfo.Arguments = "settings.yms";
            myProcess.Start();
        }

        /// <summary>
        /// Forces a rebuild from the current items without asking the server list to refresh again.
        /// </summary>
        private void chkMultiplayer_CheckChanged(Control obj)
        {
            RefreshServerList(true);
        }

        /// <summary>
        /// Bound to the include-full box. Forces a rebuild so full servers appear or disappear at
        /// once.
        /// </summary>
        private void chk_CheckChanged(Control obj)
        {
            RefreshServerList(true);
        }

        /// <summary>
        /// Forces a rebuild. LAN and Local feed the same combined filter flag.
        /// </summary>
        private void chkLAN_CheckChanged(Control obj)
        {
            RefreshServerList(true);
        }
    }
}
