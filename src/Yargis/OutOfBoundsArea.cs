/*
 * Represents the area outside the grid map. Its box is centered on the map offset and has the
 * map's size, and it accepts every collision volume. Registered collision components are kept
 * without duplicates. Deregistering an entity removes each of that entity's collision components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Yargis.Components;

using br=Yargis.ByteReplace;

namespace Yargis
{
	public class OutOfBoundsArea : IGridArea
	{
		public OutOfBoundsArea(GridMap map)
		{
			Map = map;
			Occupants = new List<CollisionComponent>();
		}

		public Vector3 Location { get { return Map.Offset; } }
		public Vector3 Size { get { return Map.Size; } }
		public BoundingBox Box {
			get { return new BoundingBox(Location-Size/2, Location+Size/2); }
		}

		List<CollisionComponent> occupants;
		public List<CollisionComponent> Occupants { get { return occupants; } set { occupants = value; } }

		GridMap map;
		public GridMap Map { get { return map; } set { map = value; } }

		/// <summary>
		/// Always returns true, so every volume tested against this area counts as being inside it.
		/// </summary>
		public Boolean Intersects(CollisionComponent volume)
		{
			return true;
		}

		public void Register(CollisionComponent newOccupant)
		{
			if( !Occupants.Contains(newOccupant) )
			{
				Occupants.Add(newOccupant);
			}
		}

		public void Deregister(Entity oldOccupant)
		{
			for(int i=0; i<oldOccupant.Components.Count; ++i)
			{
				CollisionComponent cc = oldOccupant.Components[i] as CollisionComponent;
				if(cc != null)
					Occupants.Remove(cc);
			}
		}

		public void Deregister(CollisionComponent oldOccupant)
		{
			Occupants.Remove(oldOccupant);
		}
	}
}
