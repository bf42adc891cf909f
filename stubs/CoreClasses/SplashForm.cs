// Part of the CoreClasses stand-in: the plain splash form that Activation.ShowSplash shows.
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CoreClasses
{
    /// <summary>A small borderless window in the middle of the screen with the program's name.</summary>
    internal sealed class SplashForm : Form
    {
        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(400, 120);
            BackColor = Color.Black;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = Application.ProductName + " - loading ..."
            });
        }

        /// <summary>Makes a splash form and runs it on its own background thread; returns once it is shown.</summary>
        public static SplashForm ShowThreaded()
        {
            var form = new SplashForm();
            var shown = new ManualResetEvent(false);
            form.Shown += delegate { shown.Set(); };
            var thread = new Thread(() => Application.Run(form)) { IsBackground = true, Name = "Splash" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne(5000);
            return form;
        }
    }
}
