using System;
using System.Linq;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Components;
using Yargis.GUI.Screens;
using Xunit;
using static Yargis.Tests.TestGame;

namespace Yargis.Tests
{
    // Jobs B11 (the Dev window) and C9 (the maze and level generators), in a running game.
    public class DevTests
    {
        static Control Find(string name)
        {
            return ControlSelector.Parse(name).Get(Global.GUI.Screen);
        }

        // As a click runs the control's own handler.
        static void Click(Control c)
        {
            c.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, c);
        }

        /// <summary>Main menu (cheatKeys on) -> Dev -> the button named.</summary>
        static void Dev(YargisGame game, string button)
        {
            OnGame(game, () => { Global.Settings.cheatKeys = true; Global.GUI.Screen = new MainMenu(); });
            OnGame(game, () => Click(Find("btnDev")));
            OnGame(game, () => Click(Find(button)));
        }

        static int Walls(EntityList objects)
        {
            return objects.Count(o => o.GetComp<WallManager>() != null);
        }

        [Fact]
        public void DevStartGamePlaysTheTestLevelAgainstABot()
        {
            Play(game =>
            {
                Dev(game, "btnDevStartGame");
                OnGame(game, () =>
                {
                    Assert.IsType<CombatScreen>(Global.GUI.Screen);
                    Assert.True(Global.Session.IsActive);
                    Assert.Same(Global.ActivePlayer, Global.Session.Players[0]);
                    Assert.Equal(PlayerType.AI, Global.Session.Players[1].PlayerType);
                    // The shipped test level: a frame of four walls and two spawn zones.
                    Assert.Equal(4, Walls(Global.Session.Objects));
                    Assert.Equal(2, Global.Session.Objects.Count(o => o.GetComp<PlayerSpawnComponent>() != null));
                });
                Assert.True(EditorTests.Until(game, () => Global.Session.Players.All(p => p.CurrentShipInSession != null)), "the ships did not spawn");
            });
        }

        [Fact]
        public void ResetPlayerLeavesOnlyAFreshDefaultPlayer()
        {
            Play(game =>
            {
                Player old = null;
                EntityList oldTypes = null;
                OnGame(game, () =>
                {
                    old = Global.ActivePlayer;
                    old.Money = 12345;
                    game.PlayersStore.Add(new Player("Second"));
                    oldTypes = game.ObjectTypesStore;
                });
                Dev(game, "btnResetPlayerData");
                OnGame(game, () =>
                {
                    Player fresh = Global.ActivePlayer;
                    Assert.NotSame(old, fresh);
                    Assert.Equal(new[] { fresh }, game.PlayersStore.ToArray());
                    Assert.Equal(new Player("x").Money, fresh.Money);
                    Assert.Equal("Arcas", fresh.CurrentShip.Name);
                    Assert.NotSame(oldTypes, game.ObjectTypesStore);
                });
            });
        }

        static bool Within(RectangleCollisionComponent zone, Microsoft.Xna.Framework.Vector3 location, float margin)
        {
            return Math.Abs(location.X - zone.Center.X) <= zone.Width / 2 + margin && Math.Abs(location.Y - zone.Center.Y) <= zone.Height / 2 + margin;
        }

        [Fact]
        public void TheMazeLevelsRoundStartFillsItWithAGeneratedMazeAndEveryTeamGetsAShip()
        {
            Play(game =>
            {
                OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
                OnGame(game, () => Click(Find("btnSinglePlayerGame")));
                SkirmishTests.TwoBotsOn(game, "Maze");
                OnGame(game, () => Click(Find(Language.GUIStyle.BTN_START)));
                // The level's round start (OnEnter) adds the maze to the level's frame of 4 walls.
                Assert.True(EditorTests.Until(game, () => Global.GUI.Screen is CombatScreen && Walls(Global.Session.Objects) > 4), "no maze was added");
                // Every player (the bots on teams 2 and 3) gets a ship in one of the level's spawn
                // zones (give or take the little a bot has moved since).
                Assert.True(EditorTests.Until(game, () => Global.Session.Players.All(p => Global.Objects.Contains(p.CurrentShipInSession) &&
                    Global.Objects.Any(z => z.GetComp<PlayerSpawnComponent>() != null && Within(z.GetComp<RectangleCollisionComponent>(), p.CurrentShipInSession.GetComp<WorldComponent>().Location, 100)))),
                    "a player has no ship in a spawn zone");
                OnGame(game, () =>
                {
                    Borders b = Global.Session.Level.Borders;
                    var maze = Global.Session.Objects.Select(o => o.GetComp<WallManager>()).Where(w => w != null).Skip(4).ToList();
                    // A maze over 12 x 10 cells of 500 keeps 218 - (120 - 1) of its inner walls,
                    // each one cell long on the grid within the borders.
                    Assert.Equal(99, maze.Count);
                    foreach (WallManager w in maze)
                    {
                        Assert.Equal(500, Microsoft.Xna.Framework.Vector3.Distance(w.P1, w.P2), 1);
                        Assert.True(w.P1.X % 500 == 0 && w.P1.Y % 500 == 0 && b.Left < w.Center.X && w.Center.X < b.Right && b.Bottom < w.Center.Y && w.Center.Y < b.Top);
                    }
                });
            });
        }
    }
}
