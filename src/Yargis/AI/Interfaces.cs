using Microsoft.Xna.Framework;

namespace Yargis.AI
{
    /// <summary>
    /// Estimated cost from node n to target; it guides the A* search.
    /// </summary>
    public delegate float AStarHeuristicDelegate(PathFindingNode n, Vector3 target);

    // An algorithm that runs in slices over several frames
    public interface ITimeSlicedAlgorithm
    {
        bool IsComplete { get; }
        /// <summary>
        /// Runs up to n steps of work and returns whatever result the algorithm gives.
        /// </summary>
        object Iterate(int n);
    }

    public delegate void TimeSlicedAlgorithmCallback(object sender, TimeSlicedAlgorithmEventArgs args);
}
