using System;
using System.Collections.Generic;
using System.Threading;
using XEL.GUI;
using Yargis.GUI.Screens;
using Xunit;

namespace Yargis.Tests
{
    // The campaign: Continue Campaign, clicked where it lies on a 1920x1080 main menu, plays the story
    // levels shipped in Content/Levels; a won level is recorded and saved, Next Level! goes to the
    // Hangar, and level 0's Lua hook takes a player who has won it on to the next level; the pause
    // menu's restart and level select.
    public class CampaignTests
    {
        /// <summary>Checks between frames until the condition holds; false when it never did.</summary>
        static bool WaitFor(YargisGame game, Func<bool> condition, int seconds)
        {
            bool met = false;
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!met && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
                TestGame.OnGame(game, () => met = condition());
            }
            return met;
        }

        /// <summary>The running campaign level, once its session has started on the combat screen.</summary>
        static bool Playing(int level)
        {
            return Global.GUI.Screen is CombatScreen && Global.Session != null && Global.Session.IsActive &&
                Global.Session.Level._singlePlayerLevel == level;
        }

        // As a click runs the control's own handler.
        static void Click(string name)
        {
            Control c = ControlSelector.Parse(name).Get(Global.GUI.Screen);
            c.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, c);
        }

        [Fact]
        public void NewPlayerWinsLevel0ThenNextLevelGoesToTheHangarAndAfterARestartContinueCampaignGoesOnToLevel1()
        {
            TestGame.WithSaves(() =>
            {
                Player first = null;
                TestGame.Play(game =>
                {
                    TestGame.OnGame(game, () =>
                    {
                        Global.Settings.GraphicsWidth = 1920;
                        Global.Settings.GraphicsHeight = 1080;
                        Global.Settings.ApplyGraphicsSettings(true);
                        Global.GUI.Screen = new MainMenu();
                    });
                    // A click on the title skips its intro; Continue Campaign is clicked where it lies on the screen.
                    TestGame.OnGame(game, () => TestGame.Click(Global.GUI.Screen));
                    TestGame.OnGame(game, () => TestGame.Click(ControlSelector.Parse("btnCampaign").Get(Global.GUI.Screen)));
                    Assert.True(WaitFor(game, () => Playing(0), 20), "Continue Campaign did not start level 0");
                    // The level's time limit gives it to the player's team.
                    Assert.True(WaitFor(game, () => Global.GUI.Screen is ResultsScreen, 20), "level 0 did not end in its results");
                    TestGame.OnGame(game, () =>
                    {
                        Assert.True(Global.ActivePlayer.CampaignData.IsLevelComplete(0));
                        Click("Next");
                        Assert.IsType<Hangar>(Global.GUI.Screen);
                        first = Global.ActivePlayer;
                    });
                }, false);
                // The next start: the saved player has won level 0, so level 0's Lua hook (run
                // with each update of its session) goes on to level 1.
                var levels = new List<int>();
                TestGame.Play(game =>
                {
                    TestGame.OnGame(game, () =>
                    {
                        Assert.NotSame(first, Global.ActivePlayer);
                        Assert.True(Global.ActivePlayer.CampaignData.IsLevelComplete(0), "the completion was not saved");
                        Global.GUI.Screen = new MainMenu();
                    });
                    TestGame.OnGame(game, () => Click("btnCampaign"));
                    Assert.True(WaitFor(game, () =>
                    {
                        if (Global.Session != null && Global.Session.Level != null && !levels.Contains(Global.Session.Level._singlePlayerLevel))
                            levels.Add(Global.Session.Level._singlePlayerLevel);
                        return Playing(1);
                    }, 20), "Continue Campaign did not go on to level 1");
                }, false);
                Assert.Equal(new[] { 0, 1 }, levels);
            });
        }

        [Fact]
        public void PauseMenuRestartsTheCampaignLevelAndItsLevelSelectGoesBackToLevel0()
        {
            TestGame.Play(game =>
            {
                // The level select the code shows on the Android UI starts level 1.
                TestGame.OnGame(game, () => Global.GUI.Screen = new CampaignScreen());
                TestGame.OnGame(game, () => Click("campaign-1"));
                Assert.True(WaitFor(game, () => Playing(1), 20), "the campaign screen did not start level 1");
                GameSession first = null;
                TestGame.OnGame(game, () =>
                {
                    first = Global.Session;
                    Click("pause-button");
                    Assert.True(first.Paused);
                    Click("current-button");
                });
                Assert.True(WaitFor(game, () => Playing(1) && Global.Session != first && !Global.Session.Paused, 20), "restart did not start level 1 again");
                TestGame.OnGame(game, () =>
                {
                    Click("pause-button");
                    Click("end-game-button");
                });
                // A player who has not won level 0 stays there.
                Assert.True(WaitFor(game, () => Playing(0), 20), "level select did not go to level 0");
            });
        }
    }
}
