/*
 * Finds a route over a GridMap's areas by best-first search. StartPathFinding seeds the queue with
 * the start area at zero cost. Go then repeatedly takes the lowest-priority node, closes it, and
 * queues its left, right, up and down neighbours. Priority is the accumulated cost plus the
 * swappable heuristic's estimate to targetLoc. If no target is reached, the best closed node comes
 * back as a best-effort result.
 */
using System;
using System.Collections.Generic;
using Yargis.AI;

namespace Yargis
{
    internal sealed class AStarPathSearch : SearchAlgorithmBase
    {
        private List<PathFindingNode> openList;

        /// <summary>
        /// Parallel to openList: each index holds the priority of the node at the same index in
        /// openList, so every insert and removal must touch both lists.
        /// </summary>
        private List<float> openPriorities;

        /// <summary>
        /// Areas expanded during the current Go call, each mapped to the node that reached it; Go
        /// clears it, StartPathFinding does not.
        /// </summary>
        private Dictionary<GridArea, PathFindingNode> closedSet;

        private AStarHeuristicDelegate heuristic;

        public AStarPathSearch(GridMap map)
            : base(map)
        {
            SetClosedSet(new Dictionary<GridArea, PathFindingNode>());
            openList = new List<PathFindingNode>();
            openPriorities = new List<float>();
            SetHeuristic(AStarHeuristic.AdmissibleEuclidean);
        }

        public Dictionary<GridArea, PathFindingNode> GetClosedSet()
        {
            return closedSet;
        }

        protected void SetClosedSet(Dictionary<GridArea, PathFindingNode> value)
        {
            closedSet = value;
        }

        public AStarHeuristicDelegate GetHeuristic()
        {
            return heuristic;
        }

        public void SetHeuristic(AStarHeuristicDelegate value)
        {
            heuristic = value;
        }

        protected override void StartPathFinding(GridArea a)
        {
            openList.Clear();
            openPriorities.Clear();
            openList.Add(new PathFindingNode
            {
                Parent = null,
                Area = a,
                Cost = 0f
            });
            openPriorities.Add(0f);
        }

        protected override PathFindingNode Go()
        {
            IsBestEffort = false;
            GetClosedSet().Clear();
            while (openList.Count > 0)
            {
                // The last entry has the lowest priority, because InsertSorted keeps both lists in
                // descending order.
                var node = openList[openList.Count - 1];
                openList.RemoveAt(openList.Count - 1);
                openPriorities.RemoveAt(openPriorities.Count - 1);
                GetClosedSet().Add(node.Area, node);
                if (IsAreaTarget(node.Area))
                {
                    return node;
                }

                ExpandNeighbours(node);
            }

            // The queue emptied without reaching a target, so the best of all closed nodes is
            // returned with IsBestEffort set.
            IsBestEffort = true;
            return SelectBest(GetClosedSet().Values);
        }

        private void ExpandNeighbours(PathFindingNode parent)
        {
            var left = new PathFindingNode();
            left.Cost = parent.Cost;
            left.Parent = parent;
            left.Area = parent.Area.Left as GridArea;
            ConsiderNode(left);
            var right = new PathFindingNode();
            right.Cost = parent.Cost;
            right.Parent = parent;
            right.Area = parent.Area.Right as GridArea;
            ConsiderNode(right);
            var up = new PathFindingNode();
            up.Cost = parent.Cost;
            up.Parent = parent;
            up.Area = parent.Area.Up as GridArea;
            ConsiderNode(up);
            var down = new PathFindingNode();
            down.Cost = parent.Cost;
            down.Parent = parent;
            down.Area = parent.Area.Down as GridArea;
            ConsiderNode(down);
        }

        private void ConsiderNode(PathFindingNode node)
        {
            if (node.Area != null && !GetClosedSet().ContainsKey(node.Area) &&
                node.Area.GetAIScoreAndWalkability(Owner, out var score))
            {
                // Each step costs at least 1: a parent at cost 3 entering an area that scores 0.5
                // reaches cost 4, and one that scores 2.5 reaches cost 5.5.
                node.Cost += Math.Max(score, 1f);
                var priority = node.Cost + GetHeuristic()(node, targetLoc);
                // IndexOf matches by PathFindingNode's equality; a queued match is replaced only
                // when the new cost is lower, otherwise the new node is dropped.
                var index = openList.IndexOf(node);
                if (index != -1)
                {
                    if (node.Cost < openList[index].Cost)
                    {
                        openList.RemoveAt(index);
                        openPriorities.RemoveAt(index);
                        InsertSorted(node, priority);
                    }
                }
                else
                {
                    InsertSorted(node, priority);
                }
            }
        }

        private void InsertSorted(PathFindingNode node, float priority)
        {
            // Stops at the first entry whose priority is not above the new one, so inserting 5
            // into [9, 5, 2] gives [9, 5(new), 5, 2] and the older equal entry pops first.
            var i = 0;
            while (i < openList.Count)
            {
                if (priority < openPriorities[i])
                {
                    i++;
                    continue;
                }

                break;
            }

            openList.Insert(i, node);
            openPriorities.Insert(i, priority);
        }
    }
}
