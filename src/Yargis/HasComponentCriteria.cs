/*
 * An entity criteria that matches when its ComponentSelector finds at least one component on the
 * entity; the constructors build that selector from another selector, a type or a name.
 */
using XEL;
using Yargis.Components;
using System.ComponentModel;

namespace Yargis
{
	/// <summary>
	/// An entity criteria that pivots on finding for a component on the target entity
	/// </summary>
	[CriteriaDescriptor( "Entity Has Component", "Matches based on an entity having a component that meets a filter."
	)]
	public class HasComponentCriteria : ICriteria<Entity>
	{
		ComponentSelector filter;

		public HasComponentCriteria()
		{
		}

		public HasComponentCriteria( HasComponentCriteria toCopy )
			: base( toCopy )
		{
			// The base constructor copies Exclusion; the filter is rebuilt as a new selector from
			// the source's, so the copy doesn't share the source's selector object.
			Filter = new ComponentSelector( toCopy.Filter );
		}

		public HasComponentCriteria( ComponentSelector filter )
		{
			Filter = filter;
		}

		public HasComponentCriteria( System.Type filter )
		{
			Filter = new ComponentSelector( filter );
		}

		public HasComponentCriteria( string name )
		{
			Filter = new ComponentSelector( name );
		}

		[DescriptionAttribute( "The filter that will be used to find the component on the target entity. This criteria matches when the target entity has a match for this filter." )]
		public ComponentSelector Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		public override ICriteria<Entity> Copy()
		{
			return new HasComponentCriteria( this );
		}

		protected override bool Matches( Entity obj )
		{
			// A null entity gives false here, before IsMatch applies Exclusion.
			return obj != null && Filter.First( obj.Components ) != null;
		}
	}
}
