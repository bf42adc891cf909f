/*
 * Base for searches spread across calls. Go returns null at once and StartPathFinding only resets
 * IsComplete, so PathTo returns null, and subclasses hand out results through repeated Iterate(n)
 * calls.
 */
namespace Yargis.AI
{
	public abstract class TimeSlicedSearchAlgorithmBase : SearchAlgorithmBase, ITimeSlicedAlgorithm
	{
		bool _IsComplete;
		public bool IsComplete
		{
			get { return _IsComplete; }
			protected set { _IsComplete = value; }
		}

		public abstract object Iterate(int n);

		protected TimeSlicedSearchAlgorithmBase(GridMap _grid)
			: base(_grid)
		{
			IsComplete = false;
		}

		protected override void StartPathFinding(GridArea start)
		{
			IsComplete = false;
		}

		protected override PathFindingNode Go()
		{
			return null;
		}
	}
}
