using System;
using Yargis.AI;
using System.Collections.Generic;

namespace Yargis
{
    /// <summary>
    /// Search that can run over several calls, doing at most a given number of expansions each
    /// time, ordered by accumulated cost with no heuristic.
    /// </summary>
    internal sealed class TimeSlicedCostSearch : TimeSlicedSearchAlgorithmBase
    {
        private List<PathFindingNode> openList;

        private Dictionary<GridArea, PathFindingNode> closedSet;

        public TimeSlicedCostSearch(GridMap map)
            : base(map)
        {
            SetClosedSet(new Dictionary<GridArea, PathFindingNode>());
            openList = new List<PathFindingNode>();
        }

        public Dictionary<GridArea, PathFindingNode> GetClosedSet()
        {
            return closedSet;
        }

        protected void SetClosedSet(Dictionary<GridArea, PathFindingNode> value)
        {
            closedSet = value;
        }

        /// <summary>
        /// The start node has no parent and zero cost. The closed set and the open list are both
        /// cleared here, so no nodes from an earlier search stay queued.
        /// </summary>
        protected override void StartPathFinding(GridArea start)
        {
            base.StartPathFinding(start);
            openList.Clear();
            openList.Add(new PathFindingNode
            {
                Parent = null,
                Area = start,
                Cost = 0f
            });
            GetClosedSet().Clear();
        }

        /// <summary>
        /// Takes up to maxIter expansions. A target hit returns that node as a complete result; otherwise
        /// the cheapest closed node so far is returned with IsBestEffort set.
        /// </summary>
        public override object Iterate(int maxIter)
        {
            IsBestEffort = false;
            for (var i = 0; openList.Count > 0 && i < maxIter; i++)
            {
                // The open list is kept in descending cost, so the last item is the cheapest and
                // removing it is constant time.
                var node = openList[openList.Count - 1];
                openList.RemoveAt(openList.Count - 1);
                // Add would throw if the area were already closed; ConsiderNode queues no closed
                // area and keeps one node per area, as nodes are equal by area.
                GetClosedSet().Add(node.Area, node);
                if (IsAreaTarget(node.Area))
                {
                    IsComplete = true;
                    return node;
                }

                ExpandNeighbours(node);
            }

            // An empty open list means every reachable area has been closed, so the best-effort
            // answer is final.
            if (openList.Count == 0)
            {
                IsComplete = true;
            }

            IsBestEffort = true;
            return SelectBest(GetClosedSet().Values);
        }

        /// <summary>
        /// Visits the four grid neighbours; each new node starts at the parent's cost and
        /// ConsiderNode adds the step cost.
        /// </summary>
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

        /// <summary>
        /// Skips missing edges, closed areas and areas the owner cannot walk on. Negative scores
        /// are clamped to zero so a step never lowers the total cost.
        /// </summary>
        private void ConsiderNode(PathFindingNode node)
        {
            if (node.Area != null && !GetClosedSet().ContainsKey(node.Area) &&
                node.Area.GetAIScoreAndWalkability(Owner, out var score))
            {
                node.Cost += Math.Max(score, 0f);
                // IndexOf finds a match only if PathFindingNode defines equality; by reference a
                // fresh node is never found and always goes into the list.
                var index = openList.IndexOf(node);
                if (index != -1)
                {
                    if (node.Cost < openList[index].Cost)
                    {
                        openList.RemoveAt(index);
                        InsertSorted(node);
                    }
                }
                else
                {
                    InsertSorted(node);
                }
            }
        }

        /// <summary>
        /// Keeps the list in descending cost: walk past higher costs and insert before the first
        /// equal or lower one, so for costs 9,5,2 a cost of 5 lands before the old 5.
        /// </summary>
        private void InsertSorted(PathFindingNode node)
        {
            var i = 0;
            while (i < openList.Count)
            {
                if (node.Cost < openList[i].Cost)
                {
                    i++;
                    continue;
                }

                break;
            }

            openList.Insert(i, node);
        }
    }
}
