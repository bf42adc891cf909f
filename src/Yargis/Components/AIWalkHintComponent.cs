/*
 * Hints to the navigation grid whether an entity may walk over this object and what a step over it
 * scores. An optional filter inverts CanWalk for walkers that do not match. The walk score is
 * constant and ignores the walker.
 */
using System.ComponentModel;

namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "AI Walk Hint",
		Description = "Hints or disables walkability on the navigation grid.")]
	public class AIWalkHintComponent : EntityComponent, ICopyable<IEntityComponent>, IAIWalkHintComponent
	{
		private float _WalkScore;
		[Category("AI Walk Hint"), DefaultValue(0f)]
		public float WalkScore { get { return _WalkScore; } set { _WalkScore = value; } }

		private bool _CanWalk;
		[DefaultValue(true), Category("AI Walk Hint")]
		public bool CanWalk { get { return _CanWalk; } set { _CanWalk = value; } }

		private EntitySelector _CanWalkFilter = null;
		[Category("AI Walk Hint"), Description("If this is matched (or empty,) returns CanWalk. Otherwise, returns the inverse of CanWalk.")]
		public EntitySelector CanWalkFilter { get { return _CanWalkFilter; } set { _CanWalkFilter = value; } }

		public AIWalkHintComponent() : base(CompNames.AI_WALK_HINT) 
		{
			CanWalk = true;
			WalkScore = 0f;
		}

		public AIWalkHintComponent(AIWalkHintComponent toCopy) : base(toCopy) 
		{
			WalkScore = toCopy.WalkScore;
			CanWalk = toCopy.CanWalk;
			// The filter is rebuilt from the original so that copies do not share the User that
			// IsWalkable sets.
			if (toCopy.CanWalkFilter != null)
				CanWalkFilter = new EntitySelector(toCopy.CanWalkFilter);
		}
		
		public override IEntityComponent Copy()
		{
			return new AIWalkHintComponent(this);
		}

		public bool IsWalkable(Entity walker)
		{
			// Example: with CanWalk true and a filter set, only matching walkers can walk and
			// every other walker is blocked; with no filter, everyone gets CanWalk.
			if (CanWalkFilter != null)
			{
				CanWalkFilter.User = Owner;
				if (CanWalkFilter.Matches(walker))
					return CanWalk;
				else
					return !CanWalk;
			}
			else
				return CanWalk;
		}

		public float AIWalkScore(Entity walker)
		{
			// The same WalkScore is returned for every walker.
			return WalkScore;
		}
	}
}
