/*
 * Finds a path over a GridMap by uniform-cost search. StartPathFinding puts the start area in the
 * frontier at cost 0. Go then keeps popping the cheapest frontier node, records it in VisitedSet,
 * and either returns it as the target or expands its four grid neighbours. StartPathFinding must
 * run before Go, since Go consumes the frontier it leaves.
 */
namespace Yargis.AI
{
	using System;
	using System.Collections.Generic;
	internal sealed class SimpleSearchAlgorithm : SearchAlgorithmBase
	{
		// Fields
		private List<PathFindingNode> frontier;
		private Dictionary<GridArea, PathFindingNode> visitedSet;

		// Methods
		public SimpleSearchAlgorithm(GridMap gridMap)
			: base(gridMap)
		{
			this.VisitedSet = new Dictionary<GridArea, PathFindingNode>();
			this.frontier = new List<PathFindingNode>();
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



		protected override void StartPathFinding(GridArea startArea)
		{
			this.frontier.Clear();
			this.frontier.Add(new PathFindingNode
			{
				Parent = null,
				Area = startArea,
				Cost = 0.0f
			});
			this.VisitedSet.Clear();
		}

		protected override PathFindingNode Go()
		{
			// If the frontier empties before any target is reached, IsBestEffort is set and the
			// result falls back to SelectBest over all visited nodes.
			this.IsBestEffort = false;
			while (this.frontier.Count > 0)
			{
				PathFindingNode currentNode = this.frontier[this.frontier.Count - 1];
				this.frontier.RemoveAt(this.frontier.Count - 1);
				this.VisitedSet.Add(currentNode.Area, currentNode);
				if (this.IsAreaTarget(currentNode.Area))
				{
					return currentNode;
				}
				this.Expand(currentNode);
			}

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
			if (
				node.Area != null
				&& !this.VisitedSet.ContainsKey(node.Area)
				&& node.Area.GetAIScoreAndWalkability(this.Owner, out score))
			{
				// Negative scores are clamped to zero, so a step never lowers cost: a parent cost
				// of 3 with score -2 stays 3, and with score 4 it becomes 7.
				node.Cost = node.Cost + Math.Max(score, 0);

				int oldNodeIndex = this.frontier.IndexOf(node);
				// Only a strictly lower cost replaces the queued entry; an equal or higher cost is
				// dropped.
				if (oldNodeIndex != -1)
				{
					// This node is already in the frontier.
					if (node.Cost < this.frontier[oldNodeIndex].Cost)
					{
						this.frontier.RemoveAt(oldNodeIndex);
						this.AppendToFrontier(node);
					}
				}
				else
				{
					this.AppendToFrontier(node);
				}
			}
		}

		private void AppendToFrontier(PathFindingNode node)
		{
			int newIndex = 0;
			for (; newIndex < this.frontier.Count; newIndex++)
			{
				// The node goes before the first entry whose cost is not above its own. For
				// example, costs [9,5,2] plus a 5 give [9,5,5,2], so equal-cost nodes queued
				// earlier are popped first.
				if (node.Cost >= this.frontier[newIndex].Cost)
				{
					break;
				}
			}
			this.frontier.Insert(newIndex, node);
		}
	}
}
