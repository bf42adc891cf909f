// Stand-in for XNA's MathHelper (Microsoft.Xna.Framework): real math.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
        public const float TwoPi = (float)(Math.PI * 2);

        public static float ToRadians(float degrees) { return (float)(degrees * Math.PI / 180.0); }
        public static float ToDegrees(float radians) { return (float)(radians * 180.0 / Math.PI); }

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Lerp(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return Lerp(value1, value2, t * t * (3f - 2f * t));
        }

        public static float CatmullRom(float value1, float value2, float value3, float value4, float amount)
        {
            float t2 = amount * amount, t3 = t2 * amount;
            return 0.5f * (2f * value2 + (value3 - value1) * amount
                + (2f * value1 - 5f * value2 + 4f * value3 - value4) * t2
                + (3f * value2 - value1 - 3f * value3 + value4) * t3);
        }

        /// <summary>Reduces an angle to the range -Pi..Pi.</summary>
        public static float WrapAngle(float angle)
        {
            double a = Math.IEEERemainder(angle, Math.PI * 2);
            if (a <= -Math.PI) a += Math.PI * 2;
            else if (a > Math.PI) a -= Math.PI * 2;
            return (float)a;
        }
    }
}
