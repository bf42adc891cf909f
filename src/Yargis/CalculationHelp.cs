using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Resources;
using XEL;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    /// <summary>
    /// Static maths helpers shared by gameplay code; every method is pure except where it reads the
    /// passed-in camera or viewport.
    /// </summary>
    public static class CalculationHelp
    {
        /// <summary>
        /// Applies MathHelper.CatmullRom per axis; the curve passes through v2 at amount 0 and v3
        /// at amount 1, with v1 and v4 only shaping the tangents.
        /// </summary>
        public static Vector3 CatmullRom3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float amount)
        {
            return new Vector3
            (
                    MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                    MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                    MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount)
            );
        }
        /// <summary>
        /// Normalized lerp: cheaper than Slerp but the angular speed is not constant across
        /// percent. Opposite inputs at percent 0.5 lerp to zero, which cannot be normalized.
        /// </summary>
        public static Vector3 Nlerp(Vector3 start, Vector3 end, float percent)
        {
            Vector3 result;
            result = Vector3.Lerp(start, end, percent);
            result.Normalize();
            return result;
        }
        /// <summary>
        /// Assumes start and end are unit vectors; the clamp keeps Acos in its domain when rounding
        /// pushes the dot slightly past 1.
        /// </summary>
        public static Vector3 Slerp(Vector3 start, Vector3 end, float percent)
        {
            float dotProduct;
            dotProduct = Vector3.Dot(start, end);
            dotProduct = MathHelper.Clamp(dotProduct, -1.0f, 1.0f);
            float theta;
            theta = (float)Math.Acos(dotProduct) * percent;
            Vector3 relative;
            // Removes the component of end along start, leaving the perpendicular direction to
            // rotate toward. When start equals end this is zero and normalizing it gives no usable
            // direction.
            relative = end - start * dotProduct;
            relative.Normalize();
            return (start * (float)Math.Cos(theta)) + (relative * (float)Math.Sin(theta));
        }
        /// <summary>
        /// Adds amountToAdd to the vector relative to which way the object is currently facing
        /// </summary>
        /// <param name="OrigionalLocationVector"></param>
        /// <param name="heading"></param>
        /// <param name="amountToAdd"></param>
        /// <returns></returns>
        public static Vector3 AddToVector(Vector3 OrigionalLocationVector, Quaternion heading, Vector3 amountToAdd)
        {
            // Rotates the offset into the heading's frame before adding, so (0,0,-1) moves
            // "forward" for whatever way the object faces.
            return Vector3.Transform(amountToAdd, heading) + OrigionalLocationVector;
        }
        /// <summary>
        /// Translates a point along the specified angle a certain distance
        /// </summary>
        public static Vector2 TranslatePoint(Vector2 center, double theta, float distance)
        {
            Vector2 toRet = new Vector2
                (
                    center.X + distance * (float)Math.Cos(theta),
                    center.Y + distance * (float)Math.Sin(theta)
                  );

            return toRet;
        }

        /// <summary>
        /// Translates a point along the specified angle a certain distance
        /// </summary>
        public static Vector3 TranslatePoint(Vector3 center, double theta, float distance)
        {
            // Works in the XY plane only; the input Z is dropped and the result always has Z = 0.
            Vector2 translated = TranslatePoint(new Vector2(center.X, center.Y), theta, distance);

            return new Vector3(translated.X, translated.Y, 0);
        }
        /// <summary>
        /// Calculates the 2D angle of a direction vector
        /// </summary>
        public static float AngleBetween(Vector3 direction)
        {
            //// Calculate angle using atan2
            return (float)Math.Atan2(direction.Y, direction.X);
        }

        /// <summary>
        /// Returns the overlap of the two rectangles, trimmed to rect2's bounds. If they do not
        /// overlap, Width or Height comes out zero or negative, so callers should check for that.
        /// </summary>
        public static Rectangle CombineRectangles(Rectangle rect1, Rectangle rect2)
        {
            // Store the resulting rectangle
            Rectangle ret = new Rectangle(rect1.X, rect1.Y, rect1.Width, rect1.Height);

            // If anything at all sticks out above...
            if (rect1.X < rect2.X)
            {
                // Shrink first, then move X, so the right edge stays where rect1's was. Example:
                // rect1 X 0 W 10, rect2 X 4 gives X 4 W 6.
                ret.Width = ret.Width - (rect2.X - rect1.X);
                ret.X = rect2.X;
            }

            if (rect1.Y < rect2.Y)
            {
                ret.Height = ret.Height - (rect2.Y - rect1.Y);
                ret.Y = rect2.Y;
            }

            // same logic as above
            if (rect1.Right > rect2.Right)
            {
                ret.Width = ret.Width - (rect1.Right - rect2.Right);
            }

            // same logic as above
            if (rect1.Bottom > rect2.Bottom)
            {
                ret.Height = ret.Height - (rect1.Bottom - rect2.Bottom);
            }

            return ret;
        }

        /// <summary>
        /// Returns a Rotation Quaternion to rotate from the source direction to the destination direction.
        /// May result in a different, but correct, result because the shortest path is used
        /// Takes two normalized direction vectors and returns a rotation quaternion
        /// </summary>
        public static Quaternion GetRotation(Vector3 src, Vector3 dest)
        {
            src.Normalize();
            dest.Normalize();

            float dot = Vector3.Dot(src, dest);

            // Exactly 1 only when both inputs are equal after normalization; near-parallel inputs
            // fall through to the general formula, which stays stable there.
            if (dot >= 1.0f) // Directions are same direction
            {
                return Quaternion.Identity;
            }

            Vector3 axis;
            // At a 180 degree turn the cross product is zero, so any axis perpendicular to src
            // will do. UnitX fails only when src lies along X, and UnitY is used instead.
            if (dot < -0.999999f) // Directions are opposite
            {
                axis = Vector3.Cross(Vector3.UnitX, src);
                if (axis.LengthSquared() == 0)
                    axis = Vector3.Cross(Vector3.UnitY, src);
                axis.Normalize();
                return Quaternion.CreateFromAxisAngle(axis, MathHelper.Pi);
            }

            // s equals 2cos(half angle), so c/s gives the xyz part sin(half) times the axis and
            // s/2 gives w. Example: a 90 degree turn has dot 0, so s is about 1.414 and w is about
            // 0.707.
            float s = (float)Math.Sqrt((1f + dot) * 2f);
            float invS = 1.0f / s;

            Vector3 c = Vector3.Cross(src, dest);

            Quaternion res = new Quaternion(
              invS * c, // The cross product
              0.5f * s); // The halfway direction multiplied by angle
            res.Normalize();
            return res;
        }

        /// <summary>
        /// Generates a rotation quaternion from the passed in unit direction vector
        /// </summary>
        /// <param name="vDirection">unit direction vector</param>
        public static Quaternion GenerateRotationFromDirectionVector(Vector3 vDirection)
        {
            // Builds an orthonormal basis with vDirection as the third row, then converts it to a
            // quaternion using the trace method.
            Quaternion qOrientation;
            Vector3 upVector = new Vector3(0, 1, 0);
            // If vDirection is parallel to world up, vLeft is zero and the result becomes
            // degenerate.
            Vector3 vLeft = Vector3.Cross(upVector, vDirection);
            vLeft.Normalize();
            upVector = Vector3.Cross(vDirection, vLeft);
            upVector.Normalize();
            Matrix mtxOrient = new Matrix(
                    vLeft.X, vLeft.Y, vLeft.Z, 0,
                    upVector.X, upVector.Y, upVector.Z, 0,
                    vDirection.X, vDirection.Y, vDirection.Z, 0,
                    0, 0, 0, 1);
            qOrientation = new Quaternion();
            // The trace form is only valid while 1 + trace > 0. A direction near a 180 degree turn
            // drives W to zero, and then wScale divides by zero.
            qOrientation.W = (float)Math.Sqrt(1.0f + mtxOrient.M11 + mtxOrient.M22 + mtxOrient.M33) / 2.0f;
            double wScale = qOrientation.W * 4.0;
            qOrientation.X = (float)((mtxOrient.M32 - mtxOrient.M23) / wScale);
            qOrientation.Y = (float)((mtxOrient.M13 - mtxOrient.M31) / wScale);
            qOrientation.Z = (float)((mtxOrient.M21 - mtxOrient.M12) / wScale);
            return qOrientation;
        }

        public static double Distance2D(double x1, double y1, double x2, double y2)
        {
            /* 
             * d = sqrt(   (x2 - x1)^2 + (y2 - y1)^2  )
             */
            double distance = 0;
            double pow1 = Math.Pow(x2 - x1, 2);
            double pow2 = Math.Pow(y2 - y1, 2);
            double sumOfSquares = pow1 + pow2;
            distance = Math.Sqrt(sumOfSquares);

            return distance;
        }
        public static double Distance2D(Vector2 a, Vector2 b)
        {
            /* 
             * d = sqrt(   (x2 - x1)^2 + (y2 - y1)^2  )
             */
            return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
        }
        /// <summary>
        /// Normalize an angle so that it's above 0
        /// </summary>
        /// <param name="angle">The angle to normalize</param>
        /// <returns>An angle above 0 and below 360 degrees</returns>
        public static float NormalizeAngle(float angle)
        {
            // The C# % operator keeps the sign of the dividend, so a negative input stays negative
            // until the next step. Example: -Pi/2 becomes 3Pi/2.
            angle %= MathHelper.TwoPi;
            if (angle < 0)
            {
                angle = MathHelper.TwoPi + angle;
            }

            return angle;
        }
        /// <summary>
        /// Finds the slope of the line between two points in 2D space using the Y and X axis.
        /// Returns NaN if the points are on the same vertical axis.
        /// </summary>
        /// <param name="loc1">Location one</param>
        /// <param name="loc2">Location two</param>
        /// <returns></returns>
        public static float FindSlope2D(Vector3 loc1, Vector3 loc2)
        {
            Vector2 riseRun = FindRiseRun2D(loc1, loc2);

            // A zero run means the line is vertical, and NaN is returned instead of infinity.
            if (riseRun.X != 0)
                return riseRun.Y / riseRun.X;
            else
                return float.NaN;
        }
        /// <summary>
        /// Finds the rise over run of the line between two points. Ignores the Z axis
        /// Note: A POSITVE Y represents AN UPWARD slope
        /// Note: A POSITIVE X represents A SLOPE TOWARDS THE RIGHT
        /// </summary>
        /// <param name="loc1">First point</param>
        /// <param name="loc2">Second point</param>
        /// <returns>Rise over Run in a Vector</returns>
        public static Vector2 FindRiseRun2D(Vector3 loc1, Vector3 loc2)
        {
            // Returned as (run, rise): X holds the x difference and Y holds the y difference.
            float yDifference = loc2.Y - loc1.Y;
            float xDifference = loc2.X - loc1.X;

            return new Vector2(xDifference, yDifference);
        }
        /// <summary>
        /// Returns the closest point on the segment in X and Y, and the squared distance in Z; take
        /// the square root yourself if you need the true distance.
        /// </summary>
        public static Vector3 PointEdgeDistance(Vector2 point, Line edge)
        {
            float t;
            Vector2 onET;
            Vector2 dist;
            Vector2 distToPoint = point - edge.start;
            Vector2 distEdge = edge.end - edge.start;

            // A zero-length edge makes t NaN; both clamp comparisons are then false, so NaN
            // carries through to the result.
            float dotEDist = Vector2.Dot(distEdge, distEdge); // If 0 then the line is actually a point
            float dotDistDist = Vector2.Dot(distEdge, distToPoint); // Dot of ET to distance from edge start

            t = dotDistDist / dotEDist; // Find out where on the edge the projection is

            // Clamping t keeps the closest point on the segment instead of the infinite line.
            if (t < 0)
                t = 0;
            else if (t > 1)
                t = 1;

            onET = edge.start + t * distEdge;

            dist = onET - point; // Distance from the point to edge

            float distTo = Vector2.Dot(dist, dist); // Length Squared from distance

            return new Vector3(onET, distTo);
        }
        /// <summary>
        /// W holds the index of the closest side. If the polygon has no sides, every component
        /// stays float.MaxValue.
        /// </summary>
        public static Vector4 PointPolygonDistance(Vector2 point, Polygon polygon)
        {
            Vector4 closest = new Vector4(float.MaxValue);
            for (int i = 0; i < polygon.sides.Count; i++)
            {
                Vector4 tested = new Vector4(PointEdgeDistance(point, polygon.sides[i]), i);
                if (tested.Z < closest.Z)
                    closest = tested;
            }
            return closest;
        }
        /// <summary>
        /// Checks whether or not a point is within a range of two vectors
        /// </summary>
        /// <param name="topLeft">Top Left of Rectangle</param>
        /// <param name="bottomRight">Bottom Right of Rectangle</param>
        /// <param name="pointToCheck">Point to be checked</param>
        /// <returns></returns>
        public static bool InsideRange2D(Vector3 topLeft, Vector3 bottomRight, Vector3 pointToCheck)
        {
            // Bounds are strict, so points on an edge count as outside. Y grows upward here, so
            // topLeft.Y must be greater than bottomRight.Y. The non-short-circuit & evaluates
            // every comparison.
            if (pointToCheck.X > topLeft.X &
                pointToCheck.X < bottomRight.X &
                pointToCheck.Y < topLeft.Y &
                pointToCheck.Y > bottomRight.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the distance between two points in 3D space
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <param name="z2"></param>
        public static float Distance3D(int x1, int y1, int z1, int x2, int y2, int z2)
        {
            float distance = 0;
            // The int differences are computed in int before Math.Pow, so very large coordinates
            // can overflow.
            double pow1 = Math.Pow(x2 - x1, 2);
            double pow2 = Math.Pow(y2 - y1, 2);
            double pow3 = Math.Pow(z2 - z1, 2);
            double sumOfSquares = pow1 + pow2 + pow3;
            distance = (float)Math.Sqrt(sumOfSquares);

            return distance;
        }
        public static float Distance3D(Vector3 loc1, Vector3 loc2)
        {
            float distance = 0;
            double pow1 = Math.Pow(loc2.X - loc1.X, 2);
            double pow2 = Math.Pow(loc2.Y - loc1.Y, 2);
            double pow3 = Math.Pow(loc2.Z - loc1.Z, 2);
            double sumOfSquares = pow1 + pow2 + pow3;
            distance = (float)Math.Sqrt(sumOfSquares);

            return distance;
        }
        /// <summary>
        /// "fixed" version of Math.Atan(Y/X) that returns an angle in all four quadrants.
        /// </summary>
        /// <param name="X">Float X (Had to be a float)</param>
        /// <param name="Y">Float Y (Had to be a float)</param>
        /// <returns>The arctangent.</returns>
        public static float ArcTanAngle(float X, float Y)
        {
            // With X = 0, a positive Y yields +Pi/2. Any other Y yields -Pi/2.
            if (X == 0)
            {
                if (Y > 0)
                    return MathHelper.PiOver2;
                else
                    return -MathHelper.PiOver2;
            }
            // Results fall in (-Pi, Pi], matching Math.Atan2(Y, X) for nonzero X.
            if (X > 0)
                return (float)Math.Atan(Y / X);
            if (X < 0)
            {
                if (Y > 0)
                    return (float)Math.Atan(Y / X) + MathHelper.Pi;
                else
                    return (float)Math.Atan(Y / X) - MathHelper.Pi;
            }

            return 0f;
        }

        /// <summary>
        /// Translates a Vector3 to a Euler rotation
        /// </summary>
        /// <param name="from">This object's position</param>
        /// <param name="location">Object to aim at</param>
        /// <returns>The rotation required to face the target</returns>
        public static Vector3 AngleTo(Vector3 from, Vector3 location)
        {
            Vector3 angle = new Vector3();
            // Normalizing a zero vector gives NaN, so from and location must differ.
            Vector3 direction = Vector3.Normalize(location - from);
            angle.X = (float)Math.Asin(direction.Y);
            // Yaw is measured so that facing -Z (XNA's Forward) gives 0.
            angle.Y = ArcTanAngle(-direction.Z, -direction.X);

            return angle;
        }

        /// <summary>
        /// Given a target angle, a current angle, and a delta angle, calculate the smallest angle change to reach the target
        /// </summary>
        /// <param name="targetAngle">Target angle</param>
        /// <param name="currentAngle">Current angle</param>
        /// <param name="deltaAngle">Delta angle to find</param>
        /// <returns></returns>
        public static float FindShortestAngle(float targetAngle, float currentAngle, float deltaAngle)
        {
            return (FindShortestDirection(targetAngle, currentAngle, deltaAngle) ? 1 : -1) * deltaAngle;
        }
        /// <summary>
        /// Given a target angle, a current angle, and a delta angle, calculate the smallest angle change to reach the target
        /// </summary>
        /// <param name="targetAngle">Target angle</param>
        /// <param name="currentAngle">Current angle</param>
        /// <param name="deltaAngle">Delta angle to find</param>
        /// <returns>True: Use Positive Delta, False: Use Negative Delta</returns>
        public static bool FindShortestDirection(float targetAngle, float currentAngle, float deltaAngle)
        {
            // Tries one step each way and keeps whichever lands closer to the target after
            // wrapping to [-Pi, Pi]. A tie favours the positive direction.
            float pAng = MathHelper.WrapAngle(currentAngle + deltaAngle);
            float nAng = MathHelper.WrapAngle(currentAngle - deltaAngle);

            float p = Math.Abs(MathHelper.WrapAngle(targetAngle - pAng));
            float n = Math.Abs(MathHelper.WrapAngle(targetAngle - nAng));

            if (p <= n)
                return true;
            return false;
        }
        /// <summary>
        /// Creates a 3D world matrix (SRT) whose elements are a combination
        /// of the provided scale, rotation, and translation matrices
        /// </summary>
        public static Matrix ComputeMatrix(Vector3 translation, Quaternion orientation, Vector3 scale)
        {
            return ComputeMatrix(Matrix.CreateTranslation(translation), Matrix.CreateFromQuaternion(orientation), Matrix.CreateScale(scale));
        }
        /// <summary>
        /// Creates a 3D world matrix (SRT) whose elements are a combination
        /// of the provided scale, rotation, and translation matrices. SRT means that these should be the actual
        /// Scale, Rotation, and Translation matrices as opposed to whether or not the values are to be used.
        /// </summary>
        public static Matrix ComputeMatrix(Matrix translation, Matrix orientation, Matrix scale)
        {
            // XNA uses row vectors, so the multiplication order is scale, then rotate, then
            // translate. Reordering would rotate or scale the translation itself.
            Matrix ret = Matrix.Identity;
            ret *= scale; // Scale arrives
            ret *= orientation; // Get it moving right
            ret *= translation; // Get it to the right location
            return ret;
        }

        public static Quaternion EulerToQuaternion(Vector3 euler)
        {
            // Half-angles, because quaternion components encode half the rotation. The angles map
            // as yaw = Y, roll = Z, pitch = X.
            float cosYaw = (float)Math.Cos(euler.Y * 0.5);
            float cosRoll = (float)Math.Cos(euler.Z * 0.5);
            float cosPitch = (float)Math.Cos(euler.X * 0.5);

            float sinYaw = (float)Math.Sin(euler.Y * 0.5);
            float sinRoll = (float)Math.Sin(euler.Z * 0.5);
            float sinPitch = (float)Math.Sin(euler.X * 0.5);

            return new Quaternion()
            {
                X = sinYaw * sinRoll * cosPitch + cosYaw * cosRoll * sinPitch,
                Y = sinYaw * cosRoll * cosPitch + cosYaw * sinRoll * sinPitch,
                Z = cosYaw * sinRoll * cosPitch - sinYaw * cosRoll * sinPitch,
                W = cosYaw * cosRoll * cosPitch - sinYaw * sinRoll * sinPitch
            };
        }

        public static Vector3 QuaternionToEuler(Quaternion rotation)
        {
            Vector3 toReturn = new Vector3();

            Vector3 forward = Vector3.Transform(Vector3.Forward, rotation);
            Vector3 up = Vector3.Transform(Vector3.Up, rotation);

            toReturn = AngleTo(Vector3.Zero, forward);

            // When looking straight up or down, yaw and roll share an axis, so roll is fixed at 0
            // and the rest is recovered from the up vector. An exact float equality is needed to
            // take this branch.
            if (toReturn.X == MathHelper.PiOver2)
            {
                toReturn.Y = ArcTanAngle(up.Z, up.X);
                toReturn.Z = 0;
            }
            else if (toReturn.X == -MathHelper.PiOver2)
            {
                toReturn.Y = ArcTanAngle(-up.Z, -up.X);
                toReturn.Z = 0;
            }
            else
            {
                // Undoes the first two angles so the up vector that remains holds only the roll.
                up = Vector3.Transform(up, Matrix.CreateRotationY(-toReturn.Y));
                up = Vector3.Transform(up, Matrix.CreateRotationX(-toReturn.X));

                toReturn.Z = ArcTanAngle(up.Y, -up.X);
            }

            return toReturn;
        }


        public static Vector2 Get2DPosFrom3DPos(Vector3 pos3D, Viewport view, Camera cam)
        {
            // The world matrix is Identity, so pos3D must already be in world space. The discarded
            // Z is the depth.
            Vector3 project = view.Project(pos3D, cam.Projection, cam.View, Matrix.Identity);
            Vector2 projectedVector2Pos = new Vector2(project.X, project.Y);

            return projectedVector2Pos;
        }

        public static Vector3 PointOnSphere(float sphereRadius, Vector3 angles)
        {
            return PointOnSphere(sphereRadius, angles.X, angles.Y, angles.Z);
        }

        public static Vector3 PointOnSphere(float sphereRadius, float angleX, float angleY, float angleZ)
        {
            // Rotates world up by X, then Y, then Z, since row-vector matrices apply left to
            // right.
            return Vector3.Transform(sphereRadius * Vector3.Up, Matrix.CreateRotationX(angleX) * Matrix.CreateRotationY(angleY) * Matrix.CreateRotationZ(angleZ));
        }
        /// <summary>
        /// Clamps a float between 0 and 1
        /// </summary>
        public static float Clamp(float toWrap)
        {
            return Clamp(toWrap, 0f, 1f);
        }
        /// <summary>
        /// Clamps a float between the min and max
        /// </summary>
        public static float Clamp(float toWrap, float min, float max)
        {
            if (toWrap > max)
                toWrap = max;
            else if (toWrap < min)
                toWrap = min;
            return toWrap;
        }
        /// <summary>
        /// Returns a rectangle clamped within (0, 0, maxWidth, maxHeight)
        /// </summary>
        public static Rectangle ClampRectangleToSize(float x, float y, float width, float height, float maxWidth, float maxHeight)
        {
            x = Clamp(x, 0, maxWidth);
            y = Clamp(y, 0, maxHeight);
            // Width is clamped after x so that x + width never exceeds maxWidth. The float-to-int
            // cast truncates toward zero.
            width = Clamp(width, 0, maxWidth - x);
            height = Clamp(height, 0, maxHeight - y);
            return new Rectangle((int)x, (int)y, (int)width, (int)height);
        }
    }
}
