using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using NLua;
using XEL;
using XEL.GUI;
using Yargis.GUI.Screens;
using Yargis.Network;
using Xunit;

namespace Yargis.Tests
{
    // Issue 8: behind the licence check, as Program.Run does after activation, the game loads and
    // runs its frames to the main menu; on a first run the first-run box comes first.
    public class StartTests
    {
        // A left click at the control's middle through XEL's input path (mouse manager, then the
        // GUI manager's update), queued for the game's thread as a player's click comes between frames.
        static void Click(YargisGame game, Func<Screen, Control> find)
        {
            game.Invoker.Invoke(() =>
            {
                ScalarRectangle r = find(Xel.GUI.Screen).DisplayRectangle;
                int x = (int)(r.X.ToFloat(0) + r.Width.ToFloat(0) / 2), y = (int)(r.Y.ToFloat(0) + r.Height.ToFloat(0) / 2);
                Xel.Input.Mouse.Update(new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                Xel.GUI.Update(0.016f);
                Xel.Input.Mouse.Update(new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                Xel.GUI.Update(0.016f);
            });
        }

        [Fact]
        public void GameRunsToTheMainMenuThroughTheFirstRunBoxAndSavesThePlayer()
        {
            // The one game of the test process (TestGame) is the one run here; what its load sets
            // is put back afterwards for the other tests.
            YargisGame game = TestGame.Get();
            GraphicsManager oldGraphics = Xel.Graphics;
            XEL.Input.InputManager oldInput = Xel.Input;
            XEL.IO.AssetManager oldAssets = Xel.Assets;
            GUIManager oldXelGui = Xel.GUI, oldGui = game.GUI;
            GameSettings oldSettings = game.Settings;
            PlayerList oldPlayers = game.PlayersStore;
            EntityList oldTypes = game.ObjectTypesStore;
            Player oldActive = Global.ActivePlayer;
            NetworkManager oldNetwork = Global.Network;
            GameSession oldSession = game.Session;
            List<IYargisMod> oldMods = game.Mods;
            LevelCache oldMulti = game.MultiplayerLevelList;
            SinglePlayerLevelList oldSingle = game.SinglePlayerLevelList;
            Lua oldLua = Global.Lua;
            DPSF.ParticleSystems.YargisPSM oldParticles = Global.Particles;

            // The user's folder (the test output's, see the csproj) is there, as the Loader needs it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // A first run: no saves yet (any there are kept aside until the end).
            string saves = FileNames.StorageContainerPath, keptSaves = saves + ".kept";
            if (Directory.Exists(saves)) Directory.Move(saves, keptSaves);
            string players = Path.Combine(saves, FileNames.Players);
            var seen = new List<Type>();
            Screen menu = null;
            try
            {
                // Watches the screens as a player does: skips the splash logos with a click, answers
                // the first-run box with Submit, and ends the game once the menu has saved.
                var player = new Thread(() =>
                {
                    DateTime end = DateTime.UtcNow.AddSeconds(30);
                    Screen last = null;
                    while (DateTime.UtcNow < end && menu == null)
                    {
                        Thread.Sleep(50);
                        Screen screen = game.GUI == null ? null : game.GUI.Screen;
                        if (screen != null && screen != last)
                        {
                            last = screen;
                            seen.Add(screen.GetType());
                            if (screen is SplashScreen) Click(game, s => s);
                            if (screen is WorkInProgress) Click(game, s => ControlSelector.Parse("broadcast bButton").Get(s));
                        }
                        if (screen is MainMenu && File.Exists(players)) menu = screen;
                    }
                    game.Exit();
                }) { IsBackground = true };
                player.Start();
                game.Run();
                // Leaving the menu waits for its save to end.
                Xel.GUI.SwitchToScreenNoHistory(null);

                Assert.Equal(new[] { typeof(SplashScreen), typeof(SplashScreen), typeof(WorkInProgress), typeof(MainMenu) }, seen);
                Assert.IsType<MainMenu>(menu);
                // The default player, named as the box proposed it, with its ship, is the saved one.
                string saved = File.ReadAllText(players);
                Assert.Contains("\"" + Global.ActivePlayer.Name + "\"", saved);
                Assert.Contains("\"" + Global.ActivePlayer.CurrentShip.Name + "\"", saved);
                Assert.True(File.Exists(Path.Combine(saves, FileNames.Settings)));
            }
            finally
            {
                if (game.Session != null && game.Session != oldSession) game.Session.Dispose();
                if (Global.Lua != null && Global.Lua != oldLua) Global.Lua.Dispose();
                Xel.Initialize(game, oldGraphics, oldInput, oldAssets);
                Xel.GUI = oldXelGui;
                game.GUI = oldGui;
                game.Settings = oldSettings;
                game.PlayersStore = oldPlayers;
                game.ObjectTypesStore = oldTypes;
                Global.ActivePlayer = oldActive;
                Global.Network = oldNetwork;
                game.Session = oldSession;
                game.Mods = oldMods;
                game.MultiplayerLevelList = oldMulti;
                game.SinglePlayerLevelList = oldSingle;
                Global.Lua = oldLua;
                Global.Particles = oldParticles;
                if (Directory.Exists(saves)) Directory.Delete(saves, true);
                if (Directory.Exists(keptSaves)) Directory.Move(keptSaves, saves);
            }
        }
    }
}
