/*
 * A placeholder screen shows a back control, a help button in the bottom-right corner and an
 * announcement window where the player enters a player name and a ship name. The text boxes start
 * with the active player's name and the current ship's name. The Submit button is enabled only
 * while both boxes hold text, and submitting writes both names back and switches to the main menu.
 * Closing the window also switches to the main menu but saves nothing.
 */
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens
{
    class WorkInProgress : BaseScreen
    {
        #region Constructors Instance
        public WorkInProgress() : base(TextResources.WorkInProgress)
        {
            AddYargisBack();
            
            Update(0f);

            Control helpButton = AddHelpButton();

            if (helpButton != null)
            {

                // The position is 100 percent of the parent, less 10, less the button's own size,
                // so its far corner sits 10 units in; e.g. a width of 800 and a button width of
                // 120 give x = 670.
                helpButton.Style.Location = Scalar.Pct(1f) - 10 - helpButton.CascadedStyle.Size;

            }

            Add(BroadCast());
        }
        #endregion

        #region Methods
        public Window BroadCast()
        {
            // Scalar(1f, -420) is the full width less 420, so the 400-wide window ends 20 units
            // from the right edge; it starts 100 units above the vertical middle.
            Window Root = new Window()
            {
                Name = "broadcast",
                Title = TextResources.Announcements,
                Style = new Style()
                {
                    Size = new Scalar2(400, 300),
                    Location = new Scalar2(
                            new Scalar(1f, -420),
                            new Scalar(.5f,-100))
                }
            };

            Label Label = new Label()
            {
                Name = "label",
                   Text = TextResources.YargisFeedback,
            };
            // Scalar(1, -20) combined with x = 10 leaves a 10-unit margin on both sides; every row
            // below uses the same sizing.
            Label.Style.Size = new Scalar2(new Scalar(1, -20), 50);
            Label.Style.Location = new Scalar2(10, 0);
            Label.Style.TextWrap = true;
            Root.Add(Label);

            Label Label2 = new Label()
            {
                Name = "label2",
                Text = TextResources.YourName
            };
            Label2.Style.Size = new Scalar2(new Scalar(1, -20), 30);
            Label2.Style.Location = new Scalar2(10, 50 + 10);
            Root.Add(Label2);

            // Input is capped at Player.MaxCharactersForName, and the box starts with the active
            // player's name.
            TextBox TextBox = new TextBox()
            {
                Name = "textBox",
                MaxLength = Yargis.Player.MaxCharactersForName
            };
            TextBox.Style = new Style()
            {
                Size = new Scalar2(new Scalar(1,-20), 30),
                Location = new Scalar2(10, 100),
                TextValue = Global.ActivePlayer.Name
            };

            Root.Add(TextBox);

            Label Label3 = new Label()
            {
                Name = "label3",
                Text = TextResources.ShipName
            };
            Label3.Style.Size = new Scalar2(new Scalar(1, -20), 30);
            Label3.Style.Location = new Scalar2(10, 140);
            Root.Add(Label3);

            TextBox TextBox2 = new TextBox()
            {
                Name = "textBox2",
                MaxLength = Yargis.Player.MaxCharactersForName
            };
            TextBox2.Style = new Style()
            {
                Size = new Scalar2(new Scalar(1, -20), 30),
                Location = new Scalar2(10, 170),
                TextValue = Global.ActivePlayer.CurrentShip.Name
            };

            Root.Add(TextBox2);

            // Centred, with x at 25 percent and width at 50 percent.
            Button Button = new Button()
            {
                Name = "bButton",
                Group = Button.ACCEPT_BUTTON_GROUP,
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(.25f, 0), 210),
                    Size = new Scalar2(new Scalar(.5f, 0), 30),
                    TextValue = TextResources.Submit
                }
            };
            Button.Events.OnUpdate += delegate(Control c)
            {
                // Checked on every update; Enabled is written only when its value changes.
                bool shouldBe = TextBox.Style.TextValue.Length != 0 && TextBox2.Style.TextValue.Length != 0;

                if (Button.Enabled != shouldBe)
                {
                    Button.Enabled = shouldBe;
                }
            };

            Button.Events.OnLeftClick += delegate(Control c)
            {
                // Both names are copied back before the screen changes.
                Global.ActivePlayer.Name = TextBox.Style.TextValue;
                Global.ActivePlayer.CurrentShip.Name = TextBox2.Style.TextValue;

                GUI.Screen = new MainMenu();
            };

            // Closing the window leaves both names as they were.
            Root.ExitButton.Events.OnLeftClick += delegate(Control c)
            {
                GUI.Screen = new MainMenu();
            };

            Root.Add(Button);

            return Root;
        }
        #endregion
    }
}
