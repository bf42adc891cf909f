/*
 * Holds an arbitrary target object; its Update only makes sure the owner has steering, creating a
 * PathNavSteering when none is set.
 */
namespace Yargis.AI
{
	public class TargetGoal : Goal
	{
		object _Target;
		public object Target
		{
			get { return _Target; }
			set { _Target = value; }
		}

		public TargetGoal()
		{

		}

		/// <summary>
		/// Target is not carried over to the copy.
		/// </summary>
		public TargetGoal(TargetGoal toCopy)
			: base(toCopy)
		{

		}

		public override void Activate()
		{
		}

		public override void Update()
		{
			if (Owner.Steering == null)
				Owner.Steering = new PathNavSteering();
		}

		public override Goal Copy()
		{
			return new TargetGoal(this);
		}
	}
}
