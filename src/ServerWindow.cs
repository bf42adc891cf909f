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
        // At 75% size with a 12.5% offset on each axis, the window leaves 12.5% on both sides:
        // 12.5 + 75 + 12.5 = 100.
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
        // The admin tab button appears only when the server enables admin login.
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
                // IsAdmin is a nullable flag. Null (no answer yet) and false both open the login
                // tab (2); only a confirmed true opens the admin tab (3).
                ShowTab(window, Yargis.Global.Network.Client.IsAdmin.GetValueOrDefault() ? 3 : 2);
            };
            window.Add(adminButton);
        }
        Panel panel = new Panel();
        // The content panel sits 50 px down, below the 30 px tab buttons. Its size of (100% - 30,
        // 100% - 60) keeps it inside the window. ShowTab repeats these numbers, so both must
        // change together.
        panel.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 50f));
        panel.Style.Size = new Gui.Scalar2(new Scalar(1f, -30f), new Scalar(1f, -60f));
        window.Add(panel);
        BuildServerInfoTab(panel);
        return window;
    }

    private static void ShowTab(Window window, int index)
    {
        ControlSelector controlSelector = ControlSelector.Parse(br.vc(1083405588));
        Control control = controlSelector.Get(window);
        // Only one content panel exists at a time. The current one is found and destroyed before
        // the new one is added, so switching tabs never stacks panels.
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
            default:
                // Only indexes 0 to 3 have a builder. Any other value is a programming error, not
                // a user state.
                throw new InvalidOperationException(br.vc(1083405624));
        }
    }

    private static void BuildServerInfoTab(Panel panel)
    {
        // Every tab builder gives its panel this same Name and Group. That lets ShowTab find and
        // replace whichever tab is showing through one selector.
        panel.Name = br.vc(1083405615);
        panel.Group = br.vc(1083384066);
        panel.Text = Yargis.Global.Network.Client.ServerName;
        panel.Style.OverflowY = OverflowMode.Scroll;
        Label label = new Label();
        label.Name = br.vc(1083394775);
        label.Text = string.Empty;
        // Newline markers in the message of the day are swapped for the form the label renders.
        // The height update below swaps them back before measuring.
        string text = Yargis.Global.Network.Client.MessageOfTheDay;
        text = text.Replace(br.vc(1083387365), br.vc(1083383825));
        label.Text = text;
        label.Style.Width = new Scalar(1f, -20f);
        label.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 25f));
        label.Style.TextWrap = true;
        label.Style.TextAlignVert = VerticalAlign.Top;
        label.Events.OnUpdate += delegate
        {
            string measuredText = label.Text.Replace(br.vc(1083383825), br.vc(1083387365));
            // Text is measured at the panel width minus 20, which matches the label's Width of
            // (100%, -20). The label grows with wrapped text, and the panel's vertical scroll can
            // reach all of it.
            float height = Gui.Layers.TextLayer.Measure(label.CascadedStyle.Text.SFont, measuredText, true, (float)(panel.RenderStyle.Width - 20f), 1f).Y;
            // Height is written only on change, so an unchanged size causes no restyle on each
            // update.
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
        label.Events.OnUpdate += delegate
        {
            // The third value is sync updates per second, for example a 50 ms ShipSyncDelayMs
            // gives 1000 / 50 = 20. The division is in float, so a zero delay gives infinity
            // rather than an exception. The last value is filled only when this machine is the
            // server.
            string text = string.Format(br.vc(1083406121).Replace(br.vc(1083387365), br.vc(1083383825)), Yargis.Global.Network.Client.RemoteHost(), Yargis.Global.Network.Client.RemotePort(), 1000f / Yargis.Global.Network.ShipSyncDelayMs, Math.Round(Yargis.Global.Network.Client.PingAverageTime.TotalMilliseconds, 2), Math.Round((double)Yargis.Global.Network.Client.PingCurrentDeviation, 2), Yargis.Global.Network.Client.RemoteVersion, Yargis.Global.Network.IsServer ? br.vc(1083406224) : string.Empty);
            text += br.vc(1083394707);
            // The text is rebuilt on every update, so joins, leaves and ping changes appear live.
            for (int i = 0; i < Yargis.Global.Session.Players.Count; i++)
            {
                Player player = Yargis.Global.Session.Players[i];
                // Only players with a nonzero Location and a human PlayerType get a ping line.
                if (player.Location != 0 && PlayerTypeExt.IsHuman(player.PlayerType))
                {
                    text += string.Format(br.vc(1083406270), player.Name, Math.Round((double)player.NetPing, 2));
                }
            }
            // The label is reassigned only when the text changed, which avoids reformatting
            // identical content each frame.
            if (label.Text != text)
            {
                label.Text = text;
            }
            string measuredText = label.Text.Replace(br.vc(1083383825), br.vc(1083387365));
            float height = Gui.Layers.TextLayer.Measure(label.CascadedStyle.Text.SFont, measuredText, true, (float)(panel.RenderStyle.Width - 20f), 1f).Y;
            if (label.Style.Height != (Scalar)height)
            {
                label.Style.Height = (Scalar)height;
            }
        };
        panel.Add(label);
        // This extra button exists only when the advanced network setting is on.
        if (Yargis.Global.Settings.UIShowAdvancedNetworkButtons)
        {
            Button pingButton = new Button
            {
                Text = br.vc(1083392327)
            };
            pingButton.Style.Size = new Gui.Scalar2((Scalar)60f, (Scalar)30);
            // (100%, -40) anchors the button 40 px above the panel's bottom edge, whatever the
            // panel height.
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
        loginButton.Events.OnLeftClick += delegate
        {
            string textValue = passwordBox.Style.TextValue;
            // The box is cleared before the send, so the password does not stay in the control
            // after it is submitted.
            passwordBox.ClearText();
            TransmitNetworkGame.SendAdminLogin(textValue);
            statusLabel.Text = br.vc(1083406241);
        };
        panel.Add(loginButton);
        statusLabel.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        statusLabel.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, 100f));
        statusLabel.Events.OnUpdate += delegate
        {
            // While IsAdmin is null the login reply has not arrived, so the status text set by the
            // button stays as it is.
            if (Yargis.Global.Network.Client.IsAdmin.HasValue)
            {
                string text = (Yargis.Global.Network.Client.IsAdmin == true) ? br.vc(1083405939) : br.vc(1083405909);
                // Text is assigned only when it differs, so the label is not reset on every frame.
                if (statusLabel.Text != text)
                {
                    statusLabel.Text = text;
                }
                if (Yargis.Global.Network.Client.IsAdmin == true)
                {
                    // This swaps out the very panel this handler belongs to. It runs on the first
                    // update after login succeeds, so the admin controls appear without another
                    // click.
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
        // num is the running y offset. Each row adds 35, a 30 px control plus a 5 px gap.
        float num = 25f;
        // The remote console row is added only when the server allows it. Otherwise every later
        // row starts 70 px higher.
        if (Yargis.Global.Network.Client.AdminRemoteConsole)
        {
            Label label = new Label
            {
                Text = br.vc(1083405699)
            };
            label.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
            label.Style.Location = new Gui.Scalar2(new Scalar(0f, 10f), new Scalar(0f, num));
            panel.Add(label);
            num += 35f;
            TextBox textBox = new TextBox();
            textBox.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
            textBox.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
            panel.Add(textBox);
            Button button = new Button
            {
                Text = br.vc(1083405749)
            };
            button.Style.Size = new Gui.Scalar2((Scalar)120f, (Scalar)30);
            button.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)num);
            button.Events.OnLeftClick += delegate
            {
                string message = textBox.Text;
                textBox.ClearText();
                Yargis.Global.Network.Client.SendToServer(Command.ADMINREMOTE, message);
            };
            panel.Add(button);
            // Enter fires the same click handler as the button. SkipUIInput then stops the same
            // key press from also being handled as game input.
            textBox.Events.OnKeyPress += delegate
            {
                if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
                {
                    button.Events.Invoke(br.vc(1083383916), textBox);
                    Yargis.GUI.UIInput.SkipUIInput = true;
                }
            };
            num += 35f;
        }
        Label label2 = new Label
        {
            Text = br.vc(1083405735)
        };
        label2.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label2.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        panel.Add(label2);
        Label label3 = new Label
        {
            Text = br.vc(1083405386)
        };
        label3.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label3.Style.Location = new Gui.Scalar2((Scalar)240, (Scalar)num);
        panel.Add(label3);
        Label label4 = new Label
        {
            Text = br.vc(1083405433)
        };
        label4.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label4.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)num);
        panel.Add(label4);
        num += 35f;
        DropDownMenu dropDownMenu = new DropDownMenu();
        dropDownMenu.Style.Size = new Gui.Scalar2((Scalar)225f, (Scalar)30);
        dropDownMenu.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        dropDownMenu.SetItemHeight(40f);
        dropDownMenu.InitialText = br.vc(1083405423);
        // The player list is read once, when the tab is built. Kick and ban rebuild the tab
        // through ShowTab(window, 3) so the list reflects the change.
        foreach (Player item in Yargis.Global.Session.Players)
        {
            dropDownMenu.AddItem(item.Name);
        }
        panel.Add(dropDownMenu);
        TextBox textBox2 = new TextBox();
        textBox2.Style.Size = new Gui.Scalar2((Scalar)225f, (Scalar)30);
        textBox2.Style.Location = new Gui.Scalar2((Scalar)240f, (Scalar)num);
        panel.Add(textBox2);
        DropDownMenu dropDownMenu2 = new DropDownMenu();
        dropDownMenu2.Style.Size = new Gui.Scalar2((Scalar)200, (Scalar)30);
        dropDownMenu2.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)num);
        dropDownMenu2.SetItemHeight(40f);
        dropDownMenu2.InitialText = br.vc(1083405334);
        // Each ban length is stored on its item's style under one key and read back when the ban
        // is sent.
        dropDownMenu2.AddItem(br.vc(1083405373)).Style.Set(br.vc(1083405923), TimeSpan.FromMinutes(1.0));
        dropDownMenu2.AddItem(br.vc(1083405356)).Style.Set(br.vc(1083405923), TimeSpan.FromMinutes(5.0));
        dropDownMenu2.AddItem(br.vc(1083405532)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(1.0));
        dropDownMenu2.AddItem(br.vc(1083405512)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(3.0));
        dropDownMenu2.AddItem(br.vc(1083405509)).Style.Set(br.vc(1083405923), TimeSpan.FromDays(7.0));
        // The last choice carries TimeSpan.Zero, which is sent as 0 ticks.
        dropDownMenu2.AddItem(br.vc(1083405558)).Style.Set(br.vc(1083405923), TimeSpan.Zero);
        panel.Add(dropDownMenu2);
        num += 35f;
        Button button2 = new Button
        {
            Text = br.vc(1083396803)
        };
        button2.Style.Size = new Gui.Scalar2((Scalar)100f, (Scalar)30);
        button2.Style.Location = new Gui.Scalar2((Scalar)470, (Scalar)num);
        button2.Events.OnLeftClick += delegate
        {
            // Kick needs a selected player. The reason box may be empty.
            if (dropDownMenu.SelectedDisplay != null)
            {
                Yargis.Global.Network.Client.SendToServer(Command.KICK, dropDownMenu.SelectedDisplay.Text, textBox2.Text);
                ShowTab(window, 3);
            }
        };
        panel.Add(button2);
        textBox2.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                button2.Events.Invoke(br.vc(1083383916), textBox2);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        Button button3 = new Button
        {
            Text = br.vc(1083405541)
        };
        button3.Style.Size = new Gui.Scalar2((Scalar)80f, (Scalar)30);
        button3.Style.Location = new Gui.Scalar2((Scalar)575, (Scalar)num);
        button3.Events.OnLeftClick += delegate
        {
            // Ban needs both a player and a duration. Without either, no confirmation is shown.
            if (dropDownMenu.SelectedDisplay != null && dropDownMenu2.SelectedDisplay != null)
            {
                DialogWindow dialogWindow = DialogWindow.YesNo(Yargis.Global.GUI.Screen, br.vc(1083405840) + dropDownMenu.SelectedDisplay.Text, br.vc(1083405887), 450, 200);
                dialogWindow.Events.OnDialogResponse += delegate
                {
                    if (dialogWindow.ResponseBool)
                    {
                        // The duration travels as ticks: 1 minute is 600,000,000 ticks and 1 day
                        // is 864,000,000,000. The selections are read when the answer arrives, not
                        // when the dialog opens.
                        Yargis.Global.Network.Client.SendToServer(Command.ADMINBANIP, dropDownMenu.SelectedDisplay.Text, textBox2.Text, dropDownMenu2.SelectedDisplay.Style.GetAs<TimeSpan>(br.vc(1083405923)).Ticks);
                        ShowTab(window, 3);
                    }
                };
            }
        };
        panel.Add(button3);
        num += 35f;
        Label label5 = new Label
        {
            Text = br.vc(1083405459)
        };
        label5.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label5.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        panel.Add(label5);
        num += 35f;
        TextBox textBox3 = new TextBox();
        textBox3.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
        textBox3.Style.Location = new Gui.Scalar2((Scalar)10f, (Scalar)num);
        panel.Add(textBox3);
        Button button4 = new Button
        {
            Text = br.vc(1083405444)
        };
        button4.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        button4.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)num);
        button4.Events.OnLeftClick += delegate
        {
            // Empty broadcasts are ignored, and the box is cleared only after a send.
            if (!string.IsNullOrEmpty(textBox3.Text))
            {
                Yargis.Global.Network.Client.SendToServer(Command.ADMINMESSAGE, textBox3.Text);
                textBox3.ClearText();
            }
        };
        panel.Add(button4);
        textBox3.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                button4.Events.Invoke(br.vc(1083383916), textBox3);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        num += 35f;
        Label label6 = new Label
        {
            Text = br.vc(1083405483)
        };
        label6.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label6.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        panel.Add(label6);
        num += 35f;
        TextBox textBox4 = new TextBox();
        textBox4.Style.Size = new Gui.Scalar2((Scalar)400f, (Scalar)30);
        textBox4.Style.Location = new Gui.Scalar2((Scalar)10f, (Scalar)num);
        panel.Add(textBox4);
        Button button5 = new Button
        {
            Text = br.vc(1083405151)
        };
        button5.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        button5.Style.Location = new Gui.Scalar2((Scalar)415, (Scalar)num);
        button5.Events.OnLeftClick += delegate
        {
            // An empty level name sends nothing. After a send the tab is rebuilt, which also
            // clears the box.
            if (!string.IsNullOrEmpty(textBox4.Text))
            {
                Yargis.Global.Network.Client.SendToServer(Command.ADMINCHANGELEVEL, textBox4.Text);
                ShowTab(window, 3);
            }
        };
        panel.Add(button5);
        textBox4.Events.OnKeyPress += delegate
        {
            if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
            {
                button5.Events.Invoke(br.vc(1083383916), textBox4);
                Yargis.GUI.UIInput.SkipUIInput = true;
            }
        };
        num += 35f;
        Label label7 = new Label
        {
            Text = br.vc(1083405122)
        };
        label7.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label7.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        panel.Add(label7);
        num += 35f;
        Button button6 = new Button
        {
            Text = br.vc(1083405173)
        };
        button6.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        button6.Style.Location = new Gui.Scalar2((Scalar)10, (Scalar)num);
        button6.Events.OnLeftClick += delegate
        {
            Yargis.Global.Network.Client.SendToServer(Command.ADMINLISTIPS);
        };
        panel.Add(button6);
        num += 35f;
        // This steps back two rows, so the reload-bans label and button sit at x = 180 on the same
        // rows as the list-IPs label and button.
        num -= 35f;
        num -= 35f;
        Label label8 = new Label
        {
            Text = br.vc(1083405087)
        };
        label8.Style.Size = new Gui.Scalar2(new Scalar(1f, -20f), (Scalar)30);
        label8.Style.Location = new Gui.Scalar2((Scalar)180, (Scalar)num);
        panel.Add(label8);
        num += 35f;
        Button button7 = new Button
        {
            Text = br.vc(1083405062)
        };
        button7.Style.Size = new Gui.Scalar2((Scalar)160f, (Scalar)30);
        button7.Style.Location = new Gui.Scalar2((Scalar)180, (Scalar)num);
        button7.Events.OnLeftClick += delegate
        {
            Yargis.Global.Network.Client.SendToServer(Command.ADMINRELOADBANS);
        };
        panel.Add(button7);
        num += 35f;
    }
}
