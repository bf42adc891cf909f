/*
 * Offers interchangeable A* estimates of remaining cost from a node's area location to a target
 * point. They range from no estimate, through scaled squared distances, to a scaled Manhattan
 * distance.
 */
namespace Yargis.AI
{
    using Microsoft.Xna.Framework;

    public static class AStarHeuristic
    {
        public static float Zero( PathFindingNode n, Vector3 targetLoc)
        {
            return 0.0f;
        }

        public static float AdmissibleEuclidean( PathFindingNode n, Vector3 targetLoc)
        {
            // This is squared distance, not distance: a node 1000 units away scores 1.0 and one
            // 2000 units away scores 4.0.
            return Vector3.DistanceSquared( n.Area.Location, targetLoc) / 1000000.0f;
        }

        public static float InadmissibleEuclidean( PathFindingNode n, Vector3 targetLoc)
        {
            return Vector3.DistanceSquared( n.Area.Location, targetLoc) / 100000.0f;
        }

        public static float Manhattan( PathFindingNode n, Vector3 targetLoc)
        {
            float xDif = System.Math.Abs( n.Area.Location.X - targetLoc.X);
            float yDif = System.Math.Abs( n.Area.Location.Y - targetLoc.Y);
            float zDif = System.Math.Abs( n.Area.Location.Z - targetLoc.Z);

            return ( xDif + yDif + zDif) / 100.0f;
        }
    }
}
