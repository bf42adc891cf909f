/*
 * Finds a path over a GridMap by breadth-first search that can be spread across several calls.
 * StartPathFinding seeds the frontier with a single node for the given area. Each Iterate call
 * then expands up to maxIter whole layers of the frontier. Every new node records its parent and a
 * cost one higher than that parent, so a finished node's parent chain gives the route. If a target
 * area is reached, Iterate returns that node. Otherwise it hands every visited node to SelectBest
 * and marks the result as best effort.
 */
namespace Yargis.AI
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;

    internal sealed class BreadthFirstSearchAlgorithm : TimeSlicedSearchAlgorithmBase
    {
        /// <summary>
        /// Visited set: maps each area to the first node that reached it. Steps all cost 1 and
        /// layers are expanded in order, so that first node also has the lowest cost for its area.
        /// </summary>
        Dictionary<GridArea, PathFindingNode> _areaNodeMap;
        /// <summary>
        /// The layer being expanded and the layer being built. Iterate swaps them each round so the
        /// two lists are reused.
        /// </summary>
        List<PathFindingNode> _oldNodes;
        List<PathFindingNode> _newNodes;


        public BreadthFirstSearchAlgorithm(GridMap map) : base(map)
        {
            SetAreaNodeMap(new Dictionary<GridArea, PathFindingNode>());
            _oldNodes = new List<PathFindingNode>();
            _newNodes = new List<PathFindingNode>();
        }

        public Dictionary<GridArea, PathFindingNode> GetAreaNodeMap()
        {
            return this._areaNodeMap;
        }

        private void SetAreaNodeMap(Dictionary<GridArea, PathFindingNode> map)
        {
            this._areaNodeMap = map;
        }

        protected override void StartPathFinding(GridArea toArea)
        {
            // Clears the frontier and visited map left by any earlier search. The seed node has no
            // parent and cost 0, so every parent chain ends at it.
            base.StartPathFinding(toArea);
            _newNodes.Clear();
            GetAreaNodeMap().Clear();
            _newNodes.Add(new PathFindingNode { Parent = null, Area = toArea, Cost = 0f });
        }

        public override object Iterate(int maxIter)
        {
            this.IsBestEffort = false;

            // maxIter limits layers, not nodes: one round can expand every node in a large
            // frontier.
            for (int i = 0; (_newNodes.Count > 0) && (i < maxIter); i++)
            {
                List<PathFindingNode> tmp = _oldNodes;
                _oldNodes = _newNodes;
                _newNodes = tmp;
                // After the swap this holds the list expanded in the previous round, so it must be
                // emptied before new neighbours are added.
                _newNodes.Clear();

                for (int j = 0; j < _oldNodes.Count; j++)
                {
                    PathFindingNode currentNode = _oldNodes[j];

                    PathFindingNode node;

                    // A neighbour can be queued more than once within a layer. Only its first
                    // arrival is recorded and expanded; later copies are skipped.
                    if (!GetAreaNodeMap().TryGetValue(currentNode.Area, out node))
                    {
                        GetAreaNodeMap().Add(currentNode.Area, currentNode);

                        // The target test runs when a node is taken from the frontier, not when it
                        // is generated, so the target is found one round after it is queued.
                        if (IsAreaTarget(currentNode.Area))
                        {
                            this.IsComplete = true;

                            return currentNode;
                        }

                        PerformPathFindingAlgorithm(currentNode);
                    }
                }
            }

            // An empty frontier means every reachable area has been visited, so the search ends
            // even though no target was found.
            if (_newNodes.Count == 0)
            {
                this.IsComplete = true;
            }
            this.IsBestEffort = true;

            return SelectBest(GetAreaNodeMap().Values);
        }

        /// <summary>
        /// Queues each of the four neighbours as a child of fromNode with cost one higher. For
        /// example, a neighbour of a cost-2 node gets cost 3.
        /// </summary>
        private void PerformPathFindingAlgorithm(PathFindingNode fromNode)
        {
            PathFindingNode LeftNode = new PathFindingNode
            {
                Parent = fromNode,
                Area = fromNode.Area.Left as GridArea,
                Cost = fromNode.Cost + 1f
            };
            PathFindingNode RightNode = new PathFindingNode
            {
                Parent = fromNode,
                Area = fromNode.Area.Right as GridArea,
                Cost = fromNode.Cost + 1f
            };
            PathFindingNode UpNode = new PathFindingNode
            {
                Parent = fromNode,
                Area = fromNode.Area.Up as GridArea,
                Cost = fromNode.Cost + 1f
            };
            PathFindingNode DownNode = new PathFindingNode
            {
                Parent = fromNode,
                Area = fromNode.Area.Down as GridArea,
                Cost = fromNode.Cost + 1f
            };

            // The "as GridArea" casts yield null for a missing neighbour or one of another type.
            // Those, and areas not walkable for Owner, are never queued.
            if ((LeftNode.Area != null) && LeftNode.Area.IsWalkable(Owner))
                _newNodes.Add(LeftNode);
            if ((RightNode.Area != null) && RightNode.Area.IsWalkable(Owner))
                _newNodes.Add(RightNode);
            if ((UpNode.Area != null) && UpNode.Area.IsWalkable(Owner))
                _newNodes.Add(UpNode);
            if ((DownNode.Area != null) && DownNode.Area.IsWalkable(Owner))
                _newNodes.Add(DownNode);
        }
    }
}
