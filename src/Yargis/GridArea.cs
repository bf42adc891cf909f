/*
 * Represents a single cell of a GridMap. It holds an axis-aligned box centred on Location, a
 * collision volume built from that box, and the collision components currently registered in it.
 * The owning map assigns Map and the X/Y/Z indices after construction, and neighbour lookups go
 * back through the map's indexer, so those must be set before Right, Left and the others are used.
 * Every Register or Deregister recomputes IsRelevant and adds the cell to, or removes it from, the
 * map's shared RelevantSpaces list, which holds only cells with two or more occupants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Yargis
{
    public class GridArea : IGridArea
    {
        private Vector3 _location;
        private Vector3 _size;
        private int _xIndex;
        private int _yIndex;
        private int _zIndex;
        private BoundingBox _box;
        private Yargis.Components.CollisionComponent _collision;
        private List<Yargis.Components.CollisionComponent> _occupants;
        private GridMap _map;
        private bool _relevant;
        
        /// <summary>
        /// The box spans Location ± Size/2; for example, a location of (0,0,0) and a size of
        /// (10,10,10) give a box from (-5,-5,-5) to (5,5,5). The collision volume is built once
        /// from that box, and Location and Size have private setters, so the two stay consistent.
        /// </summary>
        public GridArea(Vector3 loc, Vector3 size)
        {
            Location = loc;
            Size = size;
            Occupants = new List<Yargis.Components.CollisionComponent>();
            Box = BoundingBox.CreateFromPoints(new Vector3[] {
                Location - (Size / 2),
                Location + (Size / 2) 
            });
            Collision = new Yargis.Components.GridAreaBoxCollisionComponent(Box);
        }

        public Vector3 Location
        {
            get
            {
                return _location;
            }
            private set
            {
                _location = value;
            }
        }
        public Vector3 Size
        {
            get
            {
                return _size;
            }
            private set
            {
                _size = value;
            }
        }
        /// <summary>
        /// XIndex, YIndex and ZIndex are this cell's position in the map's array, as set by
        /// GridMap; Offset adds to them.
        /// </summary>
        public int XIndex
        {
            get
            {
                return _xIndex;
            }
            set
            {
                _xIndex = value;
            }
        }
        public int YIndex
        {
            get
            {
                return _yIndex;
            }
            set
            {
                _yIndex = value;
            }
        }
        public int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                _zIndex = value;
            }
        }
        public BoundingBox Box
        {
            get
            {
                return _box;
            }
            private set
            {
                _box = value;
            }
        }
        public Yargis.Components.CollisionComponent Collision
        {
            get
            {
                return _collision;
            }
            private set
            {
                _collision = value;
            }
        }
        public List<Yargis.Components.CollisionComponent> Occupants
        {
            get
            {
                return _occupants;
            }
            set
            {
                _occupants = value;
            }
        }
        public GridMap Map
        {
            get
            {
                return _map;
            }
            set {
                _map = value;
            }
        }
        public bool IsRelevant
        {
            get { return _relevant; }
            protected set { _relevant = value; }
        }
        /// <summary>
        /// Right and Left step X, Up and Down step Y, and Backward and Forward step Z by +1 and -1.
        /// A step off the grid yields the map's OutOfBounds area; in a map built with depth 1,
        /// Forward and Backward always do so, since z = ±1 fails CheckIndex.
        /// </summary>
        public IGridArea Right { get { return Offset(1,0,0); } }
        public IGridArea Left { get { return Offset(-1, 0, 0); } }
        public IGridArea Up { get { return Offset(0, 1, 0); } }
        public IGridArea Down { get { return Offset(0, -1, 0); } }
        public IGridArea Backward { get { return Offset(0, 0, 1); } }
        public IGridArea Forward { get { return Offset(0, 0, -1); } }
        public IGridArea Offset(int x, int y, int z)
        {
            return Map[XIndex + x, YIndex + y, ZIndex + z];
        }
        /// <summary>
        /// Counts as intersecting whenever the volume's Intersects result has a value.
        /// </summary>
        public bool Intersects(Yargis.Components.CollisionComponent volume)
        {
            return volume.Intersects(Collision).HasValue;
        }
        /// <summary>
        /// No duplicate check is made. A component added twice stays listed once after a single
        /// Deregister, because List.Remove drops only the first match.
        /// </summary>
        public virtual void Register(Yargis.Components.CollisionComponent newOccupant)
        {
            Occupants.Add(newOccupant);
            UpdateRelevance();
        }
        public void Deregister(Entity oldOccupant)
        {
            // Removes every CollisionComponent the entity carries, then recomputes relevance once
            // at the end.
            for(int i = 0; i < oldOccupant.Components.Count; i++) {
                if (oldOccupant.Components[i] is Yargis.Components.CollisionComponent) {
                    Occupants.Remove(oldOccupant.Components[i] as Yargis.Components.CollisionComponent);
                }
            }
            UpdateRelevance();
        }
        public void Deregister(Yargis.Components.CollisionComponent oldOccupant)
        {
            Occupants.Remove(oldOccupant);
            UpdateRelevance();
        }
        /// <summary>
        /// A cell is relevant only with at least two occupants. Going from 1 to 2 occupants adds it
        /// to RelevantSpaces, and going from 2 to 1 removes it; changes that stay on the same side
        /// do nothing.
        /// </summary>
        protected void UpdateRelevance()
        {
            bool wasRelevant = IsRelevant;
            IsRelevant = Occupants.Count > 1;
            if (IsRelevant && !wasRelevant)
            {
                // RelevantSpaces is shared by all cells of the map, and GridMap.RegisterEntities
                // registers from several threads at once, so list changes are locked.
                lock (Map.RelevantSpaces)
                {
                    Map.RelevantSpaces.Add(this);
                }
            }
            else if (!IsRelevant && wasRelevant)
            {
                lock (Map.RelevantSpaces)
                {
                    Map.RelevantSpaces.Remove(this);
                }
            }
        }
        public bool Contains(Vector3 v)
        {
            // In XNA's ContainmentType order (Disjoint, Contains, Intersects), comparing with >=
            // Contains accepts anything except Disjoint.
            return Box.Contains(v) >= ContainmentType.Contains;
        }
        public bool Contains(Entity e)
        {
            // Matches on each occupant's Owner, so an entity counts as present if any one of its
            // components is registered here.
            for(int i = 0; i < Occupants.Count; i++) {
                if (Occupants[i].Owner == e)
                {
                    return true;
                }
            }
            return false;
        }
        public override string ToString()
        {
            return Box.ToString();
        }
    }
}
