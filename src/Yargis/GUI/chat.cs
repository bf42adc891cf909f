/*
 * Builds the chat panel used both outside a match and during play: a message area, a text box and
 * a send button. On each update the message area drains Global.Session.Messages, turns each
 * message into a panel, stacks it at the bottom by moving older panels up, and caps the count at
 * NetChatMaxHistory. Typed text is sent through TransmitNetworkGame.SendChat on Enter or a click.
 * In game the panel is transparent, messages fade in and out over time, and the input row starts
 * hidden and hides again after Enter, Escape, a click or losing focus.
 */
using br=Yargis.ByteReplace;
namespace Yargis.GUI
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using System;
    using XEL;
    using XEL.GUI;
    using XEL.GUI.Controls;
    using Yargis.Network;

    public static class Chat
    {
        /// <summary>
        /// inGame picks one of two layouts: a grouped panel with a scrolling history, or a
        /// transparent overlay with fading messages and a hidable input row.
        /// </summary>
        public static global::XEL.GUI.Control CreateChatBox(global::XEL.GUI.Scalar x, global::XEL.GUI.Scalar y, global::XEL.GUI.Scalar w, global::XEL.GUI.Scalar h, bool inGame)
        {
            Panel chatPanel = Yargis.GUI.Screens.BaseScreen.CreatePanel(string.Empty, br.vc(1083384166), x, y, w, h);
            if (inGame)
            {
                chatPanel.Style.BackColor = ColorHelp.ToRGB(Color.Transparent);
            }
            else
            {
                chatPanel.Group = br.vc(1083384066);
            }
            global::XEL.GUI.Controls.TextBox textChatBox = new global::XEL.GUI.Controls.TextBox {
                Name = br.vc(1083384114)
            };
            global::XEL.GUI.Controls.Button buttonSend = new global::XEL.GUI.Controls.Button {
                Name = br.vc(1083384097)
            };
            if (!inGame)
            {
                global::XEL.GUI.Controls.Panel dialog = new global::XEL.GUI.Controls.Panel {
                    Name = br.vc(1083384264)
                };
                dialog.Style = new global::XEL.GUI.Style {
                    // Fills the width and all but the bottom 45 pixels of height, leaving room for
                    // the 30-pixel input row placed 35 pixels above the bottom.
                    Size = new global::XEL.GUI.Scalar2(new global::XEL.GUI.Scalar(1f, 0f), new global::XEL.GUI.Scalar(1f, -45f)),
                    Location = new global::XEL.GUI.Scalar2(0f, 0f),
                    Overflow = new Pair<OverflowMode>(OverflowMode.Scroll, OverflowMode.Scroll)
                };
                chatPanel.Add(dialog);
                dialog.Events.OnUpdate += delegate (global::XEL.GUI.Control a) {
                    if (Global.Session == null)
                    {
                        return;
                    }
                    else if (Global.Session.Messages == null)
                    {
                        return;
                    }
                    else
                    {
                        ReceivedChatMessage message;
                        // Drains every queued message in a single update, not one per frame.
                        while (Global.Session.Messages.TryDequeue(out message))
                        {
                            Panel panel = message.FormatToPanel(Global.Session.Players, Color.White);
                            dialog.Add(panel);
                            // Here the new panel is added before the shift, so this loop also
                            // moves the new panel up by its own height along with the older ones.
                            for (int i = 0; i < dialog.Children.Count; i++)
                            {
                                dialog.Children[i].Style.Y = new global::XEL.GUI.Scalar(dialog.Children[i].Style.Y.Percent, (float) (dialog.Children[i].Style.Y.Offset - panel.Style.Height));
                            }
                            // Destroys the first, oldest child while the count is at or above the
                            // limit; the Count > 0 test ends the loop when the limit is zero or
                            // negative.
                            while ((dialog.Children.Count >= Global.Settings.NetChatMaxHistory) && (dialog.Children.Count > 0))
                            {
                                dialog.Children[0].Destroy();
                            }
                            dialog.ScrollY(1f);
                        }
                    }
                };
            }
            else
            {
                global::XEL.GUI.Controls.Panel dialog = new global::XEL.GUI.Controls.Panel {
                    Name = br.vc(1083384264)
                };
                dialog.Style = new global::XEL.GUI.Style {
                    // Unlike the other layout, no Overflow is set, the height is 55 pixels short
                    // and the area starts 10 pixels down.
                    Size = new global::XEL.GUI.Scalar2(new global::XEL.GUI.Scalar(1f, 0f), new global::XEL.GUI.Scalar(1f, -55f)),
                    Location = new global::XEL.GUI.Scalar2(0f, 10f)
                };
                chatPanel.Add(dialog);
                dialog.Events.OnUpdate += delegate (global::XEL.GUI.Control a) {
                    if (Global.Session == null)
                    {
                        return;
                    }
                    else if (Global.Session.Messages == null)
                    {
                        return;
                    }
                    else
                    {
                        ReceivedChatMessage message;
                        while (Global.Session.Messages.TryDequeue(out message))
                        {
                            Panel panel = message.FormatToPanel(Global.Session.Players, Color.White);
                            // Stores the arrival time and a starting alpha of 1 in the panel's
                            // style; the panel's update handler reads both back to compute its
                            // fade.
                            panel.Style.Set(br.vc(1083384154), Global.Now);
                            panel.Style.Set(br.vc(1083384138), 1f);
                            panel.Events.OnUpdate += delegate (global::XEL.GUI.Control controlA) {
                                // num is the raw opacity from 0 to 1 before easing: 1 while the
                                // input box is visible, rising linearly with age during fade-in, 1
                                // during the stay time, then falling over NetChatFadeOutTime.
                                // Example: fade-in 1s, stay 5s, fade-out 2s, age 7s gives 7 − 6 =
                                // 1s past, so num = 1 − 1/2 = 0.5.
                                float num = 1f;
                                TimeSpan span = (TimeSpan) (Global.Now - controlA.Style.GetAs<DateTime>(br.vc(1083384154)));
                                if (textChatBox.Visible)
                                {
                                    if (!controlA.Visible)
                                    {
                                        controlA.Visible = true;
                                    }
                                    num = 1f;
                                }
                                else if (span < Global.Settings.NetChatFadeInTime)
                                {
                                    num = ((float) span.Ticks) / ((float) Global.Settings.NetChatFadeInTime.Ticks);
                                }
                                else if (span > (Global.Settings.NetChatFadeInTime + Global.Settings.NetChatStayTime))
                                {
                                    span -= Global.Settings.NetChatFadeInTime + Global.Settings.NetChatStayTime;
                                    num -= ((float) span.Ticks) / ((float) Global.Settings.NetChatFadeOutTime.Ticks);
                                    // After full fade-out the panel is hidden; later updates still
                                    // run but skip recoloring because num is not above zero.
                                    if ((num <= 0f) && controlA.Visible)
                                    {
                                        controlA.Visible = false;
                                    }
                                }
                                if (num > 0f)
                                {
                                    float lastAlpha = controlA.Style.GetAs<float>(br.vc(1083384138));
                                    // SmoothStep eases the linear ramp: 0.5 stays 0.5, while 0.25
                                    // becomes 0.15625.
                                    num = MathHelper.SmoothStep(0f, 1f, num);
                                    // Comparing with the stored alpha skips recoloring while
                                    // opacity is steady, such as the stay time, where num and the
                                    // stored value are both 1.
                                    if (num == lastAlpha)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        controlA.Style.Set(br.vc(1083384138), num);
                                        for (int i = 0; i < panel.Children.Count; i++)
                                        {
                                            global::XEL.GUI.Control control = panel.Children[i];
                                            // Each child's base color is read from its own style,
                                            // so text and inverted shadow are always scaled from
                                            // the unfaded color rather than compounding; XNA's
                                            // Color times float scales all four channels, alpha
                                            // included.
                                            Color baseColor = control.Style.GetAs<Color>(br.vc(1083384185));
                                            control.Style.TextColor = ColorHelp.ToRGB(baseColor * num);
                                            control.Style.TextShadowColor = ColorHelp.ToRGB(ColorHelp.Invert(baseColor) * num);
                                        }
                                    }
                                }
                            };
                            // Anchors the new panel's bottom to the bottom of the message area;
                            // since it is added only after the shift and trim, it is not moved up
                            // itself.
                            panel.Style.Y = new global::XEL.GUI.Scalar(1f, (float) -panel.Style.Height);
                            for (int i = 0; i < dialog.Children.Count; i++)
                            {
                                dialog.Children[i].Style.Y = new global::XEL.GUI.Scalar(dialog.Children[i].Style.Y.Percent, (float) (dialog.Children[i].Style.Y.Offset - panel.Style.Height));
                            }
                            // Trimming before Add leaves exactly NetChatMaxHistory panels
                            // afterwards when the limit is positive.
                            while ((dialog.Children.Count >= Global.Settings.NetChatMaxHistory) && (dialog.Children.Count > 0))
                            {
                                dialog.Children[0].Destroy();
                            }
                            dialog.Add(panel);
                            dialog.ScrollY(1f);
                        }
                    }
                };
            }
            Action clearChatInput = delegate {
                textChatBox.ClearText();
                Global.GUI.Screen.Focus();
            };
            Action sendChatMessage = delegate {
                // In game a send is dropped when no more than CHAT_TIME_DIFFERENCE has passed
                // since InputGamePlay.timeLastChat; that time is not updated here.
                if (inGame && ((Global.Now - InputGamePlay.CHAT_TIME_DIFFERENCE) <= InputGamePlay.timeLastChat))
                {
                    return;
                }
                else
                {
                    // Whitespace-only input is ignored and left in the box; other text is sent
                    // untrimmed, then the box is cleared and focus given to the screen through
                    // Global.Game.Invoker.
                    if (!string.IsNullOrEmpty(textChatBox.Text.Trim()))
                    {
                        TransmitNetworkGame.SendChat(textChatBox.Text);
                        Global.Game.Invoker.Invoke(clearChatInput);
                    }
                    return;
                }
            };
            textChatBox.Events.OnKeyPress += delegate (global::XEL.GUI.Control a) {
                if (global::XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
                {
                    sendChatMessage();
                    // Set after Enter so UIInput can skip its own handling of that key press.
                    UIInput.SkipUIInput = true;
                }
            };
            buttonSend.Style = new global::XEL.GUI.Style {
                Size = new global::XEL.GUI.Scalar2(50f, 30f),
                Location = new global::XEL.GUI.Scalar2(new global::XEL.GUI.Scalar(1f, -50f), new global::XEL.GUI.Scalar(1f, -35f)),
                TextValue = br.vc(1083384305)
            };
            buttonSend.Events.OnLeftClick += delegate (global::XEL.GUI.Control a) {
                sendChatMessage();
            };
            chatPanel.Add(buttonSend);
            textChatBox.Style = new global::XEL.GUI.Style { Size = new global::XEL.GUI.Scalar2(new global::XEL.GUI.Scalar(1f, -55f), 30f), Location = new global::XEL.GUI.Scalar2(0f, new global::XEL.GUI.Scalar(1f, -35f)) };
            chatPanel.Add(textChatBox);
            if (inGame)
            {
                // Confines the in-game input row to the left two-thirds: the box ends 55 pixels
                // before that line and the 50-pixel button starts 50 before it, leaving a 5-pixel
                // gap.
                textChatBox.Style.Width = new global::XEL.GUI.Scalar(0.6666667f, -55f);
                buttonSend.Style.X = new global::XEL.GUI.Scalar(0.6666667f, -50f);
                Action hideChatInput = delegate {
                    textChatBox.Visible = false;
                    buttonSend.Visible = false;
                    Global.Game.Invoker.Invoke(clearChatInput);
                };
                // The in-game input row starts hidden.
                hideChatInput();
                // Registered after the Enter-to-send handler, so on Enter the send is attempted
                // first and the row then hides, even when the rate limit dropped the message.
                textChatBox.Events.OnKeyPress += delegate (global::XEL.GUI.Control a) {
                    if (global::XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter))
                    {
                        hideChatInput();
                    }
                    else if (global::XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Escape))
                    {
                        hideChatInput();
                    }
                };
                // As with Enter, a click first runs the send handler added earlier, then hides the
                // row.
                buttonSend.Events.OnLeftClick += delegate (global::XEL.GUI.Control a) {
                    hideChatInput();
                };
                textChatBox.Events.OnUnFocus += delegate (global::XEL.GUI.Control a) {
                    // Hides the row on unfocus unless the control passed in is the text box or the
                    // send button.
                    if ((a != textChatBox) && (a != buttonSend))
                    {
                        hideChatInput();
                    }
                };
            }
            return chatPanel;
        }
    }
}
