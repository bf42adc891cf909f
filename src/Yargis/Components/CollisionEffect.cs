#region Using Statements

using System.ComponentModel;
using XEL;
using Microsoft.Xna.Framework;
using Yargis;

#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Runs its effect when the owning entity's collision reports a hit, filtered by CollideFilter.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Collision Effect",
        Description = "Causes an effect upon collision.")]
    public class CollisionEffect<ValueType> : EffectComponent<ValueType>, ICollisionEffect
    {
        #region Variables

        /// <summary>
        /// Collision component that this collision effect was triggered by. May be changed at any time.
        /// </summary>
        protected CollisionComponent CollidedComponent;

        EntitySelector filter;

        bool alwaysTargetCollided;
        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public CollisionEffect()
            : this("CollisionEffect")
        { }

        /// <summary>
        /// Constructs the component with the given name.
        /// </summary>
        /// <param name="name"></param>
        public CollisionEffect(string name)
            : base(name, string.Empty)
        {
            TargetCollidedOnly = true;
        }

        public CollisionEffect(LuaRunner script, EntitySelector filter)
            : base(script, filter)
        {
            Effect = script;
            CollideFilter = filter;
            TargetCollidedOnly = true;
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public CollisionEffect(CollisionEffect<ValueType> toCopy)
            : base(toCopy)
        {
            if (toCopy.CollideFilter != null)
                CollideFilter = new EntitySelector(toCopy.CollideFilter);
            TargetCollidedOnly = toCopy.TargetCollidedOnly;
        }

        #endregion

        #region Properties

        [Description("No matter the target, the effect will only activate on collision if the collided entity meets the filter criteria.")]
        public EntitySelector CollideFilter
        {
            get { return filter; }
            set { filter = value; }
        }

        [DefaultValue(true)]
        public bool TargetCollidedOnly
        {
            get { return alwaysTargetCollided; }
            set { alwaysTargetCollided = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Activates the collision effect. CollidedComponent will still be set to the proper value for the
        /// collision when the lua script runs, so certain lua scripts that do things based on the collided
        /// object (like the teleporter) will still work.
        /// </summary>
        /// <param name="collided"></param>
        public virtual void ActivateCollision(CollisionComponent collided)
        {
            // Set before the Enabled and filter checks so scripts can read the collided object
            // even when nothing fires.
            CollidedComponent = collided;

            Entity collidedEntity = collided.Owner;

            if (!Enabled)
                return;
            if (CollideFilter != null && !CollideFilter.Matches(collidedEntity))
                return;

            if (TargetCollidedOnly)
            {
                // Invokable effects are queued to the session invoker instead of running during
                // collision processing.
                if (Invokable)
                    Global.SessionInvoker.Invoke(() => Activate(collidedEntity));
                else
                    Activate(collidedEntity);
            }
            else
            {
                if (Invokable)
                    Global.SessionInvoker.Invoke(Activate);
                else
                    Activate();
            }
        }

        public override void Update()
        {
            base.Update();
            // Clearing each frame keeps a collision from one frame from being seen on later ones.
            CollidedComponent = null;
        }

        /// <summary>
        /// Creates a copy of this component that does not reference this component.
        /// </summary>
        /// <returns></returns>
        public override IEntityComponent Copy()
        {
            return new CollisionEffect<ValueType>(this);
        }
        #endregion
    }
}
