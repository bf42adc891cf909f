using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Yargis.AI;

namespace Yargis.Components
{
	/// <summary>
	/// AI component which causes the entity to follow to an object based on its <see cref="EntityToFollowID"/>
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "AI (Follow)", Description = "Controls a ship to behave as a follower to another entity.")]
	public class FollowAIComponent : EntityComponent, IDrawableEntityComponent, ICopyable<IEntityComponent>
	{
		#region World

		protected ComponentReferencer<WorldComponent> World;

		#endregion

		#region Constructor & Copy Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FollowAIComponent()
			: base(CompNames.AI)
		{
			// Reverse distance must stay below stop distance, or the ship would reverse while
			// still inside the braking band.
			ClosestDistanceBeforeReverse = 175;
			ClosestDistanceBeforeStop = 275;

			Visible = true;
			Alpha = 1;
			RayColor = Color.LightSlateGray;
			Adjust = new Info3D();
		}

		public FollowAIComponent(FollowAIComponent toCopy)
			: base(toCopy)
		{
			ClosestDistanceBeforeReverse = toCopy.ClosestDistanceBeforeReverse;
			ClosestDistanceBeforeStop = toCopy.ClosestDistanceBeforeStop;
			// Setting this clears CurrentlyFollowing, so the copy looks up its chain target again
			// on its first update.
			EntityToFollowID = toCopy.EntityToFollowID;

			// IDrawable
			Visible = toCopy.Visible;
			Alpha = toCopy.Alpha;
			RayColor = toCopy.RayColor;
			DrawAsPart = toCopy.DrawAsPart;
			SettingsCustom = toCopy.SettingsCustom;
			Adjust = new Info3D(toCopy.Adjust);
		}

		#endregion

		#region Members — Distances

		/// <summary>
		/// Sets the distance that is needed to be reached before this AI reverses. This should always be lower than
		/// <see cref="ClosestDistanceBeforeStop"/>.
		/// </summary>
		[Category("Distances")]
		[DefaultValue(175f)]
		public float ClosestDistanceBeforeReverse { get; set; }

		/// <summary>
		/// Sets the closest distance to the units being chased before entering intercept mode. (Default: 275).
		/// </summary>
		[DefaultValue(275f)]
		[Category("Distances")]
		public float ClosestDistanceBeforeStop { get; set; }

		#endregion
		
		#region Members — Entity to follow

		private Guid entityToFollowID;

		public Guid EntityToFollowID
		{
			get { return entityToFollowID; }
			set
			{
				entityToFollowID = value;
				// Drops the cached target so the next Update searches the chain again for the new
				// ID.
				CurrentlyFollowing = null;
			}
		}

		private Entity currentlyFollowing;
		[Browsable(false), IgnoreDataMember]
		public Entity CurrentlyFollowing
		{
			get { return currentlyFollowing; }
			set { currentlyFollowing = value; }
		}

		#endregion

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();

			// Rebuilt on every owner change so World always points at the current owner's world
			// component.
			World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
		}

		/// <summary>
		/// Performs a deep copy.
		/// </summary>
		/// <returns>Deep copy of the component.</returns>
		public override IEntityComponent Copy()
		{
			return new FollowAIComponent(this);
		}

		/// <summary>
		/// Walks the follow chain from the given head: it keeps moving to any entity whose
		/// FollowAIComponent follows the current one, and returns the last. With A followed by B,
		/// and B followed by C, GetTail(A) returns C, so new followers join the end of the line. A
		/// cycle of followers would never end the loop.
		/// </summary>
		protected static Entity GetTail(Entity nextHead)
		{
			Entity lastHead = null;

			while (nextHead != null)
			{
				lastHead = nextHead;
				nextHead = null;
				for (int index = 0; index < Global.Session.Objects.Count; index++)
				{
					Entity entity = Global.Session.Objects[index];
					for (int j = 0; j < entity.Components.Count; j++)
					{
						FollowAIComponent comp = entity.Components[j] as FollowAIComponent;
						if ((comp != null) && (comp.CurrentlyFollowing == lastHead))
						{
							nextHead = entity;
							break;
						}
					}

					if (nextHead != null)
					{
						break;
					}
				}
			}

			return lastHead;
		}

		protected Entity FindCurrentlyFollowing()
		{
			// A missing ID yields null here, and the follower then idles until the entity exists.
			Entity entityToFollow = Global.Session.Objects[EntityToFollowID];

			if (entityToFollow != null)
			{
				entityToFollow = GetTail(entityToFollow);

				return entityToFollow;
			}

			return null;
		}
				
		/// <summary>
		/// Handles updating the AI methods.
		/// </summary>
		public override void Update()
		{
			// Run not in multiplayer or in multiplayer if it is server (i.e. skip sessions)
			if (!((Global.Network.IsClient) && (!Global.Network.IsServer)))
			{
				// Return to quit if not enabled
				if (!Enabled)
				{
					return;
				}

				// Searches again only when there is no target, or when the target is neither the
				// chosen head nor another follower of the same head. Following the tail of its own
				// chain is kept. The target must have a FollowAIComponent whenever its ID differs.
				if ((CurrentlyFollowing == null) || ((CurrentlyFollowing.ID != EntityToFollowID) && (CurrentlyFollowing.GetComp<FollowAIComponent>().EntityToFollowID != EntityToFollowID)))
				{
					CurrentlyFollowing = FindCurrentlyFollowing();
				}
			
				if (CurrentlyFollowing != null) // Found something to follow
				{
					WorldComponent compTo = CurrentlyFollowing.GetComp<WorldComponent>();

					// always look and AI according to direction mouse is pointing, but only when it needs to know!
					World.Value.World.Rotation =
						new Vector3(0, 0, AIRotationCalculation(compTo.World, Xel.DeltaTime));
                
					// Distances below are squared, so thresholds are squared before comparing. The
					// default stop distance of 275 becomes 75625.
					Vector3 locationTo = compTo.Location;	

					// Get the distance between the object and the target followed
					float distanceBetween = Vector3.DistanceSquared(World.Value.Location, locationTo);

					// Change the AI and the orientation of the ship, as well as the forward/reverse directions
					AISetOrientation(locationTo);
					// Brake runs before the move decision, so both can act in the same frame.
					AIShouldBrake(locationTo, distanceBetween);
					AIShouldReverse(locationTo, distanceBetween);
				}
			}
		}

		private void AISetOrientation(Vector3 location)
		{
            // Get the inverse tangent form of the two, and point it.
            float targetAngle, preTurnGap;
            double deltaX, deltaY;

            // Renders and normalizes the location ship pointing to
            Vector2 ownLocation = World.Value.World.Location.ToVector2();
			deltaY = ownLocation.Y - location.Y;
			deltaX = location.X - ownLocation.X;

            // Get the angles for the ship pointing
            targetAngle = (float)((Math.Atan2(deltaX, deltaY)) - (Math.PI / 2.0)) ;
            // Angle gap between the current heading and the target bearing; Atan2 is offset by a
            // quarter turn to match the ship's facing axis.
            preTurnGap = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetAngle);

            // Selects the lower turn rating, so that the A.I. ship turning is smoother
            if (Math.Abs(preTurnGap) > WeaponHandling.AI_TURN_THRESHOLD)
            {
				GameplayHelp.ShipTurn((Ship)Owner, !CalculationHelp.FindShortestDirection(targetAngle, World.Value.World.Rotation.Z, MathHelper.TwoPi * Xel.DeltaTime), WeaponHandling.AI_TURN_RATE);
            }

            float postTurnGap = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetAngle);
            postTurnGap = MathHelper.WrapAngle(postTurnGap);
            preTurnGap = MathHelper.WrapAngle(preTurnGap);

            // The orientation snaps to the target angle only when the post-turn gap exceeds the
            // pre-turn gap, which stops overshoot after a turn.
            if (Math.Abs(postTurnGap) > Math.Abs(preTurnGap))
            {
                World.Value.World.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, targetAngle);
            }
        }

        /// <summary>
        /// Sets the ship's brake properties. Since travelling in space actually means moving in
        /// the opposite direction, guaranteeing a quick stop requires braking a few frames before actually reaching
        /// the point. Note that this object must have a <see cref="FrictionComponent"/> for this method to work properly.
        /// </summary>
        /// <param name="locationTo">World location to arrive</param>
        /// <param name="distanceBetween">Distance between the current location and the target</param>
		private void AIShouldBrake(Vector3 locationTo, float distanceBetween)
        {
			// Predicts the position one velocity step ahead; brakes if it would move away, or once
			// inside the stop radius.
			float distBetweenAdjusted = Vector3.DistanceSquared(World.Value.Location + World.Value.Velocity, locationTo);
            if (distBetweenAdjusted > distanceBetween || distanceBetween < ClosestDistanceBeforeStop * ClosestDistanceBeforeStop)
            {
                GameplayHelp.ShipBrake((Ship)Owner);
            }
        }

        /// <summary>
        /// Sets the direction of the ship if support for doing so is provided
        /// </summary>
        /// <param name="locationTo">Location of the target</param>
        /// <param name="distanceBetween">Distance between the object and the target</param>
        private void AIShouldReverse(Vector3 locationTo, float distanceBetween)
        {
            // Get the distance between the object and the ratio of the half full distance
			if (distanceBetween < ClosestDistanceBeforeReverse * ClosestDistanceBeforeReverse)
            {
                // Between the reverse and stop radii neither branch runs, so the ship coasts in
                // that band.
                GameplayHelp.ShipMove((Ship)Owner, false); // -1 because reverse
            }
            // Go forward because you are close enough (has to be farther than half way)
			else if (distanceBetween > ClosestDistanceBeforeStop * ClosestDistanceBeforeStop)
            {
                GameplayHelp.ShipMove((Ship)Owner, true); // 1 because forward
            }
        }

        /// <summary>
        /// Uses a rotation speed and AI to calculate the next rotation
        /// </summary>
        /// <param name="target">Target to base the calculation off of</param>
        /// <param name="dt">Time elapsed since the last frame</param>
        /// <returns>The next rotation</returns>
        private float AIRotationCalculation(Info3D target, float dt)
        {
            // Turn its direction to real direction
            float angle = CalculationHelp.AngleBetween(target.location - World.Value.Location);

            float currentAngle = World.Value.World.Rotation.Z;	

            // Turn rate is capped at 142 degrees per second scaled by dt.
            float newAngle = currentAngle + CalculationHelp.FindShortestAngle(angle, currentAngle, MathHelper.ToRadians(dt * 142f));

            return newAngle;
        }

        /// <summary>
        /// Renders this AI ray target is point at the unit.
        /// </summary>
        #region GeometricDrawableComponent methods

        [Category("Graphics")]
        [DefaultValue(true)]
        public Boolean Visible { get; set; }

        [DefaultValue(1f)]
        [Category("Graphics")]
        public Single Alpha { get; set; }

        [Category("Graphics")]
        public Color RayColor { get; set; }

        [Category("Graphics"), Browsable(false)]
        public bool DrawAsPart { get; set; }

        [Category("Graphics"), Browsable(false)]
        public RenderSettings SettingsCustom { get; set; }

        [Category("Graphics"), Browsable(false)]
        public RenderSettings SettingsforType
        {
            get { return null; }
        }

        [Category("Graphics"), Browsable(false)]
        public RenderSettings Settings
        {
            get { return SettingsCustom; }
        }

        [Category("Graphics")]
        public Info3D Adjust { get; set; }

        /// <summary>
        /// Draws this component
        /// </summary>
        public void Draw()
        {
            if (Visible && Enabled)
            {
                if (World.HasValue)
                {
                    Draw(World.Value.World, Global.Camera.View, Global.Camera.Projection);
                }
            }
        }

        /// <summary>
        /// Draws to the screen the component.
        /// </summary>
        /// <param name="w">The current world (rotation, location, scale).</param>
        /// <param name="v">The current camera.</param>
        /// <param name="p">The current projection.</param>
        public void Draw(Info3D w, Matrix v, Matrix p)
        {
            if (CurrentlyFollowing != null)
            {
                WorldComponent other = CurrentlyFollowing.GetComp<WorldComponent>();
                if (other != null)
                {
                    float length = Vector3.Distance(other.Location, w.Location);
                    // The ray starts at this entity's world location, while the direction uses the
                    // w argument's location.
                    var ray = new Ray(World.Value.Location, Vector3.Normalize(other.Location - w.Location));
                    RayRenderer.Render(ray, length, Global.Game.GraphicsDevice, v, p, RayColor * Alpha);
                }
            }
        }
        #endregion
    }
}
