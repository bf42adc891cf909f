/*
 * Runs an A* search over a GridMap in bounded slices. StartPathFinding resets the frontier and
 * VisitedSet and seeds the start area. Each Iterate call then pops at most maxIteration nodes
 * before returning. The frontier is two parallel lists, holding nodes and their keys (path cost
 * plus Heuristic toward targetLoc), kept in non-increasing key order so the lowest key sits at the
 * end. An unfinished call leaves the frontier in place, so the next Iterate continues from there.
 */
namespace Yargis.AI
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Incremental A* search that runs at most a given number of iterations per call.
	/// The search stops at the first goal node taken from the frontier.
	/// </summary>
	internal sealed class TimeSlicedAStarSearch : TimeSlicedSearchAlgorithmBase
	{
		// Fields
		private List<PathFindingNode> frontier;
        /// <summary>
        /// Holds the key of the node at the same index in frontier. Every insert and removal must
        /// change both lists together to keep them aligned.
        /// </summary>
        private List<float> frontierKeys;
		private Dictionary<GridArea, PathFindingNode> visitedSet;
		private AStarHeuristicDelegate heuristic;

		// Methods
        public TimeSlicedAStarSearch(GridMap gridMap)
			: base(gridMap)
		{
            this.VisitedSet = new Dictionary<GridArea, PathFindingNode>();
            this.frontier = new List<PathFindingNode>();
            this.frontierKeys = new List<float>();
            // InsertNode invokes this delegate for every accepted neighbour, so setting Heuristic
            // to null makes the next expansion throw.
            this.heuristic = AStarHeuristic.AdmissibleEuclidean;
		}

		public Dictionary<GridArea, PathFindingNode> VisitedSet
		{
			get
			{
				return this.visitedSet;
			}
			protected set
			{
				this.visitedSet = value;
			}
		}

		public AStarHeuristicDelegate Heuristic
		{
			get
			{
				return this.heuristic;
			}
			set
			{
				this.heuristic = value;
			}
		}
        
		protected override void StartPathFinding(GridArea startArea)
		{
            base.StartPathFinding(startArea);
            this.frontier.Clear();
            this.frontierKeys.Clear();
			this.frontier.Add(new PathFindingNode
			{
				Parent = null,
				Area = startArea,
                Cost = 0.0f
			});
            // The start node gets key 0 without calling Heuristic. It is the only entry, so its
            // key cannot disturb the order.
            this.frontierKeys.Add(0.0f);
			this.VisitedSet.Clear();
		}

        public override object Iterate(int maxIteration)
        {
            this.IsBestEffort = false;
            // A maxIteration of zero or less pops nothing, and the call just returns SelectBest
            // over the nodes visited so far.
            for(int i=0; frontier.Count>0 && i<maxIteration; i++)
            {
                PathFindingNode currentNode = this.frontier[this.frontier.Count - 1];
                this.frontier.RemoveAt(this.frontier.Count - 1);
                this.frontierKeys.RemoveAt(this.frontierKeys.Count - 1);
                this.VisitedSet.Add(currentNode.Area, currentNode);
                if (this.IsAreaTarget(currentNode.Area))
                {
                    // Finding the goal ends the search; IsBestEffort stays false for this result.
                    IsComplete = true;
                    return currentNode;
                }
                this.Expand(currentNode);
            }

            // IsComplete is set only here or on reaching the goal. A slice that stops on the
            // iteration limit with nodes left leaves it unchanged.
            if (frontier.Count == 0)
            {
                IsComplete = true;
            }
            // IsBestEffort is set even when the frontier still holds nodes, so a partial result
            // from an unfinished slice is flagged the same way as an exhausted search.
            this.IsBestEffort = true;
            return this.SelectBest(this.VisitedSet.Values);
        }
		

		private void Expand(PathFindingNode node)
		{
            var left = new PathFindingNode()
            {
                Parent = node,
                Area = node.Area.Left as GridArea,
                Cost = node.Cost
            };
            this.InsertNode(left);

            var right = new PathFindingNode()
            {
                Parent = node,
                Area = node.Area.Right as GridArea,
                Cost = node.Cost
            };
            this.InsertNode(right);

            var up = new PathFindingNode()
            {
                Parent = node,
                Area = node.Area.Up as GridArea,
                Cost = node.Cost
            };
            this.InsertNode(up);

			var down = new PathFindingNode()
			{
				Parent = node,
				Area = node.Area.Down as GridArea,
                Cost = node.Cost
			};
            this.InsertNode(down);
		}

        private void InsertNode(PathFindingNode node)
        {
            float score;
            if(
                node.Area != null 
                && !this.VisitedSet.ContainsKey(node.Area)
                && node.Area.GetAIScoreAndWalkability(this.Owner, out score))
            {
                node.Cost = node.Cost + Math.Max(score, 0);
                // For example, cost 4 and heuristic 3 give key 7. The frontier order uses the key,
                // while replacing a queued node below compares Cost alone.
                float key = node.Cost + this.Heuristic(node, this.targetLoc);
                
                int oldNodeIndex = this.frontier.IndexOf(node);
                if (oldNodeIndex != -1)
                {
                    // If this node is already in the frontier and is worse than the one being inserted, 
                    // then discard the old one and insert the new one.
                    if (node.Cost < this.frontier[oldNodeIndex].Cost)
                    {
                        this.frontier.RemoveAt(oldNodeIndex);
                        // Removing at the same index keeps frontierKeys aligned with frontier.
                        this.frontierKeys.RemoveAt(oldNodeIndex);
                        this.AppendToFrontier(node, key);
                    }
                }
                else
                {
                    this.AppendToFrontier(node, key);
                }
            }
        }

        private void AppendToFrontier(PathFindingNode node, float key)
        {
            int newIndex = 0;
            for (; newIndex < this.frontier.Count; newIndex++)
            {
                // The search stops at the first key not above the new one, so a new key goes
                // before existing equal keys: keys [9,7,2] plus a 7 become [9,7,7,2], and the
                // older 7 is popped first.
                if (key >= this.frontierKeys[newIndex])
                {
                    break;
                }
            }
            this.frontier.Insert(newIndex, node); 
            this.frontierKeys.Insert(newIndex, key);

        }
	}
}
