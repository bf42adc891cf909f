/*
 * Base for filters over one element type: subclasses supply Matches, and IsMatch inverts it when
 * Exclusion is set. First, Last, All and Predicate all go through IsMatch, so exclusion applies
 * everywhere. The + operator combines two criteria into a Selector, and ToString prefers a
 * friendly name from CriteriaDescriptorAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.Serialization;

using XEL;
using System.ComponentModel;

namespace Yargis
{
    /// <summary>
    /// The base criteria class for all criteria. Contains methods for checking object against this criteria.
    /// </summary>
    /// <typeparam name="SelectionType">The type of object this criteria will be run on</typeparam>
    public abstract class ICriteria<SelectionType> : ICopyable<ICriteria<SelectionType>>
    {
        bool exclusion;
        SelectionType user;

        protected ICriteria()
        {
        }

        protected ICriteria( ICriteria<SelectionType> toCopy )
        {
            // Only Exclusion is copied; User keeps its default in the copy.
            this.Exclusion = toCopy.Exclusion;
        }

        [Description( "When true, excludes objects when they match this criteria. When false, excludes objects that do not match this criteria." )]
        [DefaultValue( false )]
        public bool Exclusion
        {
            get { return exclusion; }
            set { exclusion = value; }
        }

        /// <summary>
        /// Kept out of serialization and hidden from property browsing.
        /// </summary>
        [IgnoreDataMember]
        [Browsable( false )]
        public SelectionType User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }

        public abstract ICriteria<SelectionType> Copy();

        public bool IsMatch( SelectionType obj )
        {
            // Example: with Exclusion true, an object for which Matches returns true gives false
            // and is left out.
            if( Exclusion )
            {
                return !Matches( obj );
            }
            else
            {
                return Matches( obj );
            }
        }

        protected abstract bool Matches( SelectionType obj );

        public virtual SelectionType First( IEnumerable<SelectionType> list )
        {
            foreach( var i in list )
            {
                if( IsMatch( i ) )
                {
                    return i;
                }
            }
            // With no match the type's default is returned (null for reference types), which can't
            // be told apart from a match that equals the default.
            return default( SelectionType );
        }
        public virtual SelectionType Last( IEnumerable<SelectionType> list )
        {
            // Enumerable.Reverse buffers the whole sequence, then scanning starts from the end.
            foreach( var i in list.Reverse() )
            {
                if( IsMatch( i ) )
                {
                    return i;
                }
            }
            return default( SelectionType );
        }
        public virtual List<SelectionType> All( IEnumerable<SelectionType> list )
        {
            List<SelectionType> toreturn = new List<SelectionType>();
            // This also scans from the end, so matches come back in reverse input order: for input
            // a, b, c that all match, the list is c, b, a.
            foreach( var i in list.Reverse() )
            {
                if( IsMatch( i ) )
                {
                    toreturn.Add( i );
                }
            }
            return toreturn;
        }

        [IgnoreDataMember]
        [Browsable( false )]
        public Predicate<SelectionType> Predicate
        {
            get { return new Predicate<SelectionType>( AsPredicate ); }
        }
        bool AsPredicate( SelectionType match )
        {
            return IsMatch( match );
        }

        /// <summary>
        /// Creates a selector with the two criteria
        /// </summary>
        public static Selector<SelectionType> operator +( ICriteria<SelectionType> crit1, ICriteria<SelectionType> crit2 )
        {
            return new Selector<SelectionType>( crit1, crit2 );
        }

        public override string ToString()
        {
            object[] o = GetType().GetCustomAttributes( typeof( CriteriaDescriptorAttribute ), false );
            // The friendly name is used only when exactly one such attribute is declared on the
            // concrete type itself and its FriendlyName isn't empty; otherwise object.ToString
            // gives the type name.
            if( o.Length == 1 )
            {
                CriteriaDescriptorAttribute att = o[ 0 ] as CriteriaDescriptorAttribute;
                if( !string.IsNullOrEmpty( att.FriendlyName ) )
                    return att.FriendlyName;
            }
            return base.ToString();
        }
    }
}
