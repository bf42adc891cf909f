using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Yargis
{
	public class YargisSplashForm : Form
	{
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private PictureBox pictureBox1;

		// Duration to wait for splash screen to be shown
		static readonly TimeSpan TimeOut = TimeSpan.FromSeconds(5);
		// Thread syncronization for showing splash screen
		private AutoResetEvent showSplashScreenSync;
		// Thread safe
		public void SetLoadStatus(string text)
		{
			// Runs on the UI thread, re-enters SetLoadStatus there and takes the direct branch;
			// the IsDisposed check covers a form closed before the invoke runs.
			MethodInvoker mi = delegate
			{
				if (!IsDisposed)
				{
					SetLoadStatus(text);
				}
			};

			if (InvokeRequired)
			{
				if (!IsDisposed)
				{
					// Invoke blocks the calling loader thread until the UI thread has applied the
					// text.
					Invoke(mi);
				}
			}
			else
			{
                currentLoading = text;
                // The text is drawn by the picture box Paint handler, so invalidating it is what
                // makes the new status appear.
                pictureBox1.Invalidate();
			}
		}
        private string currentLoading;

		public YargisSplashForm()
		{
			InitializeComponent();
			pictureBox1.Image = Image.FromFile("resources/images/yargis-splash.png");
			iconExtractor = new ExtractIcon(Application.ExecutablePath);
			Icon = iconExtractor.Icon;
		}
		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// showSplashScreenSync exists only after LaunchSplashScreenThreaded has run.
			showSplashScreenSync.Dispose();
			iconExtractor.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YargisSplashForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Black;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(881, 283);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += delegate(object sender, PaintEventArgs e)
			{
				if (currentLoading != null)
				{
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					e.Graphics.DrawString(currentLoading, Font, Brushes.White, 20, pictureBox1.Height - 20 - Font.Height);
				}
			};
			// 
			// AppSplashForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(881, 283);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppSplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Yargis Loading";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		public void LaunchSplashScreenThreaded()
		{
			// Created before the thread starts because OnShown on the splash thread signals it.
			showSplashScreenSync = new AutoResetEvent(false);
			// The splash screen is launched on a separate thread
			var thread = new Thread(ShowSplashScreenThreadEntry);
            thread.Name = "Splash Screen Ent";
			// A background thread does not keep the process alive once the main thread exits.
			thread.IsBackground = true;
			thread.Start();

			// The current thread waits for the AutoResetEvent to be signaled, telling us that the splash screen is being displayed and is ready
			// Add some timeout, for good measure
			showSplashScreenSync.WaitOne(TimeOut);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Ensure the splash screen is the foreground window
			this.TopMost = true;
			this.Focus();
			this.BringToFront();
			this.TopMost = false;
			showSplashScreenSync.Set();
		}

		private void ShowSplashScreenThreadEntry()
		{
			// ShowDialog runs a message loop on this thread and blocks until the form closes.
			this.ShowDialog();
		}

        private ExtractIcon iconExtractor;
	}
}
