/*
 * Builds a popup window for one LinkedMessage and finds such a window on the screen.
 * CreateLinkedText lays out three areas: a caption panel with a 3D graphic canvas in the left
 * third, a scrolling message panel on the right, and Previous, Skip All and Next-or-Close buttons
 * along the bottom. Each button click is passed to a method on the LinkedMessage, so the window
 * keeps no navigation state of its own. Its buttons are fixed when it is built. The message text
 * is run through MessageSubstitution with the active player before it is shown.
 */
using System;
using XEL.GUI;
using XEL.GUI.Controls;
using XEL;
using Yargis.Components;
using Microsoft.Xna.Framework;

namespace Yargis.GUI
{
    public class LinkedTextWindow : Window
    {
        public static readonly string STYLE_LINKED_MESSAGE = "LinkedMessage";

        public LinkedTextWindow() : base() { }
        /// <summary>
        /// Takes the control that the "Window" selector returns from the GUI screen. The as cast
        /// gives null when that control is not a LinkedTextWindow, so callers must handle null.
        /// </summary>
        public static LinkedTextWindow GetLinkedTextOnScreen()
        {
            ControlSelector cs = ControlSelector.Parse("Window");
            return cs.Get(Global.GUI.Screen) as LinkedTextWindow;
        }
        public static LinkedTextWindow CreateLinkedText(Yargis.Components.LinkedMessage theLinkedText)
        {
            if (theLinkedText == null)
            {
                throw new ArgumentNullException("The theLinkedText cannot be null.", "There_was_no_theLinkedText_passed_in");
            }

            // We create the window
            LinkedTextWindow window = new LinkedTextWindow();
            // The name is only as unique as the message names are. A message named "Intro" gives
            // "LinkedText" followed by "Intro", so two windows for the same message share a name.
            window.Name = "LinkedText" + theLinkedText.Name; // create a unique name for the window
            // The window title
            window.Title = theLinkedText.WindowTitle;
            // The window is 66% wide and 25% tall and starts a sixth of the way across. Its top
            // sits at 75% of the parent height less 10, so its bottom edge ends 10 above the
            // parent's bottom.
            window.Style = new Style()
            {
                Size = new Scalar2(Scalar.Pct(0.66f), Scalar.Pct(0.25f)),
                Location = new Scalar2(
                    Scalar.Pct(1.0f / 6.0f),
                    new Scalar(0.75f, -10)),
                Border = new XEL.GUI.Border(1, Color.White.ToRGB())
            };
            window.UseTitleBar = theLinkedText.ShowWindowFrame;

            window.Style.Set("IsLinkedMessage", true);
            window.Style.Set("LinkedMessage", theLinkedText);
            window.Container.Style.Padding = new Scalar4(2);
            if (theLinkedText.ShowWindowFrame)
            {
                // Clearing LeftClick first drops any handler the exit button already had, so a
                // click on the frame's close box only runs CloseMessage.
                window.ExitButton.Events.Clear("LeftClick");
                window.ExitButton.Events.OnLeftClick += delegate(Control c) { theLinkedText.CloseMessage(); };
            }

            Button prevButton = new Button()
            {
                Name = "LinkedMessage_PrevButton",
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(0.33f, 10), new Scalar(1, -35)),
                    Size = new Scalar2(Scalar.Pct(0.125f), 30),
                    TextValue = "Previous"
                }
            };
            prevButton.Enabled = theLinkedText.PreviousMessage != null && theLinkedText.PreviousMessage.HasValue ? true : false;
            prevButton.Events.OnLeftClick += delegate(Control c) { theLinkedText.ChangeToPreviousMessage(); };
            window.Add(prevButton);

            Button skipAllButton = new Button()
            {
                Name = "LinkedMessage_SkipAllButton",
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(0.75f, -15.0f), new Scalar(1.0f, -40.0f)),
                    Size = new Scalar2(Scalar.Pct(0.125f), 30),
                    TextValue = "Skip All"
                }
            };
            skipAllButton.Events.OnLeftClick += delegate(Control c) { theLinkedText.SkipAll(); };
            window.Add(skipAllButton);

            // create the close button
            Button closeButton = new Button()
            {
                Name = "LinkedMessage_NextButton",
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(0.875f, 0), new Scalar(1.0f, -40)),
                    Size = new Scalar2(Scalar.Pct(0.125f), 30),
                }
            };
            // This one button has two roles under one name. With a next message it shows "Next"
            // and advances. Otherwise it shows "Close", closes the message and disables Skip All.
            if (theLinkedText.NextMessage != null && theLinkedText.NextMessage.HasValue)
            {
                closeButton.Events.OnLeftClick += delegate(Control c) { theLinkedText.ChangeToNextMessage(); };
                closeButton.Style.TextValue = "Next";
            }
            else
            {
                closeButton.Events.OnLeftClick += delegate(Control c) { theLinkedText.CloseMessage(); };
                closeButton.Style.TextValue = "Close";
                skipAllButton.Enabled = false;
            }
            window.Add(closeButton);


            // the panel that holds the message caption
            Panel captionPan = new Panel()
            {
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(0.0f, 5.0f), new Scalar(0.0f, 5.0f)),
                    Size = new Scalar2(new Scalar(0.33f, -5), new Scalar(1.0f, -10)),
                    TextAlign = HorizontalAlign.Center,
                    Font = new FontDescriptor("Verdana", 22, FontStyle.Bold)
                }
            };
            window.Add(captionPan);
            // create the label for the message caption
            CreateCaption(captionPan, theLinkedText);
            // the panel that holds the message, beside the message caption
            Panel messagePan = new Panel()
            {
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(0.33f, 10), new Scalar(0.0f, 5.0f)),
                    Size = new Scalar2(new Scalar(0.66f, -5), new Scalar(1.0f, -50)),
                    TextAlign = HorizontalAlign.Center,
                    Font = new FontDescriptor("Verdana", 22, FontStyle.Bold)
                }
            };
            // The message panel starts just right of the caption column and stops 50 above the
            // bottom. That leaves the strip where the 30-high buttons sit, 35 to 40 above the
            // bottom edge.
            window.Add(messagePan);
            // create the label
            CreateMessage(messagePan, theLinkedText);
            return window;
        }
        /// <summary>
        /// Fills the message panel. The panel's own text is the message caption, and a wrapping,
        /// top-aligned label placed 25 below its top holds the message body.
        /// </summary>
        private static void CreateMessage(Panel panel, LinkedMessage linkedMessage)
        {
            panel.Name = "MessagePan";
            panel.Group = "LinkedMessageGroup";
            panel.Text = linkedMessage.MessageCaption;
            panel.Style.OverflowY = OverflowMode.Scroll;
            string msg = linkedMessage.Message;
            // Turns the two-character sequence backslash-n into a real line break, so stored text
            // such as "Line one\nLine two" shows on two lines.
            msg = msg.Replace(@"\n", "\n");
            // When there is no active player, SubstituteMessages leaves the text unchanged, so the
            // placeholders show as written.
            msg = MessageSubstitution.SubstituteMessages(Global.ActivePlayer, msg); // put the parameters into the message

            Label textLabel = new Label()
            {
                Name = "MessageLabel",
                Text = msg
            };
            textLabel.Style.Height = Scalar.Zero;
            textLabel.Style.Width = new Scalar(1.0f, -20);
            textLabel.Style.Location = new Scalar2(new Scalar(0, 10), new Scalar(0, 25));
            textLabel.Style.TextWrap = true;
            textLabel.Style.TextAlignVert = VerticalAlign.Top;
            TextScrolling.AddSetHeightOnTextChange(textLabel);
            panel.Add(textLabel);
        }
        /// <summary>
        /// Fills the caption panel. Its text is the message Caption, and a canvas inside it draws
        /// the message's Graphics, inset 10 from the left and 15 from the top, over a background
        /// halfway between black and transparent.
        /// </summary>
        private static void CreateCaption(Panel panel, LinkedMessage linkedMessage)
        {
            panel.Name = "CaptionPan";
            panel.Group = "LinkedMessageGroup";
            panel.Text = linkedMessage.Caption;

            Canvas graphicPan = new Canvas()
            {
                Name = "GraphicPan",
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(1.0f, -20), new Scalar(1.0f, -15)),
                    Location = new Scalar2(10, 15),
                    Border = new XEL.GUI.Border(1, ColorHelp.ToRGB(Color.Cyan).Lighten(-0.425f)),
                    BackColor = ColorHelp.Lerp<RGB>(ColorHelp.ToRGB(Color.Black), ColorHelp.ToRGB(Color.Transparent), 0.5f)
                }
            };

            // The delegate reads linkedMessage.Graphics on every draw. It picks up whatever value
            // the message holds at that moment and draws nothing while that value is empty.
            graphicPan.DrawAction += delegate(Matrix v, Matrix p, Matrix off)
            {
                if (linkedMessage.Graphics != null && linkedMessage.Graphics.HasValue)
                    linkedMessage.Graphics.Value.Draw(Info3D.FromMatrix(v), p, off);
            };
            graphicPan.NeedRePaint = true;
            // Multiplying the position moves the canvas camera 16 times farther from the origin
            // along the same line.
            graphicPan.Camera.Position *= 16.0f;
            panel.Add(graphicPan);
        }
    }
}
