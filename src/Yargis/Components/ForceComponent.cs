using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using NLua;
using XEL;

namespace Yargis.Components
{
	/// <summary>
	/// Adds a force away or reflect from the colliding object.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Force Applier", Description = "Applies a force on object upon collision.")]
	public class ForceComponent : CollisionEffect<Vector3>, ICopyable<IEntityComponent>, IAIWalkHintComponent
	{
		#region Components

		/// <summary>
		/// The world that is associated with the entity that will collide.
		/// </summary>
		[Browsable(false), IgnoreDataMember]
		protected ComponentReferencer<WorldComponent> World;

		[Browsable(false), IgnoreDataMember]
		protected ComponentReferencer<IReflectableCollision> ReflectableCollision;

		#endregion

		#region Members

		#region General members

		[Description("If true, this collision is not used for multiple passes."), DefaultValue(false), Category("Collision")]
		public bool IgnoreWhenReprocessing { get; set; }

		/// <summary>
		/// The script effect of this component.
		/// </summary>
		[Browsable(false), IgnoreDataMember]
		public LuaRunner Effect { get; set; }

		/// <summary>
		/// The type of the collision response that will occur in the system.
		/// </summary>
		public ForceType Type { get; set; }

		/// <summary>
		/// If true, this component will not change the colliding object's Z velocity.
		/// </summary>
		[Description("If true, this component will not change object's Z velocity."), DefaultValue(true)]
		public bool Prevent3D { get; set; }

		#endregion

		#region Away member

		/// <summary>
		/// The direction in which force will be exerted on the colliding object.
		/// </summary>
		public Vector3 Direction { get; set; }

		/// <summary>
		/// How much force will be exerted on the colliding object in the direction set by <see cref="Direction"/>
		/// </summary>
		public float Power { get; set; }

		#endregion

		#region Reflect

		/// <summary>
		/// Sets the coefficient for the object's velocity after the collision. The object's velocity before
		/// the collision is multiplied by this value.
		/// </summary>
		/// <remarks>
		/// Exercise caution with values above 1 as it may cause the collision system to go into "overdrive".
		/// </remarks>
		[DefaultValue(.8f), Description("Coefficient for the object's velocity after the collision. Exercise caution with values above 1 as it may cause the collision system to go into 'overdrive.'")]
		[Category("Reflect")]
		public float ReflectForce { get; set; }

		#endregion

		#region AwayHard
		[Category("AwayHard")]
		[DefaultValue(0.9f)]
		public float AwayHardForce { get; set; }

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ForceComponent()
			: base(CompNames.FORCE)
		{
			TargetCollidedOnly = true;

			ReflectForce = .8f;
			AwayHardForce = .9f;
			CanWalk = false;
			Prevent3D = true;
			IgnoreWhenReprocessing = false;
		}
        
		public ForceComponent(ForceType type, float power, Vector3 direction, EntitySelector filter)
			: this()
		{
			TargetFilter = filter;
			Type = type;
			Power = power;
			Direction = direction;
		}

		public ForceComponent(ForceType type, float power, Vector3 direction)
			: this(type, power, direction, new EntitySelector())
		{
		}

		public ForceComponent(ForceType type)
			: this(type, 0f, Vector3.Zero, new EntitySelector())
		{
		}

		public ForceComponent(ForceComponent toCopy)
			: base(toCopy)
		{
			Type = toCopy.Type;
			Direction = toCopy.Direction;
			Power = toCopy.Power;
			ReflectForce = toCopy.ReflectForce;
			AwayHardForce = toCopy.AwayHardForce;
			CanWalk = toCopy.CanWalk;
			Prevent3D = toCopy.Prevent3D;
			IgnoreWhenReprocessing = toCopy.IgnoreWhenReprocessing;
		}

		#endregion

		/// <summary>
		/// Gets the current pass out of a maximum of 10, returned as
		/// 100%, 99%, 98%, etc. as pass 0, 1, 2, etc.
		/// </summary>
		/// <returns>The current pass out of a maximum of 10%.</returns>
		private static float GetPassCoefficient()
		{
			// Each reprocessing pass weakens forces by 1.01%. Pass 10 gives 1 - 0.101 = 0.899.
			// With no session or physics it is 1.
			return Global.Session != null && Global.Session.Physics != null
				? 1f - (Global.Session.Physics.CurrentPass*0.0101f)
				: 1f;
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();

			World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
			ReflectableCollision = new ComponentReferencer<IReflectableCollision>(Owner);
		}

		/// <summary>
		/// Performs a deep copy.
		/// </summary>
		/// <returns>Deep copy of the component.</returns>
		public override IEntityComponent Copy()
		{
			return new ForceComponent(this);
		}

		/// <summary>
		/// Needed for interface. For efficiency see <see cref="Apply(System.Collections.Generic.List{Yargis.Entity})"/>.
		/// Collides an entity with something.
		/// </summary>
		/// <param name="e">Entity to collide with.</param>
		public override void Apply(Entity e)
		{
			// Reapply prevention
			if (Global.Session.Physics.CurrentPass > 0 && IgnoreWhenReprocessing)
			{
				return;
			}

			if (World.HasValue)
			{
				WorldComponent otherObject = null;
				for (int i = 0; i < e.Components.Count; i++)
				{
					if (e.Components[i] is WorldComponent)
					{
						// The last world component found wins. An ImmovableComponent anywhere in
						// the list cancels the collision, even after a world component was found.
						otherObject = e.Components[i] as WorldComponent;
					}
					else if (e.Components[i] is ImmovableComponent)
					{
						return;
					}
				}

				if (otherObject != null)
				{
					DoCollide(otherObject);
				}
			}
		}

		/// <summary>
		/// Needed for interface. Collides an entity with something.
		/// </summary>
		/// <param name="e">Entity to collide with.</param>
		public override void Apply(System.Collections.Generic.List<Entity> e)
		{
			for (int i = 0; i < e.Count; i++)
			{
				Apply(e[i]);
			}
		}

		private void DoCollide(WorldComponent objectToCollide)
		{
			var oldVelocity = objectToCollide.Velocity;
			WorldComponent worldToAffect = World.Value;
			switch (Type)
			{
				case ForceType.Away:
					// The direction points from this entity to the collider, so the collider is
					// pushed away from it.
					Direction = objectToCollide.Location - worldToAffect.Location;
					Direction = Direction.NormalizeSafely();
					objectToCollide.Velocity += Power*Direction*Xel.DeltaTime*GetPassCoefficient();
					break;
				case ForceType.AwayHard:
					Direction = objectToCollide.Location - worldToAffect.Location;
					Direction = Direction.NormalizeSafely();

					// If the object exerting force is standing still...(doesn't work with something flying towards it at a high speed)
					var vel = worldToAffect.Velocity;
					// Only applies when this entity is still; a moving source leaves the
					// collider's velocity unchanged.
					if (vel.LengthSquared() == 0)
					{
						Power = objectToCollide.Speed*AwayHardForce*GetPassCoefficient();

						// Correct the speed for low FPS
						objectToCollide.Velocity = Power * Direction / Math.Max(1f, Xel.DeltaTime / 0.016f);
					}
					break;
				case ForceType.AwayHardMoving:
					Direction = objectToCollide.Location - worldToAffect.Location;
					Direction = Direction.NormalizeSafely();

					// If the object exerting force is also moving
					Power = (worldToAffect.Speed + objectToCollide.Speed)*AwayHardForce*GetPassCoefficient();
					objectToCollide.Velocity = Power*Direction / Math.Max(1f, Xel.DeltaTime / 0.016f);
					break;
				case ForceType.Reflect:
					if (ReflectableCollision.HasValue)
					{
						// Uses the collision normal when there is one. Otherwise the last
						// Direction is reused, which may be left over from an earlier collision or
						// be the configured value.
						Vector3? normal = ReflectableCollision.Value.IntersectionNormal;
						if (normal.HasValue)
						{
							Direction = ReflectableCollision.Value.IntersectionNormal.Value;
						}
					}
					objectToCollide.Velocity = Vector3.Reflect(objectToCollide.Velocity, Direction) * ReflectForce * GetPassCoefficient() / Math.Max(1f, Xel.DeltaTime / 0.016f);

					break;
			}

			// Z is cleared only if it was zero before and became nonzero, so existing vertical
			// motion is kept.
			if (Prevent3D && objectToCollide.Velocity.Z != 0 && oldVelocity.Z == 0)
			{
				objectToCollide.Velocity = new Vector3(objectToCollide.Velocity.X, objectToCollide.Velocity.Y, 0);
			}
				
			// Any speed above 1 queues both entities for another physics pass, and
			// GetPassCoefficient damps each pass.
			if (objectToCollide.Velocity.LengthSquared() > 1f && CollidedComponent != null)
			{
				Global.Session.Physics.AddAllToReprocessList(CollidedComponent.Owner, Owner);
			}
		}

		#region IAIWalkHintComponent Members

		private bool canWalk;

		[DefaultValue(false), Description("Whether the AI sees this force component as blocking."), Category("AI Walk Hint")]
		public bool CanWalk { get { return canWalk; } set { canWalk = value; } }

		public bool IsWalkable(Entity walker)
		{
			return CanWalk;
		}

		public float AIWalkScore(Entity walker)
		{
			return 0f;
		}

		#endregion
	}
}
