/*
 * Builds the server window: a titled window with two or three tab buttons across the top and one
 * content panel beneath them. Create lays out the buttons and fills the first panel with the
 * server info tab. Each button click goes through ShowTab, which removes whatever control a
 * selector finds in the window, adds a fresh panel with the same geometry and hands it to one
 * builder. The builders read shared client, session and settings state from Yargis.Global, and
 * several attach per-update handlers that keep labels and heights in step with that state. The
 * admin tabs send commands to the server and then call ShowTab again, which rebuilds the tab from
 * current state.
 */
using br=Yargis.ByteReplace;
using System;
using Microsoft.Xna.Framework.Input;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis;
using Yargis.Network;
using Gui = XEL.GUI;

internal static class ServerWindow
{
    public static Window Create()
    {
        // The window takes 75% of the parent in each direction and is offset 12.5% on each side,
        // which centers it: 12.5 + 75 + 12.5 = 100.
        Window window = new Window
        {
            Name = br.vc(1083405955),
            Title = Yargis.Global.Network.Client.ServerName,
            Style = new Style
            {
                Size = new Gui.Scalar2(Scalar._75, Scalar._75),
                Location = new Gui.Scalar2(Scalar.Pct(0.125f), Scalar.Pct(0.125f))
            }
        };
        // The tab buttons are each 30% wide and sit at y = 10 with height 30. Their x positions
        // are 10, 30% + 20 and 60% + 30. So the first ends at 30% + 10 and the second starts 10 px
        // later. The second ends at 60% + 20 and the third starts 10 px after that.
        Button serverInfoButton = new Button
        {
            Name = br.vc(1083405992),
            Style = new Style
            {
                Location = new Gui.Scalar2(10, 10),
                Size = new Gui.Scalar2(Scalar.Pct(0.3f), 30),
                TextValue = br.vc(1083405662)
            }
        };
        serverInfoButton.Events.OnLeftClick += delegate
        {
            ShowTab(window, 0);
        };
        window.Add(serverInfoButton);
        Button networkButton = new Button
        {
            Name = br.vc(1083405639),
            Style = new Style
            {
                Location = new Gui.Scalar2(new Scalar(0.3f, 20f), 10),
                Size = new Gui.Scalar2(Scalar.Pct(0.3f), 30),
                TextValue = br.vc(1083393353)
            }
        };
        networkButton.Events.OnLeftClick += delegate
        {
            ShowTab(window, 1);
        };
        window.Add(networkButton);
        // The third tab button exists only when admin login is enabled, so the admin tabs (indices
        // 2 and 3) can only be reached from here in that case.
        if (Yargis.Global.Network.Client.AdminLoginEnabled)
        {
            Button adminButton = new Button
            {
                Name = br.vc(1083405685),
                Style = new Style
                {
                    Location = new Gui.Scalar2(new Scalar(0.6f, 30f), 10),
                    Size = new Gui.Scalar2(Scalar.Pct(0.3f), 30),
                    TextValue = br.vc(1083405592)
                }
            };
            adminButton.Events.OnLeftClick += delegate
            {
                // IsAdmin is nullable. Both null (no answer yet) and false fall back to the login
                // tab (2), and only a confirmed true opens the admin tab (3).
                ShowTab(window, Yargis.Global.Network.Client.IsAdmin.GetValueOrDefault() ? 3 : 2);
            };
            window.Add(adminButton);
        }
        // The first panel uses the same placement as the ones ShowTab adds later: 10 px in from
        // the left and 50 px down, just below the 30 px buttons at y = 10. It is 30 px narrower
        // and 60 px shorter than the window.
        Panel panel = new Panel();
        panel.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 50f));
        panel.Style.Size = new Gui.Scalar2(new Scalar(1f, -30f), new Scalar(1f, -60f));
        window.Add(panel);
        BuildServerInfoTab(panel);
        return window;
    }

    /// <summary>
    /// Replaces the current tab content. Every tab switch, including the rebuilds that the admin
    /// tabs trigger after sending a command, comes through here. Because each call builds brand-new
    /// controls, text typed into the old tab and its dropdown selections are lost.
    /// </summary>
    private static void ShowTab(Window window, int index)
    {
        ControlSelector controlSelector = ControlSelector.Parse(br.vc(1083405588));
        Control control = controlSelector.Get(window);
        // The selector may find nothing. The null-conditional call skips the destroy in that case,
        // and a new panel is still added.
        control?.Destroy();
        Panel panel = new Panel();
        panel.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 50f));
        panel.Style.Size = new Gui.Scalar2(new Scalar(1f, -30f), new Scalar(1f, -60f));
        window.Add(panel);
        switch (index)
        {
            case 0:
                BuildServerInfoTab(panel);
                break;
            case 1:
                BuildNetworkTab(panel);
                break;
            case 2:
                BuildAdminLoginTab(panel, window);
                break;
            case 3:
                BuildAdminTab(panel, window);
                break;
            // Only indices 0 to 3 are valid. Any other index throws after the new, still empty
            // panel has already been added to the window.
            default:
                throw new InvalidOperationException(br.vc(1083405624));
        }
    }

    /// <summary>
    /// Every builder assigns the same Name and Group to its panel, so each tab's panel carries the
    /// same identifiers whichever tab is shown.
    /// </summary>
    private static void BuildServerInfoTab(Panel panel)
    {
        panel.Name = br.vc(1083405615);
        panel.Group = br.vc(1083384066);
        panel.Text = Yargis.Global.Network.Client.ServerName;
        panel.Style.OverflowY = OverflowMode.Scroll;
        Label label = new Label();
        label.Name = br.vc(1083394775);
        label.Text = string.Empty;
        string text = Yargis.Global.Network.Client.MessageOfTheDay;
        // The replacement is applied once, when the tab is built. If MessageOfTheDay changes
        // later, this label keeps the old text until the tab is rebuilt.
        text = text.Replace(br.vc(1083387365), br.vc(1083383825));
        label.Text = text;
        label.Style.Width = new Scalar(1f, -20f);
        label.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 25f));
        label.Style.TextWrap = true;
        label.Style.TextAlignVert = VerticalAlign.Top;
        // On each update the label's height is set to the wrapped height of its text. This lets
        // the scrolling panel know how tall the content is.
        label.Events.OnUpdate += delegate
        {
            // This reverses the replacement made for display, so the text is measured in the same
            // form that MessageOfTheDay arrived in.
            string measuredText = label.Text.Replace(br.vc(1083383825), br.vc(1083387365));
            // The wrap width is the panel's rendered width minus 20. This matches the label's
            // width of 100% − 20, so the measured height is the height the label actually needs.
            float height = Gui.Layers.TextLayer.Measure(label.CascadedStyle.Text.SFont, measuredText, true, (float)(panel.RenderStyle.Width - 20f), 1f).Y;
            // The height is written only when the measured value differs, so a stable text leaves
            // the style untouched from one update to the next.
            if (label.Style.Height != (Scalar)height)
            {
                label.Style.Height = (Scalar)height;
            }
        };
        panel.Add(label);
    }

    private static void BuildNetworkTab(Panel panel)
    {
        panel.Name = br.vc(1083405615);
        panel.Group = br.vc(1083384066);
        panel.Text = br.vc(1083405778);
        panel.Style.OverflowY = OverflowMode.Scroll;
        Label label = new Label();
        label.Name = br.vc(1083394775);
        label.Text = string.Empty;
        label.Style.Width = new Scalar(1f, -20f);
        label.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 25f));
        label.Style.TextWrap = true;
        label.Style.TextAlignVert = VerticalAlign.Top;
        // Unlike the server info tab, this label's text is rebuilt from live state on every
        // update, so ping and player figures stay current while the tab is open.
        label.Events.OnUpdate += delegate
        {
            // The sync rate is derived from the delay between ship syncs. For example,
            // ShipSyncDelayMs = 50 gives 1000 / 50 = 20 per second. The ping average and deviation
            // are rounded to two decimals, and the last argument is filled only when this process
            // is the server.
            string text = string.Format(br.vc(1083406121).Replace(br.vc(1083387365), br.vc(1083383825)), Yargis.Global.Network.Client.RemoteHost(), Yargis.Global.Network.Client.RemotePort(), 1000f / Yargis.Global.Network.ShipSyncDelayMs, Math.Round(Yargis.Global.Network.Client.PingAverageTime.TotalMilliseconds, 2), Math.Round((double)Yargis.Global.Network.Client.PingCurrentDeviation, 2), Yargis.Global.Network.Client.RemoteVersion, Yargis.Global.Network.IsServer ? br.vc(1083406224) : string.Empty);
            text += br.vc(1083394707);
            for (int i = 0; i < Yargis.Global.Session.Players.Count; i++)
            {
                Player player = Yargis.Global.Session.Players[i];
                // Only players with a nonzero Location and a human player type get a ping line, so
                // other session entries are left out of this list.
                if (player.Location != 0 && PlayerTypeExt.IsHuman(player.PlayerType))
                {
                    text += string.Format(br.vc(1083406270), player.Name, Math.Round((double)player.NetPing, 2));
                }
            }
            // The text is assigned only when it has changed, so a stable text leaves the label
            // untouched.
            if (label.Text != text)
            {
                label.Text = text;
            }
            // The height is measured the same way as in the server info tab, after the display
            // replacement is reversed.
            string measuredText = label.Text.Replace(br.vc(1083383825), br.vc(1083387365));
            float height = Gui.Layers.TextLayer.Measure(label.CascadedStyle.Text.SFont, measuredText, true, (float)(panel.RenderStyle.Width - 20f), 1f).Y;
            if (label.Style.Height != (Scalar)height)
            {
                label.Style.Height = (Scalar)height;
            }
        };
        panel.Add(label);
        if (Yargis.Global.Settings.UIShowAdvancedNetworkButtons)
        {
            Button pingButton = new Button
            {
                Text = br.vc(1083392327)
            };
            pingButton.Style.Size = new Gui.Scalar2((Scalar)60f, (Scalar)30);
            // The ping button is anchored to the bottom of the panel: y = 100% − 40 places its 30
            // px height 10 px above the bottom edge.
            pingButton.Style.Location = new Gui.Scalar2((Scalar)10f, new Scalar(1f, -40f));
            pingButton.Events.OnLeftClick += delegate
            {
                Yargis.Global.Network.Client.UdpPing();
            };
            panel.Add(pingButton);
        }
    }

    private static void BuildAdminLoginTab(Panel panel, Window window)
    {
        panel.Name = br.vc(1083405615);
        panel.Group = br.vc(1083384066);
        panel.Text = br.vc(1083405592);
        panel.Style.OverflowY = OverflowMode.Scroll;
        // The status label is created first because the login handler below captures it, but it is
        // positioned and added to the panel last.
        Label statusLabel = new Label
        {
            Name = br.vc(1083405764),
            Text = string.Empty
        };
        Label label2 = new Label
        {
            Name = br.vc(1083394775),
            Text = br.vc(1083405803)
        };
        label2.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), 30);
        label2.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 25f));
        panel.Add(label2);
        TextBox passwordBox = new TextBox();
        passwordBox.Style.Size = new Gui.Scalar2((Scalar)200f, (Scalar)30);
        passwordBox.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)60);
        passwordBox.IsPassword = true;
        panel.Add(passwordBox);
        Button loginButton = new Button
        {
            Text = br.vc(1083405719),
            Group = Button.ACCEPT_BUTTON_GROUP
        };
        loginButton.Style.Size = new Gui.Scalar2((Scalar)60f, (Scalar)30);
        loginButton.Style.Location = new Gui.Scalar2((Scalar)215, (Scalar)60);
        // The password is read from the box's TextValue and the box is cleared before the login is
        // sent. The status label then shows a message until a reply updates IsAdmin.
        loginButton.Events.OnLeftClick += delegate
        {
            string textValue = passwordBox.Style.TextValue;
            passwordBox.ClearText();
            TransmitNetworkGame.SendAdminLogin(textValue);
            statusLabel.Text = br.vc(1083406241);
        };
        panel.Add(loginButton);
        statusLabel.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        statusLabel.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 100f));
        // This handler polls IsAdmin on every update. While it is null, nothing changes.
        statusLabel.Events.OnUpdate += delegate
        {
            if (Yargis.Global.Network.Client.IsAdmin.HasValue)
            {
                // Null is excluded above, so this picks between the two messages for true and
                // false.
                string text = (Yargis.Global.Network.Client.IsAdmin == true) ? br.vc(1083405939) : br.vc(1083405909);
                if (statusLabel.Text != text)
                {
                    statusLabel.Text = text;
                }
                if (Yargis.Global.Network.Client.IsAdmin == true)
                {
                    // A confirmed login switches straight to the admin tab. That rebuild replaces
                    // this tab's panel.
                    ShowTab(window, 3);
                }
            }
        };
        panel.Add(statusLabel);
    }

    private static void BuildAdminTab(Panel panel, Window window)
    {
        panel.Name = br.vc(1083405615);
        panel.Group = br.vc(1083384066);
        panel.Text = br.vc(1083405592);
        panel.Style.OverflowY = OverflowMode.Scroll;
        // rowY is the running y offset. Each row adds 35, a 30 px control plus a 5 px gap.
        float rowY = 25f;
        if (Yargis.Global.Network.Client.AdminRemoteConsole)
        {
            Label label = new Label
            {
                Text = br.vc(1083405699)
            };
            label.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
            label.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, rowY));
            panel.Add(label);
            rowY += 35f;
            // The console box is 400 px wide starting at x = 10, so it ends at 410. The send
            // button at x = 415 leaves a 5 px gap.
            TextBox consoleBox = new TextBox();
            consoleBox.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
            consoleBox.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
            panel.Add(consoleBox);
            Button consoleSendButton = new Button
            {
                Text = br.vc(1083405749)
            };
            consoleSendButton.Style.Size = new Gui.Scalar2((Scalar)120f, (Scalar)30);
            consoleSendButton.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)rowY);
            consoleSendButton.Events.OnLeftClick += delegate
            {
                string message = consoleBox.Text;
                consoleBox.ClearText();
                // The console text is sent to the server even when it is empty, because there is
                // no check before sending.
                Yargis.Global.Network.Client.SendToServer(Command.ADMINREMOTE, message);
            };
            panel.Add(consoleSendButton);
            // Pressing Enter in the box raises the send button's event, the same event a click
            // does, and then sets SkipUIInput. Every Enter handler in this tab follows this
            // pattern.
            consoleBox.Events.OnKeyPress += delegate
            {
                if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
                {
                    consoleSendButton.Events.Invoke(br.vc(1083383916), consoleBox);
                    Yargis.GUI.UIInput.SkipUIInput = true;
                }
            };
            rowY += 35f;
        }
        // The three header labels are placed over three columns at x = 10, 240 and 470. The row
        // below has the player menu (10 to 235), the reason box (240 to 465) and the ban length
        // menu (470 to 670).
        Label label2 = new Label
        {
            Text = br.vc(1083405735)
        };
        label2.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label2.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        panel.Add(label2);
        Label label3 = new Label
        {
            Text = br.vc(1083405386)
        };
        label3.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label3.Style.Location = new Gui.Scalar2((Scalar)240, (Scalar)rowY);
        panel.Add(label3);
        Label label4 = new Label
        {
            Text = br.vc(1083405433)
        };
        label4.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label4.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)rowY);
        panel.Add(label4);
        rowY += 35f;
        DropDownMenu playerMenu = new DropDownMenu();
        playerMenu.Style.Size = new Gui.Scalar2((Scalar)225f, (Scalar)30);
        playerMenu.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        playerMenu.SetItemHeight(40f);
        playerMenu.InitialText = br.vc(1083405423);
        // Every player in the session is listed by name, with no filter, unlike the network tab's
        // ping list.
        foreach (Player item in Yargis.Global.Session.Players)
        {
            playerMenu.AddItem(item.Name);
        }
        panel.Add(playerMenu);
        TextBox reasonBox = new TextBox();
        reasonBox.Style.Size = new Gui.Scalar2((Scalar)225f, (Scalar)30);
        reasonBox.Style.Location = new Gui.Scalar2((Scalar)240f, (Scalar)rowY);
        panel.Add(reasonBox);
        DropDownMenu banLengthMenu = new DropDownMenu();
        banLengthMenu.Style.Size = new Gui.Scalar2((Scalar)200, (Scalar)30);
        banLengthMenu.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)rowY);
        banLengthMenu.SetItemHeight(40f);
        banLengthMenu.InitialText = br.vc(1083405334);
        // Each ban length item stores its duration in its own style under a shared key. The ban
        // handler reads it back from there. The last item stores TimeSpan.Zero.
        banLengthMenu.AddItem(br.vc(1083405373)).Style.Set(br.vc(1083405923), TimeSpan.FromMinutes(1.0));
        banLengthMenu.AddItem(br.vc(1083405356)).Style.Set(br.vc(1083405923), TimeSpan.FromMinutes(5.0));
        banLengthMenu.AddItem(br.vc(1083405532)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(1.0));
        banLengthMenu.AddItem(br.vc(1083405512)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(3.0));
        banLengthMenu.AddItem(br.vc(1083405509)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(7.0));
        banLengthMenu.AddItem(br.vc(1083405558)).Style.Set(br.vc(1083405923), TimeSpan.Zero);
        panel.Add(banLengthMenu);
        rowY += 35f;
        // The kick button sits under the ban length column, at 470 to 570. The ban button starts 5
        // px later at 575.
        Button kickButton = new Button
        {
            Text = br.vc(1083396803)
        };
        kickButton.Style.Size = new Gui.Scalar2((Scalar)100f, (Scalar)30);
        kickButton.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)rowY);
        kickButton.Events.OnLeftClick += delegate
        {
            // A kick needs only a selected player. The reason is sent as it is, even if it is
            // empty. Rebuilding the tab afterward refreshes the player list and clears the inputs.
            if (playerMenu.SelectedDisplay != null)
            {
                Yargis.Global.Network.Client.SendToServer(Command.KICK, playerMenu.SelectedDisplay.Text, reasonBox.Text);
                ShowTab(window, 3);
            }
        };
        panel.Add(kickButton);
        reasonBox.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                kickButton.Events.Invoke(br.vc(1083383916), reasonBox);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        Button banButton = new Button
        {
            Text = br.vc(1083405541)
        };
        banButton.Style.Size = new Gui.Scalar2((Scalar)80f, (Scalar)30);
        banButton.Style.Location = new Gui.Scalar2((Scalar)575, (Scalar)rowY);
        banButton.Events.OnLeftClick += delegate
        {
            // A ban needs both a player and a length. Nothing is sent until the yes or no dialog
            // is answered.
            if (playerMenu.SelectedDisplay != null && banLengthMenu.SelectedDisplay != null)
            {
                DialogWindow dialogWindow = DialogWindow.YesNo(Yargis.Global.GUI.Screen, br.vc(1083405840) + playerMenu.SelectedDisplay.Text, br.vc(1083405887), 450, 200);
                dialogWindow.Events.OnDialogResponse += delegate
                {
                    if (dialogWindow.ResponseBool)
                    {
                        // The selections are read when the dialog is answered, not when the button
                        // was clicked. The duration is sent as ticks. For example, 5 minutes is 5
                        // × 60 × 10,000,000 = 3,000,000,000 ticks, and the zero item sends 0.
                        Yargis.Global.Network.Client.SendToServer(Command.ADMINBANIP, playerMenu.SelectedDisplay.Text, reasonBox.Text, banLengthMenu.SelectedDisplay.Style.GetAs<TimeSpan>(br.vc(1083405923)).Ticks);
                        ShowTab(window, 3);
                    }
                };
            }
        };
        panel.Add(banButton);
        rowY += 35f;
        Label label5 = new Label
        {
            Text = br.vc(1083405459)
        };
        label5.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label5.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        panel.Add(label5);
        rowY += 35f;
        TextBox broadcastBox = new TextBox();
        broadcastBox.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
        broadcastBox.Style.Location = new Gui.Scalar2((Scalar)10f, (Scalar)rowY);
        panel.Add(broadcastBox);
        Button broadcastButton = new Button
        {
            Text = br.vc(1083405444)
        };
        broadcastButton.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        broadcastButton.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)rowY);
        broadcastButton.Events.OnLeftClick += delegate
        {
            // An empty broadcast is ignored. The box is cleared only after a successful send, and
            // the tab is not rebuilt, so other inputs keep their values.
            if (!string.IsNullOrEmpty(broadcastBox.Text))
            {
                Yargis.Global.Network.Client.SendToServer(Command.ADMINMESSAGE, broadcastBox.Text);
                broadcastBox.ClearText();
            }
        };
        panel.Add(broadcastButton);
        broadcastBox.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                broadcastButton.Events.Invoke(br.vc(1083383916), broadcastBox);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        rowY += 35f;
        Label label6 = new Label
        {
            Text = br.vc(1083405483)
        };
        label6.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label6.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        panel.Add(label6);
        rowY += 35f;
        TextBox levelNameBox = new TextBox();
        levelNameBox.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
        levelNameBox.Style.Location = new Gui.Scalar2((Scalar)10f, (Scalar)rowY);
        panel.Add(levelNameBox);
        Button changeLevelButton = new Button
        {
            Text = br.vc(1083405151)
        };
        changeLevelButton.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        changeLevelButton.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)rowY);
        changeLevelButton.Events.OnLeftClick += delegate
        {
            // An empty level name is ignored. Otherwise the command is sent and the tab is
            // rebuilt.
            if (!string.IsNullOrEmpty(levelNameBox.Text))
            {
                Yargis.Global.Network.Client.SendToServer(Command.ADMINCHANGELEVEL, levelNameBox.Text);
                ShowTab(window, 3);
            }
        };
        panel.Add(changeLevelButton);
        levelNameBox.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                changeLevelButton.Events.Invoke(br.vc(1083383916), levelNameBox);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        rowY += 35f;
        Label listIpsLabel = new Label
        {
            Text = br.vc(1083405122)
        };
        listIpsLabel.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        listIpsLabel.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        panel.Add(listIpsLabel);
        rowY += 35f;
        Button listIpsButton = new Button
        {
            Text = br.vc(1083405173)
        };
        listIpsButton.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        listIpsButton.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)rowY);
        listIpsButton.Events.OnLeftClick += delegate
        {
            // Listing IPs sends the command with no arguments and changes nothing on this tab.
            Yargis.Global.Network.Client.SendToServer(Command.ADMINLISTIPS);
        };
        panel.Add(listIpsButton);
        rowY += 35f;
        // Together with the += above, these two steps move rowY back to the list-IPs label's row.
        // The reload-bans label then sits beside it at x = 180, and after the next += 35 its
        // button lands beside the list-IPs button. The list-IPs button runs from 10 to 170,
        // leaving a 10 px gap.
        rowY -= 35f;
        rowY -= 35f;
        Label reloadBansLabel = new Label
        {
            Text = br.vc(1083405087)
        };
        reloadBansLabel.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        reloadBansLabel.Style.Location = new Gui.Scalar2((Scalar)180, (Scalar)rowY);
        panel.Add(reloadBansLabel);
        rowY += 35f;
        Button reloadBansButton = new Button
        {
            Text = br.vc(1083405062)
        };
        reloadBansButton.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        reloadBansButton.Style.Location = new Gui.Scalar2((Scalar)180, (Scalar)rowY);
        reloadBansButton.Events.OnLeftClick += delegate
        {
            Yargis.Global.Network.Client.SendToServer(Command.ADMINRELOADBANS);
        };
        panel.Add(reloadBansButton);
        rowY += 35f;
    }
}
