#region Using statements

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;
using XEL;
using Newtonsoft.Json;

#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Base class for a collision detection component.
    /// </summary>
    public abstract class CollisionComponent : EntityComponent, IScalableComponent
    {
        /// <summary>
        /// Snapshot of the world transform at the last registration; a mismatch means the grid
        /// entry is stale.
        /// </summary>
        private Info3D physicsInfo;

        /// <summary>
        /// Grid areas this component has been registered with or checked against.
        /// </summary>
        [IgnoreDataMember]
        public HashSet<IGridArea> RegisteredAreas = new HashSet<IGridArea>();

        #region Constructors

        /// <summary>
        /// Initializes the defaults.
        /// </summary>
        protected CollisionComponent()
        {
            PerformCollisions = true;
            PerformCulling = true;
        }

        /// <summary>
        /// Creates the component with the given name and initializes the defaults.
        /// </summary>
        protected CollisionComponent(string name)
            : base(name)
        {
            PerformCollisions = true;
            PerformCulling = true;
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        protected CollisionComponent(CollisionComponent toCopy)
            : base(toCopy)
        {
            if (toCopy.Filter != null)
                Filter = new EntitySelector(toCopy.Filter);
            IgnoreWhenReprocessing = toCopy.IgnoreWhenReprocessing;
            PerformCollisions = toCopy.PerformCollisions;
            PerformCulling = toCopy.PerformCulling;
        }

        #endregion

        #region Properties

        private ComponentReferencer<WorldComponent> world;

        [Browsable(false)]
        [IgnoreDataMember]
        public ComponentReferencer<WorldComponent> World
        {
            get { return world; }
            protected set { world = value; }
        }

        EntitySelector filter;
        /// <summary>
        /// Specifies which targets can be affected by this effect.
        /// </summary>
        [Description("Filter the objects colliding with this object.")]
        [Category("Collision")]
        public EntitySelector Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        [Category("Collision")]
        [DefaultValue(false)]
        [Description("If true, this collision is not used for multiple passes.")]
        public bool IgnoreWhenReprocessing { get; set; }

        /// <summary>
        /// Reading this property has a side effect: on a change it stores a new snapshot and
        /// returns true once.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public virtual bool NeedsRegister
        {
            get
            {
                // Disabled or non-colliding components never register, even when always-register
                // is on.
                if (!Enabled || !PerformCollisions)
                    return false;

                if (Global.Settings.PhysicsAlwaysRegister)
                    return true;

                if (World.Value != null)
                {
                    // Compares against the current transform; a copy is stored so later movement
                    // shows as a mismatch.
                    if (physicsInfo == null ||
                        physicsInfo != World.Value.World)
                    {
                        physicsInfo = new Info3D();
                        physicsInfo.CopyFrom(World.Value.World);
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // With always-register on, the setter does nothing, including no deregistration.
                if(Global.Settings.PhysicsAlwaysRegister)
                    return;

                // True clears the snapshot to force the next read true; false stores the live
                // transform as current.
                if (value == true)
                    physicsInfo = null;
                else
                    physicsInfo = World.Value.World;
                // Any set removes the component from all grid areas immediately.
                DeregisterSelf();
            }
        }

        /// <summary>
        /// If false, this collision component will only be used for culling and selection in the editor.
        /// </summary>
        [Category("Collision")]
        [Description("If false, this collision component will only be used for culling and selection in the editor.")]
        [DefaultValue(true)]
        public bool PerformCollisions { get; set; }

        /// <summary>
        /// If false, this component will not be used for culling.
        /// </summary>
        [Category("Graphics")]
        [Description("If true, this collision component will be used for culling graphics.")]
        [DefaultValue(true)]
        public bool PerformCulling { get; set; }

        protected virtual Vector3 RegisterStartLocation
        {
            get { return World.Value.Location; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of this component that does not reference this component.
        /// </summary>
        public abstract override IEntityComponent Copy();

        /// <summary>
        /// Called after the component's Owner is set.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();

            // Create a reference to the world component.
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);

            if (Filter != null)
                Filter.User = Owner;

            // A new owner means a new position, so registration is forced and old areas are
            // dropped.
            NeedsRegister = true;
        }

        /// <summary>
        /// Called when this entity is removed from the manager.
        /// </summary>
        public override void Destroy()
        {
            // Clearing the snapshot before deregistering leaves no stale state if the component is
            // reused.
            NeedsRegister = true;
            DeregisterSelf();
            base.Destroy();
        }

        /// <summary>
        /// Removes this component from every grid area it was registered with.
        /// </summary>
        protected void DeregisterSelf()
        {
            if (RegisteredAreas != null)
            {
                foreach (IGridArea area in RegisteredAreas)
                    area.Deregister(this);
                RegisteredAreas.Clear();
            }
        }

        /// <summary>
        /// Removes this component from every grid area it was registered with, locking each area.
        /// </summary>
        protected void DeregisterSelfLocked()
        {
            if (RegisteredAreas != null)
            {
                foreach (IGridArea area in RegisteredAreas)
                {
                    lock (area)
                        area.Deregister(this);
                }
                RegisteredAreas.Clear();
            }
        }

        /// <summary>
        /// Called once a frame to update this component.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Inactive entities keep no grid entries; this forces their removal.
            if (Owner.status != EntityStatus.alive && RegisteredAreas.Count > 0)
                NeedsRegister = true;
        }

        /// <summary>
        /// Registers this component with the grid areas it intersects, or with the
        /// out of bounds area if it intersects none.
        /// </summary>
        /// <param name="grid"></param>
        public void RegisterToGrid(GridMap grid)
        {
            if (Owner.status == EntityStatus.alive)
            {
                if (NeedsRegister)
                {
                    // Old areas are dropped first, locking each one, because grid areas can be
                    // shared across threads.
                    DeregisterSelfLocked();
                    IGridArea start = grid.GetFromLocation(RegisterStartLocation);
                    bool registered = RegisterFrom(start);
                    // A component that touches no area is parked in the out-of-bounds area so it
                    // is still tracked.
                    if (!registered && grid.OutOfBounds != null)
                    {
                        lock (grid.OutOfBounds)
                            grid.OutOfBounds.Register(this);
                        RegisteredAreas.Add(grid.OutOfBounds);
                    }
                }
            }
            else
            {
                // Clearing the snapshot makes the entity register afresh when it is active again.
                physicsInfo = null;
                DeregisterSelfLocked();
            }
        }

        private bool RegisterFrom(IGridArea start)
        {
            // RegisteredAreas doubles as the visited set for the flood fill.
            RegisteredAreas.Clear();
            return RegisterRecursive(start);
        }

        private bool RegisterRecursive(IGridArea area)
        {
            // Non-GridArea cells, such as edge or out-of-bounds ones, stop the walk.
            if (!(area is GridArea))
                return false;
            if (RegisteredAreas.Contains(area))
                return false;

            bool registered = false;
            if (area.Intersects(this))
            {
                lock (area)
                    area.Register(this);
                registered = true;
            }
            // Areas checked but missed are recorded too, so they are not tested again and are
            // deregistered later.
            RegisteredAreas.Add(area);

            // The walk spreads only from intersecting cells, so it stays within the connected
            // region the shape covers.
            if (registered)
            {
                GridArea gridArea = area as GridArea;
                RegisterRecursive(gridArea.Left);
                RegisterRecursive(gridArea.Right);
                RegisterRecursive(gridArea.Up);
                RegisterRecursive(gridArea.Down);
            }
            // Only the starting cell's result is returned; if the start misses, neighbours are
            // never tried.
            return registered;
        }

        public virtual bool ShouldCull(BoundingFrustum frustum)
        {
            return false;
        }

        /// <summary>
        /// The base reports no intersection; subclasses override this for their shapes.
        /// </summary>
        public virtual float? Intersects(CollisionComponent col)
        {
            return null;
        }

        /// <summary>
        /// Gets all collision effects on the owning entity.
        /// </summary>
        /// <returns></returns>
        public ComponentList GetCollisionEffects()
        {
            ComponentList effects = new ComponentList();
            for (int i = 0; i < Manager.Count; i++)
            {
                if (Manager[i] is ICollisionEffect)
                    effects.Add(Manager[i]);
            }
            return effects;
        }

        /// <summary>
        /// Activates every collision effect on the owning entity with the given collided component.
        /// </summary>
        /// <param name="otherObject"></param>
        public void CollideWith(CollisionComponent otherObject)
        {
            // Every ICollisionEffect on the owning entity fires, in component order.
            for (int i = 0; i < Manager.Count; i++)
            {
                ICollisionEffect effect = Manager[i] as ICollisionEffect;
                if (effect != null)
                    effect.ActivateCollision(otherObject);
            }
        }

        public virtual void ApplyScale(float scaleFactor)
        {
            NeedsRegister = true;
        }

        public virtual int GetScaleOrdering()
        {
            // Scale ordering value for this component; it triggers re-registration when scale is
            // applied.
            return 20;
        }
        #endregion
    }
}
