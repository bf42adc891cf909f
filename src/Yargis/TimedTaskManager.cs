using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Yargis
{
    /// <summary>
    /// Manages <see cref="TimedEvent"/>
    /// </summary>
    public class TimedTaskManager
    {
        /// <summary>
        /// The events in the manager
        /// </summary>
        public List<TimedEvent> Events = new List<TimedEvent>();
        /// <summary>
        /// Initializes a new timed task manager
        /// </summary>
        public TimedTaskManager()
        {
        }

        /// <summary>
        /// Create a new, and add a new timed event
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="delay">Delay in seconds</param>
        /// <param name="reps">Repeats</param>
        /// <param name="task">Task</param>
        /// <param name="whileCond">While Condition</param>
        /// <returns>The new TimedEvent object</returns>
        public TimedEvent Set(string name, float delay, long reps, bool useGameTime, Action<TimedEvent> task, Func<TimedEvent, bool> whileCond)
        {
            TimedEvent evt = new TimedEvent();
            evt.Name = name;
            if (task != null)
                evt.Task += task;
            if (whileCond != null)
                evt.WhileCondition += whileCond;
            evt.Delay = delay;
            evt.Repeats = reps;
            evt.UseGameTime = useGameTime;

            return Add(evt);
        }

        /// <summary>
        /// Add timed event to the manager
        /// </summary>
        /// <param name="evt">event to add</param>
        /// <returns>The added event</returns>
        public TimedEvent Add(TimedEvent evt)
        {
            evt.Manager = this;
            Events.Add(evt);
            return evt;
        }

        /// <summary>
        /// Loop infinately with a while condition
        /// </summary>
        /// <param name="whileCond">While Condition</param>
        /// <param name="task">Task to perform</param>
        /// <param name="interval">Interval</param>
        /// <returns></returns>
        public TimedEvent LoopWhile(Func<TimedEvent, bool> whileCond, Action<TimedEvent> task, float interval)
        {
            return LoopWhile(string.Empty, whileCond, task, interval, TimedEvent.DEFAULT_USE_GAME_TIME);
        }

        /// <summary>
        /// Loop infinately with a while condition
        /// </summary>
        /// <param name="name">Timed event name</param>
        /// <param name="whileCond">While Condition</param>
        /// <param name="task">Task to perform</param>
        /// <param name="interval">Interval</param>
        /// <returns></returns>
        public TimedEvent LoopWhile(string name, Func<TimedEvent, bool> whileCond, Action<TimedEvent> task, float interval)
        {
            return LoopWhile(name, whileCond, task, interval, TimedEvent.DEFAULT_USE_GAME_TIME);
        }

        /// <summary>
        /// Loop infinately with a while condition
        /// </summary>
        /// <param name="whileCond">While Condition</param>
        /// <param name="task">Task to perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="useGameTime">Whether to use game time</param>
        /// <returns></returns>
        public TimedEvent LoopWhile(Func<TimedEvent, bool> whileCond, Action<TimedEvent> task, float interval, bool useGameTime)
        {
            return LoopWhile(string.Empty, whileCond, task, interval, useGameTime);
        }

        /// <summary>
        /// Loop infinately with a while condition
        /// </summary>
        /// <param name="name">Timed event name</param>
        /// <param name="whileCond">While Condition</param>
        /// <param name="task">Task to perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="useGameTime">Whether to use game time</param>
        /// <returns></returns>
        public TimedEvent LoopWhile(string name, Func<TimedEvent, bool> whileCond, Action<TimedEvent> task, float interval, bool useGameTime)
        {
            // Repeats of -1 means the loop ends only when whileCond returns false or the event is
            // cancelled.
            return Set(name, interval, -1, useGameTime, task, whileCond);
        }

        /// <summary>
        /// Perform an action a number of times at an interval given
        /// </summary>
        /// <param name="name">Timed Event name</param>
        /// <param name="task">Task to Perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="reps">Amount of reps to perform</param>
        /// <returns>The timed event created</returns>
        public TimedEvent Loop(string name, Action<TimedEvent> task, float interval, long reps)
        {
            return Loop(name, task, interval, reps, TimedEvent.DEFAULT_USE_GAME_TIME);
        }

        /// <summary>
        /// Perform an action a number of times at an interval given
        /// </summary>
        /// <param name="task">Task to Perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="reps">Amount of reps to perform</param>
        /// <param name="useGameTime">Whether to use game time</param>
        /// <returns>The timed event created</returns>
        public TimedEvent Loop(Action<TimedEvent> task, float interval, long reps, bool useGameTime)
        {
            return Loop(string.Empty, task, interval, reps, useGameTime);
        }

        /// <summary>
        /// Perform an action a number of times at an interval given
        /// </summary>
        /// <param name="task">Task to Perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="reps">Amount of reps to perform</param>
        /// <returns>The timed event created</returns>
        public TimedEvent Loop(Action<TimedEvent> task, float interval, long reps)
        {
            return Loop(string.Empty, task, interval, reps);
        }

        /// <summary>
        /// Perform an action a number of times at an interval given
        /// </summary>
        /// <param name="name">Timed Event name</param>
        /// <param name="task">Task to Perform</param>
        /// <param name="interval">Interval</param>
        /// <param name="reps">Amount of reps to perform</param>
        /// <param name="useGameTime">Whether to use game time or real time</param>
        /// <returns>The timed event created</returns>
        public TimedEvent Loop(string name, Action<TimedEvent> task, float interval, long reps, bool useGameTime)
        {
            return Set(name, interval, reps, useGameTime, task, null);
        }

        /// <summary>
        /// Create a timed event that performs the task after the delay specified
        /// </summary>
        /// <param name="task">Task to perform</param>
        /// <param name="delay">Delay in seconds</param>
        /// <returns></returns>
        public TimedEvent Delay(Action<TimedEvent> task, float delay)
        {
            return Delay(string.Empty, task, delay);
        }

        /// <summary>
        /// Create a timed event that performs the task after the delay specified
        /// </summary>
        /// <param name="name">Timed event name</param>
        /// <param name="task">Task to perform</param>
        /// <param name="delay">Delay in seconds</param>
        /// <returns></returns>
        public TimedEvent Delay(string name, Action<TimedEvent> task, float delay)
        {
            return Delay(name, task, delay, TimedEvent.DEFAULT_USE_GAME_TIME);
        }

        /// <summary>
        /// Create a timed event that performs the task after the delay specified
        /// </summary>
        /// <param name="task">Task to perform</param>
        /// <param name="delay">Delay in seconds</param>
        /// <param name="useGameTime">Whether to use game time or real time</param>
        /// <returns></returns>
        public TimedEvent Delay(Action<TimedEvent> task, float delay, bool useGameTime)
        {
            return Delay(string.Empty, task, delay, useGameTime);
        }

        /// <summary>
        /// Create a timed event that performs the task after the delay specified
        /// </summary>
        /// <param name="name">Timed event name</param>
        /// <param name="task">Task to perform</param>
        /// <param name="delay">Delay in seconds</param>
        /// <param name="useGameTime">Whether to use game time or real time</param>
        /// <returns></returns>
        public TimedEvent Delay(string name, Action<TimedEvent> task, float delay, bool useGameTime)
        {
            // Repeats 0 means the task runs exactly once.
            return Set(name, delay, 0, useGameTime, task, null);
        }
        
        /// <summary>
        /// The amount events in the mananger
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return Events.Count; }
        }

        /// <summary>
        /// Gets an event using the event's ID
        /// </summary>
        /// <param name="id">ID of event</param>
        /// <returns>Events with named id and the same ID otherwise null</returns>
        public TimedEvent Get(long id)
        {
            for (int i = 0; i < Events.Count; i++)
            {
                if (Events[i].ID == id)
                    return Events[i];
            }
            return null;
        }

        /// <summary>
        /// Gets an event using the event's name
        /// </summary>
        /// <param name="name">Name of event</param>
        /// <returns>Events with named name otherwise null</returns>
        public TimedEvent Get(string name)
        {
            for (int i = 0; i < Events.Count; i++)
            {
                // Calling Get with a null name throws. When names repeat, the first event in the
                // list is returned.
                if (name.Equals(Events[i].Name, StringComparison.InvariantCultureIgnoreCase))
                    return Events[i];
            }
            return null;
        }

        /// <summary>
        /// Removes every event that is not going to be updated again
        /// </summary>
        public void RemoveAllEnded()
        {
            //This must recess backwards or we will run off the end of the list
            for (int i = Events.Count - 1; i > -1; i--)
            {
                if (Events[i].ReadyToDestroy)
                    Events.RemoveAt(i);
            }
        }
        
        /// <summary>
        /// Remove timed event from the manager
        /// </summary>
        /// <param name="evt">event to remove</param>
        /// <returns>The specific event removed</returns>
        public TimedEvent Remove(TimedEvent evt)
        {
            Events.Remove(evt);
            return evt;
        }
        
        /// <summary>
        /// Remove event with from the manager
        /// </summary>
        /// <param name="id">Id of event</param>
        /// <returns>The specific event removed</returns>
        public TimedEvent Remove(long id)
        {
            TimedEvent e = Get(id);
            // A missing id gives null; List.Remove(null) just returns false, and null is returned
            // to the caller.
            Events.Remove(e);
            return e;
        }
        
        /// <summary>
        /// Remove event with name from the manager
        /// </summary>
        /// <param name="name">Name of event</param>
        /// <returns>The specific event removed</returns>
        public TimedEvent Remove(string name)
        {
            TimedEvent e = Get(name);
            Events.Remove(e);
            return e;
        }

        /// <summary>
        /// Update every event in the manager
        /// </summary>
        public void Update()
        {
            // Count is read each pass, so events added by a task during this loop are updated in
            // the same pass.
            for (int i = 0; i < Events.Count; i++)
            {
                Events[i].Update();
            }
            // Finished events are removed only after every update so that the indexes stay valid
            // during the loop.
            RemoveAllEnded();
        }
    }
}
