// Stand-in for DPSF's helpers: RandomNumbers and DPSFHelper, real maths.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>Random numbers for particle systems.</summary>
    public class RandomNumbers : Random
    {
        /// <summary>A random float from 0 to 1.</summary>
        public float NextFloat()
        {
            return (float)NextDouble();
        }

        /// <summary>A random float between the two values (in either order).</summary>
        public float Between(float fValue1, float fValue2)
        {
            return fValue1 + (fValue2 - fValue1) * NextFloat();
        }
    }

    public static class DPSFHelper
    {
        /// <summary>A new RasterizerState with the same settings.</summary>
        public static RasterizerState CloneRasterizerState(RasterizerState rasterizerState)
        {
            RasterizerState clone = new RasterizerState();
            clone.CullMode = rasterizerState.CullMode;
            return clone;
        }

        /// <summary>0 at the start and end of a life, 1 in its middle, linear in between.</summary>
        public static float InterpolationAmountForEqualLerpInAndLerpOut(float fNormalizedElapsedTime)
        {
            return fNormalizedElapsedTime < 0.5f ? fNormalizedElapsedTime * 2f : (1f - fNormalizedElapsedTime) * 2f;
        }

        public static Color LerpColor(Color cColor1, Color cColor2, float fAmount)
        {
            return new Color(
                (int)MathHelper.Lerp(cColor1.R, cColor2.R, fAmount), (int)MathHelper.Lerp(cColor1.G, cColor2.G, fAmount),
                (int)MathHelper.Lerp(cColor1.B, cColor2.B, fAmount), (int)MathHelper.Lerp(cColor1.A, cColor2.A, fAmount));
        }

        /// <summary>The point at the given yaw and pitch (radians) on a sphere of the given radius around the origin.</summary>
        public static Vector3 PointOnSphere(float fYaw, float fPitch, float fRadius)
        {
            float horizontal = (float)Math.Cos(fPitch) * fRadius;
            return new Vector3(horizontal * (float)Math.Sin(fYaw), (float)Math.Sin(fPitch) * fRadius, horizontal * (float)Math.Cos(fYaw));
        }

        /// <summary>The rotation between two orientations (normalised linear blend, shortest way).</summary>
        internal static Quaternion BlendOrientations(Quaternion from, Quaternion to, float amount)
        {
            float sign = from.X * to.X + from.Y * to.Y + from.Z * to.Z + from.W * to.W < 0f ? -1f : 1f;
            float keep = 1f - amount;
            float take = amount * sign;
            return NormalizeOrientation(new Quaternion(
                from.X * keep + to.X * take, from.Y * keep + to.Y * take,
                from.Z * keep + to.Z * take, from.W * keep + to.W * take));
        }

        /// <summary>The quaternion scaled to length 1 (identity if it is 0).</summary>
        internal static Quaternion NormalizeOrientation(Quaternion q)
        {
            float length = (float)Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W);
            if (length <= 0f)
                return Quaternion.Identity;
            return new Quaternion(q.X / length, q.Y / length, q.Z / length, q.W / length);
        }

        /// <summary>The shortest rotation that turns direction "from" onto direction "to".</summary>
        internal static Quaternion RotationBetween(Vector3 from, Vector3 to)
        {
            if (from == Vector3.Zero || to == Vector3.Zero)
                return Quaternion.Identity;
            from = Vector3.Normalize(from);
            to = Vector3.Normalize(to);
            float dot = MathHelper.Clamp(Vector3.Dot(from, to), -1f, 1f);
            if (dot > 0.99999f)
                return Quaternion.Identity;
            Vector3 axis = Vector3.Cross(from, to);
            if (dot < -0.99999f)
            {
                axis = Vector3.Cross(from, Vector3.Up);
                if (axis.LengthSquared() < 0.0001f)
                    axis = Vector3.Cross(from, Vector3.Right);
            }
            return Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), (float)Math.Acos(dot));
        }
    }
}
