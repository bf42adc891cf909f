using System;
using System.Linq;
using System.Threading;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Xunit;

namespace Yargis.Tests
{
    // The GUI: the game's Settings screen on XEL's GUI stand-in: a mouse click raised through
    // XEL's input path (mouse manager, then GUIManager.Update) runs the screen's own handlers; an
    // open drop-down list takes the click before the controls under it, and the prompt after a
    // change of resolution, left to count down, puts the old resolution back.
    public class GuiTests
    {
        [Fact]
        public void SettingsScreenResetButtonClickPutsBackTheDefaultSettings()
        {
            MenuTests.WithMenus(game =>
            {
                var screen = new Yargis.GUI.Screens.Settings();
                Xel.GUI.Screen = screen;
                Xel.GUI.Update(0.016f);

                // The reset button (its size and place are the screen's own) puts back the defaults.
                GameSettings changed = Global.Settings;
                changed.NetMOTD = "changed";
                changed.InputMouseSensitivity = 0.9f;
                TestGame.Click(ControlSelector.Parse("button_done").Get(screen));
                Assert.NotSame(changed, Global.Settings);
                Assert.Equal(new GameSettings().NetMOTD, Global.Settings.NetMOTD);
                Assert.Equal(new GameSettings().InputMouseSensitivity, Global.Settings.InputMouseSensitivity);
                Assert.Equal(changed.GameVersion, Global.Settings.GameVersion);
            });
        }

        [Fact]
        public void ResolutionPickedFromItsOpenListIsPutBackWhenItsPromptRunsOut()
        {
            MenuTests.WithMenus(game =>
            {
                Xel.GUI.Screen = new Yargis.GUI.Screens.Settings();
                Xel.GUI.Update(0.016f);
                int width = Global.Settings.GraphicsWidth, height = Global.Settings.GraphicsHeight;

                // The list opens over the check boxes and labels below it: a click on its last mode, at
                // its left end over a label, picks it.
                Control label = Xel.GUI.Screen.GetAllControls().First(c => c.Text == Defines.GRAPHICS_SETTINGS_RESOLUTION);
                var modes = (DropDownMenu)label.Parent.Children[label.Parent.Children.IndexOf(label) + 1];
                TestGame.Click(modes);
                Control other = modes.Items.Last();
                TestGame.Click(other, 0.1f);
                Assert.NotEqual(width, Global.Settings.GraphicsWidth);
                Assert.StartsWith(Global.Settings.GraphicsWidth + "x" + Global.Settings.GraphicsHeight, other.Text);

                // The prompt comes with the next frame and counts 15 s down.
                game.Invoker.Update();
                Func<DialogWindow> prompt = () => Xel.GUI.Screen.Children.OfType<DialogWindow>().SingleOrDefault();
                Assert.NotNull(prompt());
                for (DateTime end = DateTime.UtcNow.AddSeconds(20); prompt() != null && DateTime.UtcNow < end; Thread.Sleep(100))
                {
                    Xel.GUI.Update(0.1f);
                }
                Assert.Null(prompt());
                Assert.Equal(width, Global.Settings.GraphicsWidth);
                Assert.Equal(height, Global.Settings.GraphicsHeight);
            });
        }
    }
}
