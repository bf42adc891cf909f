using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using PlazSharp;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI {
	public static class GUIHelp {
		// styles
		public static readonly string STYLE_MUTE_BUTTON = "mute_button";
		
		public static void OpenWinHelp(string helpFile) {
			var form = (System.Windows.Forms.Form)System.Windows.Forms.Form.FromHandle(Xel.Game.Window.Handle);
			
			// The game window is minimised first so the help viewer is not hidden behind it.
			form.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			
			if (Global.Settings.UIOpenCHMDirectly) { // open CHM directly, as it may not work with the Windows Help system
				var process = new Process();
				process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
				process.StartInfo.FileName = "hh.exe"; // this is done so since in Windows 7, running winhlp32.exe to is broken, reference: http://www.microsoft.com/downloads/details.aspx?displaylang=en&FamilyID=9a19055d-71ea-44c5-a700-5c029ed51ae2
				process.StartInfo.Arguments = System.IO.Path.Combine(Xel.Game.Content.RootDirectory, "Yargis.chm") + "::/" + helpFile + ".htm"; // Mono's start drops a backslash
				process.Start();
			} else
				System.Windows.Forms.Help.ShowHelp(form, Xel.Game.Content.RootDirectory + @"\Yargis.chm", System.Windows.Forms.HelpNavigator.Topic, helpFile + ".htm");
		}
		
		internal static void init(GUIManager gui) {
			StyleDefinitions.ApplyTheme(gui);
			
			XEL.GUI.Debug.Draw.RePaint = false;
			
			GUIManager.DefaultFont = Xel.Assets.Fonts["FFF Forward", 12, FontStyle.Regular];
			
			// initialize cursors
			Cursors.ApplyState();
			
			gui.GlobalEvents = new ControlEvents();
			gui.GlobalEvents.OnLeftClick += (c) => {
				// play sound on button press
				if (c is Button && !c.Style.GetAs<bool>(STYLE_MUTE_BUTTON))
					Sound.PlaySound(SoundTag.ButtonPress);
			};
			gui.GlobalEvents.OnMouseEnter += (c) => { // set mouse cursor to a text blinker while hovering over a TextBox
				if (c is TextBox) {
					Xel.Graphics.Cursor = Cursors.TextCursor;
					// A TextBox destroyed while hovered never raises a mouse exit, so destroy also
					// restores the cursor; the handler unhooks itself there.
					c.Events.OnDestroy += resetTextCursor;
				}
			};
			gui.GlobalEvents.OnMouseExit += resetTextCursor;
			gui.GlobalEvents.OnStartDrag += (c) => { // normally allows this drag, but we want to change the mouse cursor
				if (c is Window) {
					// set mouse to drag mouse cursor while dragging windows.. because we can :3
					Xel.Graphics.Cursor = Cursors.MoveCursor;
					
					// handle when we should stop dragging things
					c.Events.OnDestroy += stopDrag;
				}
			};
			gui.GlobalEvents.OnDrop += stopDrag;
		}
		
		private static void stopDrag(Control c) { // stop dragging things
			if (c is Window) {
				c.Events.OnDestroy -= stopDrag;
				Xel.Graphics.Cursor = Cursors.NormalCursor;
			}
		}
		
		private static void resetTextCursor(Control c) {
			if (c is TextBox) {
				c.Events.OnDestroy -= resetTextCursor;
				Xel.Graphics.Cursor = Cursors.NormalCursor;
			}
		}
		
		public static Vector2 SizeToFit(Vector2 assetSize, Vector2 maxSize) {
			// A zero side would divide by zero, so such sizes come back unchanged.
			if (assetSize.X == 0 || assetSize.Y == 0)
				return assetSize;
			
			// The smaller ratio keeps the aspect and fits both sides; 200x100 into 100x100 gives
			// scale 0.5, so 100x50.
			var scale = Math.Min(maxSize.X / assetSize.X, maxSize.Y / assetSize.Y);
			
			return new Vector2(assetSize.X * scale, assetSize.Y * scale);
		}
		
		internal static void OnGameSaved() {
			if (Global.Settings.UIShowGameSaved) {
				// we must do this because this event is raised my multiple threads
				Global.Game.Invoker.Invoke(() => {
					// The label is anchored 30 pixels above the bottom edge and ignores input, so
					// it never takes clicks meant for the game.
					var promptLabel = Global.GUI.Screen.Add(new Label() {
						Name = "GUIHelp.OnGameSaved.PromptLabel",
						Style = new Style() {
							TextValue = "Game Saved...",
							Location = new Scalar2(5f, new Scalar(1f, -30f)),
							Size = new Scalar2(120, 30)
						},
						
						AcceptsInput = false
					});
					
					// cool fade out effect
					promptLabel.Style.Set("GUIHelp.OnGameSaved.PromptLabel.lastTime", Global.Now);
					promptLabel.Style.Set("GUIHelp.OnGameSaved.PromptLabel.lastAlpha", 1f);
					promptLabel.Events.OnUpdate += (c) => {
						const float fadeTime = 15; // 15 seconds fade time
						var alpha = 1f;
						// The start time and last alpha live in the label's style rather than in
						// captured locals, so each update reads them back by key.
						var elapsed = Global.Now - c.Style.GetAs<DateTime>("GUIHelp.OnGameSaved.PromptLabel.lastTime"); // amount of time passed
						
						// Alpha falls linearly from 1 at the save time to 0 after fadeTime; e.g.
						// 7.5 seconds in gives 1 - 7.5/15 = 0.5 before smoothing.
						alpha = (1f - ((float)elapsed.Ticks / TimeSpan.FromSeconds(fadeTime).Ticks));
						
						var lastAlpha = c.Style.GetAs<float>("GUIHelp.OnGameSaved.PromptLabel.lastAlpha");
						
						// Once 15 seconds have passed alpha is zero or below, and the label
						// removes itself on that update.
						if (alpha > 0f) { // are we done fading?
							alpha = MathHelper.SmoothStep(0f, 1f, alpha); // smooths out the perceived animation
							// Skipping an unchanged alpha avoids resetting both text colours on
							// every update once the value settles.
							if (alpha == lastAlpha) // we do not need to animate
								return;
							else
								c.Style.Set("GUIHelp.OnGameSaved.PromptLabel.lastAlpha", alpha);
							
							var white = Color.White;
							
							promptLabel.Style.TextColor = ColorHelp.ToRGB(white * alpha);
							promptLabel.Style.TextShadowColor = ColorHelp.ToRGB(ColorHelp.Invert(white) * alpha);
						} else
							promptLabel.Destroy();
					};					
				});
			}
		}
	}
}
