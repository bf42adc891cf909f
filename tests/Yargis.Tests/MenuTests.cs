using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI;
using Yargis.GUI.Screens;
using Yargis.LoadSave;
using Xunit;

namespace Yargis.Tests
{
    // Menus: settings, key mapping and profiles changed through their screens' own handlers (a
    // click through XEL's input path) are saved as the main menu saves them on entry, and are
    // there again when the next start loads the saves.
    public class MenuTests
    {
        static void Click(Control c, float along = 0.5f)
        {
            Xel.GUI.Update(0.016f); // lays out what the last click added
            TestGame.Click(c, along);
        }

        static DialogWindow LastDialog()
        {
            return Xel.GUI.Screen.Children.OfType<DialogWindow>().Last();
        }

        static GameSettings NewSettings()
        {
            var settings = new GameSettings(); // as the YargisGame constructor makes them
            settings.SetVersionNumber();
            return settings;
        }

        /// <summary>
        /// Runs a test on the test process's game with the parts its menus read (GUI, settings, a
        /// player store with one active player, level lists) and a saves folder of its own; puts
        /// everything back afterwards.
        /// </summary>
        internal static void WithMenus(Action<YargisGame> test)
        {
            YargisGame game = TestGame.Get();
            GUIManager oldGui = game.GUI;
            List<IYargisMod> oldMods = game.Mods;
            GameSettings oldSettings = game.Settings;
            PlayerList oldPlayers = game.PlayersStore;
            Player oldActive = Global.ActivePlayer;
            LevelCache oldMulti = game.MultiplayerLevelList;
            SinglePlayerLevelList oldSingle = game.SinglePlayerLevelList;
            // The user's folder (the test output's, see the csproj) is there, as the Loader needs it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            TestGame.WithSaves(() =>
            {
                try
                {
                    game.GDM.ApplyChanges(); // the device the settings screen reads its modes from
                    game.GUI = Xel.GUI;
                    game.Mods = new List<IYargisMod>();
                    game.Settings = NewSettings();
                    game.MultiplayerLevelList = new LevelCache();
                    game.SinglePlayerLevelList = new SinglePlayerLevelList();
                    game.PlayersStore = new PlayerList();
                    game.PlayersStore.Add(Global.ActivePlayer = new Player("First"));
                    test(game);
                }
                finally
                {
                    Xel.GUI.SwitchToScreenNoHistory(null);
                    game.GUI = oldGui;
                    game.Mods = oldMods;
                    game.Settings = oldSettings;
                    game.PlayersStore = oldPlayers;
                    Global.ActivePlayer = oldActive;
                    game.MultiplayerLevelList = oldMulti;
                    game.SinglePlayerLevelList = oldSingle;
                }
            });
        }

        /// <summary>Saves as the main menu does on entry, then loads as the next start does.</summary>
        static void SaveAndRestart(YargisGame game)
        {
            new Saver().SavePlayerData(false, false);
            game.Settings = NewSettings();
            game.PlayersStore = new PlayerList();
            Global.ActivePlayer = null;
            new Loader().LoadPlayerData(true, false, false);
        }

        [Fact]
        public void SettingsSliderAndCheckBoxChangeTheSettingsAtOnceAndTheNextStartHasThem()
        {
            WithMenus(game =>
            {
                Xel.GUI.Screen = new Settings(false);
                Xel.GUI.Update(0.016f);

                // A click a quarter along the music volume slider sets the volume there at once.
                Click(ControlSelector.Parse("sliderMusicVol").Get(Xel.GUI.Screen), 0.25f);
                Xel.GUI.Update(0.016f); // the slider's update hands its value to the settings
                float volume = Global.Settings.SoundMusicVolume;
                Assert.InRange(volume, 0.2f, 0.3f);

                // A click on the box before the label "Full screen" (sized by its content) turns it off.
                Control label = Xel.GUI.Screen.GetAllControls().First(c => c.Text == Defines.GRAPHICS_SETTINGS_FULLSCREEN);
                Click(label.Parent.Children[label.Parent.Children.IndexOf(label) - 1]);
                Assert.False(Global.Settings.GraphicsFullScreen);

                // Anti-aliasing: multisampling, then automatic, reaches the device at once.
                Control aa = Xel.GUI.Screen.GetAllControls().First(c => c.Text == Defines.GRAPHICS_SETTINGS_ANTIALIASING);
                var aaItems = (DropDownMenu)aa.Parent.Children[aa.Parent.Children.IndexOf(aa) + 1];
                foreach (string choice in new[] { Defines.GRAPHICS_SETTINGS_MULTISAMPLING, Defines.THEME_AUTOMATIC })
                {
                    Control item = aaItems.Items.First(c => c.Text == choice);
                    item.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, item);
                }
                Assert.Equal(0, game.GraphicsDevice.PresentationParameters.MultiSampleCount);

                SaveAndRestart(game);
                Assert.Equal(volume, Global.Settings.SoundMusicVolume);
                Assert.False(Global.Settings.GraphicsFullScreen);
            });
        }

        [Fact]
        public void KeyRebindInTheKeyMapDialogIsKeptWithThePlayerAndDrivesTheActionAfterARestart()
        {
            WithMenus(game =>
            {
                Xel.GUI.Screen = new Profiles();
                Xel.GUI.Update(0.016f);
                var screen = (Profiles)Xel.GUI.Screen;
                Click(screen.lstPlayers.Children[0]);
                Click(ControlSelector.Parse("btnKeyMapping").Get(screen));

                // The boost button of the first column waits for a key; the next frames capture G
                // (CheckGlobalInput) and bind it (the game's updater).
                Assert.NotNull(ControlSelector.Parse("YargisKeyMapDialog").Get(screen));
                var toggle = (ToggleButton)ControlSelector.Parse("ActionBoostInputEvent0").Get(screen);
                Click(toggle);
                Assert.True(toggle.IsChecked);
                Xel.Input.Keyboard.Update(new KeyboardState(Keys.G));
                InputGamePlay.UpdateKeyAssignment();
                game.Updater.Update();
                Assert.Equal(Keys.G, Global.ActivePlayer.InputMap.GetEventByAction(GameplayAction.boost).FirstKey.Key);

                SaveAndRestart(game);
                InputAction boost = Global.ActivePlayer.InputMap.GetEventByAction(GameplayAction.boost);
                Assert.Equal(Keys.G, boost.FirstKey.Key);
                Xel.Input.Keyboard.Update(new KeyboardState(Keys.G)); // G held: boost acts
                Assert.True(boost.Matches(Global.ActivePlayer));
                Xel.Input.Keyboard.Update(new KeyboardState());
            });
        }

        [Fact]
        public void ProfilesAddsRenamesAndDeletesPlayersButNotTheLastOne()
        {
            WithMenus(game =>
            {
                // What YargisGame.LoadContent does before the menus, for the new player's default ship.
                EntityList oldTypes = game.ObjectTypesStore;
                NLua.Lua oldLua = Global.Lua;
                typeof(YargisGame).GetMethod("LoadLua", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(game, null);
                Yargis.Components.ModelComponent.LoadAllModels();
                Yargis.Components.SpriteComponent.LoadAllSprites();
                game.ObjectTypesStore = new EntityManager(Types.BuildTypes());
                try
                {
                    Xel.GUI.Screen = new Profiles();
                    Xel.GUI.Update(0.016f);
                    var screen = (Profiles)Xel.GUI.Screen;

                    // ADD PLAYER: the prompt's name makes a new active player with the default ship.
                    Click(ControlSelector.Parse("btnAddPlayer").Get(screen));
                    LastDialog().PromptBox.Text = "Second";
                    Click(LastDialog().ButtonArea.Children[0]);
                    Player second = Global.ActivePlayer;
                    Assert.Equal(new[] { "First", "Second" }, game.PlayersStore.Select(p => p.Name));
                    Assert.Same(second, screen.Player);
                    Assert.NotNull(second.CurrentShip);

                    // Its ship list: SELL waits for a ship to be chosen.
                    Assert.False(ControlSelector.Parse("btnSellShip").Get(screen).Enabled);
                    Click(screen.lstShips.Children[0]);
                    Assert.Same(second.CurrentShip, screen.Ship);
                    Assert.True(ControlSelector.Parse("btnSellShip").Get(screen).Enabled);

                    // CHANGE NAME of the selected player.
                    Click(ControlSelector.Parse("btnChangeName").Get(screen));
                    LastDialog().PromptBox.Text = "Renamed";
                    Click(LastDialog().ButtonArea.Children[0]);
                    Assert.Equal("Renamed", second.Name);

                    // DELETE PLAYER "First" (selected in the list), confirmed.
                    Click(screen.lstPlayers.Children[0]);
                    Assert.Equal("First", screen.Player.Name);
                    Click(ControlSelector.Parse("btnDeletePlayer").Get(screen));
                    Click(LastDialog().ButtonArea.Children[0]);
                    Assert.Equal(new[] { "Renamed" }, game.PlayersStore.Select(p => p.Name));

                    // The last player can't be deleted: the button is off.
                    Assert.Same(Global.ActivePlayer, screen.Player);
                    Assert.False(ControlSelector.Parse("btnDeletePlayer").Get(screen).Enabled);

                    SaveAndRestart(game);
                    Assert.Equal("Renamed", Global.ActivePlayer.Name);
                    Assert.Single(game.PlayersStore);
                    Assert.Equal(second.CurrentShip.Name, Global.ActivePlayer.CurrentShip.Name);
                }
                finally
                {
                    if (Global.Lua != oldLua) Global.Lua.Dispose();
                    Global.Lua = oldLua;
                    game.ObjectTypesStore = oldTypes;
                }
            });
        }
    }
}
