using XEL;

using System.ComponentModel;
using System.Runtime.Serialization;

namespace Yargis.Components
{
    /// <summary>
    /// Referencers allow a single entity to alter another. Useful in many
    /// components.
    /// </summary>
    [TypeConverter(typeof(ComponentReferencerConverter))]
    [Newtonsoft.Json.JsonNoToString]
    public class ComponentReferencer<ComponentType> : IComponentReferencer where ComponentType : IEntityComponent
    {
        #region Instance Variables

        /// <summary>
        /// The component being stored.
        /// </summary>
        [IgnoreDataMember]
        protected ComponentType storage;

        /// <summary>
        /// The entity to reference with. 
        /// </summary>
        [IgnoreDataMember]
        protected Entity _owner;

        /// <summary>
        /// Only the name is serialized. The owner and the resolved component are rebuilt by Find
        /// after loading.
        /// </summary>
        private string _name;

        #endregion Instance Variables

        #region Constructors

        /// <summary>
        /// Default constructor sets owner to null.
        /// </summary>
        public ComponentReferencer() : base() { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The compnoent referencer to copy.</param>
        public ComponentReferencer(ComponentReferencer<ComponentType> toCopy) : this(toCopy.Name) { }

        /// <summary>
        /// Copies carry only the name, so the new referencer resolves its component again against
        /// the given owner.
        /// </summary>
        public ComponentReferencer(ComponentReferencer<ComponentType> toCopy, Entity owner) : this(toCopy.Name, owner) { }

        /// <summary>
        /// Sets the value directly.
        /// </summary>
        /// <param name="componentToReference">The component to reference.</param>
        public ComponentReferencer(ComponentType componentToReference)
        {
            // Setting Value also records the component's name, so the reference still resolves by
            // name after a copy.
            this.Value = componentToReference;
        }

        /// <summary>
        /// Creates a referencer using the name of the component to reference.
        /// </summary>
        /// <param name="name">The name of the component to reference.</param>
        public ComponentReferencer(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Creates a referencer using the name and Owner of the component to reference.
        /// </summary>
        /// <param name="name">The name of the component to reference.</param>
        /// <param name="owner">The Owner to use when finding a component.</param>
        public ComponentReferencer(string name, Entity owner)
            : this(name)
        {
            _owner = owner;
        }

        /// <summary>
        /// Creates a referencer using the Owner of the component to reference.
        /// </summary>
        /// <param name="owner">The Owner to use when finding a component.</param>
        public ComponentReferencer(Entity owner)
        {
            _owner = owner;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the internal component being stored.
        /// </summary>
        [IgnoreDataMember]
        public ComponentType Value
        {
            get
            {
                // Resolution is lazy and retried on every read while storage is null, so a missing
                // component costs one list scan per read.
                if (storage == null)
                    Find();
                return storage;
            }
            set
            {
                storage = value;
                // Assigning null clears the name too, after which Find picks the first component
                // of ComponentType.
                Name = (value == null) ? null : value.Name;
            }
        }

        [IgnoreDataMember]
        public IEntityComponent ValueI
        {
            get
            {
                if (storage == null)
                    Find();
                return storage;
            }
            set
            {
                // A value of another component type is ignored silently and the previous reference
                // is kept.
                if (value is ComponentType)
                    Value = (ComponentType)value;
            }
        }

        /// <summary>
        /// Gets or sets the Owner of the component to reference.
        /// </summary>
        [IgnoreDataMember]
        public Entity Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                // Changing the owner re-resolves straight away, replacing any component set
                // directly. Without an owner, Find leaves storage unchanged.
                Find();
            }
        }

        /// <summary>
        /// Gets or sets the name of the desired component to reference.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool HasValue
        {
            get
            {
                return Value != null;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Calls the finding algorithm and tries to locate the component referenced.
        /// </summary>
        public void Find()
        {
            // A null Name means "the first component of this type", not "no reference".
            if (Owner != null)
            {
                if (Name == null)
                    storage = Owner.Components.Get<ComponentType>();
                else
                    storage = Owner.Components.Get<ComponentType>(Name);
            }
        }

        public ComponentReferencer<ComponentType> Copy( )
        {
            // The copy keeps the name but not the owner, so it stays unresolved until an Owner is
            // assigned.
            return new ComponentReferencer<ComponentType>(this);
        }

        public IComponentReferencer CopyI()
        {
            return Copy();
        }

        public override string ToString()
        {
            return this.Name;
        }

        #endregion Methods

        #region Operators

        /// <summary>
        /// Gets the desired component.
        /// </summary>
        /// <param name="compToRef"></param>
        /// <returns></returns>
        public static implicit operator ComponentReferencer<ComponentType>(ComponentType compToRef)
        {
            return new ComponentReferencer<ComponentType>(compToRef);
        }

        /// <summary>
        /// Reading through the conversion resolves lazily, the same as Value.
        /// </summary>
        public static implicit operator ComponentType(ComponentReferencer<ComponentType> r)
        {
            return r.Value;
        }

        /// <summary>
        /// Only the name crosses between element types. The new referencer has no owner and no
        /// resolved component.
        /// </summary>
        public static implicit operator ComponentReferencer<ComponentType>(ComponentReferencer<IEntityComponent> r)
        {
            ComponentReferencer<ComponentType> converted = new ComponentReferencer<ComponentType>();
            converted.Name = r.Name;
            return converted;
        }

        public static implicit operator ComponentReferencer<IEntityComponent>(ComponentReferencer<ComponentType> r)
        {
            ComponentReferencer<IEntityComponent> converted = new ComponentReferencer<IEntityComponent>();
            converted.Name = r.Name;
            return converted;
        }

        #endregion Operators
    }
}
