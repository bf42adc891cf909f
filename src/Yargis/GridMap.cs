/*
 * Splits a bounding region into a grid of GridArea cells kept in one X-major array. A single
 * OutOfBoundsArea is shared for any off-grid index or position. Collision components enter cells
 * through RegisterToGrid, and the cells report through RelevantSpaces whenever they hold two or
 * more occupants. World positions map to cells through GetFromLocation, which returns OutOfBounds
 * when off the grid, or GetClosestFromLocation, which clamps to the edge. DeregisterNonexistant
 * prunes components whose entities are no longer listed in a given EntityList.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yargis.Components;

namespace Yargis
{
    public class GridMap
    {
        private GridArea[] _spaces;
        private List<GridArea> _relevantSpaces;
        private OutOfBoundsArea _oobSpace;
        private Vector3 _offset;
        private Vector3 _size;
        private int _lengthX;
        private int _lengthY;
        private int _lengthZ;

        /// <summary>
        /// Leaves every field unset, so Spaces, the lengths, Size and OutOfBounds must be filled in
        /// before any lookup works.
        /// </summary>
        protected GridMap() { }

        /// <summary>
        /// The width and height arguments are target cell extents along X and Y. The cell count is
        /// rounded up and the real cell size shrinks so that the cells exactly span the borders.
        /// </summary>
        public GridMap(BoundingBox borders, int width, int height)
        {
            // Keep the depth constant
            int depth = 1;
            int i; int j; int k;
            GridArea space;
            // For example, X borders of -1000 to 1000 with a width of 300 give 2000/300 ≈ 6.67,
            // which rounds up to 7 columns; cellSizeX is then 2000/7 ≈ 285.7.
            int lengthX = (int)Math.Abs(Math.Ceiling((double)((borders.Max.X - borders.Min.X) / width)));
            int lengthY = (int)Math.Abs(Math.Ceiling((double)((borders.Max.Y - borders.Min.Y) / height)));
            int lengthZ = depth;
            float cellSizeX = (borders.Max.X - borders.Min.X) / lengthX;
            float cellSizeY = (borders.Max.Y - borders.Min.Y) / lengthY;
            float cellSizeZ = (borders.Max.Z - borders.Min.Z) / depth;
            Spaces = new GridArea[lengthX * lengthY * lengthZ];
            LengthX = lengthX;
            LengthY = lengthY;
            LengthZ = depth;
            OutOfBounds = new OutOfBoundsArea(this);
            RelevantSpaces = new List<GridArea>();
            Size = new Vector3(borders.Max.X - borders.Min.X, borders.Max.Y - borders.Min.Y, (borders.Max.Z - borders.Min.Z));
            // Every cell shares this size, and its Z extent is the full Z range less 500;
            // GetFromLocation relies on all cells sharing this size by dividing by Spaces[0].Size.
            Vector3 gridSize = new Vector3(Math.Abs(cellSizeX), Math.Abs(cellSizeY), Math.Abs(cellSizeZ) - 500);
            // These are the centre of cell (0,0,0); cell i along X is centred at startX +
            // cellSizeX·i, and the same holds for Y and Z.
            float startX = borders.Min.X + cellSizeX/2;
            float startY = borders.Min.Y + cellSizeY/2;
            float startZ = borders.Min.Z + cellSizeZ/2;
            for (i = 0; i < lengthX; i++)
            {
                for (j = 0; j < lengthY; j++)
                {
                    for (k = 0; k < lengthZ; k++)
                    {
                        space = new GridArea(new Vector3(startX + (cellSizeX * i), startY + (cellSizeY * j), startZ + (cellSizeZ * k)), gridSize);
                        space.Map = this;
                        space.XIndex = i;
                        space.YIndex = j;
                        space.ZIndex = k;
                        Spaces[DirectIndex(i,j,k)] = space;
                    }
                }
            }
        }
        public GridArea[] Spaces
        {
            get
            {
                return _spaces;
            }

            protected set
            {
                _spaces = value;
            }
        }
        public List<GridArea> RelevantSpaces
        {
            get
            {
                return _relevantSpaces;
            }

            protected set
            {
                _relevantSpaces = value;
            }
        }
        public OutOfBoundsArea OutOfBounds
        {
            get
            {
                return _oobSpace;
            }

            protected set
            {
                _oobSpace = value;
            }
        }
        public Vector3 Offset
        {
            get
            {
                return _offset;
            }

            protected set
            {
                _offset = value;
            }
        }
        public Vector3 Size
        {
            get
            {
                return _size;
            }

            protected set
            {
                _size = value;
            }
        }
        public IGridArea GetFromLocation(Vector3 loc)
        {
            // The column is (loc.X + Size.X/2) divided by the cell width and truncated toward
            // zero. The row uses the same quotient on Y and is then negated. Only z = 0 is ever
            // returned.
            int x = (int)((loc.X + Size.X / 2) / Spaces[0].Size.X);
            int y = (-(int)((loc.Y + Size.Y / 2) / Spaces[0].Size.Y));
            // A point exactly on the +Size.X/2 edge would index one past the end. With Size.X 2000
            // and 8 columns of 250, loc.X 1000 gives 2000/250 = 8, which is pulled back to column
            // 7.
            if (x == LengthX && loc.X == Size.X/2) {
                x -= 1;
            }
            if (y == LengthY && loc.Y == Size.Y/2) {
                y -= 1;
            }
            
            // Any index still outside the grid returns the shared OutOfBounds area rather than
            // throwing.
            if (x < 0 || x >= LengthX) {
                return OutOfBounds;
            }
            if (y < 0 || y >= LengthY) {
                return OutOfBounds;
            }
            return DirectGet(x, y, 0);
        }

        public GridArea GetClosestFromLocation(Vector3 loc)
        {
            int x = (int)((loc.X + Size.X / 2) / Spaces[0].Size.X);
            int y = (-(int)((loc.Y + Size.Y / 2) / Spaces[0].Size.Y));
            if (x == LengthX && loc.X == Size.X / 2)
            {
                x -= 1;
            }
            if (y == LengthY && loc.Y == Size.Y / 2)
            {
                y -= 1;
            }

            // Unlike GetFromLocation, indices are clamped; with 8 columns, an x of -3 becomes 0
            // and an x of 12 becomes 7, so a real cell is always returned.
            if (x < 0)
            {
                x = 0;
            }
            if(x >= LengthX)
            {
                x = LengthX - 1;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y >= LengthY) {
                y = LengthY - 1;
            }

            return DirectGet(x, y, 0);
        }

        public IGridArea this[int x, int y, int z]
        {
            get
            {
                // This bounds-checked lookup is what GridArea.Offset uses; off-grid coordinates
                // return OutOfBounds.
                if (CheckIndex(x, y, z))
                {
                    return DirectGet(x, y, z);
                }
                else
                {
                    return OutOfBounds;
                }
            }
        }

        /// <summary>
        /// No range check is made here. Callers must pass valid indices, because with LengthZ 1,
        /// (0, LengthY, 0) lands on cell (1,0,0) rather than failing.
        /// </summary>
        protected GridArea DirectGet(int x, int y, int z) {
            return Spaces[DirectIndex(x, y, z)];
        }

        protected int DirectIndex(int x, int y, int z) {
            // X-major layout; with LengthY 4 and LengthZ 1, cell (2,3,0) is at 2·4·1 + 3·1 + 0 =
            // 11.
            return (x * LengthY * LengthZ) + y * LengthZ + z;
        }
        
        public bool CheckIndex(int x, int y, int z) {
            // All three indices must be in [0, Length) for their axis.
            return (x < LengthX && x > -1) && (y < LengthY && y > -1) && (z < LengthZ && z > -1);
        }

        public int LengthX
        {
            get
            {
                return _lengthX;
            }

            protected set
            {
                _lengthX = value;
            }
        }

        public int LengthY
        {
            get
            {
                return _lengthY;
            }

            protected set
            {
                _lengthY = value;
            }
        }

        public int LengthZ
        {
            get
            {
                return _lengthZ;
            }

            protected set
            {
                _lengthZ = value;
            }
        }
        public void DeregisterNonexistant(EntityList keep) {
            GridArea area;
            int i;
            int j;
            // A HashSet is a fast way to keep track of what entities are still valid.
            HashSet<Yargis.Components.CollisionComponent> existing = new HashSet<Yargis.Components.CollisionComponent>();
            // Gather the current collision components of our tracked entities.
            for (j = 0; j < keep.Count; j++) {
                // Only each listed entity's own components are gathered; components on its child
                // entities are not added to the set.
                for(i = 0; i < keep[j].Components.Count; i++) {
                    Yargis.Components.CollisionComponent component = keep[j].Components[i] as Yargis.Components.CollisionComponent;
                    if (component != null) {
                        existing.Add(component);
                    }
                }
            }
            // Only relevant cells and OutOfBounds are scanned, so a stale component alone in an
            // ordinary cell stays there. Iterating backward keeps i valid when Deregister drops
            // the current cell from RelevantSpaces.
            for (i = RelevantSpaces.Count - 1; i >= 0; i--)
            {
                area = RelevantSpaces[i];
                for (j = area.Occupants.Count - 1; j >= 0; j--)
                {
                    if (!existing.Contains(area.Occupants[j]))
                    {
                        area.Deregister(area.Occupants[j]);
                        // After a removal, the scan restarts from the new end of the list. With
                        // occupants [a,b,c] and b stale, the list becomes [a,c], j resets to 2,
                        // and the loop goes on from c.
                        j = area.Occupants.Count;
                    }
                }
            }
            if (OutOfBounds != null)
            {
                for (j = OutOfBounds.Occupants.Count - 1; j >= 0; j--)
                {
                    if (!existing.Contains(OutOfBounds.Occupants[j]))
                    {
                        OutOfBounds.Deregister(OutOfBounds.Occupants[j]);
                        j = OutOfBounds.Occupants.Count;
                    }
                }
            }
        }

        public void Deregister(Yargis.Components.CollisionComponent e) {
            // Removes straight from each cell's list without going through GridArea.Deregister, so
            // IsRelevant and RelevantSpaces are not recomputed here.
            for (int i = 0; i < Spaces.Length; i++) {
                Spaces[i].Occupants.Remove(e);
            }
            if (OutOfBounds != null) {
                OutOfBounds.Occupants.Remove(e);
            }
        }

        public void RegisterComponents(IEnumerable<Yargis.Components.CollisionComponent> list)
        {
            foreach(Yargis.Components.CollisionComponent c in list) {
                // Each component handles its own placement through RegisterToGrid; this only
                // passes the map along.
                c.RegisterToGrid(this);
            }
        }

        public void RegisterEntities(IEnumerable<Entity> list)
        {
            // Top-level entities are registered in parallel, and each entity's children are
            // handled on the same worker through RegisterChildren.
            Parallel.ForEach(list, entity =>
            {
                for (int i = 0; i < entity.Components.Count; i++)
                {
                    Yargis.Components.CollisionComponent component = entity.Components[i] as Yargis.Components.CollisionComponent;
                    if (component != null)
                    {
                        component.RegisterToGrid(this);
                    }
                }
                RegisterChildren(entity);
            });
        }

        private void RegisterChildren(Entity parent)
        {
            // Walks the child tree depth first, registering each child's collision components and
            // then recursing into its own Objects.
            for (int j = 0; j < parent.Objects.Count; j++)
            {
                Entity child = parent.Objects[j];
                for (int i = 0; i < child.Components.Count; i++)
                {
                    Yargis.Components.CollisionComponent component = child.Components[i] as Yargis.Components.CollisionComponent;
                    if (component != null)
                    {
                        component.RegisterToGrid(this);
                    }
                }
                RegisterChildren(child);
            }
        }
    }
}
