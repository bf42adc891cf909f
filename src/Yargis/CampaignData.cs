/*
 * Records a player's campaign progress as three collections: the completed level numbers, the
 * levels where a data node was collected, and the best time for each level. The copy constructor
 * builds new collections, so later changes to the copy do not reach the original. Completion goes
 * through SetLevelCompletion, which also keeps the faster time, and the totals and the last-level
 * check read these collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yargis
{
    public class CampaignData
    {
        public CampaignData()
        {
            CompletedLevels = new HashSet<int>();
            DataNodes = new HashSet<int>();
            LowestTimes = new Dictionary<int, TimeSpan>();
        }
        public CampaignData(CampaignData toCopy)
        {
            CompletedLevels = new HashSet<int>(toCopy.CompletedLevels);
            DataNodes = new HashSet<int>(toCopy.DataNodes);
            LowestTimes = new Dictionary<int, TimeSpan>(toCopy.LowestTimes);
        }
        public HashSet<int> CompletedLevels { get; private set; }
        public HashSet<int> DataNodes { get; private set; }
        public Dictionary<int, TimeSpan> LowestTimes { get; private set; }

        public void SetLevelCompletion(int level)
        {
            // Uses the current session's in-game time as the run time.
            SetLevelCompletion(level, Global.Session.TimeInGame);
        }
        public void SetLevelCompletion(int level, TimeSpan time)
        {
            CompletedLevels.Add(level);
            // A first completion stores its time, and later runs replace it only when strictly
            // faster: 2:10 then 1:55 keeps 1:55, and a following 2:00 still keeps 1:55.
            if (!LowestTimes.ContainsKey(level) || time < LowestTimes[level])
                LowestTimes[level] = time;
        }
        public void SetDataNode()
        {
            // Records nothing without a session or level, or when the level number is zero or
            // below.
            if (Global.Session != null && Global.Session.Level != null && Global.Session.Level._singlePlayerLevel > 0)
                DataNodes.Add(Global.Session.Level._singlePlayerLevel);
        }
        public bool IsLevelComplete(int level)
        {
            return CompletedLevels.Contains(level);
        }
        public bool IsLastLevelComplete()
        {
            // Guards Max, which throws on an empty set.
            if (CompletedLevels.Count == 0)
                return false;

            int highest = CompletedLevels.Max();
            // Only the highest number counts, so completing {1, 2, 5} checks whether level 6
            // exists, whatever the gaps.
            return !SinglePlayer.SinglePlayerLevelExists(highest + 1);
        }
        public TimeSpan TotalShortestRun()
        {
            TimeSpan bestTotal = TimeSpan.Zero;
            foreach (TimeSpan time in LowestTimes.Values)
            {
                bestTotal += time;
            }

            return bestTotal;
        }
    }
}
