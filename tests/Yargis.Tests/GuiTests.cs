using XEL;
using XEL.GUI;
using Xunit;

namespace Yargis.Tests
{
    // The GUI: the game's Settings screen on XEL's GUI stand-in: a mouse click raised through
    // XEL's input path (mouse manager, then GUIManager.Update) runs the screen's own handlers.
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
    }
}
