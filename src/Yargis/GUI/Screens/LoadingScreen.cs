namespace Yargis.GUI.Screens
{
    using XEL;
    using XEL.GUI;
    using XEL.GUI.Controls;

    /// <summary>
    /// Shown while a level loads or a connection is made: the message in a panel in the middle of
    /// the screen and, when cancelable, a button that drops the connection and goes back.
    /// </summary>
    public class LoadingScreen : BaseScreen
    {
        public LoadingScreen(bool cancelable, string message) : base("LOADING")
        {
            AddYargisBack();

            Panel panel = BaseScreen.CreatePanel("LOADING", "PANEL",
                new Scalar(0.25f, 10), new Scalar(0.4f, 0),
                new Scalar(0.5f, -15), new Scalar(0.2f, 0));
            panel.Group = "elements";
            Add(panel);

            Label label = new Label
            {
                Name = "message",
                Text = message ?? string.Empty,
                Style = {
                    X = 10,
                    Y = 40,
                    Width = new Scalar(1, -20),
                    Height = new Scalar(1, -50),
                    TextAlign = XEL.GUI.HorizontalAlign.Center,
                    TextAlignVert = VerticalAlign.Top,
                    TextWrap = true
                }
            };
            panel.Add(label);

            if (cancelable)
            {
                XEL.GUI.Controls.Button cancel = new XEL.GUI.Controls.Button()
                {
                    Name = "cancel",
                    Group = XEL.GUI.Controls.Button.CANCEL_BUTTON_GROUP,
                };
                cancel.Events.OnLeftClick += (Control c) =>
                {
                    Global.Network.Disconnect();
                    Control.GUI.Back();
                };
                Add(cancel);
            }
        }
    }
}
