/*
 * Provides shared setup for grid path searches. PathTo records the goal either as an entity or as
 * a location, maps the source to the closest walkable area, and then calls the subclass's
 * StartPathFinding followed by Go. Subclasses test areas with IsAreaTarget, and they can fall back
 * on SelectBest when no exact path is found.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis.AI
{
	public abstract class SearchAlgorithmBase
	{
		protected GridMap grid;

		protected GridArea target;
		protected Entity targetEntity;
		protected Vector3 targetLoc;

		bool _IsBestEffort;
		public bool IsBestEffort
		{
			get { return _IsBestEffort; }
			protected set { _IsBestEffort = value; }
		}
		bool _AllowBestEffort;
		public bool AllowBestEffort
		{
			get { return _AllowBestEffort; }
			set { _AllowBestEffort = value; }
		}
		Entity _Owner;
		public Entity Owner
		{
			get { return _Owner; }
			set { _Owner = value; }
		}

		protected abstract void StartPathFinding(GridArea start);
		protected abstract PathFindingNode Go();

		protected SearchAlgorithmBase(GridMap _grid)
		{
			grid = _grid;
			AllowBestEffort = true;
			IsBestEffort = false;
		}

		public PathFindingNode PathTo(Vector3 source, Entity target)
		{
			GridArea areaSource = grid.GetClosestWalkable(Owner, source);
			targetEntity = target;
			// The location is read once here, and later movement of the entity is caught only
			// through area.Contains in IsAreaTarget.
			targetLoc = targetEntity.GetComp<WorldComponent>().Location;
			this.target = null;
			StartPathFinding(areaSource);
			return Go();
		}

		public PathFindingNode PathTo(Vector3 source, Vector3 target)
		{
			GridArea areaSource = grid.GetClosestWalkable(Owner, source);
			this.target = grid.GetFromLocation(target) as GridArea;
			if (this.target == null)
				this.target = grid.GetClosestFromLocation(target);
			targetLoc = target;
			targetEntity = null;
			StartPathFinding(areaSource);
			return Go();
		}

		protected float DistanceSquaredToTarget(PathFindingNode node)
		{
			return Vector3.DistanceSquared(node.Area.Location, targetLoc);
		}

		/// <summary>
		/// The location test applies whichever overload set the goal, so an entity search also
		/// accepts the area holding the entity's starting location.
		/// </summary>
		protected bool IsAreaTarget(GridArea area)
		{
			return (target != null && area == target) ||
				(targetEntity != null && area.Contains(targetEntity)) || area.Contains(targetLoc); // it might not have a target so this needs included
		}

		/// <summary>
		/// Gives a best-effort result by returning the node nearest targetLoc. It returns null when
		/// best effort is off or nodes is empty, and on a tie the first node seen is kept.
		/// </summary>
		protected PathFindingNode SelectBest(IEnumerable<PathFindingNode> nodes)
		{
			if (!AllowBestEffort)
				return null;
			PathFindingNode bestmatch = null;
			float bestDist2 = 0f;
			foreach (PathFindingNode node in nodes)
			{
				if (bestmatch == null)
				{
					bestDist2 = Vector3.DistanceSquared(node.Area.Location, targetLoc);
					bestmatch = node;
					continue;
				}

				float dist2 = Vector3.DistanceSquared(node.Area.Location, targetLoc);
				if (dist2 < bestDist2)
				{
					bestDist2 = dist2;
					bestmatch = node;
				}
			}
			return bestmatch;
		}
	}
}
