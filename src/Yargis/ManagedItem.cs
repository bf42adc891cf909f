using System;
using System.ComponentModel;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using XEL;

namespace Yargis
{
    ///<summary>
    ///ManagedItem wraps a named resource together with a persistent Info3D object and an alpha value.
    ///</summary>
    public class ManagedItem<ManagedType>
    {
        /// <summary>
        /// User defined name for the resource represented by this ManagedItem.
        /// </summary>
        [DefaultValue( "" )]
        [Description( "User defined name for this item.")]
        public string Name;

        /// <summary>
        /// Resource being managed; something like a SoundEffect, Song, or XMenu.
        /// Usually only read, so this is made public for cleaner client code.
        /// </summary>
        public ManagedType Value;

        /// <summary>
        /// Persistent object in 3D space.
        /// </summary>
        [XmlIgnore( )]
        [IgnoreDataMember()]
        public Info3D World;

        /// <summary>
        /// Step function for the managed item object to allow it to update World.
        /// </summary>
        public virtual void Update( TimeSpan time )
        {
            // UpdateAll takes elapsed seconds as a float, so a 16 ms step arrives as 0.016.
            World.UpdateAll( (float) time.TotalSeconds );
        }

        #region Binding
        [XmlIgnore( )]
        [IgnoreDataMember()]
        public float Alpha;
        /// <summary>
        /// This object can optionally be associated with another Entity class, in which case
        /// the ManagedItem should be destroyed when the BoundObject is destroyed.
        /// </summary>
        public Entity BoundObject;
        public bool HasBinding
        {
            get
            {
                return BoundObject!=null;
            }
        }
        /// <summary>
        /// An unbound item may always be destroyed; a bound one only once its BoundObject reports
        /// destroyed.
        /// </summary>
        public bool AllowDestroy
        {
            get
            { 
                return !HasBinding || ShouldDestroy; 
            }
        }
        public bool ShouldDestroy
        {
            get
            {
                // HasBinding is tested first so a null BoundObject is never dereferenced.
                return HasBinding && this.BoundObject.status == EntityStatus.destroyed;
            }
        }
        #endregion

        public ManagedItem()
        {
            this.Name = String.Empty;
            // Alpha starts at 1, the same value the shorter constructor chain passes.
            this.Alpha = 1;
            this.World = Info3D.Zero;
        }
        public ManagedItem( string name, ManagedType value ) : this(name,value,Info3D.Zero){ }
        public ManagedItem( string name, ManagedType value, Info3D offset ) : this(name,value,offset,1){ }
        public ManagedItem( string name, ManagedType value, Info3D offset, float alpha )
        {
            this.Name = name;
            this.Value = value;
            this.Alpha = alpha;
            this.World = offset;
        }

        /// <summary>
        /// Gets the managed type of the object.
        /// </summary>
        public Type Type
        {
            get
            {
                // Throws when Value is null, because GetType needs an instance.
                return this.Value.GetType();
            }
        }

        /// <summary>
        /// Cast to the original type indirectly
        /// </summary>
        /// <param name="obj"></param>
        public static implicit operator ManagedType( ManagedItem<ManagedType> obj )
        {
            // A null ManagedItem throws here instead of converting to a default value.
            return obj.Value;
        }
        public override string ToString()
        {
            return Name + ": " + Value.ToString();
        }
    }
}
