#region Using Statements
using System.ComponentModel;

using XEL;
using Microsoft.Xna.Framework; 
#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Applies acceleration to an object along its velocity without regard
    /// for direction.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "AI (Acceleration)",
        Description = "Accelerates a ship.")]
    public class BozoAIComponent : EntityComponent
    {
        #region Variables

        /// <summary>
        /// Resolved when the owner is set; null until then.
        /// </summary>
        protected ComponentReferencer<WorldComponent> World;

        float rotate;

        float minSpeed;

        float accelerationIntensity;

        bool alwaysIgnoreRotation;


        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public BozoAIComponent()
            : base(CompNames.AI)
        {
            Rotate = 0;
            MinSpeed = 0;
            AccelerationIntensity = 1f;
            AccelerateIgnoreRotation = false;
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public BozoAIComponent(BozoAIComponent toCopy)
            : base(toCopy)
        {
            Rotate = toCopy.Rotate;
            MinSpeed = toCopy.MinSpeed;
            AccelerationIntensity = toCopy.AccelerationIntensity;
            AccelerateIgnoreRotation = toCopy.AccelerateIgnoreRotation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Amount to rotate in place.
        /// </summary>
        [Description("Amount to rotate in place.")]
        [DefaultValue(0.0f)]
        public float Rotate
        {
            get { return rotate; }
            set { rotate = value; }
        }

        /// <summary>
        /// Acceleration is applied only while speed is below this, so the default 0 never
        /// accelerates.
        /// </summary>
        [Category("Speed")]
        [DefaultValue(0.0f)]
        public float MinSpeed
        {
            get { return minSpeed; }
            set { minSpeed = value; }
        }

        [DefaultValue(1f)]
        [Category("Speed")]
        public float AccelerationIntensity
        {
            get { return accelerationIntensity; }
            set { accelerationIntensity = value; }
        }

        [DefaultValue(false)]
        [Category("Speed")]
        [Description("If true, the AI will accelerate in the direction the object is already moving (if possible)")]
        public bool AccelerateIgnoreRotation
        {
            get { return alwaysIgnoreRotation; }
            set { alwaysIgnoreRotation = value; }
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
        /// Creates a copy of this ComponentBase that does not reference this component.
        /// </summary>
        /// <returns></returns>
        public override IEntityComponent Copy()
        {
            return new BozoAIComponent(this);
        }

        /// <summary>
        /// Called once a frame to update this component.
        /// </summary>
        public override void Update()
        {
            if (!Enabled)
                return;

            // Rotate
            if (Rotate != 0f && World.HasValue)
                World.Value.Orientation *= Matrix.CreateRotationZ(Xel.DeltaTime * MathHelper.Pi * Rotate).ToQuaternion();

            // Update speed
            if (World.Value.Velocity.LengthSquared() < MinSpeed * MinSpeed)
            {
                if (AccelerateIgnoreRotation)
                {
                    // A stationary ship has no direction to keep, so it falls back to moving along
                    // its facing.
                    if (World.Value.World.SpeedIsZero)
                        GameplayHelp.ShipMove((Ship)Owner, true, AccelerationIntensity);
                    else
                        GameplayHelp.ShipMoveInDirection((Ship)Owner, World.Value.Velocity.NormalizeSafely(), AccelerationIntensity);
                }
                else
                    GameplayHelp.ShipMove((Ship)Owner, true, AccelerationIntensity);
                // Movement is kept in the XY plane by clearing any Z velocity after accelerating.
                if (World.Value.Velocity.Z != 0f)
                    World.Value.World.velocity.Z = 0f;
            }
        }
        #endregion
    }
}
