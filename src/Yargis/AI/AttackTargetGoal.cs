/*
 * Defines an attack-target goal whose Activate and Update do nothing, so it never sets IsComplete
 * or IsFailed itself; Copy clones it through the copy constructor.
 */
using Microsoft.Xna.Framework;

using XEL;

using CoreClasses;

using Yargis.Components;

namespace Yargis.AI
{
    public class AttackTargetGoal : Goal
    {
        public AttackTargetGoal()
            : base()
        {
        }

        public AttackTargetGoal( AttackTargetGoal toCopy)
            : base( toCopy)
        {
        }

        public override void Activate()
        {

        }

        public override void Update()
        {

        }

        public override Goal Copy()
        {
            return new AttackTargetGoal( this);
        }
    }
}
