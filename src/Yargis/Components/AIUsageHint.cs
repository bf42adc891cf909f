/*
 * Tells AIs whether they may use an object and how much it is worth to them. An optional filter
 * flips the CanUse answer for entities that do not match it. The score is a fixed number and is
 * the same for every entity that asks.
 */
using System.ComponentModel;

namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "AI Usage Hint",
		Description = "Hints or disables AIs using an object.")]
	public class AIUsageHint : EntityComponent, ICopyable<IEntityComponent>, IAIUsageHint
	{
		private float _UsageScore;
		[Category("AI Usage Hint"), DefaultValue(0f)]
		public float UsageScore { get { return _UsageScore; } set { _UsageScore = value; } }

		private bool _CanUse;
		[DefaultValue(true), Category("AI Usage Hint")]
		public bool CanUse { get { return _CanUse; } set { _CanUse = value; } }

		private EntitySelector _CanUseFilter = null;
		[Category("AI Usage Hint"), Description("If this is matched (or empty,) returns CanUse. Otherwise, returns the inverse of CanUse.")]
		public EntitySelector CanUseFilter { get { return _CanUseFilter; } set { _CanUseFilter = value; } }

		public AIUsageHint() : base(CompNames.AI_USAGE_HINT) 
		{
			CanUse = true;
			UsageScore = 0;
		}

		public AIUsageHint(AIUsageHint toCopy) : base(toCopy) 
		{
			// The filter is rebuilt rather than shared, because IsUsable sets its User.
			UsageScore = toCopy.UsageScore;
			CanUse = toCopy.CanUse;
			if (toCopy.CanUseFilter != null)
				CanUseFilter = new EntitySelector(toCopy.CanUseFilter);
		}
		
		public override IEntityComponent Copy()
		{
			return new AIUsageHint(this);
		}

		public bool IsUsable(Entity walker)
		{
			// With CanUse false and a filter matching entity X, X gets false and every entity that
			// does not match gets true.
			if (CanUseFilter != null)
			{
				CanUseFilter.User = Owner;
				if (CanUseFilter.Matches(walker))
					return CanUse;
				else
					return !CanUse;
			}
			else
				return CanUse;
		}

		public float AIUsageScore(Entity walker)
		{
			// The walker is ignored; each entity gets the same UsageScore.
			return UsageScore;
		}
	}
}
