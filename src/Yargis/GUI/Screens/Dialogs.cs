/*
 * Builds a fixed-size confirmation window holding a wrapped message and two buttons side by side.
 * Clicking Yes disconnects from the network and replaces the whole GUI screen with a new main
 * menu. Clicking No destroys only this window and leaves the connection alone. The method just
 * builds and returns the window, so the caller must add it to a screen for it to appear.
 */
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens
{
    /// <summary>
    /// Small confirmation windows of the menu screens.
    /// </summary>
    static class Dialogs
    {
        /// <summary>
        /// Asks before leaving the server: Yes disconnects and returns to the main menu, No closes
        /// the window.
        /// </summary>
        public static Window CreateDisconnectDialog()
        {
            // The offsets -200 and -75 are half of the 400 by 150 size, so the window's centre
            // sits on the parent's 0.5 point on both axes. On an 800-wide parent the left edge
            // lands at 400 - 200 = 200.
            Window window = new Window()
            {
                Name = "disconnectDialog",
                Title = "Really leave server?",
                Style = new Style()
                {
                    Size = new Scalar2(400, 150),
                    Location = new Scalar2(new Scalar(0.5f, -200), new Scalar(0.5f, -75))
                }
            };

            Label label = new Label()
            {
                Name = "message",
                Text = "Are you sure you wish to disconnect from the server?"
            };
            // A width of the full window minus 20, starting at x 10, leaves a 10 pixel margin on
            // each side. TextWrap lets the sentence break onto a second line inside the 50 pixel
            // height.
            label.Style.Size = new Scalar2(new Scalar(1, -20), 50);
            label.Style.Location = new Scalar2(10, 10);
            label.Style.TextWrap = true;
            window.Add(label);

            // Each button is half the width minus 15. Yes starts at 10 and No at half plus 5,
            // which gives 10 pixel outer margins and a 10 pixel gap. In the 400-wide window, Yes
            // spans 10 to 195 and No spans 205 to 390.
            Button yes = new Button()
            {
                Name = "yes",
                Group = Button.ACCEPT_BUTTON_GROUP,
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(0.5f, -15), 30),
                    Location = new Scalar2(10, 70),
                    TextValue = "Yes"
                }
            };
            yes.Events.OnLeftClick += delegate (Control c)
            {
                // The handler disconnects first and only then swaps the screen, so the new
                // MainMenu is created with the network already disconnected.
                Global.Network.Disconnect();
                Control.GUI.Screen = new MainMenu();
            };
            window.Add(yes);

            Button no = new Button()
            {
                Name = "no",
                Group = Button.CANCEL_BUTTON_GROUP,
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(0.5f, -15), 30),
                    Location = new Scalar2(new Scalar(0.5f, 5), 70),
                    TextValue = "No"
                }
            };
            no.Events.OnLeftClick += delegate (Control c)
            {
                // The delegate captures the window variable, so No destroys the very window it
                // sits in and nothing else.
                window.Destroy();
            };
            window.Add(no);

            return window;
        }
    }
}
