using System;
using System.IO;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens
{
    /// <summary>
    /// Menu page holding the feedback window.
    /// </summary>
    public class FeedbackScreen : MenuScreen
    {
        public FeedbackScreen() : base("FEEDBACK", "feedback", false)
        {
            Add(FeedbackUI.CreateFeedbackWindow());
        }
    }

    /// <summary>
    /// The feedback window: the player types a message and sends it. There is no feedback server
    /// to reach, so a sent message is written as a text file into the game's storage folder
    /// (Feedback\Feedback_date_time.txt), together with the player's name and the game version.
    /// </summary>
    public static class FeedbackUI
    {
        public static Window CreateFeedbackWindow()
        {
            Window window = new Window()
            {
                Name = "feedbackWindow",
                Title = "Feedback",
                Style = new Style()
                {
                    Size = new Scalar2(420, 300),
                    Location = new Scalar2(new Scalar(0.5f, -210), new Scalar(0.5f, -150))
                }
            };

            Label label = new Label()
            {
                Name = "label",
                Text = "Tell us what you think of the game:"
            };
            label.Style.Size = new Scalar2(new Scalar(1, -20), 30);
            label.Style.Location = new Scalar2(10, 10);
            label.Style.TextWrap = true;
            window.Add(label);

            TextBox message = new TextBox()
            {
                Name = "message",
                Style = new Style()
                {
                    Size = new Scalar2(new Scalar(1, -20), 160),
                    Location = new Scalar2(10, 50),
                    TextWrap = true
                }
            };
            window.Add(message);

            Button send = new Button()
            {
                Name = "send",
                Group = Button.ACCEPT_BUTTON_GROUP,
                Style = new Style()
                {
                    Location = new Scalar2(new Scalar(.25f, 0), 220),
                    Size = new Scalar2(new Scalar(.5f, 0), 30),
                    TextValue = "Send"
                }
            };
            // Sending stays disabled while the message is empty.
            send.Events.OnUpdate += delegate (Control c)
            {
                bool shouldBe = !string.IsNullOrEmpty(message.Text);
                if (send.Enabled != shouldBe)
                    send.Enabled = shouldBe;
            };
            send.Events.OnLeftClick += delegate (Control c)
            {
                string file = Save(message.Text);
                window.Destroy();
                DialogWindow.Alert(Control.GUI.Screen, "Feedback",
                    file != null ? "Thank you! Your feedback was saved to " + file : "Your feedback could not be saved.", 400, 200);
            };
            window.Add(send);

            return window;
        }

        /// <summary>
        /// Writes the message to a new file and returns its path, or null when it can't be written.
        /// </summary>
        public static string Save(string message)
        {
            try
            {
                string folder = Path.Combine(FileNames.StorageContainerPath, "Feedback");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "Feedback_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
                string player = Global.ActivePlayer != null ? Global.ActivePlayer.Name : string.Empty;
                File.WriteAllText(file,
                    "Player: " + player + Environment.NewLine +
                    "Version: " + typeof(FeedbackUI).Assembly.GetName().Version + Environment.NewLine +
                    Environment.NewLine + message);
                return file;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
