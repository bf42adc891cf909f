#region Using statements

using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using XEL;

#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Runs Effect each enabled frame while the owner's position is on the chosen side of the level
    /// borders; it fires every frame, not once on crossing.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Bounds Effect",
        Description = "Performs an action depending on if an entity is out of bounds.")]
    public class BoundsComponent : EntityComponent
    {
        #region Variables

        /// <summary>
        /// Null means no Z limit; otherwise positions with |Z| above this count as out of bounds.
        /// </summary>
        float? depthLimit;

        ComponentReferencer<WorldComponent> world;
        /// <summary>
        /// The component specifying the entity's position and orientation.
        /// Defaults to CompNames.WORLD.
        /// </summary>
        protected ComponentReferencer<WorldComponent> World
        {
            get { return world; }
            set { world = value; }
        }

        bool inBounds;

        LuaRunner effect;

        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public BoundsComponent()
            : base("Bounds Effect")
        {
            InBounds = false;
            DepthLimit = 100;
            Effect = new LuaRunner();
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public BoundsComponent(BoundsComponent toCopy)
            : base(toCopy)
        {
            InBounds = toCopy.InBounds;
            Effect = toCopy.Effect;
            DepthLimit = toCopy.DepthLimit;
        }

        #endregion

        #region Properties

        [DefaultValue(false)]
        [Description("If true, the effect will be run when the entity is in bounds, rather than out of bounds")]
        public bool InBounds
        {
            get { return inBounds; }
            set { inBounds = value; }
        }

        [DefaultValue(100f)]
        [Description("Automatically consider this to be the Z bound of the level (e.g. the +/- Z limit.) Blank for no Z limiting.")]
        public float? DepthLimit
        {
            get { return depthLimit; }
            set
            {
                // Null is allowed, and zero confines the entity to Z = 0 exactly.
                if (value.HasValue && value.Value < 0f)
                    throw new ArgumentOutOfRangeException("DepthLimit", "DepthLimit cannot be less than 0.");
                depthLimit = value;
            }
        }

        [Description("Script to run when the entity is out of bounds. this() is set to the Bounds Component.")]
        [Category("Script")]
        public LuaRunner Effect
        {
            get { return effect; }
            set { effect = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called after the component's Owner is set.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();

            // Create a reference to the world component.
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        /// <summary>
        /// Called once a frame to update this component.
        /// </summary>
        public override void Update()
        {
            if (Enabled)
            {
                bool isInBounds;
                // World must resolve here; no HasValue check guards this read.
                Vector3 position = World.Value.Location;
                isInBounds = Global.Session.Level.Borders.IsInside(position);
                // Example: with DepthLimit 100, a position inside the borders at Z = -150 still
                // counts as out of bounds.
                if (DepthLimit.HasValue)
                    isInBounds = isInBounds && Math.Abs(position.Z) <= DepthLimit.Value;

                // True when the measured state matches the one selected by InBounds, so one flag
                // picks either trigger.
                if ((isInBounds && InBounds) || (!isInBounds && !InBounds))
                {
                    // The context makes this component the script's this() and labels errors with
                    // the entity name.
                    LuaRunner.PushContext(this, null, Name + " effect activate for entity " + Owner.Name);
                    // PopContext in finally keeps the context stack balanced even when the script
                    // throws.
                    try
                    {
                        // A component made without a script starts with an empty runner, which
                        // does nothing.
                        Effect.Run();
                    }
                    finally
                    {
                        LuaRunner.PopContext();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a copy of this component that does not reference this component.
        /// </summary>
        public override IEntityComponent Copy()
        {
            return new BoundsComponent(this);
        }

        #endregion
    }
}
