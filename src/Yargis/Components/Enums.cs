/*
 * Entity death actions and force modes. Browsable(false) hides Reverse, Direction and Multiplier
 * from property grids.
 */
using System.ComponentModel;

namespace Yargis.Components
{
    public enum DeathAction
    {
        Destroy = 0,
        None = 1,
        Die = 2,
    }

    public enum ForceType
    {
        Away = 0,
        AwayHard = 1,
        [Browsable(false)]
        Reverse = 2,
        Reflect = 3,
        [Browsable(false)]
        Direction = 4,
        [Browsable(false)]
        Multiplier = 5,
        AwayHardMoving = 6,
    }
}
