using System;
using System.Xml.Serialization;
using XEL;

namespace Yargis
{
    /// <summary>
    /// TimedEvent Description
    /// </summary>
    public class TimedEvent
    {
        /// <summary>
        /// The default for whether new timed events use game time
        /// </summary>
        public static bool DEFAULT_USE_GAME_TIME;
        /// <summary>
        /// Timer Managment system
        /// </summary>
        public TimedTaskManager Manager;
        /// <summary>
        /// The name of the timed event. Not required to be unique
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// The unique id of the event
        /// </summary>
        public long ID;
        /// <summary>
        /// The last id and others will work off
        /// </summary>
        public static long LastID = 0;
        /// <summary>
        /// Whether the event with execute the task
        /// </summary>
        public bool ReadyToDestroy = false;
        /// <summary>
        /// Whether the event should use game time or real time
        /// Game Time is the amount of time passed in the game so far
        /// Real Time is the amount of time passed since this event was created
        /// </summary>
        public bool UseGameTime = true;
        private Action<TimedEvent> task;
        /// <summary>
        /// The time this timed event was created
        /// </summary>
        public DateTime CreateTime;
        /// <summary>
        /// The amount of time elapsed since this event was created
        /// </summary>
        public float Elapsed = 0;
        private float delay;
        private long repeats;
        private long timesExecuted = 0;
        private bool executeLoop = true;
        private Func<TimedEvent, bool> whileCondition;
        /// <summary>
        /// Generic object for storing any number of guids of other useful info
        /// </summary>
        public object Tag;
        /// <summary>
        /// Initializes a new timed event
        /// </summary>
        public TimedEvent()
        {
            // IDs are taken from a shared static counter without locking, so events created on
            // several threads at once can get the same ID.
            ID = LastID;
            LastID++;
            CreateTime = DateTime.UtcNow;
            Elapsed = 0;
        }

        /// <summary>
        /// The task that is performed after the delay has passed
        /// </summary>
        public event Action<TimedEvent> Task
        {
            add { task += value; }
            remove { task -= value; }
        }

        /// <summary>
        /// The delay between execution of a task
        /// </summary>
        public float Delay
        {
            get { return delay; }
            set
            {
                // A negative delay is clamped to 0, which makes the event fire on its first
                // update.
                if (value < 0) //Negatives are invalid
                    value = 0;
                delay = value;
            }
        }

        /// <summary>
        /// The amount of times the event will execute. A value of <code>-1</code> indicates infinite iterations
        /// </summary>
        public long Repeats
        {
            get
            {
                return repeats;
            }
            set
            {
                // Anything below -1 becomes -1, which means repeat forever.
                if (value < -1) //Negatives are only valid as -1 
                    value = -1;
                repeats = value;
            }
        }

        /// <summary>
        /// Gets the number of times the timed event has executed.
        /// </summary>
        public long TimesExecuted
        {
            get { return timesExecuted; }
        }

        /// <summary>
        /// The event determining whether the event should execute when it is time to. 
        /// The return should true if the event should execute, or false otherwise.
        /// </summary>
        public event Func<TimedEvent, bool> WhileCondition
        {
            add { whileCondition += value; }
            remove { whileCondition -= value; }
        }

        /// <summary>
        /// Gets whether the event should execute with respect to unsuccessful WhileCondition bindings and the elapsed time of the game. Does not determine whether the event has been executed the proper amount of times (<see cref="Repeats"/>).
        /// </summary>
        public bool ShouldExecute_GameTime
        {
            // Game-time runs are due at fixed multiples of the delay of elapsed game time, so a
            // repeating game-time event fires once per delay.
            get { return Elapsed >= Delay * (TimesExecuted + 1); }
        }

        /// <summary>
        /// Gets whether the event should execute with respect to unsuccessful WhileCondition bindings and the elapsed real time. Does not determine whether the event has been executed the proper amount of times (<see cref="Repeats"/>).
        /// </summary>
        public bool ShouldExecute_RealTime
        {
            get
            {
                // Real-time runs are due at fixed multiples of the delay after creation. With a
                // delay of 2, the third run is due 6 seconds after creation, so late runs catch up
                // one per update.
                DateTime currentToExecute = CreateTime.AddSeconds((double)(Delay * (TimesExecuted + 1)));
                return DateTime.UtcNow >= currentToExecute;
            }
        }

        /// <summary>
        /// Gets whether the event should execute with respect to unsuccessful WhileCondition bindings and the amount of time elapsed (If the event uses <see cref="UseGameTime">Game Time</see> is true, it will use the elapsed amount of time the game has been running, otherwise it will use the amount of elapsed time since the timed event has been created). Does not determine whether the event has been executed the proper amount of times (<see cref="Repeats"/>).
        /// </summary>
        public bool ShouldExecute
        {
            get { return !ReadyToDestroy && (UseGameTime ? ShouldExecute_GameTime : ShouldExecute_RealTime) && executeLoop; }
        }

        /// <summary>
        /// Determines whether the event will never complete and execute ad infinitum
        /// </summary>
        public bool IsInfiniteLoop
        {
            get { return Repeats == -1; }
        }

        /// <summary>
        /// Updates the timed event
        /// </summary>
        public void Update()
        {
            Elapsed += Xel.DeltaTime;
            // The while condition is checked before Execute, so a false result stops this run and
            // also finishes the event.
            TestWhileCondition();
            Execute();
        }

        /// <summary>
        /// Performs the task despite any creation parameters
        /// </summary>
        public void PerformTask()
        {
            if (task != null)
            {
                task(this);
                // The count rises only when a handler exists, so an event with no task never
                // reaches its repeat count.
                timesExecuted++;
            }
        }

        /// <summary>
        /// Executes the task if it should be executed and performs any finish operations.
        /// </summary>
        public void Execute()
        {
            if (ShouldExecute) //If we should execute now and we are running...
            {
                PerformTask();
                // IsFinished is called for its side effect of setting ReadyToDestroy.
                IsFinished();
            }
        }

        /// <summary>
        /// Determines whether all appropriate actions have been executed.
        /// </summary>
        /// <returns>A value indicating whether the timed event has completed all required actions</returns>
        public bool IsFinished()
        {
            return ReadyToDestroy = TestRepeatCount() || !executeLoop;
        }

        /// <summary>
        /// Determines whether the event has completed executing the task determined on creation but does not consider the <see cref="WhileCondition">WhileCondition</see>.
        /// </summary>
        /// <returns>A value indicating whether the event has completed the required amount of iterations</returns>
        public bool TestRepeatCount()
        {
            // The event stops after Repeats + 1 runs, so Repeats 0 means a single run and Delay
            // uses this for one-shot events.
            return timesExecuted > Repeats && Repeats > -1; //Only return if there arent infinate repeats
        }

        /// <summary>
        /// Determines whether the event should continue repeating. Used for internal operation. Use <see cref="ShouldExecute"/> if estimating the event's validity.
        /// </summary>
        /// <returns>A value indicating whether the timed event should continue executing if repeats assigned</returns>
        public bool TestWhileCondition()
        {
            if (whileCondition != null)
                return (executeLoop = whileCondition(this));
            return (executeLoop = true);
        }

        /// <summary>
        /// The name and ID of the task
        /// </summary>
        /// <returns>A string representation of the object</returns>
        public override string ToString()
        {
            return Name + " - " + ID;
        }

        /// <summary>
        /// Mark this timed event for destruction
        /// </summary>
        public void Cancel()
        {
            ReadyToDestroy = true;
        }
    }
}
