/*
 * Temporarily attaches a stored component to another entity. Deploy adds StoredComponent to the
 * first session object matched by TargetObject and starts a timer. Update advances the timer each
 * frame, and once it passes EndTime seconds, Retract removes the component again.
 */
using XEL;

namespace Yargis.Components
{
    public class Deployer : EntityComponent
    {
        #region Instance Variables

        private bool _running;

        private float timeElapsed;

        private float endTime;

        private IEntityComponent storedComp;

        private EntitySelector _target;

        #endregion Instance Variables

        #region Constructors

        public Deployer()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The component to copy.</param>
        public Deployer(Deployer toCopy)
        {
            // The timer state is copied too, so a copy made mid-deployment keeps running from the
            // same elapsed time.
            Running = toCopy.Running;
            TimeElapsed = toCopy.TimeElapsed;
            EndTime = toCopy.EndTime;
            StoredComponent = toCopy.StoredComponent;
            TargetObject = toCopy.TargetObject;
        }

        #endregion Constructors

        #region Properties

        public bool Running
        {
            get
            {
                return _running;
            }
            set
            {
                _running = value;
            }
        }

        public float TimeElapsed
        {
            get
            {
                return timeElapsed;
            }
            set
            {
                timeElapsed = value;
            }
        }

        /// <summary>
        /// Time in which the process will be complete, in seconds.
        /// </summary>
        public float EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        public IEntityComponent StoredComponent
        {
            get
            {
                return storedComp;
            }
            set
            {
                storedComp = value;
            }
        }

        public EntitySelector TargetObject
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        #endregion Properties

        #region Methods

        public override void Update()
        {
            base.Update();
            if (Enabled && Running)
            {
                // Example: EndTime 2 with 0.5 second frames gives 0.5, 1, 1.5, 2 and then 2.5.
                // Retract runs on the fifth update because the comparison is strictly greater.
                TimeElapsed += Xel.DeltaTime;

                // The timer stops once it passes EndTime, so Retract is called only once per Deploy.
                if (TimeElapsed > EndTime)
                {
                    Running = false;
                    Retract();
                }
            }
        }

        public void Deploy()
        {
            Entity e = TargetObject.First(Global.Session.Objects);

            // With no matching target nothing is added and the timer does not start.
            if (e != null)
            {
                // Deploying again while running restarts the elapsed time from zero and adds the
                // same component once more.
                TimeElapsed = 0.0f;
                Running = true;
                e.Components.Add(StoredComponent);
            }
        }

        public void Retract()
        {
            // The target is looked up again here, so the component is removed from whichever
            // entity matches first at retract time. Removing a component that is not in the list
            // leaves the list unchanged.
            Entity e = TargetObject.First(Global.Session.Objects);

            if (e != null)
            {
                e.Components.Remove(StoredComponent);
            }
        }

        public override IEntityComponent Copy()
        {
            return new Deployer(this);
        }

        #endregion Methods
    }
}
