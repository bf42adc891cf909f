// The game's own names of component properties that upgrades and interceptors refer to.
namespace Yargis
{
    public static class Variables
    {
        /// <summary>The value property of a value component (HP, mass ...); setting it goes through the interceptors.</summary>
        public const string SizeVar = "Value";
    }
}
