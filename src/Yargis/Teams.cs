using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// Provides static methods for operations relating to the maintaining of teams in the game session of Yargis
    /// </summary>
    public static class Teams
    {
        /// <summary>
        /// The value indicating that no team has been assigned
        /// </summary>
        public static readonly long NO_TEAM = -1;
        /// <summary>
        /// The value indicating the lowest team value that is not used for no team values
        /// </summary>
        public static readonly long LOWEST_NON_TEAM = 0;

        /// <summary>
        /// Gets the maximum number of teams that the current game session can support.
        /// </summary>
        /// <remarks>If the <see cref="Global.Session">Session</see>, or the session's <see cref="GameSession.Level">Level</see> are null,
        /// or the Level's <see cref="Level.MaximumNumberOfTeams">MaximumNumberOfTeams</see> is not set,
        /// then the value for unlimited teams is returned (or long.MaxValue).</remarks>
        public static long MAXIMUM_TEAM
        {
            get
            {
                // MaximumNumberOfTeams is nullable; an unset limit means the number of teams is
                // unlimited.
                if (Global.Session != null && Global.Session.Level != null
                    && Global.Session.Level.MaximumNumberOfTeams != null)
                    return Global.Session.Level.MaximumNumberOfTeams.Value;
                else
                    return long.MaxValue;
            }
        }

        /// <summary>
        /// Gets the total score for the game for all players assigned to the specified team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <param name="team">The team to retrieve the scores for</param>
        /// <returns>A new scores object with the totals of all players assigned to the specified team</returns>
        public static Scores TotalGameTeamScores(PlayerList players, long team)
        {
            // Returns null when no player is on the team, so callers can tell an absent team from
            // a team scoring zero.
            bool exists = false;
            Scores totals = new Scores();
            int teamRoundsWon = 0;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Team == team)
                {
                    // RoundsWon is taken from the last matching player rather than summed, since
                    // every team member gets the same round wins through AssignRoundWin.
                    teamRoundsWon = players[i].currentGameScores.RoundsWon;
                    // Totals are summed from currentTotalScores, while RoundsWon comes from
                    // currentGameScores.
                    totals += players[i].currentTotalScores;
                    exists = true;
                }
            }
            // This overwrites the RoundsWon that the += sum produced, which would otherwise be the
            // player count times the wins.
            totals.RoundsWon = teamRoundsWon;
            if (!exists)
                return null;
            return totals;
        }

        /// <summary>
        /// Gets a copy of the total score of the round for all players assigned to the specified team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <param name="team">The team to retrieve the scores for</param>
        /// <returns>A new scores object with the totals of all players assigned to the specified team</returns>
        public static Scores TotalRoundTeamScores(PlayerList players, long team)
        {
            bool exists = false;
            Scores totals = new Scores();
            int teamRoundsWon = 0;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Team == team)
                {
                    // As in the game totals, RoundsWon is copied from one member so the sum does
                    // not multiply it.
                    teamRoundsWon = players[i].currentRoundScores.RoundsWon;
                    totals += players[i].currentRoundScores;
                    exists = true;
                }
            }
            totals.RoundsWon = teamRoundsWon;
            if (!exists)
                return null;
            return totals;
        }

        /// <summary>
        /// Gets the first player found in the session whose team is the same as the specified team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <param name="team">The team to search the players for</param>
        /// <returns>The first Player found that is assigned to the specified team, or null if no
        /// such player exists</returns>
        public static Player GetScoringPlayer(PlayerList players, long team)
        {
            Player scorer = null;
            // Stops at the first match, so list order decides which player scores for the team.
            for (int i = 0; i < players.Count && scorer == null; i++)
            {
                if (players[i].Team == team)
                    scorer = players[i];
            }
            return scorer;
        }

        /// <summary>
        /// Assigns a round win to every player on the specified team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <param name="team">The team whose players should be assigned have the RoundsWon property
        /// of their <see cref="Player.currentRoundScores">currentRoundScores</see>
        /// incremented</param>
        public static void AssignRoundWin(PlayerList players, long team)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Team == team)
                    players[i].currentRoundScores.RoundsWon++;
            }
        }

        /// <summary>
        /// Returns a list of players in the specified game session whose team matches the specified team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <param name="team">The team to search for players on</param>
        /// <returns>A list of players in the game session whose team matches the specified team</returns>
        public static PlayerList GetPlayersOnTeam(PlayerList players, long team)
        {
            PlayerList teamPlayers = new PlayerList();
            for (int t = 0; t < players.Count; t++)
            {
                if (players[t].Team == team)
                    teamPlayers.Add(players[t]);
            }
            return teamPlayers;
        }

        /// <summary>
        /// Gets the highest team number in the game session
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        /// <returns>The highest team number in the game session</returns>
        public static long GetMaxTeamInGame(PlayerList players)
        {
            long max = Teams.NO_TEAM;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Team > max)
                    max = players[i].Team;
            }
            // Never below the player count, so there is always at least one slot per player, and
            // capped at the level limit. For example, 4 players with a top team of 2 give 4, or 3
            // when the level allows only 3 teams.
            return Math.Min(MAXIMUM_TEAM, Math.Max(max, players.Count));
        }

        /// <summary>
        /// Gets the highest reasonable team number with respect to the current game session
        /// </summary>
        /// <param name="players">The players in the game session</param>
        /// <returns>The highest reasonable team number with respect to the current game session</returns>
        public static long GetMaxReasonableTeamInGame(PlayerList players)
        {
            // Ignores the team numbers actually in use, unlike GetMaxTeamInGame.
            return Math.Min(MAXIMUM_TEAM, players.Count);
        }

        /// <summary>
        /// Gets the number of teams participating in the game
        /// </summary>
        /// <param name="players">The players in the game session</param>
        /// <returns>The number of teams in the game session</returns>
        public static long GetNumTeamsInGame(PlayerList players)
        {
            HashSet<long> teams = new HashSet<long>();
            long res = 0;
            for (int i = 0; i < players.Count; i++)
            {
                // NO_TEAM counts as a team here, so unassigned players add one to the result.
                if (!teams.Contains(players[i].Team))
                {
                    res++;
                    teams.Add(players[i].Team);
                }
            }
            return res;
        }

        /// <summary>
        /// Determines whether any players in the game session are assigned to the specified team
        /// </summary>
        /// <param name="players">The players in the game session</param>
        /// <param name="team">The team to search for</param>
        /// <returns>A value indicating whether or not any player in the session is assigned to the specified team</returns>
        public static bool IsTeamInGame(PlayerList players, long team)
        {
            bool res = false;
            for (int i = 0; i < players.Count && !res; i++)
            {
                if (players[i].Team == team)
                    res = true;
            }

            return res;
        }

        /// <summary>
        /// Sets all players in the game session to have no team
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        public static void UnassignTeams(PlayerList players)
        {
            for (int i = 0; i < players.Count; i++)
                players[i].Team = Teams.NO_TEAM;
        }

        /// <summary>
        /// Attempts to place players on teams where they currently have no team and retain the order of teams in the specified list of players
        /// </summary>
        /// <param name="players">The list of all players in the game session</param>
        public static void ResequenceTeams(GameSession session, PlayerList players)
        {
            // This runs in list order and each reassignment changes the team counts, so earlier
            // players affect where later ones land.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Team == Teams.NO_TEAM)
                {
                    EnsurePlayerHasTeam(session, players[i]);
                }
                // Teams above the player count or level limit are cleared and then reassigned to
                // the least-filled team.
                if (players[i].Team > GetMaxReasonableTeamInGame(players))
                {
                    players[i].Team = NO_TEAM;
                    EnsurePlayerHasTeam(session, players[i]);
                }
                // Keeps the ship's team in step with the player's team so that color and scoring
                // stay consistent.
                if (players[i].CurrentShip != null)
                    players[i].CurrentShip.Team = players[i].Team;
            }
        }

        /// <summary>
        /// Ensures that the given list of players is not set to all be on exactly one team
        /// </summary>
        /// <param name="players">The players in the game session</param>
        public static void EnsureReasonable(PlayerList players)
        {
            // With zero players there is nothing to do; a single player always counts as being on
            // one team and gets team 1.
            if (players.Count == 0)
            {
                return;
            }

            long team = players[0].Team;

            for (int i = 1; i < players.Count; i++)
            {
                if (players[i].Team != team)
                    return; //If we see differences then players are fine and we don't have to do anything
            }

            //Every player is on the same team

            for (int i = 0; i < players.Count; i++)
            {
                // Everyone is cleared first so that the old shared team does not raise the maximum
                // from GetMaxTeamInGame used below.
                players[i].Team = Teams.NO_TEAM;
            }

            long nextTeam = 1;

            for (int i = 0; i < players.Count; i++)
            {
                players[i].Team = nextTeam;
                nextTeam++;
                // Teams are dealt round-robin starting at 1. The maximum is recomputed after each
                // assignment, so with 3 players and no level limit they get teams 1, 2 and 3.
                if (nextTeam > GetMaxTeamInGame(players))
                    nextTeam = 1;
            }
        }
        
        /// <summary>
        /// Increments the team of the player within the session (Or loops it around if necessary)
        /// </summary>
        /// <param name="players">The players in the game session</param>
        /// <param name="p">The player to change the team</param>
        public static void IncrementTeam(PlayerList players, Player p)
        {
            // Wraps back to 1, not 0, because 0 is shown as "Unassigned". A team above the maximum
            // keeps counting up.
            if (p.Team == GetMaxTeamInGame(players))
                p.Team = 1;
            else
                p.Team++;
        }

        /// <summary>
        /// Decrements the team of the player within the session (Or loops it around if necessary)
        /// </summary>
        /// <param name="players">The players in the game session</param>
        /// <param name="p">The player to change the team</param>
        public static void DecrementTeam(PlayerList players, Player p)
        {
            p.Team--;
            // Team 0 and NO_TEAM wrap to the top team as well.
            if (p.Team < 1)
                p.Team = GetMaxTeamInGame(players);
        }

        /// <summary>
        /// Ensures that the specified player is assigned to a team and puts the player on a team with the least number of other players on it
        /// </summary>
        /// <param name="session">The session to which the player belongs</param>
        /// <param name="p">The player to ensure has a team</param>
        public static void EnsurePlayerHasTeam(GameSession session, Player p)
        {
            // Only players without a real team, meaning a team below 1, are changed; valid teams
            // are left alone.
            if (p.Team < 1)
            {
                // In story mode every player is put on team 1.
                if (session.Level != null && session.Level.StoryMode)
                {
                    p.Team = 1;
                }
                else
                {
                    PlayerList players = session.Players;
                    long max = Teams.GetMaxTeamInGame(players);
                    long teamToUse = 1; //Set to 1 here because it says "Unassigned" visually if 0
                    int minNumOfPlayers = 0;
                    for (long t = 1; t <= max; t++)
                    {
                        int numOfPlayersOnTeamT = 0;
                        for (int i = 0; i < players.Count; i++)
                        {
                            if (players[i].Team == t)
                                numOfPlayersOnTeamT++;
                        }
                        // On t == 1 the minimum is seeded. Ties keep the lower team number because
                        // the comparison is strict.
                        if (t == 1 || numOfPlayersOnTeamT < minNumOfPlayers)
                        {
                            teamToUse = t;
                            minNumOfPlayers = numOfPlayersOnTeamT;
                        }
                    }
                    p.Team = teamToUse;
                }
            }
        }
    }
}
