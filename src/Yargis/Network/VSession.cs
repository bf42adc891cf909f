using Yargis.Network;

namespace Yargis
{
    /// <summary>
    /// The session of a hosted game. It plays like a local session and tells the clients when a
    /// round starts (round number, level seed, start time), when a round ends (winning team) and
    /// when the game is over; the clients' GameSessionCapturePoint follows these.
    /// </summary>
    public class VSession : GameSession
    {
        public override void StartRound()
        {
            base.StartRound();

            if (Global.Network != null && Global.Network.IsServer)
                Global.Network.Server.Broadcast(Command.STARTROUND, Round, LevelGenerator.LevelGeneratorRandomSeed, Global.Network.ServerTime.Ticks);
        }

        public override void EndRound(long winningTeam)
        {
            // EndRound runs once per round; a repeated call is not sent again.
            bool alreadyEnded = RoundEnded;
            base.EndRound(winningTeam);

            if (!alreadyEnded && Global.Network != null && Global.Network.IsServer)
                Global.Network.Server.Broadcast(Command.ENDROUND, winningTeam);
        }

        public override void EndSession()
        {
            base.EndSession();

            if (Global.Network != null && Global.Network.IsServer)
                Global.Network.Server.Broadcast(Command.ENDSESSION);
        }
    }

    /// <summary>
    /// A client's copy of the server's session. Rounds and the end of the game follow the server's
    /// messages (StartScoreboard, EndScoreboard, FinishGame) instead of this session's own round
    /// timer.
    /// </summary>
    public class GameSessionCapturePoint : GameSession
    {
        /// <summary>
        /// Starts the round whose number the server sent (already stored in Round) and counts the
        /// time in game from the server's start time.
        /// </summary>
        public void StartScoreboard(System.DateTime roundStart)
        {
            // StartRound counts Round up by one, back to the number the server sent.
            Round--;
            base.StartRound();
            TimeInGame = Global.Network.ServerTime - roundStart;
        }

        public void EndScoreboard(long winningTeam)
        {
            EndRound(winningTeam);
        }

        public void FinishGame()
        {
            base.EndSession();
        }

        /// <summary>The next round starts when the server says so.</summary>
        public override void StartRound()
        {
        }

        /// <summary>The game ends when the server says so.</summary>
        public override void EndSession()
        {
        }
    }
}
