/*
 * Animates the alpha of another drawable component on the same entity, found by GraphicName. It
 * advances a float animation each enabled update and copies the current value to the model. That
 * happens only when the model was found and the animation has keys. The static helpers build
 * fade-in and fade-out key sequences, with an optional leading hold for a delay.
 */
using System.ComponentModel;

namespace Yargis.Components
{
	[ComponentDescriptor(FriendlyName = "Alpha Animation",
		 ComponentCategory = ComponentCategory.Graphics, Description = "Animates a graphics component's alpha (transparency.)")]
	public class AlphaAnimation : EntityComponent, ICopyable<IEntityComponent>, IAnimationComponent
	{
		private Animation<float> _Alpha;
		public Animation<float> Alpha { get { return _Alpha; } set { _Alpha = value; } }

		private string _GraphicName;
		public string GraphicName { get { return _GraphicName; } set { _GraphicName = value; } }

		/// <summary>
		/// Starts as an empty reference, so Update's HasValue check works before any owner is set.
		/// </summary>
		protected ComponentReferencer<DrawableEntityComponent> Model = new ComponentReferencer<DrawableEntityComponent>();

		public AlphaAnimation() : base(Terms.ALPHA_ANIMATION) 
		{
			Alpha = new Animation<float>();
		}

		public AlphaAnimation(string compName) : base(Terms.ALPHA_ANIMATION)
		{
			Alpha = new Animation<float>();
			GraphicName = compName;
		}

		public AlphaAnimation(AlphaAnimation toCopy) : base(toCopy) 
		{
			Alpha = new Animation<float>(toCopy.Alpha);
			GraphicName = toCopy.GraphicName;
		}

		public static AlphaAnimation FadeIn(float seconds, string targetComp)
		{
			AlphaAnimation ret = new AlphaAnimation(targetComp);
			// Two keys with the same seconds argument: alpha 0, then alpha 1, with Lerp between
			// them.
			ret.Alpha.Add(0, seconds, InterpolationType.Lerp);
			ret.Alpha.Add(1, seconds, InterpolationType.Lerp);
			return ret;
		}

		public static AlphaAnimation FadeIn(float seconds, string targetComp, float delay)
		{
			AlphaAnimation ret = new AlphaAnimation(targetComp);
			// An extra leading key holds alpha at 0 for delay before the same two keys as the
			// plain FadeIn.
			ret.Alpha.Add(0, delay, InterpolationType.Lerp);
			ret.Alpha.Add(0, seconds, InterpolationType.Lerp);
			ret.Alpha.Add(1, seconds, InterpolationType.Lerp);
			return ret;
		}

		public static AlphaAnimation FadeOut(float seconds, string targetComp)
		{
			AlphaAnimation ret = new AlphaAnimation(targetComp);
			ret.Alpha.Add(1, seconds, InterpolationType.Lerp);
			ret.Alpha.Add(0, seconds, InterpolationType.Lerp);
			return ret;
		}

		public static AlphaAnimation FadeOut(float seconds, string targetComp, float delay)
		{
			AlphaAnimation ret = new AlphaAnimation(targetComp);
			// An extra leading key holds alpha at 1 for delay before the fade to 0.
			ret.Alpha.Add(1, delay, InterpolationType.Lerp);
			ret.Alpha.Add(1, seconds, InterpolationType.Lerp);
			ret.Alpha.Add(0, seconds, InterpolationType.Lerp);
			return ret;
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			// GraphicName is read only here, so it must be set before the component gets an owner;
			// changing it later does not rebind Model.
			Model = new ComponentReferencer<DrawableEntityComponent>(GraphicName, Owner);
		}

		public override void Update()
		{
			if (Enabled)
			{
				base.Update();
				Alpha.Update();
				// With no keys, or no resolved model, the model's alpha is left as it is.
				if (Model.HasValue && Alpha.Count > 0)
					Model.Value.Alpha = Alpha.ElapsedValue;
			}
		}

		public void SkipToEnd()
		{
			// Moves elapsed time to the total time; the model receives the final value on the next
			// enabled Update.
			Alpha.ElapsedTime = Alpha.TotalTime;
		}

		public override IEntityComponent Copy()
		{
			return new AlphaAnimation(this);
		}
	}
}
