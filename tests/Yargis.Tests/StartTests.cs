using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using XEL;
using XEL.GUI;
using Yargis.GUI.Screens;
using Xunit;

namespace Yargis.Tests
{
    // The start: behind the licence check, as Program.Run does after activation, the game loads and
    // runs its frames to the main menu; on a first run the first-run box comes first. The menu's Exit
    // (Escape presses it) asks first, and Yes ends the game.
    public class StartTests
    {
        // A left click at the control's middle through XEL's input path (mouse manager, then the
        // GUI manager's update), queued for the game's thread as a player's click comes between frames.
        static void Click(YargisGame game, Func<Screen, Control> find)
        {
            game.Invoker.Invoke(() => TestGame.Click(find(Xel.GUI.Screen)));
        }

        [Fact]
        public void GameRunsToTheMainMenuThroughTheFirstRunBoxAndSavesThePlayer()
        {
            // The user's folder (the test output's, see the csproj) is there, as the Loader needs it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // A first run: no saves yet (any there are kept aside until the end).
            TestGame.WithSaves(() =>
            {
                string saves = FileNames.StorageContainerPath, players = Path.Combine(saves, FileNames.Players);
                var seen = new List<Type>();
                Screen menu = null;
                Player active = null;
                // Watches the screens as a player does: skips the splash logos with a click, answers
                // the first-run box with Submit, and ends the game once the menu has saved.
                TestGame.Play(game =>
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
                    active = Global.ActivePlayer;
                    DebugTests.Press(game, System.Windows.Forms.Keys.Escape);
                    Click(game, s => s.GetAllControls().OfType<XEL.GUI.Controls.DialogWindow>().Single(d => d.Title == "Close Program")
                        .ButtonArea.Children.Single(b => b.Text == "Yes"));
                    var window = System.Windows.Forms.Control.FromHandle(game.Window.Handle);
                    for (int i = 0; i < 200 && window.Visible; i++) Thread.Sleep(50);
                    Assert.False(window.Visible, "the game did not end");
                }, false);

                Assert.Equal(new[] { typeof(SplashScreen), typeof(SplashScreen), typeof(WorkInProgress), typeof(MainMenu) }, seen);
                Assert.IsType<MainMenu>(menu);
                // The default player, named as the box proposed it, with its ship, is the saved one.
                string saved = File.ReadAllText(players);
                Assert.Contains("\"" + active.Name + "\"", saved);
                Assert.Contains("\"" + active.CurrentShip.Name + "\"", saved);
                Assert.True(File.Exists(Path.Combine(saves, FileNames.Settings)));
            });
        }
    }
}
