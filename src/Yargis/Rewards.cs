/*
 * Computes the experience and money granted for in-game achievements and tracks each player's
 * scores as rounds won plus a list of objectives. Reward.Get picks a reward from the achievement
 * kind, the two players' levels and a level number. Scores decides failure and round winners from
 * its objectives, and decides game and round winners by comparing rounds won across a PlayerList.
 * It also merges scores with + and builds the winner messages and score-list text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Yargis
{
    #region Reward
    [Newtonsoft.Json.JsonNoToString]
    public struct Reward
    {
        int exp;
        decimal dollars;

        /// <summary>
        /// A reward of 0 xp and $0, returned by Get for any achievement it does not list.
        /// </summary>
        public static readonly Reward Zero = new Reward(0, 0);

        /// <summary>
        /// Reward is a struct, so this only copies the two values.
        /// </summary>
        public Reward(Reward toCopy)
            : this(toCopy.xp, toCopy.money)
        {
        }
        /// <summary>
        /// Chaining to this() assigns every field first, which a struct constructor needs before it
        /// can call the property setters.
        /// </summary>
        public Reward(int exp, decimal cash)
            : this()
        {
            this.xp = exp;
            this.money = cash;
        }

        [DefaultValue(0)]
        public int xp
        {
            get { return exp; }
            set { exp = value; }
        }

        [DefaultValue(0)]
        public decimal money
        {
            get { return dollars; }
            set { dollars = value; }
        }
        /// <summary>
        /// Changes the variable it is called on; because Reward is a struct, calling it on a copy
        /// leaves the original unchanged.
        /// </summary>
        public void Add(Reward r)
        {
            money += r.money;
            xp += r.xp;
        }

        // get the reward for an achievement
        public static Reward Get(Achievement ach, Player rewardTo, Player enemy, int spLevel)
        {
            int enemyLevel = 1;
            if (enemy != null)
            {
                enemyLevel = enemy.Level;
            }
            switch (ach)
            {
                case Achievement.DestroyEnemyShip:
                    return new Reward(rewardTo.Level + enemyLevel, rewardTo.Level + enemyLevel);

                case Achievement.CompleteMission:
                    return new Reward(Math.Max((new int[] {spLevel * 50 - 35 + rewardTo.Level, 0}).Max(), 0), 
                        spLevel * 500 + 1000);

                case Achievement.DestroyAsteroid:
                    return new Reward(3, 3);
                case Achievement.DestroyMine:
                    return new Reward(5, 5);
                case Achievement.DestroyPlanet:
                    return new Reward(100 + rewardTo.Level * 2, 500);
                // Uses the same xp formula as CompleteMission, but the base money is $100 instead
                // of $1000.
                case Achievement.CompleteRound:
                    return new Reward(Math.Max((new int[] { spLevel * 50 - 35 + rewardTo.Level, 0 }).Max(), 0),
                        spLevel * 500 + 100);
                default:
                    return Reward.Zero;
            }
        }
        public override string ToString()
        {
            // Adds a plus sign to non-negative values only, so xp 5 and money -2 give "rewarding
            // +5 xp and $-2".
            return "rewarding " + (this.xp < 0 ? "" : "+") + this.xp + " xp and $" + (this.money < 0 ? "" : "+") + this.money;
        }
    }
    #endregion
    #region Scores
    /// <summary>
    /// Top 5 head to head game modes just track roundswon, which the Scores container
    /// handles w/ max function
    /// more complex game modes use Objectives to track scores
    /// </summary>
    public class Scores
    {
        /// <summary>
        /// Rounds won is used by the head-to-head comparisons; the objective list is used by
        /// IsFail, IsRoundWinner() and the score-list text.
        /// </summary>
        int roundsWon;
        ObjectiveList objectives;

        /// <summary>
        /// Increases with RoundMode, to evaluate
        /// scores across Start, Continuous Re-Spawn, or Endless Re-Spawn
        /// </summary>
        public Scores()
        {
            this.RoundsWon = 0;
            Objectives = new ObjectiveList();
        }

        /// <summary>
        /// Each entry is added as a new Objective built from the source entry, so the list holds
        /// separate instances from objs.
        /// </summary>
        public Scores(ObjectiveList objs)
            : this()
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Objectives.Add(new Objective(objs[i]));
            }
        }

        /// <summary>
        /// A null source gives empty objectives and zero rounds.
        /// </summary>
        public Scores(Scores other)
            : this(other == null ? new ObjectiveList() : other.Objectives)
        {
            this.RoundsWon = other == null ? 0 : other.RoundsWon;
        }


        public int RoundsWon
        {
            get { return roundsWon; }
            set { roundsWon = value; }
        }
        public ObjectiveList Objectives
        {
            get { return objectives; }
            set { objectives = value; }
        }

        /// <summary>
        /// True as soon as any scoring objective that is marked negative is complete. Non-scoring
        /// objectives are ignored.
        /// </summary>
        public bool IsFail()
        {
            for (int i = 0; i < Objectives.Count; i++)
            {
                if (Objectives[i].IsScoring && Objectives[i].IsComplete() && Objectives[i].IsNegative)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// This is for single player
        /// One round gamemodes choose the most points totalScores achieved.
        /// Other modes have rounds to win, and you must limit yourself.
        /// </summary>
        /// <returns></returns>
        public bool IsRoundWinner()
        {
            for (int i = 0; i < Objectives.Count; i++)
            {
                // non-negative incomplete objectives means nobody is the winner yet.
                if (Objectives[i].IsScoring && !Objectives[i].IsNegative && !Objectives[i].IsComplete())
                {
                    return false;
                }
            }

            // you won if objectiveslist has any listed objectives.
            if (Objectives.Count == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Compares against each player's currentTotalScores. Ties count, so several players can
        /// all be winners. A score of 0 never wins. Example: this has 3 and the others have 3 and
        /// 1, so the result is true.
        /// </summary>
        public bool IsGameWinner(PlayerList players)
        {
            int maxWins = this.RoundsWon;
            for (int i = 0; i < players.Count; i++)
            {
                maxWins = Math.Max(maxWins, players[i].currentTotalScores.RoundsWon);
            }
            return maxWins == this.RoundsWon && this.RoundsWon > 0;
        }
        /// <summary>
        /// Same rule as IsGameWinner, but the comparison uses each player's currentRoundScores.
        /// </summary>
        public bool IsRoundWinner(PlayerList players)
        {
            int maxWins = this.RoundsWon;
            for (int i = 0; i < players.Count; i++)
            {
                maxWins = Math.Max(maxWins, players[i].currentRoundScores.RoundsWon);
            }
            return maxWins == this.RoundsWon && this.RoundsWon > 0;
        }

        /// <summary>
        /// A null operand is treated as empty. The result starts as a copy of a; b's rounds are
        /// added, and b's objectives are merged in through AddValue.
        /// </summary>
        public static Scores operator +(Scores a, Scores b)
        {
            if (a == null)
                a = new Scores();
            if (b == null)
                b = new Scores();
            Scores copy = new Scores(a);
            copy.RoundsWon += b.RoundsWon;
            for (int i = 0; i < b.Objectives.Count; i++)
            {
                copy.Objectives.AddValue(b.Objectives[i]);
            }
            return copy;
        }

        /// <summary>
        /// Asks each player's currentGameScores whether it leads. One winner is named; with
        /// several, the team of the last winner found is reported, so two winners on team 2 produce
        /// "Team 2 won." With no winner, for example when everyone has 0 rounds, a draw is
        /// reported.
        /// </summary>
        public static string GetGameWinnerMessage(PlayerList players)
        {
            int numWinners = 0;
            int lastWinner = 0;
            long lastTeamID = -1;
            // attempt to notify of winner
            // some players are the only winners
            // else it's a draw and players w/ same team are informed.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].currentGameScores.IsGameWinner(players))
                {
                    numWinners++;
                    lastWinner = i;
                    lastTeamID = players[i].Team;
                }
            }
            if (numWinners == 1)
            {
                return players[lastWinner].Name + " won.";
            }
            else if (numWinners > 0)
            {
                return "Team " + lastTeamID + " won.";
            }
            else
            {
                return "The game ended in a draw.";
            }
        }
        /// <summary>
        /// Same counting as GetGameWinnerMessage, but based on currentRoundScores. With no round
        /// winner, the message still says the game ended in a draw.
        /// </summary>
        public static string GetRoundWinnerMessage(PlayerList players)
        {
            int numWinners = 0;
            int lastWinner = 0;
            long lastTeamID = -1;
            // attempt to notify of winner
            // some players are the only winners
            // else it's a draw and players w/ same team are informed.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].currentRoundScores.IsRoundWinner(players))
                {
                    numWinners++;
                    lastWinner = i;
                    lastTeamID = players[i].Team;
                }
            }
            if (numWinners == 1)
            {
                return players[lastWinner].Name + " won.";
            }
            else if (numWinners > 0)
            {
                return "Team " + lastTeamID + " won.";
            }
            else
            {
                return "The game ended in a draw.";
            }
        }

        /// <summary>
        /// Slightly modified for presentation in scores listboxes.
        /// </summary>
        /// <returns></returns>
        public string FormatForScoresList()
        {
            StringBuilder builder = new StringBuilder();
            Objective objective = null;
            ObjectiveList localList = new ObjectiveList(this.Objectives);
            localList.AddValue(new Objective()
            {
                ColumnName = "Rounds Won",
                CurrentValue = this.RoundsWon,
                ColumnDisplayMode = ColumnDisplayMode.Integer,
                Name = "Rounds Won"
            }
            );
            for (int i = 0; i < 15 && (objective = localList.RemoveTop()) != null; i++)
            {
                if (objective.ShowInScoresList())
                    builder.AppendLine(objective.ColumnName + ": " + objective.GetColumnDisplayValue());
            }
            return builder.ToString();
        }

        public override string ToString()
        {
            // Debug text: the rounds won, then the objective list's own string, ending in an
            // underscore marker.
            return RoundsWon + " objectives: " + Objectives + "_____";
        }
    #endregion
    }

}
