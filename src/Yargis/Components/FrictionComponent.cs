using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using XEL;
using Yargis;

namespace Yargis.Components
{
    /// <summary>
	/// Gives an object a certain amount of friction. It can only work with a <see cref="WorldComponent"/>
	/// attached to the entity.
	/// This class is serializable.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Friction", Description = "Slows down an entity.")]
	public class FrictionComponent : EntityComponent
	{
		/// <summary>
		/// Used for getting the velocity out of the world object.
		/// </summary>
		protected ComponentReferencer<WorldComponent> World = new ComponentReferencer<WorldComponent>(CompNames.WORLD);
		private float frictionCoeff = 1;
		private float rotationSpeedFriction = 1;
		private float speedCutoff;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FrictionComponent()
			: base(CompNames.FRICTION)
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <remarks>
		/// Copies friction, speed cutoff, as well as other properties. Doesn't
		/// reference the other guys.
		/// </remarks>
		/// <param name="toCopy">Object to base the new object off of.</param>
		public FrictionComponent(FrictionComponent toCopy)
			: base(toCopy)
		{
			FrictionCoeff = toCopy.FrictionCoeff;
			SpeedCutoff = toCopy.SpeedCutoff;
			RotationSpeedFriction = toCopy.RotationSpeedFriction;
		}

		#region Parameters

		/// <summary>
		/// When this friction coefficient is lower, the component will slow down <see cref="WorldComponent.Velocity"/>
		/// more.
		/// </summary>
		/// <exception cref="ArgumentException">If the value is not between 0 and 1 inclusive.</exception>
		[Description("Object speed will have this coefficient applied to it (i.e. a lower coefficient will slow it down more.)")]
		[DefaultValue(1f)]
		public float FrictionCoeff
		{
            get { return frictionCoeff; }
			set
			{
				if (value > 1)
					throw new ArgumentException("Must be between 0 and 1 inclusive.", "value");
				// Together with the check above, this limits the value to 0..1 whatever the
				// message says.
				if (value < 0)
					throw new ArgumentException("Must be between 0 and infinity inclusive.", "value");

				frictionCoeff = value;
			}
		}

		/// <summary>
		/// With a lower value, the speed of object's rotation will be reduced more.
		/// Used for slowing down things that are spinning. The time scale is the same as
		/// <see cref="FrictionCoeff"/>
		/// </summary>
		[DefaultValue(1f)]
		[Description("Coefficient by which rotation speed will be slowed")]
		public float RotationSpeedFriction
		{
			get { return rotationSpeedFriction; }
			set
			{
				if (value > 1)
					throw new ArgumentException("Must be between 0 and 1 inclusive.", "value");
				if (value < 0)
					throw new ArgumentException("Must be between 0 and infinity inclusive.", "value");

				rotationSpeedFriction = value;
			}
		}

		/// <summary>
		/// When the <see cref="WorldComponent.Velocity"/> is less than or equal to this speed,
		/// then it is sent to Vector3.Zero.
		/// </summary>
		[DefaultValue(0f)]
		[Description("If the speed of the object is slowed below this level, its speed will be set to zero.")]
		public float SpeedCutoff
		{
            get { return speedCutoff; }
			set
			{
				if (value < 0)
					throw new ArgumentException("Must be between 0 and infinity inclusive.", "value");

				speedCutoff = value;
			}
		}

		#endregion

		#region Initialize

		/// <summary>
		/// Initializes this component
		/// </summary>
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();

			World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
		}

		#endregion

		#region Updates

		/// <summary>
		/// Handles updating the friction.
		/// </summary>
		public override void Update()
		{
			if (World.HasValue)
			{
				// Friction is tuned to a 24 ms step. At 48 ms with a coefficient of 0.9, the
				// velocity loses 2 × 0.1 = 20%. Frames above 24 ms / (1 - coeff) would flip the
				// velocity's sign.
				float elapseTime = Xel.DeltaTime / 0.024f;

                World.Value.Velocity -= World.Value.Velocity *
                    elapseTime * (1 - FrictionCoeff);
                // Uses the same time scale as the velocity friction.
                World.Value.World.RotationSpeed -= World.Value.World.RotationSpeed *
                    elapseTime * (1 - RotationSpeedFriction);
				
				// Strictly below the cutoff; with the default of 0 this never triggers.
				if (World.Value.Speed < SpeedCutoff)
				{
					World.Value.Velocity = Vector3.Zero;
				}
			}
		}

		#endregion

		#region ElapseVelocity

        public Vector3 ElapseVelocity(Vector3 velocity, float timeMs)
        {
            // The elapsed time is in milliseconds, so it is converted to seconds first.
            float elapse = timeMs / 1000f / 0.024f;
            velocity -= velocity * elapse * (1 - FrictionCoeff);

            return velocity;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Performs a deep copy.
        /// </summary>
        /// <returns>Deep copy of the component.</returns>
        public override IEntityComponent Copy()
        {
            return new FrictionComponent(this);
        }

        #endregion
    }
}
