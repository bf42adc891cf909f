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
            if (startIdx >= Players.Count)
                startIdx = 0;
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
                player.NetPing = (float)Global.Network.Client.PingAverageTime.TotalMilliseconds;
            }
        }

        public static void SyncObjects(EntityList Objects, NetSync level)
        {
            NetSync syncLevel = level;
            Parallel.ForEach(Objects, (Entity o) =>
            {
                if (o.NetLocation == NetLocation.Local && o.NetSync == syncLevel)
                {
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
