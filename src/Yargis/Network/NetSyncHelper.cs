/*
 * Pushes local game state onto the network in small steps. SyncSession can be called every frame
 * but acts at most once per ShipSyncDelayMs. On each pass it sends local ships and local entities
 * grouped by NetSync level, and a counter decides which levels go out. It then moves a round-robin
 * cursor so that one player's scoreboard is sent per pass. The timer, counter and cursor are
 * static, so every session passed in shares them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Yargis.Components;

namespace Yargis.Network
{
    /// <summary>
    /// Netsyncs! These are used to automatically sync entities
    /// and players together in one call!
    /// </summary>
    public static class NetSyncHelper
    {

        public static int SyncPlayers(PlayerList Players, int startIdx)
        {
            if (Players.Count == 0)
                return 0;
            // A cursor past the end, for example after players have left, restarts at 0.
            if (startIdx >= Players.Count)
                startIdx = 0;
            // Scanning starts at startIdx + 1 and wraps around. With 4 players and startIdx 2, idx
            // runs 3, 0, 1, 2. The first player this side may send is synced and its index
            // returned: on a server that is any player, on a client only local ones.
            for(int i = 1; i <= Players.Count; i++)
            {
                int idx = (i + startIdx);
                if (idx >= Players.Count)
                    idx -= Players.Count;
                var player = Players[idx];
                if (Global.Network.IsServer || player.Location == NetLocation.Local)
                {
                    UpdateSyncVariablesForPlayer(player);
                    TransmitNetworkGame.SendScoreboardUpdate(player, false);
                    return idx;
                }
            }
            // 0 is returned both for an empty list and when no player qualifies.
            return 0;
        }

        public static void SyncPlayersForced(PlayerList Players)
        {
            for (int i = 0; i < Players.Count; i++)
            {
                var player = Players[i];
                UpdateSyncVariablesForPlayer(player);
                TransmitNetworkGame.SendScoreboardUpdate(player, true);
            }
        }

        private static void UpdateSyncVariablesForPlayer(Player player)
        {
            if (player.Location == NetLocation.Local && Global.Network.IsClient)
            {
                // Only a client's local player gets its ping refreshed, using the client's average
                // round trip.
                player.NetPing = (float)Global.Network.Client.PingAverageTime.TotalMilliseconds;
            }
        }

        static DateTime nextSync;
        static int syncCount, syncPlayerIdx;

        /// <summary>
        /// Sends the local part of a running network session at the ship sync rate
        /// (ShipSyncDelayMs): each time the local players' ships, the objects synced Often and one
        /// player's scoreboard; every 4th time the objects synced Ocassionally, every 16th those
        /// synced Rarely.
        /// </summary>
        public static void SyncSession(GameSession session)
        {
            if (!session.IsActive || DateTime.UtcNow < nextSync)
                return;
            // The next slot is measured from now, so a late call pushes the schedule back instead
            // of queuing catch-up sends.
            nextSync = DateTime.UtcNow.AddMilliseconds(Global.Network.ShipSyncDelayMs);
            syncCount++;

            for (int i = 0; i < session.Players.Count; i++)
            {
                Entity ship = session.Players[i].CurrentShipInSession;
                // Ships marked Often are skipped here because they go out with the Often objects
                // below.
                if (ship != null && ship.NetLocation == NetLocation.Local && ship.NetSync != NetSync.Often && session.Objects.Contains(ship))
                    TransmitNetworkGame.SendEntityUpdate(ship);
            }
            SyncObjects(session.Objects, NetSync.Often);
            // On every 4th pass Ocassionally objects are sent as well, and on every 16th pass
            // Rarely objects too. For example, pass 16 sends all three levels.
            if (syncCount % 4 == 0)
                SyncObjects(session.Objects, NetSync.Ocassionally);
            if (syncCount % 16 == 0)
                SyncObjects(session.Objects, NetSync.Rarely);
            syncPlayerIdx = SyncPlayers(session.Players, syncPlayerIdx + 1);
        }

        public static void SyncObjects(EntityList Objects, NetSync level)
        {
            // Entities are checked and sent in parallel, so SendEntityUpdate can run on several
            // threads at once and the send order is not kept.
            Parallel.ForEach(Objects, (Entity o) =>
            {
                if (o.NetLocation == NetLocation.Local && o.NetSync == level)
                {
                    // Entities that sync only at rest are sent only when their world speed is
                    // zero.
                    if (o.NetSyncOnlyAtRest)
                    {
                        WorldComponent worldComp = o.GetComp<WorldComponent>();
                        if (!worldComp.World.SpeedIsZero)
                            return;
                    }
                    TransmitNetworkGame.SendEntityUpdate(o);
                }
            });
        }
    }
}
