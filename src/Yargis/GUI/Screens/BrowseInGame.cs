/*
 * Shows a screen with the Yargis back button and one panel holding a single wrapping label, with
 * the given message used both as the panel title and as the label text. The shorter constructors
 * chain to the full one, and the default message asks whether to start a new game.
 */
using XEL.GUI.Controls;
using XEL.GUI;
using XEL;

namespace Yargis.GUI.Screens
{
    sealed class BrowseInGame : BaseScreen
    {
        public BrowseInGame()
            : this(false)
        {
        }

        /// <summary>
        /// When no message is supplied, this supplies the default new-game question.
        /// </summary>
        public BrowseInGame(bool hadError)
            : this(false, "Do you want to start a new game?")
        {
        }

        public BrowseInGame(bool hadError, string msg)
            : base("Browse")
        {
            AddYargisBack();
            Update(0);
            CreateLabels(msg, msg);
        }

        private void CreateLabels(string text, string parenttitle)
        {
            Panel panel = CreatePanel(parenttitle, "No Level", new Scalar(0.25f, 10), new Scalar(0.3f, 10), new Scalar(0.5f, -15), new Scalar(0.45f, -60));
            panel.Group = "helpPanel";
            this.Add(panel);
            Label label = new Label() { Text = text };
            label.Style.X = 10;
            label.Style.Width = Scalar._100;
            label.Style.Y = 40;
            label.Style.Height = 30;
            label.Style.TextAlign = HorizontalAlign.Left;
            label.Style.TextAlignVert = VerticalAlign.Top;
            // With wrapping on and full panel width, a long message breaks into lines inside the
            // panel instead of running past its edge.
            label.Style.TextWrap = true;
            panel.Add(label);
        }
    }
}
