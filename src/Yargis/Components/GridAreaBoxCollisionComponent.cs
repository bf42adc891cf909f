using System.Linq;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
	/// <summary>
	/// Defines a box in a fixed location to be used for collsion purporses.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Grid Box", Description = "Defines a bounding box at a fixed location for collisions.")]
	public class GridAreaBoxCollisionComponent : BoxCollisionComponent
	{
		/// <summary>
		/// Kept as a separate field, so the center stays fixed and does not follow the owner.
		/// </summary>
		private Vector3 center;

		#region Constructors

		/// <summary>
		/// Creates a default collision box.
		/// </summary>
		public GridAreaBoxCollisionComponent()
		{
			Center = Vector3.Zero;
		}

		/// <summary>
		/// Constructor to create a collision box from an existing box component.
		/// </summary>
		public GridAreaBoxCollisionComponent(GridAreaBoxCollisionComponent toCopy)
			: base(toCopy)
		{
			// Copied again after the base constructor so the box matches the source's exactly.
			Box = toCopy.Box;
		}

		/// <summary>
		/// Constructor to create a collision box from an existing bounding box.
		/// </summary>
		public GridAreaBoxCollisionComponent(BoundingBox box)
		{
			// The center is not set here, so it stays at its default of zero.
			Box = box;
		}

		#endregion

		/// <summary>
		/// The center of the collision box in world space.
		/// </summary>
		public override Vector3 Center
		{
			get
			{
				return center;
			}

			set
			{
				center = value;
			}
		}

		#region Copy

		/// <summary>
		/// Performs a deep copy.
		/// </summary>
		/// <returns>Deep copy of the component.</returns>
		public override IEntityComponent Copy()
		{
            return new GridAreaBoxCollisionComponent(this);
		}

		#endregion
	}
}
