using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Melnovia.Components;

namespace Yargis.Components
{
	/// <summary>
	/// A collision component that is based on a ray. The position is fixed.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Fixed Ray", Description = "Defines a ray based collision bound at a fixed location.")]
	public class FixedRayCollisionComponent : RayCollisionComponent
	{
		private Vector3 position;

		/// <summary>
		/// Creates a default collision ray.
		/// </summary>
		public FixedRayCollisionComponent()
		{
			Position = Vector3.Zero;
			Direction = Vector3.Zero;
		}

		/// <summary>
		/// Constructor to create a ray of particular length.
		/// </summary>
		/// <param name="_position">The fixed position of the ray in world space.</param>
		/// <param name="_direction">The direction of the ray; its length sets the maximum distance.</param>
		public FixedRayCollisionComponent(Vector3 _position, Vector3 _direction)
		{
			Position = _position;
			Direction = _direction;
			// The Direction setter has already normalized the value and set MaxDist, so these two
			// lines repeat that work without changing the result.
			MaxDist = _direction.Length();
			Direction.Normalize();
		}

		public FixedRayCollisionComponent(FixedRayCollisionComponent toCopy)
			: base(toCopy)
		{
			Position = toCopy.Position;
		}

		/// <summary>
		/// Unlike the base ray, the position is stored here and does not follow the owner's world
		/// location.
		/// </summary>
		[Browsable(true)]
		public override Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}


		/// <summary>
		/// Where the ray is pointing.
		/// </summary>
		public override Vector3 Direction
		{
			get
			{
				return base.Direction;
			}
			set
			{
				float length;

				// Splits the vector into a unit direction and its length, so (0, 0, 5) becomes (0,
				// 0, 1) with MaxDist 5.
				base.Direction = MathExtensions.NormalizeSafelyAndLength(value, out length);
				MaxDist = length;
			}
		}

		public override IEntityComponent Copy()
		{
			return new FixedRayCollisionComponent(this);
		}
	}
}
