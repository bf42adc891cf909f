using System;
using System.Collections.Generic;
using System.Linq;

namespace Yargis
{
	/// <summary>Filters based on the selected relationship of an entity to the current entity.</summary>
	[ CriteriaDescriptor( "Entity Relationship",
		"Matches based on how the target entity relates to this entity." ) ]
	public class RelationshipCriteria : ICriteria<Entity>
	{
		RelationshipType rel;

		/// <summary>Default constructor.</summary>
		public RelationshipCriteria()
			: base()
		{
		}

		/// <summary>Copy constructor.</summary>
		public RelationshipCriteria( RelationshipCriteria toCopy )
			: base( toCopy )
		{
			Rel = toCopy.Rel;
		}

		/// <summary>Construct a criteria given what type of relationship this is.</summary>
		public RelationshipCriteria( RelationshipType rel )
			: base()
		{
			Rel = rel;
		}

		/// <summary>New instance representing the Self relationship type.</summary>
		public static RelationshipCriteria Self
		{
			// Each access returns a new instance, so changing one never affects another.
			get
			{
				return new RelationshipCriteria( RelationshipType.Self );
			}
		}

		/// <summary>New instance representing the Parent relationship type.</summary>
		public static RelationshipCriteria Parent
		{
			get
			{
				return new RelationshipCriteria( RelationshipType.Parent );
			}
		}

		/// <summary>New instance representing the Children relationship type.</summary>
		public static RelationshipCriteria Children
		{
			get
			{
				return new RelationshipCriteria( RelationshipType.Children );
			}
		}

		/// <summary>The relationship the target entity will be evaluated based on.</summary>
		[System.ComponentModel.Description( "The relationship the target entity must have to match." )]
		public RelationshipType Rel { get { return rel; } set { rel = value; } }

		/// <summary>Copies this criteria.</summary>
		public override ICriteria<Entity> Copy()
		{
			return new RelationshipCriteria( this );
		}

		/// <summary>Converts a RelationshipCriteria into a RelationshipType automatically.</summary>
		public static implicit operator RelationshipType( RelationshipCriteria rel )
		{
			return rel.Rel;
		}

		/// <summary>Converts a RelationshipType into its criteria equivalent.</summary>
		public static implicit operator RelationshipCriteria( RelationshipType rel )
		{
			// Every conversion creates a new criteria instance.
			return new RelationshipCriteria( rel );
		}

		/// <summary>Evaluates a single entity.</summary>
		/// <returns>True if the given entity has a relationship described by Rel with the owner this criteria belongs to.</returns>
		protected override bool Matches( Entity obj )
		{
			if (obj == null)
				return false;

			switch ( Rel )
			{
				case RelationshipType.Parent:
					// Parent and Self use the Equals method of the User side. Children tests
					// membership in User.Objects.
					return User.Parent != null && User.Parent.Equals( obj );
				case RelationshipType.Children:
					return User.Objects.Contains( obj );
				case RelationshipType.Self:
				// Any unlisted value falls through to Self.
				default:
					return User.Equals( obj );
			}
		}

		/// <summary>Gets the first matching object from the collection.</summary>
		/// <returns>
		/// The first matching Single object from the list.
		/// <para>If Rel is Self, returns the User property.</para>
		/// <para>If Rel is Parent, returns the User.Parent property.</para>
		/// <para>If rel is Children, returns the first item in User.Objects.</para>
		/// </returns>
		public override Entity First( IEnumerable<Entity> list )
		{
			// The list argument is ignored; the result comes from User alone. With no User, the
			// result is null.
			if (User != null)
			{
				switch ( Rel )
				{
					case RelationshipType.Parent:
						return User.Parent;
					case RelationshipType.Children:
						return User.Objects.FirstOrDefault();
					case RelationshipType.Self:
					default:
						return User;
				}
			}
			return null;
		}

		/// <summary>Gets the last matching object from the collection.</summary>
		/// <returns>
		/// The last matching Single object from the list.
		/// <para>If Rel is Self, returns the User property.</para>
		/// <para>If Rel is Parent, returns the User.Parent property.</para>
		/// <para>If rel is Children, returns the last item in User.Objects.</para>
		/// </returns>
		public override Entity Last( IEnumerable<Entity> list )
		{
			// Like First, this ignores the list and answers from User directly.
			switch ( Rel )
			{
				case RelationshipType.Parent:
					return User.Parent;
				case RelationshipType.Children:
					return User.Objects.LastOrDefault();
				case RelationshipType.Self:
				default:
					return User;
			}
		}

		/// <summary>Gets all matching objects in the list.</summary>
		/// <returns>
		/// A list of matching objects from the list.
		/// <para>If Rel is Self, returns a list containing User.</para>
		/// <para>If Rel is Parent, returns List containing the entity's parent.</para>
		/// <para>If rel is Children, returns the User.Objects property.</para>
		/// </returns>
		public override List<Entity> All( IEnumerable<Entity> list )
		{
			// Parent and Self fill this new list. Children instead returns the list from
			// User.Objects itself, not a copy.
			List<Entity> ret = new List<Entity>();

			switch ( Rel )
			{
				case RelationshipType.Parent:
					if (User != null && User.Parent != null)
						ret.Add( User.Parent );
					break;
				case RelationshipType.Children:
					// When User or its Objects is null, the empty list is returned.
					if ((User != null) && (User.Objects != null))
						return User.Objects;
					break;
				case RelationshipType.Self:
				default:
					if (User != null)
						ret.Add( User );
					break;
			}

			return ret;
		}
	}
}
