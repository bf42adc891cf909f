/*
 * Walks from an entity's world location toward a target point in steps about one grid cell long
 * and reports whether any cell along the way is not walkable for the entity.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;
using Yargis.AI;
using Yargis.Components;

namespace Yargis
{
    static class GridMapControl
    {
        /// <summary>
        /// Returns true if a non-walkable grid area lies between the entity and the given location.
        /// </summary>
        public static bool IsEmptyAbove(GridMap GridMap, Entity Entity, Vector3 TargetLocation)
        {
            WorldComponent World = Entity.GetComp<WorldComponent>();

            if (World != null)
            {

                Vector3 Location = World.Location;
                float Length;
                Vector3 Diff = TargetLocation - Location;
                Vector3 Normal = Diff.NormalizeSafelyAndLength(out Length);

                // Each axis of the direction is scaled by the first space's cell size. E.g. from
                // (0,0,0) to (10,0,0) with cells of size 2, the points at x = 2, 4, 6 and 8 are
                // checked.
                Vector3 Move = new Vector3(Normal.X * GridMap.Spaces[0].Size.X,
                                           Normal.Y * GridMap.Spaces[0].Size.Y,
                                           Normal.Z * GridMap.Spaces[0].Size.Z);

                float MoveLength = Move.Length();

                Vector3 Out = Location + Move;
                Length -= MoveLength;

                GridArea Cell;

                // The do-while checks at least one point, even when the target is closer than one
                // step.
                do
                {
                    Cell = GridMap.GetClosestFromLocation(Out);

                    // Cells that contain the target or the entity itself never count as blocking.
                    if (!Cell.Contains(TargetLocation) && !Cell.Contains(Entity) && !Cell.IsWalkable(Entity))
                    {
                        return true;
                    }

                    Out = Out + Move;
                    Length-=MoveLength;
                }
                while (Length > 0f);
            }

            // Also returned when the entity has no WorldComponent.
            return false;
        }
    }
}
