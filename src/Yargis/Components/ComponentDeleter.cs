/*
 * Counts up game time each frame while enabled and, once the total passes EndTime, destroys and
 * removes a named component from the same entity, then by default removes itself. The target is
 * found through a component referencer whose owner is set when this deleter's owner changes, so
 * that referencer must be given an owner before the deletion can reach its target.
 */
#region Using Statements
using System;
using System.ComponentModel;
using XEL;
#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Used for things like deleting a "Death" component after a set period, so the
    /// player has time to see some animations play.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Deleter",
        Description = "Removes a component from this entity after a set amount of time.")]
    public class ComponentDeleter : EntityComponent
    {
        #region Variables

        /// <summary>
        /// Grows by Xel.DeltaTime seconds on each enabled Update.
        /// </summary>
        TimeSpan timeElapsed;

        TimeSpan endTime;

        ComponentReferencer<IEntityComponent> targetComponent;

        bool deleteSelf;

        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public ComponentDeleter()
            : base(CompNames.DEATH)
        {
            // With EndTime also zero, the first enabled update with a positive delta triggers the
            // deletion.
            TimeElapsed = TimeSpan.Zero;

            EndTime = TimeSpan.Zero;

            TargetComponent = new ComponentReferencer<IEntityComponent>();
            DeleteSelf = true;
        }

        /// <summary>
        /// Deletes the specified component after the given amount of time has elapsed.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="delete"></param>
        public ComponentDeleter(TimeSpan time, IEntityComponent delete)
            : this()
        {
            EndTime = time;
            // Refers to the component instance itself rather than to a name.
            TargetComponent = new ComponentReferencer<IEntityComponent>(delete);
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public ComponentDeleter(ComponentDeleter toCopy)
        {
            TimeElapsed = toCopy.TimeElapsed;
            EndTime = toCopy.EndTime;
            // The copy gets its own referencer built from the source's, plus the same elapsed
            // time, end time and DeleteSelf setting.
            TargetComponent = new ComponentReferencer<IEntityComponent>(toCopy.TargetComponent);
            DeleteSelf = toCopy.DeleteSelf;
        }

        #endregion

        #region Properties

        [Description("How much time has already elapsed towards EndTime.")]
        public TimeSpan TimeElapsed
        {
            get { return timeElapsed; }
            set { timeElapsed = value; }
        }

        [Description("After this much elapsed game time, the deleter will trigger.")]
        public TimeSpan EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        [Description("Reference (name) of the component on this entity to delete.")]
        public ComponentReferencer<IEntityComponent> TargetComponent
        {
            get { return targetComponent; }
            set { targetComponent = value; }
        }

        [Description("If true, this deleter will delete itself in addition to the TargetComponent.")]
        [DefaultValue(true)]
        public bool DeleteSelf
        {
            get { return deleteSelf; }
            set { deleteSelf = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called after the component's Owner is set.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // Lets the target reference resolve against the entity that now owns this deleter.
            TargetComponent.Owner = Owner;
        }

        public override void Update()
        {
            base.Update();

            if (Enabled)
            {
                TimeElapsed += TimeSpan.FromSeconds(Xel.DeltaTime);
                // The comparison is strict: with EndTime 1 s and a delta of 0.5 s, elapsed reaches
                // 0.5, then 1.0 (no trigger), then 1.5, which triggers on the third frame.
                if (TimeElapsed > EndTime)
                {
                    Retract();
                }
            }
        }

        /// <summary>
        /// Does nothing while the deleter has no owner. The target is destroyed before it is taken
        /// out of the entity's component list.
        /// </summary>
        public void Retract()
        {
            if (Owner != null)
            {
                if (TargetComponent.HasValue)
                {
                    IEntityComponent target = TargetComponent.Value;
                    target.Destroy();
                    Owner.Components.Remove(target);
                }

                // When DeleteSelf is false the deleter stays, and because TimeElapsed stays past
                // EndTime, Retract runs again on every later enabled update.
                if (DeleteSelf)
                {
                    Owner.Components.Remove(this);
                }

            }
        }

        public override IEntityComponent Copy()
        {
            return new ComponentDeleter(this);
        }
        #endregion
    }

}
