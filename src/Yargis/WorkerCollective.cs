/*
 * Splits a list into contiguous ranges and processes each range on a new thread of its own. It
 * returns right after starting them, without waiting for any to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Yargis
{
    public class WorkerCollective
    {
        #region Methods

        public static void DivideListWork<T>(List<T> list, int groups, Action<T> eachItem)
        {
            // Integer division can yield more ranges than groups: 10 items and 3 groups give size
            // 3 and four threads.
            int chunkSize = Math.Max(1, list.Count / groups);
            for (int i = 0; i < list.Count; i += chunkSize)
            {
                int groupStart = i;
                int groupEnd = Math.Min(groupStart + chunkSize, list.Count);
                new Thread(() => ListGroupWork(list, groupStart, groupEnd, eachItem)).Start();
            }
        }
        private static void ListGroupWork<T>(List<T> list, int start, int end, Action<T> eachItem)
        {
            for (int i = start; i < end; i++)
            {
                eachItem(list[i]);
            }
        }

        #endregion
    }
}
