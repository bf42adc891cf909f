/*
 * Shows an error after leaving play: building the screen disconnects the network, clears the
 * session and center text, then adds a titled panel with wrapped message text.
 */
namespace Yargis.GUI.Screens
{
    using XEL;
    using XEL.GUI;
    using XEL.GUI.Controls;

    public class ErrorScreen : BaseScreen {

        private string message;

        public ErrorScreen() : this(string.Empty) {
        }

        public ErrorScreen(string message) : this(message, "ERROR") {
        }

        /// <summary>
        /// Teardown runs first, so constructing this screen with any arguments ends the current
        /// connection and session; the base always receives "ERROR", while title names only the
        /// panel.
        /// </summary>
        public ErrorScreen(string message, string title) : base("ERROR") {
            Global.Network.Disconnect();
            GameSession.Switch(null);
            Global.Game.CenterText.Clear();
            // Null becomes empty so the label never gets null text.
            this.Message = message ?? string.Empty;
            this._onAfterSetup(this.Message, title);
        }

        public string Message {
            get {
                return this.message;
            }
            protected set {
                this.message = value;
            }
        }

        private void _onAfterSetup(string message, string title) {
            this.AddMainMenuButton();

            Panel panel = BaseScreen.CreatePanel(title, "PANEL",
                new Scalar(0.25f, 10), new Scalar(0.3f, 10),
                new Scalar(0.5f, -15), new Scalar(0.45f, -60));
            panel.Group = "elements";
            this.Add(panel);
            // Wrapped, top-left text starts 10 across and 40 down inside the panel.
            Label label = new Label {
                Text = message,
                Style = {
                    X = 10,
                    Width = Scalar._100,
                    Y = 40,
                    Height = Scalar._100,
                    TextAlign = XEL.GUI.HorizontalAlign.Left,
                    TextAlignVert = VerticalAlign.Top,
                    TextWrap = true
                }
            };
            panel.Add(label);
        }
    }
}
