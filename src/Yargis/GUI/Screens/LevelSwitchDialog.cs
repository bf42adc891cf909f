using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Network;

namespace Yargis.GUI.Screens
{
    /// <summary>
    /// Lets a connected client name the level the server should switch to. The request goes to
    /// the server as an admin command, so it only takes effect for a client logged in as admin.
    /// </summary>
    static class LevelSwitchDialog
    {
        public static Window Create()
        {
            Window window = new Window()
            {
                Name = "levelSwitch",
                Title = "Switch Level",
                Style = new Style()
                {
                    Size = new Scalar2(320, 140),
                    Location = new Scalar2(new Scalar(0.5f, -160), new Scalar(0.5f, -70))
                }
            };

            TextBox levelName = new TextBox()
            {
                Name = "levelName",
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(1, -20), 30),
                    Location = new Scalar2(10, 10)
                }
            };
            window.Add(levelName);

            Button switchButton = new Button()
            {
                Name = "switch",
                Group = Button.ACCEPT_BUTTON_GROUP,
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(0.5f, 0), 30),
                    Location = new Scalar2(new Scalar(0.25f, 0), 60),
                    TextValue = "Switch"
                }
            };
            // An empty name sends nothing and leaves the dialog open.
            switchButton.Events.OnLeftClick += delegate (Control c)
            {
                if (string.IsNullOrEmpty(levelName.Text))
                    return;

                Global.Network.Client.SendToServer(Command.ADMINCHANGELEVEL, levelName.Text);
                window.Destroy();
            };
            window.Add(switchButton);

            return window;
        }
    }
}
