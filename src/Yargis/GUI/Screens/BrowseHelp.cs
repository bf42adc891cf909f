/*
 * Builds a help screen that scrolls text upward and then returns to the main menu. Data fills
 * Order with section titles and Messages with each title's rows, and CreateLabels turns each
 * section into a bold title label plus either one centred text block or a right/left pair of
 * columns, stacking them downward with a running y. Every label is moved up on each update by
 * ScrollBrowse, and the label placed last also runs Done, which leaves for MainMenu once it has
 * moved wholly above the top. A left click on the screen leaves early through the same exit path.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using System.Linq;
using XEL.GUI.Controls;
using XEL.GUI;
using XEL;
using Microsoft.Xna.Framework;

namespace Yargis.GUI.Screens
{
    sealed class BrowseHelp : BaseScreen
    {
        /// <summary>
        /// Section titles in display order; each is also a key into Messages, so titles must be
        /// unique, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        List<string> Order;
        /// <summary>
        /// Rows of each section, each row an array of one or two strings; the length of a section's
        /// first row decides how the whole section is laid out.
        /// </summary>
        Dictionary<string, List<string[]>> Messages;

        public BrowseHelp()
            :
            base("Help")
        {
            // Data must run before CreateLabels, which reads Order and Messages to build every
            // label.
            Data();

            AddYargisBack();
            Update(0.0f);
            CreateLabels();
        }

        private void CreateLabels()
        {
            // The left-click handler lets the user leave at any time without waiting for the
            // scroll to end.
            Group = XEL.GUI.Controls.Button.CANCEL_BUTTON_GROUP;
            Events.OnLeftClick += controlExit;

            Label label;
            int i, j;
            Control last = null;
            // Used both as the height of a title row and as the extra space added below each text
            // block.
            float padding = 30;
            // Layout starts at the screen's own height, so the first title is placed one
            // screen-height down and scrolls into view.
            float y = (float)Style.Height;
            float x = (float)Style.X;

            for (i = 0; i < Order.Count; i++)
            {
                // Titles starting with this prefix, compared without regard to case, get no title
                // label, but their rows are still laid out below.
                if (!Order[i].StartsWith(br.vc(1083392235), StringComparison.OrdinalIgnoreCase))
                {
                    label = new Label();
                    label.AcceptsInput = false;
                    label.LayoutMode = LayoutMode.Independent;
                    label.Text = Order[i];
                    label.Style.X = x;
                    label.Style.Y = y;
                    label.Style.Width = Style.Width;
                    label.Style.Height = 30;
                    label.Style.TextAlign = HorizontalAlign.Center;
                    label.Style.TextAlignVert = VerticalAlign.Middle;
                    label.Style.FontStyle = FontStyle.Bold;
                    label.Events.OnUpdate += this.ScrollBrowse;
                    // Advancing y by padding (30), the same as the title's height, puts the
                    // section body directly under its title.
                    y += padding;
                    Add(label);
                    last = label;
                }

                // A first row of length 1 gives a single centred block and length 2 gives two
                // columns; for any other length the section adds no body labels and y does not
                // move.
                if (Messages[Order[i]][0].Length == 1)
                {
                    label = new Label();
                    label.AcceptsInput = false;
                    label.LayoutMode = LayoutMode.Independent;
                    label.Text = "";
                    label.Style.X = x;
                    label.Style.Y = y;
                    label.Style.Width = Style.Width;
                    // The height starts at 0 and is set after all rows are joined, from the
                    // measured size of the final text.
                    label.Style.Height = 0;
                    label.Style.TextAlign = HorizontalAlign.Center;
                    label.Style.TextAlignVert = VerticalAlign.Top;
                    label.Style.FontStyle = FontStyle.Regular;
                    label.Events.OnUpdate += this.ScrollBrowse;
                    Add(label);
                    last = label;

                    // All entries of the section are joined one per line into one label.
                    for (j = 0; j < Messages[Order[i]].Count; j++)
                    {
                        if (j != 0) label.Text += "\n";
                        // Only the first element of each row is shown in this layout.
                        label.Text += Messages[Order[i]][j][0];
                    }

                    label.Style.TextColor = ColorHelp.ToRGB(Color.LightBlue);
                    // The height is the measured text height plus padding, and y moves by that
                    // amount; for example, text measuring 60 gives a label 90 tall, and the next
                    // section starts 90 lower.
                    label.Style.Height = label.CascadedStyle.Text.SFont.MeasureString(label.Text).Y + padding;
                    y = (float)(y + label.Style.Height);
                }
                else if (Messages[Order[i]][0].Length == 2)
                {
                    // The columns are kept this far from the centre line on each side, leaving a
                    // gap of twice this value between them.
                    float space = 6;

                    Label leftLabel, rightLabel;

                    leftLabel = new Label();
                    rightLabel = new Label();
                    leftLabel.AcceptsInput = false;
                    rightLabel.AcceptsInput = false;
                    leftLabel.LayoutMode = LayoutMode.Independent;
                    rightLabel.LayoutMode = LayoutMode.Independent;
                    leftLabel.Text = "";
                    rightLabel.Text = "";
                    leftLabel.Style.X = x;
                    // With a screen width of 800, the left column runs from x and is 394 wide,
                    // while the right column starts at x+406; the right-aligned left text and
                    // left-aligned right text meet across the 12-unit gap.
                    rightLabel.Style.X = x + Style.Width / 2 + space;
                    leftLabel.Style.Y = y;
                    rightLabel.Style.Y = y;
                    leftLabel.Style.Width = Style.Width / 2 - space;
                    rightLabel.Style.Width = Style.Width / 2 - space;
                    leftLabel.Style.Height = 0;
                    rightLabel.Style.Height = 0;
                    leftLabel.Style.TextAlign = HorizontalAlign.Right;
                    rightLabel.Style.TextAlign = HorizontalAlign.Left;
                    leftLabel.Style.TextAlignVert = VerticalAlign.Top;
                    rightLabel.Style.TextAlignVert = VerticalAlign.Top;
                    leftLabel.Style.FontStyle = FontStyle.Regular;
                    rightLabel.Style.FontStyle = FontStyle.Regular;
                    leftLabel.Events.OnUpdate += this.ScrollBrowse;
                    rightLabel.Events.OnUpdate += this.ScrollBrowse;
                    Add(leftLabel);
                    Add(rightLabel);
                    // The left column becomes the tracked last label, so Done watches it rather
                    // than the right column.
                    last = leftLabel;

                    // Each row adds element 0 to the left column and element 1 to the right
                    // column, with newlines added to both, so the lines in the two columns stay
                    // paired row for row.
                    for (j = 0; j < Messages[Order[i]].Count; j++)
                    {
                        if (j != 0)
                        {
                            leftLabel.Text += "\n";
                            rightLabel.Text += "\n";
                        }
                        leftLabel.Text += Messages[Order[i]][j][0];
                        rightLabel.Text += Messages[Order[i]][j][1];
                    }

                    rightLabel.Style.TextColor = ColorHelp.ToRGB(Color.LightBlue);
                    leftLabel.Style.Height = leftLabel.CascadedStyle.Text.SFont.MeasureString(leftLabel.Text).Y + padding;
                    rightLabel.Style.Height = rightLabel.CascadedStyle.Text.SFont.MeasureString(rightLabel.Text).Y + padding;
                    // The next section starts below the taller of the two columns, so neither
                    // column overlaps what follows.
                    float tallest = Math.Max(leftLabel.Style.Height.Offset, rightLabel.Style.Height.Offset);
                    y += tallest;
                }
            }

            // Only the label created last checks for the end of the scroll, so the screen stays
            // open until the content placed last has passed the top.
            last.Events.OnUpdate += this.Done;

            // The game cursor is hidden while the text scrolls; controlExit sets it back from the
            // settings.
            Xel.Graphics.ShowGameMouse = false;
        }

        private void ScrollBrowse(Control sender)
        {
            // Each update moves the label up by 60 times Xel.DeltaTime; at a DeltaTime of 0.5 that
            // is 30.
            sender.Style.Y -= (float)(Xel.DeltaTime * 60);
        }

        private void Done(Control sender)
        {
            // The bottom edge is Y + Height, and the int cast truncates toward zero, so a bottom
            // at -0.5 becomes 0 and does not exit; the exit happens once the bottom reaches -1 or
            // less.
            if ((int)(sender.Style.Y + sender.Style.Height) < 0)
            {
                controlExit(sender);
            }
        }

        private void controlExit(Control sender)
        {
            // The cursor is shown unless the Android UI setting is on without its show-cursor
            // option.
            Xel.Graphics.ShowGameMouse = !Global.Settings.UIAndroid || Global.Settings.UIAndroidShowCursor;
            // Replacing GUI.Screen with a new MainMenu is what leaves this screen.
            GUI.Screen = new MainMenu();
        }

        /// <summary>
        /// Each section follows the same pattern: start a fresh row list so sections share no rows,
        /// add the title to Order, add its rows, and then register the list under that title.
        /// </summary>
        public void Data()
        {
            Order = new List<string>();
            Messages = new Dictionary<string, List<string[]>>();

            List<string[]> gray = new List<string[]>();
            string title = "";

            // The assignment inside Add records the title in Order and also keeps it as the key
            // for Messages.Add below.
            Order.Add(title = br.vc(1083392225));
            gray.Add(new[] { br.vc(1083392142) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083392188));
            gray.Add(new[] { br.vc(1083392162) });
            gray.Add(new[] { br.vc(1083400021) });
            gray.Add(new[] { br.vc(1083392142) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083400057));
            // This is the only section whose rows have two entries, so it is the only one drawn as
            // two columns.
            gray.Add(new[] { br.vc(1083384922), br.vc(1083392142) });
            gray.Add(new[] { br.vc(1083400044), br.vc(1083399963) });
            gray.Add(new[] { br.vc(1083399945), br.vc(1083399995) });
            gray.Add(new[] { br.vc(1083399974), br.vc(1083399995) });
            gray.Add(new[] { br.vc(1083400144), br.vc(1083399995) });
            gray.Add(new[] { br.vc(1083400132), br.vc(1083399995) });
            gray.Add(new[] { br.vc(1083400170), br.vc(1083399995) });
            gray.Add(new[] { br.vc(1083400167), br.vc(1083400073) });
            gray.Add(new[] { br.vc(1083400126), br.vc(1083400073) });
            gray.Add(new[] { br.vc(1083400104), br.vc(1083400073) });
            gray.Add(new[] { br.vc(1083399774), br.vc(1083399752) });
            gray.Add(new[] { br.vc(1083399794), br.vc(1083399779) });
            gray.Add(new[] { br.vc(1083399743), br.vc(1083399724) });
            gray.Add(new[] { br.vc(1083399924), br.vc(1083399835) });
            gray.Add(new[] { br.vc(1083381868), br.vc(1083399859) });
            gray.Add(new[] { br.vc(1083399510), br.vc(1083399545) });
            gray.Add(new[] { br.vc(1083399543), br.vc(1083400021) });
            gray.Add(new[] { br.vc(1083381868), br.vc(1083381868) });
            gray.Add(new[] { br.vc(1083381868), br.vc(1083381868) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399448));
            gray.Add(new[] { br.vc(1083399480) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399465));
            gray.Add(new[] { br.vc(1083399641) });
            gray.Add(new[] { br.vc(1083399631) });
            gray.Add(new[] { br.vc(1083399670) });
            gray.Add(new[] { br.vc(1083399576) });
            gray.Add(new[] { br.vc(1083392162) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399558));
            gray.Add(new[] { br.vc(1083399603) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399587));
            gray.Add(new[] { br.vc(1083399251) });
            gray.Add(new[] { br.vc(1083392162) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399233));
            gray.Add(new[] { br.vc(1083392162) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083383448));
            gray.Add(new[] { br.vc(1083399279) });
            gray.Add(new[] { br.vc(1083399186) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399170));
            gray.Add(new[] { br.vc(1083399203) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399369));
            gray.Add(new[] { br.vc(1083399186) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399412));
            gray.Add(new[] { br.vc(1083399323) });
            gray.Add(new[] { br.vc(1083399311) });
            gray.Add(new[] { br.vc(1083399340) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083398997));
            gray.Add(new[] { br.vc(1083399031) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083398938));
            gray.Add(new[] { br.vc(1083398918) });
            gray.Add(new[] { br.vc(1083398961) });
            gray.Add(new[] { br.vc(1083399130) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083399161));
            gray.Add(new[] { br.vc(1083399149) });
            gray.Add(new[] { br.vc(1083399098) });
            gray.Add(new[] { br.vc(1083398726) });
            gray.Add(new[] { br.vc(1083398752) });
            gray.Add(new[] { br.vc(1083398667) });
            gray.Add(new[] { br.vc(1083398717) });
            gray.Add(new[] { br.vc(1083398693) });
            gray.Add(new[] { br.vc(1083398851) });
            gray.Add(new[] { br.vc(1083398893) });
            gray.Add(new[] { br.vc(1083398801) });
            gray.Add(new[] { br.vc(1083398846) });
            gray.Add(new[] { br.vc(1083398822) });
            gray.Add(new[] { br.vc(1083398478) });
            gray.Add(new[] { br.vc(1083398514) });
            gray.Add(new[] { br.vc(1083381868) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083398427));
            gray.Add(new[] { br.vc(1083398409) });
            gray.Add(new[] { br.vc(1083398455) });
            gray.Add(new[] { br.vc(1083398610) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083398654));
            gray.Add(new[] { br.vc(1083398624) });
            gray.Add(new[] { br.vc(1083398579) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083398225));
            gray.Add(new[] { br.vc(1083398271) });
            gray.Add(new[] { br.vc(1083398177) });
            gray.Add(new[] { br.vc(1083398389) });
            gray.Add(new[] { br.vc(1083397963) });
            gray.Add(new[] { br.vc(1083397918) });
            gray.Add(new[] { br.vc(1083398095) });
            gray.Add(new[] { br.vc(1083398043) });
            gray.Add(new[] { br.vc(1083397725) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083397646));
            gray.Add(new[] { br.vc(1083397684) });
            Messages.Add(title, gray);

            gray = new List<string[]>();
            Order.Add(title = br.vc(1083397849));
            gray.Add(new[] { br.vc(1083397833) });
            gray.Add(new[] { br.vc(1083397789) });
            gray.Add(new[] { br.vc(1083397801) });
            Messages.Add(title, gray);
        }
    }
}
