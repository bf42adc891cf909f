/*
 * A composite goal with no activation step; each update simply runs its subgoals.
 */
namespace Yargis.AI
{
	public class ThinkGoal : CompositeGoal
	{
		public ThinkGoal()
		{

		}

		public ThinkGoal(ThinkGoal toCopy)
			: base(toCopy)
		{
		}

		public override void Activate()
		{

		}

		public override void Update()
		{
			UpdateSubgoals();
		}

		public override Goal Copy()
		{
			return new ThinkGoal(this);
		}
	}
}
