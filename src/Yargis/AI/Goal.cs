using System.Linq;

using Microsoft.Xna.Framework;

using XEL;

using CoreClasses;

using Yargis.Components;

namespace Yargis.AI
{
    /// <summary>
    /// Base goal. Complete and failed can be set only by subclasses, and parents use these flags to
    /// prune finished goals.
    /// </summary>
    public abstract class Goal : ICopyable< Goal>
    {
        private EnhancedAIComponent owner;
        private bool complete;
        private bool failed;

        protected Goal()
        {

        }

        /// <summary>
        /// Owner is not copied, so a copy stays unattached until Owner is set again.
        /// </summary>
        protected Goal( Goal toCopy)
        {
            this.IsComplete = toCopy.IsComplete;
            this.IsFailed = toCopy.IsFailed;
        }

        public EnhancedAIComponent Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }
        /// <summary>
        /// Flag denoting that a goal is complete, and can be removed from any parent goals.
        /// </summary>
        public bool IsComplete
        {
            get { return this.complete; }
            protected set { this.complete = value; }
        }
        /// <summary>
        /// Flag denoting that a goal has failed, and can be removed from any parent goals.
        /// </summary>
        public bool IsFailed
        {
            get { return this.failed; }
            protected set { this.failed = value; }
        }

        /// <summary>
        /// Method is called after the object has been added to a parent goal.
        /// This way, it may configure itself based on the parent.
        /// </summary>
        public abstract void Activate();
        public abstract void Update();
        /// <summary>
        /// Returns this goal's type's copy.
        /// </summary>
        public abstract Goal Copy();
    }
}
