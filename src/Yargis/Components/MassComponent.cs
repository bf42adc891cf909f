using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF.ParticleSystems;
using XEL;
using System.ComponentModel;

namespace Yargis.Components
{
    /// <summary>
    /// Represents an entity that participates in the F=GMm/d^2 physics. Has MassComponent and WorldComponent.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Mass", Description = "Makes an entity participate in gravity.")]
    public class MassComponent : SumComponent<double>
    {
        /// <summary>
        /// The universal gravitational constant, 6.67E-11 in normal scale.
        /// </summary>
        public const float GRAVITATIONAL_CONSTANT = 0.0000000000000000016666666928220847f;

        #region members

        protected bool RegisteredAccepter = false;
        protected bool RegisteredProducer = false;
        #endregion

        #region properties

        /// <summary>
        /// Used for calculating distances between objects.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ComponentReferencer<WorldComponent> World { get; protected set; }

        /// <summary>
        /// Used for calculating distance between objects, in case they are spheres.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ComponentReferencer<SphereCollisionComponent> Sphere { get; protected set; }

        /// <summary>
        /// Used to check if an object is immovable.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ComponentReferencer<ImmovableComponent> Immovable { get; protected set; }

        /// <summary>
        /// Whether this object accepts gravity from other objects.
        /// </summary>
        [Category("Gravity"),
        Description("Whether this object accepts gravity from other objects."),
        DefaultValue(false)]
        public bool Accepts { get; set; }

        /// <summary>
        /// Whether this object produces gravity to apply to other objects.
        /// </summary>
        [DefaultValue(false), Category("Gravity"), Description("Whether this object produces gravity to apply to other objects.")]
        public bool Produces { get; set; }

        /// <summary>
        /// If true, this component will not change object's Z velocity.
        /// </summary>
        [DefaultValue(true), Description("If true, this component will not change object's Z velocity.")]
        public bool Prevent3D { get; set; }
        
        #endregion

        #region constructors

        /// <summary>
        /// The default component has zero mass and neither produces nor accepts gravity.
        /// </summary>
        public MassComponent()
            : this(0, false, false)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">Copied component</param>
        public MassComponent(MassComponent toCopy) : base(toCopy)
        {
            // World, Sphere and Immovable are not copied; they are rebuilt once the copy gets an
            // owner.
            Accepts = toCopy.Accepts;
            Produces = toCopy.Produces;
            Prevent3D = toCopy.Prevent3D;
        }

        /// <summary>
        /// Constructs a mass which accepts and produces gravity.
        /// </summary>
        /// <param name="mass">Mass</param>
        public MassComponent(double mass) : this(mass, true, true)
        {
        }

        /// <summary>
        /// Constructs a mass which accepts and produces gravity with the specific flags.
        /// </summary>
        /// <param name="mass">Mass</param>
        /// <param name="produce">If true, this mass will produce a gravitational atraction</param>
        /// <param name="accept">If true, this mass will be attracted by other masses</param>
        public MassComponent(double mass, bool produce, bool accept)
            : base(CompNames.MASS, mass)
        {
            Produces = produce;
            Accepts = accept;
            // Prevent3D defaults to true, matching its DefaultValue attribute, so flat play stays
            // in the plane.
            Prevent3D = true;
            ShowAs = ShowAsFormat.Kilos;
        }
        #endregion

        public override IEntityComponent Copy()
        {
            return new MassComponent(this);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();

            // These references are rebuilt for each new owner, because they resolve sibling
            // components by name on that owner.
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
            Sphere = new ComponentReferencer<SphereCollisionComponent>(CompNames.SPHERE, Owner);
            // The immovable reference is looked up under the SPEED name, not an IMMOVABLE one;
            // Apply skips any target for which this reference has a value.
            Immovable = new ComponentReferencer<ImmovableComponent>(CompNames.SPEED, Owner);
        }

        public override void Update()
        {
            base.Update();

            // With gravity disabled by the debug flag, nothing is registered or deregistered, so
            // the lists keep whatever state they had before the flag was set.
            if (Global.Game.DebugFlags[DebugFlag.NoGravity])
                return;

            // Both flags are dropped together when either one lapses; the lines below then re-add
            // only the side whose condition still holds, so each list holds this component at most
            // once.
            if (!CanAccept && RegisteredAccepter || !CanApply && RegisteredProducer)
                Deregister();

            if (CanAccept && !RegisteredAccepter)
            {
                // The registered flags guard these adds, so repeated updates never add the same
                // component to a physics list twice.
                Global.Session.Physics.GravityAcceptingObjs.Add(this);
                RegisteredAccepter = true;
            }
            if (CanApply && !RegisteredProducer)
            {
                Global.Session.Physics.GravityProducingObjs.Add(this);
                RegisteredProducer = true;
            }
        }

        public void Activate(EntityList objects)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (Owner.Equals(objects[i]))
                    continue;
                
                Apply(objects[i]);
            }
        }

        public void Apply(Entity targetObject)
        {
            MassComponent toComp = targetObject.GetComp<MassComponent>();
            if (null == toComp)
                return;

            Apply(toComp);
        }

        public void Apply(MassComponent target)
        {
            if (!CanApply)
                return;
            if (!target.CanAccept)
                return;

            if (target.Immovable.HasValue)
                return;

            float distanceSquared;
            Vector3 direction;

            float otherRadius = 0;

            if (target.Sphere.HasValue)
                otherRadius = target.Sphere.Value.Radius;

            WorldComponent otherWorld = target.World.Value;

            Vector3 myLocation = World.Value.Location;
            Vector3 targetLocation = otherWorld.Location;

            // The distance stays squared from here on; the square root is taken only once, in the
            // force formula.
            distanceSquared = Vector3.DistanceSquared(myLocation, targetLocation);

            // Bodies whose spheres overlap get no pull. Only this object's sphere gates the check;
            // a target without a sphere counts as radius 0.
            if (Sphere.HasValue && distanceSquared < (otherRadius + Sphere.Value.Radius) * (otherRadius + Sphere.Value.Radius))
                return;

            // Coincident positions would divide by zero below and give no direction.
            if (distanceSquared == 0)
                return;

            // This points from the target toward this object, so adding it to the target's
            // velocity pulls the target in.
            direction = myLocation - targetLocation;

            float massRatio = Global.Session.Level.Rules.MassRatio;
            massRatio *= massRatio; // Compared to distance squared, each value is linear and needs to be squared

            // Force is G*M*m*ratio^2/d^2, and dividing by d normalises the unscaled direction
            // vector. For example, at a distance of 10 the squared distance is 100, so the
            // direction (length 10) is multiplied by G*M*m*ratio^2/100/10*dt.
            float result = (float)(GRAVITATIONAL_CONSTANT * (Value * target.Value * massRatio / distanceSquared) * XEL.Xel.DeltaTime / Math.Sqrt(distanceSquared));
            direction *= result;

            // The Z pull is dropped only for targets not already moving in Z, so flat objects stay
            // in their plane.
            if (Prevent3D && direction.Z != 0 && otherWorld.Velocity.Z == 0)
                direction.Z = 0;

            // A NaN would spread into the velocity permanently, so that frame's pull is skipped.
            if (!direction.HasNaN()) // Prevents extreme slowdown on collision
                otherWorld.Velocity += direction;
            
        }

        /// <summary>
        /// This is an AI heuristic: the target mass is fixed by the AIRemoteMass setting, it
        /// ignores spheres and delta time, and it returns magnitude only, falling off as 1/d^2. It
        /// returns 0 for bodies below the AI mass cutoff, for non-producers, and at zero distance.
        /// </summary>
        public float CalculateAppliedGravityScore(Vector3 targetLoc)
        {
            if (!CanApply)
                return 0;

            if (Value < Global.Settings.AIMassCutoff)
                return 0;

            Vector3 myLocation = World.Value.Location;
            float distanceSquared = Vector3.DistanceSquared(myLocation, targetLoc);

            if (distanceSquared == 0)
                return 0;

            float massRatio = Global.Session.Level.Rules.MassRatio;
            massRatio *= massRatio; // Compared to distance squared, each value is linear and needs to be squared

            float result = (float)(GRAVITATIONAL_CONSTANT * (this.Value * Global.Settings.AIRemoteMass * massRatio / distanceSquared));

            return result;
        }

        protected void Deregister()
        {
            if (RegisteredAccepter)
            {
                Global.Session.Physics.GravityAcceptingObjs.Remove(this);
                RegisteredAccepter = false;
            }
            if (RegisteredProducer)
            {
                Global.Session.Physics.GravityProducingObjs.Remove(this);
                RegisteredProducer = false;
            }
        }

        public override void Destroy()
        {
            // Unregistering must happen before the base teardown, so physics never iterates a
            // destroyed component.
            Deregister();

            base.Destroy();
        }


        /// <summary>
        /// A producer without a world component cannot compute distance, so it is treated as
        /// inactive.
        /// </summary>
        public bool CanApply
        {
            get { return Produces && World.HasValue; }
        }

        public bool CanAccept
        {
            get { return Accepts && World.HasValue; }
        }
    }
}
