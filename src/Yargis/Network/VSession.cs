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
        /// <summary>
        /// Tells the clients in the lobby to start on the level (its SHA) with the host's rules
        /// before the first round starts; the server forgets the players of a former game.
        /// </summary>
        public override void StartSession()
        {
            if (Global.Network != null && Global.Network.IsServer)
            {
                Global.Network.Server.StartGame();
                Global.Network.Server.Broadcast(Command.STARTSESSION, LoadedLevel.SHASum, Level.Rules);
            }

            base.StartSession();
        }

        public override void Update()
        {
            base.Update();
            NetSyncHelper.SyncSession(this);
        }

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
    /// The session of a network game as the server sends it to everyone who joins, the host's own
    /// client included. On the host it plays as a VSession; on a client, rounds and the end of the
    /// game follow the server's messages (StartScoreboard, EndScoreboard, FinishGame) instead of
    /// this session's own round timer.
    /// </summary>
    public class GameSessionCapturePoint : VSession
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

        /// <summary>On a client the level's objects are the server's: it takes their state from it.</summary>
        protected override NetLocation LevelObjectLocation
        {
            get { return Global.Network.IsServer ? NetLocation.Local : NetLocation.Network; }
        }

        /// <summary>On a client the next round starts when the server says so.</summary>
        public override void StartRound()
        {
            if (Global.Network.IsServer)
                base.StartRound();
        }

        /// <summary>On a client the game ends when the server says so.</summary>
        public override void EndSession()
        {
            if (Global.Network.IsServer)
                base.EndSession();
        }
    }
}
