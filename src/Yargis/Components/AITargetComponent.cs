/*
 * Makes an entity a target that the session's central AI can see. It registers with that AI while
 * enabled and deregisters when disabled or destroyed. The registered flag keeps the register and
 * deregister calls paired: each happens once per change of state. If the session or the central AI
 * is missing, nothing is recorded and the next update tries again. The optional filter decides
 * which ships may target this. The optional Lua runners run when an AI starts or stops targeting
 * this.
 */
using System.ComponentModel;

namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "AI Target",
                Description = "Target for an enhanced AI component.")]
	public class AITargetComponent : EntityComponent
	{
		/// <summary>
		/// True only between a successful RegisterTarget and the matching DeregisterTarget.
		/// </summary>
		private bool registered = false;

		public AITargetComponent() : base(CompNames.AI_TARGET)
		{ }

		public AITargetComponent(AITargetComponent toCopy) : base(toCopy)
		{
			this.TargetScore = toCopy.TargetScore;
			// The filter and runners are built anew from the originals rather than shared. A
			// shared filter would have its User overwritten by whichever owner calls
			// CanEntityTarget.
			if (toCopy.CanTargetFilter != null)
				this.CanTargetFilter = new EntitySelector(toCopy.CanTargetFilter);
			if (toCopy.OnTargeted != null)
				this.OnTargeted = new LuaRunner(toCopy.OnTargeted);
			if (toCopy.OnUntargeted != null)
				this.OnUntargeted = new LuaRunner(toCopy.OnUntargeted);
		}

		private float _TargetScore = 0;
		[Category("AI Target")]
		public float TargetScore { get { return _TargetScore; } set { _TargetScore = value; } }

		private EntitySelector _TargetFilter = null;
		[Category("AI Target"), Description("Filter describing entities that can target this.")]
		public EntitySelector CanTargetFilter { get { return _TargetFilter; } set { _TargetFilter = value; } }

		private LuaRunner _OnTargeted = null;
		[Category("Events"), Description("Fired when this is targeted by an AI. this() is set to the ship targetting the AI Target, target() is set to the AI Target component.")]
		public LuaRunner OnTargeted { get { return _OnTargeted; } set { _OnTargeted = value; } }

		private LuaRunner _OnUntargeted = null;
		[Category("Events"), Description("Fired when this is untargeted by an AI. this() is set to the ship untargetting the AI Target, target() is set to the AI Target component.")]
		public LuaRunner OnUntargeted { get { return _OnUntargeted; } set { _OnUntargeted = value; } }

		/// <summary>
		/// Returns true if no filter is set, or the filter returns true for the given ship.
		/// </summary>
		public bool CanEntityTarget(Entity ship)
		{
			if(CanTargetFilter != null)
			{
				// User is set to the owner before matching, because the same selector object is
				// reused for every query.
				CanTargetFilter.User = this.Owner;
				return CanTargetFilter.Matches(ship);
			}
			return true;
		}

		public override void Update()
		{
			// Runs every update, so a change to Enabled is reflected in registration by the next
			// update.
			if (Enabled)
				Register();
			else if (!Enabled)
				Deregister();
		}

		public override void Destroy()
		{
			base.Destroy();
			// Deregisters on destroy so that the central AI keeps no reference to a destroyed
			// target.
			Deregister();
		}

		protected void Register()
		{
			if (!registered && Global.Session != null && Global.Session.AICentralMind != null)
			{
				Global.Session.AICentralMind.RegisterTarget(this);
				registered = true;
			}
		}

		protected void Deregister()
		{
			if (registered && Global.Session != null && Global.Session.AICentralMind != null)
			{
				Global.Session.AICentralMind.DeregisterTarget(this);
				registered = false;
			}
		}

		public void Targeted(Entity ship)
		{
			if (OnTargeted != null)
			{
				// this() becomes the targeting ship and target() this component. The label joins
				// the component name, the owner name and a term.
				LuaRunner.PushContext(ship, this, Name + Resx.COLON + Owner.Name + Resx.COLON_SPACE + Terms.TARGETED);

				// The finally block pops the context even if the script throws, keeping the Lua
				// context stack balanced.
				try
				{ OnTargeted.Run(); }
				finally
				{ LuaRunner.PopContext(); }
			}
		}

		public void Untargeted(Entity ship)
		{
			if (OnUntargeted != null)
			{
				LuaRunner.PushContext(ship, this, Name + Resx.COLON + Owner.Name + Resx.COLON_SPACE + Terms.TARGETED);

				try
				{ OnUntargeted.Run(); }
				finally
				{ LuaRunner.PopContext(); }
			}
		}

		public override IEntityComponent Copy()
		{
			return new AITargetComponent(this);
		}
	}
}
