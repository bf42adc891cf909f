// Stand-in for XEL's canvas transform helpers (the engine library XEL can't be had): world matrices
// and turning rates for a canvas's view layer.
using Microsoft.Xna.Framework;

namespace XEL.GUI.Controls
{
    public static class Transform
    {
        public static Matrix FromRotationZ(float radians) { return Matrix.CreateRotationZ(radians); }
    }

    /// <summary>Turning rates in radians per second about X, Y and Z.</summary>
    public static class TransformRates
    {
        public static Vector3 Zero { get { return Vector3.Zero; } }
        public static Vector3 FromRotationX(float radiansPerSecond) { return new Vector3(radiansPerSecond, 0, 0); }
        public static Vector3 FromRotationZ(float radiansPerSecond) { return new Vector3(0, 0, radiansPerSecond); }
        public static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
    }
}
