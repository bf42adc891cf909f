// Stand-in for XInput's Key (XInput): the "no key" value the game compares its XNA key settings with.
using Microsoft.Xna.Framework.Input;

namespace XInput
{
    public static class Key
    {
        public const Keys None = Keys.None;
    }
}
