/*
 * Holds one chat line as its text plus the Guid of the player who sent it, where Guid.Empty means
 * there is no sender. A PlayerList is used to resolve that Guid to a player, whose name is then
 * put in front of the text. The result is either a plain string or a row of coloured labels inside
 * a GUI panel. If the sender is empty or can't be found, the panel shows the bare text, while the
 * string falls back to SimpleMessage, which keeps the raw Guid.
 */
using System;
using Microsoft.Xna.Framework;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI {
    public struct ReceivedChatMessage {
        public Guid Sender;
        public string Message;
        
        public ReceivedChatMessage(string message) : this(message, Guid.Empty) { }
        /// <summary>
        /// data[0] is ignored and data[1] is required; a third element must parse as a Guid, or
        /// Guid.Parse throws.
        /// </summary>
        public ReceivedChatMessage(string[] data) {
            Message = data[1];
            if (data.Length > 2)
                Sender = Guid.Parse(data[2]);
            else
                Sender = Guid.Empty;
        }
        public ReceivedChatMessage(string message, Guid sender) {
            Message = message;
            Sender = sender;
        }

        public string SimpleMessage {
            get {
                // Gives, for example, "FROM-" followed by the Guid text, then ">hello" when
                // Message is "hello".
                return "FROM-" + Sender.ToString() + ">" + Message;
            }
        }
        public Player Player(PlayerList players) {
            return players.GetPlayerByID(Sender);
        }

        public Panel FormatToPanel(PlayerList players, Color defColor) {
            if (Sender != Guid.Empty) {
                Player player = Player(players);
                if (player != null) {
                    Color nameColor = defColor;
                    // Team 0 or below keeps the name in the default colour.
                    if (player.Team > 0)
                        nameColor = TeamColorHelp.ColorForTeam(player.Team);

                    return CreateMulticoloredLabelPanel(new Color[] { nameColor, defColor }, new string[] { player.Name, ">" + Message });
                }
            }
            return CreateMulticoloredLabelPanel(new Color[] { defColor }, new string[] { Message });
        }
        public string FormatToString(PlayerList players) {
            if (Sender != Guid.Empty) {
                Player player = Player(players);
                if (player != null) {
                    return player.Name + ">" + Message;
                }
            }
            return SimpleMessage;
        }

        public static Panel CreateMulticoloredLabelPanel(Color[] colors, string[] texts) {
            // Each text needs exactly one colour, since both arrays are indexed by the same i.
            if (colors.Length != texts.Length)
                throw new ArgumentException("colors & text do not have equal lengths.");

            var colorCount = colors.Length;

            Label lbl;
            float dx = 5.0f;

            Panel pnl = new Panel(){
                Name = "multicolor",
                Style = new Style(){
                    Size = new Scalar2(0, 20),
                    Location = new Scalar2(0, new Scalar(1.0f, -20.0f)),
                },
            };

            // Labels are laid out left to right with no wrapping; dx is where the next one starts.
            for(int i = 0; i < colorCount; i++){
                lbl = new Label(){
                    Name = "label-" + i,
                    Style = new Style(){
                        TextValue = texts[i],
                        TextColor = ColorHelp.ToRGB(colors[i]),
                        TextAlign = HorizontalAlign.Left,
                        TextAlignVert = VerticalAlign.Middle,
                        TextShadow = new TextShadow(1.0f, 1.0f, ColorHelp.ToRGB(ColorHelp.Invert(colors[i]))),
                        TextWrap = false,
                        Location = new Scalar2(dx, 0.0f),
                    },
                    LayoutMode = LayoutMode.Skewed,
                };
                // Width is read through the cascaded style, so the font that is actually resolved
                // for this label sets its size.
                var labelWidth = lbl.CascadedStyle.Text.SFont.MeasureString(texts[i]).X;
                lbl.Style.Size = new Scalar2(labelWidth, 25.0f);
                lbl.Style.Set("label-text-color", colors[i]);
                pnl.Add(lbl);
                // Widens the panel to end at this label's right edge. With widths 40 and 60: label
                // 0 sits at x=5 and the panel is 45 wide; label 1 sits at x=45 and the panel is
                // 105 wide.
                pnl.Style.Width = dx + lbl.Style.Width;
                dx += labelWidth;
            }
            return pnl;
        }
        /// <summary>
        /// Lets a bare string stand wherever a message is expected; it gets no sender.
        /// </summary>
        public static implicit operator ReceivedChatMessage(string text){
            return new ReceivedChatMessage(text);
        }
    }
}
