using System;
using System.Collections.Generic;
using System.Linq;

namespace Yargis
{
    public class Updater
    {
        #region Constructors

        public Updater()
        {
            
        }

        #endregion

        #region Fields

        /// <summary>
        /// Tasks to run.
        /// </summary>
        private Dictionary<string, Action> tasks = new Dictionary<string, Action>();
        /// <summary>
        /// Locks cause multiple threads are accessing the same Dictionary, and can cause concurrency issues
        /// if not done properly.
        /// </summary>
        private object lockPath = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of updaters.
        /// </summary>
        public int Count
        {
            get
            {
                lock (lockPath)
                {
                    return tasks.Count;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a delegate to be run every update.
        /// </summary>
        /// <param name="name">Somewhat identifying name of the update.</param>
        /// <param name="task">Task to be run.</param>
        public void Add(string name, Action task)
        {
            lock (lockPath)
            {
                // A name already in use is silently ignored; the first task under that name is
                // kept.
                if (tasks.ContainsKey(name))
                    return;
                tasks.Add(name, task);
            }
        }

        /// <summary>
        /// Prevents an update after the current one ends.
        /// </summary>
        /// <param name="name">Name of the update to cancel.</param>
        /// <returns>True if an update is cancelled, false otherwise.</returns>
        public bool Cancel(string name)
        {
            lock (lockPath)
            {
                return tasks.Remove(name);
            }
        }

        /// <summary>
        /// Determines if the given updater name is included in this object.
        /// </summary>
        /// <param name="name">Name to check.</param>
        /// <returns>True if the name is contained, false otherwise.</returns>
        public bool ContainsUpdater(string name)
        {
            lock (lockPath)
            {
                return tasks.ContainsKey(name);
            }
        }

        /// <summary>
        /// Calls all deligates that have been added to this object.
        /// </summary>
        public void Update()
        {
            // Tasks run while the lock is held, so a task that calls Add or Cancel on another
            // thread waits until Update ends.
            lock (lockPath)
            {
                // A snapshot of the keys lets a task on this thread call Add without changing the
                // collection mid-loop.
                var keys = tasks.Keys.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    // Skips a later key that a task on this thread cancelled during this pass.
                    Action task;
                    if (!tasks.TryGetValue(keys[i], out task))
                        continue;
                    task.Invoke();
                }
            }
        }

        #endregion
    }
}
