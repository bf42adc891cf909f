/*
 * Lets a goal own an ordered list of subgoals and advance them through UpdateSubgoals. Copying is
 * deep, because each subgoal is duplicated through its own Copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using XEL;

using CoreClasses;

using Yargis.Components;

namespace Yargis.AI
{
    public abstract class CompositeGoal : Goal
    {
        private List< Goal> subgoals;

        protected CompositeGoal()
            : base()
        {
            this.Subgoals = new List< Goal>();
        }

        protected CompositeGoal( CompositeGoal toCopy)
            : base( toCopy)
        {
            this.Subgoals = new List< Goal>( toCopy.Subgoals.Count);

            for( int i = 0; i < toCopy.Subgoals.Count; ++i)
            {
                this.Subgoals.Add( toCopy.Subgoals[i].Copy());
            }
        }

        protected List< Goal> Subgoals
        {
            get { return this.subgoals; }
            set { this.subgoals = value; }
        }

        /// <summary>
        /// Finished and failed subgoals are removed first, walking backward so RemoveAt skips none.
        /// The survivors are then updated, so a subgoal that finishes now stays until the next
        /// call. Returns false when none remain.
        /// </summary>
        protected bool UpdateSubgoals()
        {
            for( int i = this.Subgoals.Count - 1; i >= 0; --i)
            {
                if( this.Subgoals[i].IsComplete || this.Subgoals[i].IsFailed)
                {
                    this.Subgoals.RemoveAt( i);
                }
            }

            for( int i = 0; i < this.Subgoals.Count; ++i)
            {
                this.Subgoals[i].Update();
            }

            return this.Subgoals.Count > 0;
        }
    }
}
