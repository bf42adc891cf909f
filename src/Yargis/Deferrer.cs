/*
 * Queues actions and runs them first-in, first-out, emptying the queue on each Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    public class Deferrer
    {
        private Queue<Action> Tasks = new Queue<Action>();
        
        public Deferrer()
        {
        }

        public int Count { get { return Tasks.Count; } }
        
        public void Defer(Action task)
        {
            Tasks.Enqueue(task);
        }

        public void Update()
        {
            // Count is rechecked each pass, so a task deferred by a running task also runs in this
            // Update.
            while (Tasks.Count > 0)
            {
                Tasks.Dequeue()();
            }
        }
    }
}
