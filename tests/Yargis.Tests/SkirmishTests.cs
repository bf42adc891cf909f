using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Components;
using Yargis.GUI.Screens;
using Yargis.Network;
using Xunit;

namespace Yargis.Tests
{
    // The skirmish: Single-player -> GameSetupScreen -> START -> combat -> results, on the
    // level shipped in Content/Levels, and the rules the session rests on.
    public class SkirmishTests
    {
        static T Find<T>(string name) where T : Control
        {
            return ControlSelector.Parse(name).Get(Global.GUI.Screen) as T;
        }

        // As a click runs the control's own handler (the setup screen itself invokes a level item so).
        static void Click(Control c)
        {
            c.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, c);
        }

        [Fact]
        public void SkirmishWithTwoBotsOnTheShippedLevelRunsByTheTimeLimitToTheResults()
        {
            // A game of its own (TestGame.Play) on saves of its own, kept for the checks after it.
            TestGame.WithSaves(() =>
            {
                bool stayedOnSetup = false, aiMoved = false, aiFired = false, reachedResults = false, levelKeptItsComponents = false;
                string mapName = null;
                var players = new List<Player>();
                TestGame.Play(game =>
                {
                    TestGame.OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
                    TestGame.OnGame(game, () => Click(Find<Control>("btnSinglePlayerGame")));
                    // START with no level chosen does nothing.
                    TestGame.OnGame(game, () =>
                    {
                        Click(Find<Control>(Language.GUIStyle.BTN_START));
                        stayedOnSetup = Global.GUI.Screen is GameSetupScreen && !Global.Session.IsActive;
                    });
                    // Two bots, the shipped level and a short time limit.
                    TwoBotsOn(game, "Arena");
                    TestGame.OnGame(game, () =>
                    {
                        Find<Label>(Language.GUIStyle.TXT_GAME_LIMIT).Text = "0:08";
                        mapName = Find<Label>(Language.GUIStyle.LBL_MAP_NAME).Text;
                        Click(Find<Control>(Language.GUIStyle.BTN_START));
                        players.AddRange(Global.Session.Players);
                        // The level's objects and types, copied into the session, keep their own components.
                        levelKeptItsComponents = Global.Session.Level.Objects.Concat(Global.Session.Level.Types)
                            .All(e => e.Components.All(c => c.Owner == e));
                    });
                    var start = new Dictionary<Player, Microsoft.Xna.Framework.Vector3>();
                    DateTime end = DateTime.UtcNow.AddSeconds(40);
                    while (DateTime.UtcNow < end && !reachedResults)
                    {
                        Thread.Sleep(20);
                        TestGame.OnGame(game, () =>
                        {
                            reachedResults = Global.GUI.Screen is ResultsScreen;
                            foreach (Entity o in Global.Session.Objects)
                            {
                                Player owner = o.Owner;
                                if (owner == null || owner.PlayerType != PlayerType.AI) continue;
                                if (o != owner.CurrentShipInSession) aiFired = true;
                                else if (!start.ContainsKey(owner)) start[owner] = o.GetComp<WorldComponent>().Location;
                                else if (Microsoft.Xna.Framework.Vector3.Distance(start[owner], o.GetComp<WorldComponent>().Location) > 100) aiMoved = true;
                            }
                        });
                    }
                }, false);

                Assert.True(stayedOnSetup, "START without a level left the setup screen");
                Assert.Equal("Arena", mapName);
                Assert.Equal(3, players.Count);
                Assert.True(levelKeptItsComponents, "the session's copies took the level's components");
                Assert.Equal(2, players.Count(p => p.PlayerType == PlayerType.AI));
                Assert.True(aiMoved, "no bot moved");
                Assert.True(aiFired, "no bot fired");
                Assert.True(reachedResults, "the time limit did not end the skirmish");
                // The rules' results: every player has the level's scoring objective in its game
                // scores, its round time counts the whole round, and the results saved the players.
                foreach (Player p in players)
                {
                    Assert.NotNull(p.currentGameScores.Objectives.GetObjectiveByName("Kills"));
                    Assert.True(p.TimeInGame >= TimeSpan.FromSeconds(8));
                }
                Assert.True(File.Exists(Path.Combine(FileNames.StorageContainerPath, FileNames.Players)));
            });
        }

        /// <summary>
        /// On the setup screen: two bots ("---------", clicked in the open list where it lies over
        /// the players' list, adds one), then the level named, picked and loaded.
        /// </summary>
        internal static void TwoBotsOn(YargisGame game, string level)
        {
            for (int i = 0; i < 2; i++)
            {
                TestGame.OnGame(game, () =>
                {
                    DropDownMenu add = Find<DropDownMenu>(Language.GUIStyle.MNU_NEW_PLAYER);
                    if (!add.Menu.Visible) TestGame.Click(add);
                    TestGame.Click(add.Items[0]);
                });
            }
            TestGame.OnGame(game, () =>
            {
                Control item = Find<DropDownMenu>(Language.GUIStyle.MNU_BATTLE_TYPE).Items.First(c => c.Text == level);
                Click(item);
                item.Select();
            });
            Assert.True(EditorTests.Until(game, () => Global.Session.Level != null &&
                Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED)), "the level did not load");
        }

        [Fact]
        public void RuleTextThatIsNotANumberIsNoLimitOrKeepsTheRoundsAndTheGameStarts()
        {
            int levelRounds = 0;
            bool started = false;
            Microsoft.Xna.Framework.Color timeColour = Microsoft.Xna.Framework.Color.White;
            GameRules rules = null;
            TestGame.Play(game =>
            {
                TestGame.OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
                TestGame.OnGame(game, () => Click(Find<Control>("btnSinglePlayerGame")));
                TwoBotsOn(game, "Arena");
                TestGame.OnGame(game, () =>
                {
                    levelRounds = Global.Session.Level.Rules.RoundsPerGame;
                    // A letter typed after the time limit and the score, and the rounds box emptied.
                    TestGame.Click(Find<Control>(Language.GUIStyle.TXT_GAME_LIMIT));
                    HangarTests.Press(Microsoft.Xna.Framework.Input.Keys.X);
                    TestGame.Click(Find<Control>(Language.GUIStyle.TXT_SCORE));
                    HangarTests.Press(Microsoft.Xna.Framework.Input.Keys.X);
                    TestGame.Click(Find<Control>(Language.GUIStyle.TXT_ROUNDS));
                    for (int i = 0; i < 3; i++) HangarTests.Press(Microsoft.Xna.Framework.Input.Keys.Back);
                    timeColour = Find<Label>(Language.GUIStyle.TXT_GAME_LIMIT).Style.TextColor.ToXNA();
                    Click(Find<Control>(Language.GUIStyle.BTN_START));
                    started = Global.GUI.Screen is CombatScreen && Global.Session.IsActive;
                    rules = Global.Session.Level.Rules;
                });
            });
            Assert.Equal(Microsoft.Xna.Framework.Color.Red, timeColour);
            Assert.True(started, "START did not start the game");
            Assert.Null(rules.TimeLimit);
            Assert.Null(rules.ScorePerRound);
            Assert.Equal(levelRounds, rules.RoundsPerGame);
        }

        /// <summary>
        /// Runs a rule test on the test process's game with a session on a plain level (no Lua
        /// hooks), as the combat session has them; puts back what it set.
        /// </summary>
        static void WithSession(Action<GameSession> test)
        {
            YargisGame game = TestGame.Get();
            GameSession oldSession = game.Session;
            List<IYargisMod> oldMods = game.Mods;
            NetworkManager oldNetwork = Global.Network;
            try
            {
                game.Mods = new List<IYargisMod>();
                Global.Network = new NetworkManager();
                game.Session = new GameSession() { Level = new Level() };
                test(game.Session);
            }
            finally
            {
                game.Session = oldSession;
                game.Mods = oldMods;
                Global.Network = oldNetwork;
            }
        }

        // A ship as the catalogue makes one: place, HP, and a death that rewards its killer.
        static Entity ShipOf(Player player, long team)
        {
            player.Team = team;
            Entity ship = new Entity("ship", CompFactory.World(), CompFactory.HP(150),
                new DeathComponent() { KillAchievement = Achievement.DestroyEnemyShip });
            ship.Owner = player;
            ship.Team = team;
            ship.status = EntityStatus.alive;
            return ship;
        }

        [Fact]
        public void DamageKillsAShipAtZeroHPOnceAndRewardsItsKiller()
        {
            WithSession(session =>
            {
                Player killer = new Player("killer"), victim = new Player("victim");
                Entity gun = ShipOf(killer, 1), target = ShipOf(victim, 2);
                HPComponent hp = target.GetComp<HPComponent>();

                // Damage takes HP down; the ship lives while HP is above zero.
                float full = hp.Current;
                hp.EffectorEntity = gun;
                hp.Current = full - 10;
                Assert.Equal(full - 10, hp.Current);
                Assert.Equal(EntityStatus.alive, target.status);
                Assert.Equal(0, killer.TempRewards.xp);

                // At zero it dies, and the killer gets the enemy-ship reward (levels 1 + 1).
                hp.EffectorEntity = gun;
                hp.Current = 0;
                Assert.Equal(EntityStatus.dead, target.status);
                Assert.Equal(2, killer.TempRewards.xp);
                Assert.Equal(2m, killer.TempRewards.money);

                // More damage on the dead ship kills it no second time.
                hp.EffectorEntity = gun;
                hp.Current = -50;
                Assert.Equal(2, killer.TempRewards.xp);
            });
        }

        [Fact]
        public void CollisionClassesGroupOnlyEntitiesThatCanNotHitEachOther()
        {
            WithSession(session =>
            {
                // As a round's start computes them for the session's objects.
                Func<ICriteria<Entity>, Entity> shot = criteria =>
                    new Entity("shot", CompFactory.World(), new SphereCollisionComponent(10) { Filter = new EntitySelector(criteria) });
                Func<ICriteria<Entity>> allButItself = () => new RelationshipCriteria(RelationshipType.Self) { Exclusion = true };

                // Two that hit everything but themselves: a class each.
                Entity a = shot(allButItself()), b = shot(allButItself());
                Physics.PrecomputeCollisionClasses(new EntityList { a, b });
                Assert.NotEqual(a.CollisionClass, b.CollisionClass);

                // One that hits nothing, after one that hits all but itself: the first one's filter
                // is read for the first one, so it still hits the second.
                Entity hitter = shot(allButItself()), harmless = shot(new HasComponentCriteria("no such component"));
                Physics.PrecomputeCollisionClasses(new EntityList { hitter, harmless });
                Assert.NotEqual(hitter.CollisionClass, harmless.CollisionClass);
            });
        }

        [Fact]
        public void ReachingTheScoreLimitWinsTheRoundForTheScorersTeam()
        {
            WithSession(session =>
            {
                session.Level.Objectives.Add(new Objective() { Name = "Kills", IsScoring = true, MaxValue = 10 });
                session.Level.Rules.ScorePerRound = 2;
                session.Level.Objectives.SetMaxScore(session.Level.Rules.ScorePerRound.Value);
                Player a = new Player("a"), b = new Player("b");
                a.Team = 1;
                b.Team = 2;
                session.Players.Add(a);
                session.Players.Add(b);
                a.StartRound(session);
                b.StartRound(session);

                LuaGamePlay.GiveScore(a, "Kills", 1);
                Assert.False(Teams.TotalRoundTeamScores(session.Players, 1).IsRoundWinner());
                LuaGamePlay.GiveScore(a, "Kills", 1);
                Assert.True(Teams.TotalRoundTeamScores(session.Players, 1).IsRoundWinner());
                Assert.False(Teams.TotalRoundTeamScores(session.Players, 2).IsRoundWinner());

                // As EndRound gives the round to the winning team.
                Teams.AssignRoundWin(session.Players, 1);
                Assert.Equal(1, a.currentRoundScores.RoundsWon);
                Assert.Equal(0, b.currentRoundScores.RoundsWon);
                Assert.True(a.currentRoundScores.IsRoundWinner(session.Players));
            });
        }

        [Fact]
        public void EndOfGameMakesRewardsPermanentAndLevelsUpWithTheRemainderKept()
        {
            WithSession(session =>
            {
                Player p = new Player("p");
                decimal money = p.Money;
                // Level 2 costs 2^3 + 100 XP, level 3 costs 3^3 + 100.
                p.Award(new Reward(Player.ExpForLv(2) + 5, 40));
                Assert.Equal(1, p.Level);
                p.EndGame();
                Assert.Equal(2, p.Level);
                Assert.Equal(5, p.ExpPoints);
                Assert.Equal(money + 40, p.Money);

                p.TempRewards = Reward.Zero;
                p.Award(new Reward(Player.ExpForLv(3) - 6, 0));
                p.EndGame();
                Assert.Equal(2, p.Level);
                Assert.Equal(Player.ExpForLv(3) - 1, p.ExpPoints);
            });
        }

        [Fact]
        public void TimeSlicedPathSearchGivesABestEffortPerSliceThenTheShortestRoute()
        {
            WithSession(session =>
            {
            // The grid the AI searches: the session physics' grid of the level.
            session.Physics = new Physics(session.Level);
            GridMap grid = session.Physics.Grid;
            var search = new Yargis.AI.TimeSlicedAStarSearch(grid);
            var from = new Microsoft.Xna.Framework.Vector3(-450, 50, 0);
            var to = new Microsoft.Xna.Framework.Vector3(450, 50, 0);
            // As the AI does: PathTo starts the search, each frame iterates a slice of it.
            Assert.Null(search.PathTo(from, to));
            Assert.NotNull(search.Iterate(2));
            Assert.True(search.IsBestEffort);
            Assert.False(search.IsComplete);
            var path = (Yargis.AI.PathFindingNode)search.Iterate(1000);
            Assert.True(search.IsComplete);
            Assert.False(search.IsBestEffort);
            Assert.Same(grid.GetFromLocation(to), path.Area);
            Assert.Same(grid.GetFromLocation(from), path.GetTopNode().Area);
            // A straight path over open space: each step is one neighbouring area, 9 steps across.
            int steps = 0;
            for (var n = path; n.Parent != null; n = n.Parent) steps++;
            Assert.Equal(9, steps);
            });
        }
    }
}
