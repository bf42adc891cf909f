using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.GUI;
using Xunit;

namespace Yargis.Tests
{
    // Issue 4 (GUI): the game's Settings screen on XEL's GUI stand-in: a mouse click raised through
    // XEL's input path (mouse manager, then GUIManager.Update) runs the screen's own handlers.
    public class GuiTests
    {
        static void Click(Control c)
        {
            ScalarRectangle r = c.DisplayRectangle;
            int x = (int)(r.X.ToFloat(0) + r.Width.ToFloat(0) / 2), y = (int)(r.Y.ToFloat(0) + r.Height.ToFloat(0) / 2);
            Xel.Input.Mouse.Update(new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Xel.GUI.Update(0.016f);
            Xel.Input.Mouse.Update(new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Xel.GUI.Update(0.016f);
        }

        [Fact]
        public void SettingsScreenResetButtonClickPutsBackTheDefaultSettings()
        {
            YargisGame game = TestGame.Get();
            GUIManager oldGui = game.GUI;
            List<IYargisMod> oldMods = game.Mods;
            GameSettings oldSettings = game.Settings;
            LevelCache oldMulti = game.MultiplayerLevelList;
            SinglePlayerLevelList oldSingle = game.SinglePlayerLevelList;
            try
            {
                game.GDM.ApplyChanges(); // the device the screen reads its graphics profile from
                game.GUI = Xel.GUI;
                game.Mods = new List<IYargisMod>();
                game.Settings = new GameSettings();
                game.Settings.SetVersionNumber();
                game.MultiplayerLevelList = new LevelCache();
                game.SinglePlayerLevelList = new SinglePlayerLevelList();
                var screen = new Yargis.GUI.Screens.Settings();
                Xel.GUI.Screen = screen;
                Xel.GUI.Update(0.016f);

                // The reset button (its size and place are the screen's own) puts back the defaults.
                GameSettings changed = Global.Settings;
                changed.NetMOTD = "changed";
                changed.InputMouseSensitivity = 0.9f;
                Click(ControlSelector.Parse("button_done").Get(screen));
                Assert.NotSame(changed, Global.Settings);
                Assert.Equal(new GameSettings().NetMOTD, Global.Settings.NetMOTD);
                Assert.Equal(new GameSettings().InputMouseSensitivity, Global.Settings.InputMouseSensitivity);
                Assert.Equal(changed.GameVersion, Global.Settings.GameVersion);
            }
            finally
            {
                Xel.GUI.SwitchToScreenNoHistory(null);
                game.GUI = oldGui;
                game.Mods = oldMods;
                game.Settings = oldSettings;
                game.MultiplayerLevelList = oldMulti;
                game.SinglePlayerLevelList = oldSingle;
            }
        }
    }
}
