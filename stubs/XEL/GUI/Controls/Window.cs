// Stand-in for XEL's windows and dialogs (the engine library XEL can't be had): a window is a title
// bar with an exit button over a container that takes the children; a dialog window adds a message,
// answer buttons and an optional prompt, keeps the answer and raises OnDialogResponse.
using System;

namespace XEL.GUI.Controls
{
    public class Window : Control
    {
        public const string EXIT_BUTTON_ID = "exit-button";
        public const string CONTAINER_GROUP = "container";
        public const string TITLE_BAR_GROUP = "title-bar";
        private const float TitleBarHeight = 34;

        private bool useTitleBar = true;

        public Window()
        {
            TitleBar = new Label { Group = TITLE_BAR_GROUP };
            TitleBar.Style.Location = Scalar2.Zero;
            TitleBar.Style.Size = new Scalar2(Scalar._100, TitleBarHeight);
            base.Add(TitleBar);

            ExitButton = new Button { Name = EXIT_BUTTON_ID };
            ExitButton.Style.Location = new Scalar2(new Scalar(1, -26), 0);
            ExitButton.Style.Size = new Scalar2(26, 26);
            ExitButton.Events.OnLeftClick += c => Destroy();
            TitleBar.Add(ExitButton);

            Container = new Panel { Group = CONTAINER_GROUP };
            base.Add(Container);
            PlaceContainer();
        }

        public Label TitleBar { get; private set; }
        public Button ExitButton { get; private set; }

        /// <summary>The panel below the title bar that Add puts the window's controls in.</summary>
        public Panel Container { get; private set; }

        public string Title
        {
            get { return TitleBar.Text; }
            set { TitleBar.Text = value; }
        }

        /// <summary>Without a title bar the container fills the window.</summary>
        public bool UseTitleBar
        {
            get { return useTitleBar; }
            set { useTitleBar = value; TitleBar.Visible = value; PlaceContainer(); }
        }

        private void PlaceContainer()
        {
            float top = useTitleBar ? TitleBarHeight : 0;
            Container.Style.Location = new Scalar2(0, top);
            Container.Style.Size = new Scalar2(Scalar._100, new Scalar(1, -top));
        }

        /// <summary>Adds to the container.</summary>
        public override T Add<T>(T child)
        {
            return Container.Add(child);
        }
    }

    public class DialogWindow : Window
    {
        /// <summary>The group of the dialog's message label.</summary>
        public const string MESSAGE_GROUP = "dialog-message";
        private const float ButtonAreaHeight = 40;
        private string response, accept;

        public DialogWindow()
        {
            Message = new Label { Name = "labelInfo", Group = MESSAGE_GROUP, AcceptsInput = false }; // the name callers select it by
            Message.Style.Location = new Scalar2(10, 10);
            Message.Style.Size = new Scalar2(new Scalar(1, -20), new Scalar(1, -20 - ButtonAreaHeight));
            Message.Style.TextWrap = true;
            Add(Message);
            ButtonArea = new Panel();
            ButtonArea.Style.Location = new Scalar2(0, new Scalar(1, -ButtonAreaHeight));
            ButtonArea.Style.Size = new Scalar2(Scalar._100, ButtonAreaHeight);
            Add(ButtonArea);
        }

        /// <summary>The message; while the dialog is on the screen the pointer reaches only the dialog.</summary>
        internal Label Message { get; private set; }
        public Panel ButtonArea { get; private set; }

        /// <summary>The text box of a Prompt dialog, else null.</summary>
        public TextBox PromptBox { get; private set; }

        /// <summary>The answer (the text of the button answered with), or null; setting it raises OnDialogResponse.</summary>
        public string Response
        {
            get { return response; }
            set
            {
                response = value;
                Events.Invoke("DialogResponse", this);
                if (GUI != null && GUI.GlobalEvents != null) GUI.GlobalEvents.Invoke("DialogResponse", this);
            }
        }

        /// <summary>True when the answer is the dialog's own accepting button (Yes, or the OK of an alert or prompt).</summary>
        public bool ResponseBool
        {
            get { return response != null && response == accept; }
        }

        /// <summary>Adds an answer button (laid out from the right); its click answers the dialog.</summary>
        public Button AddButton(string text)
        {
            var button = new Button { Text = text };
            if (text == "Yes" || text == "OK") { button.Group = Button.ACCEPT_BUTTON_GROUP; accept = accept ?? text; }
            else if (text == "No" || text == "Cancel") button.Group = Button.CANCEL_BUTTON_GROUP;
            button.Style.Size = new Scalar2(100, 30);
            button.Events.OnLeftClick += c => Respond(text);
            ButtonArea.Add(button);
            for (int i = 0; i < ButtonArea.Children.Count; i++)
            {
                int fromRight = ButtonArea.Children.Count - i;
                ButtonArea.Children[i].Style.Location = new Scalar2(new Scalar(1, -110 * fromRight), 5);
            }
            return button;
        }

        /// <summary>Answers (raising OnDialogResponse) and closes the dialog.</summary>
        internal void Respond(string answer)
        {
            Response = answer;
            Destroy();
        }

        public static DialogWindow Alert(Control parent, string title, string message, Scalar width, Scalar height)
        {
            DialogWindow d = Create(parent, title, message, width, height);
            d.AddButton("OK");
            return d;
        }

        public static DialogWindow YesNo(Control parent, string title, string message, Scalar width, Scalar height)
        {
            DialogWindow d = Create(parent, title, message, width, height);
            d.AddButton("Yes");
            d.AddButton("No");
            return d;
        }

        public static DialogWindow Prompt(Control parent, string title, string message, Scalar width, Scalar height)
        {
            DialogWindow d = Create(parent, title, message, width, height);
            d.Message.Style.Height = 30;
            d.PromptBox = new TextBox();
            d.PromptBox.Style.Location = new Scalar2(10, 50);
            d.PromptBox.Style.Size = new Scalar2(new Scalar(1, -20), 30);
            d.Add(d.PromptBox);
            d.AddButton("OK");
            d.AddButton("Cancel");
            d.PromptBox.Focus();
            return d;
        }

        /// <summary>A dialog centred in its parent (the screen when null), added to it.</summary>
        private static DialogWindow Create(Control parent, string title, string message, Scalar width, Scalar height)
        {
            var d = new DialogWindow { Title = title };
            d.Message.Text = message;
            d.Style.Size = new Scalar2(width, height);
            d.Style.Location = new Scalar2(
                new Scalar(0.5f - width.Percent / 2, -width.Offset / 2),
                new Scalar(0.5f - height.Percent / 2, -height.Offset / 2));
            Control host = parent ?? (GUI != null ? GUI.Screen : null);
            if (host != null) host.Add(d);
            return d;
        }
    }
}
