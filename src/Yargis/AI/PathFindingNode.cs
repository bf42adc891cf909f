/*
 * Represents a path as a chain of nodes linked through Parent, with each node holding a grid area
 * and a cost. The node you hold is the head, and following Parent leads toward the top node. The
 * distance methods walk that chain and add up segment lengths. SmoothPath relinks the chain to
 * skip straight-line middle nodes. The lookup methods scan the chain to find where a location or
 * area sits on it. Equality and hashing use only the area, and ordering uses only Cost.
 */
using System;
using Microsoft.Xna.Framework;

namespace Yargis.AI
{
	public class PathFindingNode : IEquatable<PathFindingNode>, IComparable<PathFindingNode>
	{
		public PathFindingNode()
		{
		}

		/// <summary>
		/// Only the reference to Parent is copied, so the copy is a new head over the same chain of
		/// nodes as the original.
		/// </summary>
		public PathFindingNode(PathFindingNode toCopy)
		{
			Parent = toCopy.Parent;
			Area = toCopy.Area;
			Cost = toCopy.Cost;
		}

		PathFindingNode _Parent;
		public PathFindingNode Parent
		{
			get { return _Parent; }
			set { _Parent = value; }
		}
		GridArea _Area;
		public GridArea Area
		{
			get { return _Area; }
			set { _Area = value; }
		}
		float _Cost;
		public float Cost
		{
			get { return _Cost; }
			set { _Cost = value; }
		}

		#region Sum of cost
		/// <summary>
		/// Adds the straight-line length between each node and its parent, from this node up to the
		/// top, and gives 0 for a lone node; for example (0,0,0) to (3,4,0) to (3,4,12) gives 5 +
		/// 12 = 17.
		/// </summary>
		public float TotalDistanceAlongPath()
		{
			PathFindingNode oldNode = this;
			float result = 0f;
			for ( PathFindingNode node = Parent ; node != null ; oldNode = node, node = node.Parent )
				result += Vector3.Distance(oldNode.Area.Location, node.Area.Location);
			return result;
		}

		/// <summary>
		/// Adds the squared length of each segment, which differs from the square of the total; the
		/// example chain gives 25 + 144 = 169, not 289.
		/// </summary>
		public float TotalDistanceSquaredAlongPath()
		{
			float result = 0f;
			PathFindingNode oldNode = this;
			for ( PathFindingNode node = Parent ; node != null ; oldNode = node, node = node.Parent )
				result += Vector3.DistanceSquared(oldNode.Area.Location, node.Area.Location);
			return result;
		}

		/// <summary>
		/// The segment leaving endNode is added before the check, so the result includes the step
		/// from endNode to its parent. Nodes are matched by area through the overloaded ==. If no
		/// node matches, the whole chain is summed.
		/// </summary>
		public float TotalDistanceAlongPathTo(PathFindingNode endNode)
		{
			float result = 0;
			PathFindingNode oldNode = this;
			for (PathFindingNode node = Parent; node != null; oldNode = node, node = node.Parent)
			{
				result += Vector3.Distance(oldNode.Area.Location, node.Area.Location);
				if (oldNode == endNode)
					break;
			}
			return result;
		}

		/// <summary>
		/// Follows the same stopping rule as TotalDistanceAlongPathTo but adds squared segment
		/// lengths.
		/// </summary>
		public float TotalDistanceSquaredAlongPathTo(PathFindingNode endNode)
		{
			float result = 0f;
			PathFindingNode oldNode = this;
			for (PathFindingNode node = Parent; node != null; oldNode = node, node = node.Parent)
			{
				result += Vector3.DistanceSquared(oldNode.Area.Location, node.Area.Location);
				if (oldNode == endNode)
					break;
			}
			return result;
		}
		#endregion

		#region Sum of direction change
		/// <summary>
		/// Only the head is a new object, so relinking Parent on later nodes also changes the chain
		/// seen by anyone else holding those nodes.
		/// </summary>
		public PathFindingNode SmoothPath()
		{
			PathFindingNode result = new PathFindingNode(this);
			for (PathFindingNode pathStart = result; pathStart.Parent != null; pathStart = pathStart.Parent)
			{
				if (pathStart.Parent.Parent != null)
				{
					PathFindingNode pathEnd1 = pathStart;
					PathFindingNode pathMiddle = pathStart.Parent;
					PathFindingNode pathEnd1_parent = pathStart.Parent.Parent;
					// Runs while three consecutive areas step in the same grid direction, for
					// example when each is the Right neighbour of the next one up. In that case
					// the middle node is cut out. For a run A, B, C, D that all step Right, A is
					// first linked to C and then to D, so the straight run shrinks to one segment.
					while (
						(pathEnd1.Area == pathMiddle.Area.Right && pathMiddle.Area == pathEnd1_parent.Area.Right) ||
						(pathEnd1.Area == pathMiddle.Area.Left && pathMiddle.Area == pathEnd1_parent.Area.Left) ||
						(pathEnd1.Area == pathMiddle.Area.Up && pathMiddle.Area == pathEnd1_parent.Area.Up) ||
						(pathEnd1.Area == pathMiddle.Area.Down && pathMiddle.Area == pathEnd1_parent.Area.Down)
						)
					{
						pathStart.Parent = pathEnd1_parent;
						pathEnd1 = pathMiddle;
						pathMiddle = pathEnd1_parent;
						pathEnd1_parent = pathEnd1_parent.Parent;
						// Reaching the top ends the scan, because no third node is left to test.
						if (pathEnd1_parent == null)
							break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Clears node's own Parent, so everything above node is dropped from the chain for every
		/// holder, and then smooths what remains; a null node throws.
		/// </summary>
		public PathFindingNode SmoothPathUpTo(PathFindingNode node)
		{
			node.Parent = null;
			return SmoothPath();
		}
		#endregion

		#region Areas
		/// <summary>
		/// Scans the whole chain by squared distance, starting from this node. Because the test is
		/// strict, a tie keeps the node nearer the head.
		/// </summary>
		public PathFindingNode GetClosestNode(Vector3 location, out float distance2)
		{
			float closestDist2 = Vector3.DistanceSquared(location, Area.Location);
			PathFindingNode closestNode = this;
			for (PathFindingNode node = Parent; node != null; node = node.Parent)
			{
				float dist = Vector3.DistanceSquared(location, node.Area.Location);
				if (dist < closestDist2)
				{
					closestDist2 = dist;
					closestNode = node;
				}
			}
			distance2 = closestDist2;
			return closestNode;
		}

		/// <summary>
		/// Keeps searchNode instead of the nearest node when searchNode is found above the head and
		/// the nearest squared distance is at least preferDist2. For example, with preferDist2 100
		/// and the nearest node at 150, searchNode wins; at 80, the nearest node wins.
		/// </summary>
		public PathFindingNode GetClosestNodeOrSpecified(Vector3 location, PathFindingNode searchNode, float preferDist2)
		{
			float closestDist2 = Vector3.DistanceSquared(location, Area.Location);
			PathFindingNode closestNode = this;
			PathFindingNode returnNode = null;
			for (PathFindingNode node = Parent; node != null; node = node.Parent)
			{
				float dist = Vector3.DistanceSquared(location, node.Area.Location);
				if (dist < closestDist2)
				{
					closestDist2 = dist;
					closestNode = node;
				}
				if (node == searchNode)
					returnNode = node;
			}
			if (returnNode != null && closestDist2 >= preferDist2)
				closestNode = returnNode;
			return closestNode;
		}

		/// <summary>
		/// Tracks the nearest node and also the node visited just before it, which is one step
		/// nearer the head. If the nearest node lies within onTopDist2, that following node is
		/// returned. If the nearest node is the head, the head itself is returned. Otherwise the
		/// method behaves like GetClosestNodeOrSpecified.
		/// </summary>
		public PathFindingNode GetClosestNodeOrSpecifiedOrOnTop(Vector3 location, PathFindingNode searchNode, float preferDist2, float onTopDist2)
		{
			float closestDist2 = Vector3.DistanceSquared(location, Area.Location);
			PathFindingNode closestNode = this;
			PathFindingNode notOnTopClosestNode = this;
			PathFindingNode returnNode = null;
			PathFindingNode notOnTopNode = this;
			for (PathFindingNode node = Parent; node != null; node = node.Parent)
			{
				if (Vector3.DistanceSquared(location, node.Area.Location) < closestDist2)
				{
					closestNode = notOnTopNode;
					closestDist2 = Vector3.DistanceSquared(location, node.Area.Location);
					notOnTopClosestNode = node;
				}
				if (node == searchNode)
					returnNode = node;
				notOnTopNode = node;
			}
			if (closestDist2 <= onTopDist2)
				return closestNode;
			if (returnNode != null && closestDist2 >= preferDist2)
				notOnTopClosestNode = returnNode;
			return notOnTopClosestNode;
		}

		public PathFindingNode GetTopNode()
		{
			PathFindingNode node = this;
			while (node.Parent != null)
				node = node.Parent;
			return node;
		}

		/// <summary>
		/// Returns the node whose parent matches node by area, which is one step nearer the head.
		/// If no such node exists, or node is null, it returns the top node.
		/// </summary>
		public PathFindingNode GetTopNodeAfter(PathFindingNode node)
		{
			PathFindingNode topNode = this;
			while (topNode.Parent != node)
			{
				if (topNode.Parent == null)
					return topNode;
				topNode = topNode.Parent;
			}
			return topNode;
		}

		/// <summary>
		/// Checks this node as well as its ancestors, and returns the first one nearest the head
		/// whose area matches.
		/// </summary>
		public bool PathContains(GridArea area, out PathFindingNode n)
		{
			n = null;
			for (PathFindingNode node = this; node != null; node = node.Parent)
				if (node.Area == area)
				{
					n = node;
					return true;
				}
			return false;
		}
		#endregion

		/// <summary>
		/// Two nodes with the same area count as equal whatever their parents or costs, and
		/// GetHashCode stays consistent with this.
		/// </summary>
		public override bool Equals(object obj)
		{
			return this.Equals((obj as PathFindingNode));
		}

		public bool Equals(PathFindingNode other)
		{
			// This uses the overloaded ==, which handles null with ReferenceEquals, so it does not
			// recurse.
			if (other == null)
				return false;
			return this.Area == other.Area;
		}

		public override int GetHashCode()
		{
			return this.Area.GetHashCode();
		}

		/// <summary>
		/// Orders nodes by Cost for sorting or priority queues; a null other throws.
		/// </summary>
		public int CompareTo(PathFindingNode other)
		{
			return this.Cost.CompareTo(other.Cost);
		}

		public static bool operator ==(PathFindingNode a, PathFindingNode b)
		{
			if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
				return true;
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
				return false;
			return a.Equals(b);
		}

		public static bool operator !=(PathFindingNode a, PathFindingNode b)
		{
			return !(a == b);
		}
	}
}
