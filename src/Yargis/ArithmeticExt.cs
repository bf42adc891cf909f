/*
 * Classifies types and values as numeric or arithmetic, and applies an ArithmeticRole to a pair of
 * operands. The role belongs to the described operand, and the other operand is target. So Minuend
 * with described 5 and target 3 gives 5 - 3 = 2, while Subtrahend gives 3 - 5 = -2. The
 * object-typed Evaluate looks at both runtime types and forwards to one of the strongly typed
 * overloads. Each overload switches on the role and falls back to multiplication when no case
 * matches. IsArithmeticType and IsArithmeticObject accept the same five types that the dispatcher
 * handles: float, double, Vector2, Vector3 and Vector4.
 */
using System;
using Microsoft.Xna.Framework;

namespace Yargis
{
	public static class ArithmeticExt
	{
		public static bool IsNumericType(this Type type)
		{
			// Null is rejected explicitly because Type.GetTypeCode(null) returns TypeCode.Empty,
			// which would otherwise be reported quietly as non-numeric.
			if (type == null)
				throw new ArgumentNullException("type", "Cannot be null.");

			// An enum type reports the TypeCode of its underlying integer type, so it also counts
			// as numeric here. Char, Boolean and String do not.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.SByte:
				case TypeCode.Single:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return true;
				// Nullable<T> reports TypeCode.Object, so it is unwrapped and T is tested instead.
				// For example, int? recurses on Int32 and returns true, while any other object
				// type returns false.
				case TypeCode.Object:
					if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
						return IsNumericType(Nullable.GetUnderlyingType(type));
					return false;
				default:
					return false;
			}
		}
		public static bool IsArithmeticType(this Type t)
		{
			// Unlike IsNumericType, this accepts the XNA vector types but rejects integer and
			// decimal types, matching the operand types Evaluate can combine.
			return t == typeof(float)
				|| t == typeof(double)
				|| t == typeof(Vector2)
				|| t == typeof(Vector3)
				|| t == typeof(Vector4);
		}
		/// <summary>
		/// An is-check on a boxed value matches only the exact struct type, so a boxed int returns
		/// false even though IsNumericType accepts int. A null reference also returns false.
		/// </summary>
		public static bool IsArithmeticObject(object o)
		{
			return o is float
				|| o is double
				|| o is Vector2
				|| o is Vector3
				|| o is Vector4;
		}

		/* Dynamic Polymorphism.
		 * Evaluate(role, object, role, object);
		 */
		public static object Evaluate(this ArithmeticRole role, object described, object target)
		{
			// Dispatch depends on the runtime types of both arguments. A float described paired
			// with an unlisted target type, such as a boxed int, matches no branch and ends at the
			// final return null.
			if (described is float)
			{
				/* Float to Double */
				if (target is float) { return role.Evaluate((float)described, (float)target); }
				else if (target is double) { throw new NotImplementedException(
					string.Format("Unancticipated cast from {0} to {1}", described.GetType().Name, target.GetType().Name)); }

				/* Float to Vectors */
				else if (target is Vector2) { return role.Evaluate((float)described, (Vector2)target); }
				else if (target is Vector3) { return role.Evaluate((float)described, (Vector3)target); }
				else if (target is Vector4) { return role.Evaluate((float)described, (Vector4)target); }
			}
			else if (described is double)
			{
				// A float target widens implicitly to double, so a double paired with a float
				// yields a double result. Any other target type throws.
				if (target is double) { return role.Evaluate((double)described, (double)target); }
				else if (target is float) { return role.Evaluate((double)described, (float)target); }
				else { throw new NotImplementedException(
					string.Format("Unancticipated cast from {0} to {1}", described.GetType().Name, target.GetType().Name)); }
			}
			else if (described is Vector4 && target is Vector4) { return role.Evaluate((Vector4)described, (Vector4)target); }
			else if (described is Vector3 && target is Vector3) { return role.Evaluate((Vector3)described, (Vector3)target); }
			else if (described is Vector2 && target is Vector2) { return role.Evaluate((Vector2)described, (Vector2)target); }
			// Reached for mismatched vector sizes, a vector described with a scalar target, a
			// float described with an unlisted target, or a described type outside the five
			// handled ones.
			return null;
		}

		/// <summary>
		/// Described is the operand playing the role and target is the other. For Exponent with
		/// described 2 and target 3, the result is Math.Pow(3, 2) = 9.
		/// </summary>
		public static float Evaluate(this ArithmeticRole role, float described, float target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + described;
				case ArithmeticRole.Minuend:
					return described - target;
				case ArithmeticRole.Subtrahend:
					return target - described;
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return described / target;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return (float)Math.Pow(target, described);
			}
			// Any role value without a case falls back to the product of the two operands.
			return described * target;
		}
		public static double Evaluate(this ArithmeticRole role, double described, double target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + described;
				case ArithmeticRole.Minuend:
					return described - target;
				case ArithmeticRole.Subtrahend:
					return target - described;
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return described / target;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return (float)Math.Pow(target, described);
			}
			return described * target;
		}

		/// <summary>
		/// Vector pairs are combined component by component, including Exponent, which raises each
		/// target component to the matching described component. Described (2, 3) with target (3,
		/// 2) gives (Math.Pow(3, 2), Math.Pow(2, 3)) = (9, 8).
		/// </summary>
		public static Vector2 Evaluate(this ArithmeticRole role, Vector2 described, Vector2 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + described;
				case ArithmeticRole.Minuend:
					return described - target;
				case ArithmeticRole.Subtrahend:
					return target - described;
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return described / target;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return new Vector2((float)Math.Pow(target.X, described.X), (float)Math.Pow(target.Y, described.Y));
			}
			return described * target;
		}
		/// <summary>
		/// The scalar is broadcast to every component for addition and subtraction. With described
		/// 1 and target (2, 4), Minuend gives (1 - 2, 1 - 4) = (-1, -3).
		/// </summary>
		public static Vector2 Evaluate(this ArithmeticRole role, float described, Vector2 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + new Vector2(described);
				case ArithmeticRole.Minuend:
					return new Vector2(described) - target;
				case ArithmeticRole.Subtrahend:
					return target - new Vector2(described);
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return target / described;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					// Every target component is raised to the same scalar power. Target (2, 3)
					// with described 2 gives (4, 9).
					return new Vector2((float)Math.Pow(target.X, described), (float)Math.Pow(target.Y, described));
			}
			return described * target;
		}

		public static Vector3 Evaluate(this ArithmeticRole role, float described, Vector3 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + new Vector3(described);
				case ArithmeticRole.Minuend:
					return new Vector3(described) - target;
				case ArithmeticRole.Subtrahend:
					return target - new Vector3(described);
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return target / described;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return new Vector3((float)Math.Pow(target.X, described), (float)Math.Pow(target.Y, described), (float)Math.Pow(target.Z, described));
			}
			return described * target;
		}
		public static Vector4 Evaluate(this ArithmeticRole role, float described, Vector4 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + new Vector4(described);
				case ArithmeticRole.Minuend:
					return new Vector4(described) - target;
				case ArithmeticRole.Subtrahend:
					return target - new Vector4(described);
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return target / described;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return new Vector4((float)Math.Pow(target.X, described), (float)Math.Pow(target.Y, described), 
						(float)Math.Pow(target.Z, described), (float)Math.Pow(target.W, described));
			}
			return described * target;
		}

		public static Vector4 Evaluate(this ArithmeticRole role, Vector4 described, Vector4 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + described;
				case ArithmeticRole.Minuend:
					return described - target;
				case ArithmeticRole.Subtrahend:
					return target - described;
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return described / target;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return new Vector4((float)Math.Pow(target.X, described.X), (float)Math.Pow(target.Y, described.Y), 
						(float)Math.Pow(target.Z, described.Z), (float)Math.Pow(target.W, described.W));
			}
			return described * target;
		}
		public static Vector3 Evaluate(this ArithmeticRole role, Vector3 described, Vector3 target)
		{
			switch (role)
			{
				case ArithmeticRole.Addend:
					return target + described;
				case ArithmeticRole.Minuend:
					return described - target;
				case ArithmeticRole.Subtrahend:
					return target - described;
				case ArithmeticRole.Multiplier:
					return described * target;
				case ArithmeticRole.Divisor:
					return described / target;
				case ArithmeticRole.Dividend:
					return target / described;
				case ArithmeticRole.Exponent:
					return new Vector3((float)Math.Pow(target.X, described.X), (float)Math.Pow(target.Y, described.Y), (float)Math.Pow(target.Z, described.Z));
			}
			return described * target;
		}
	}
}
