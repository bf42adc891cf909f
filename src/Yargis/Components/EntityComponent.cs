using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
	/// <summary>
	/// A small component that gets attached to an entity.
	/// </summary>
	[ComponentDescriptor]
	public abstract class EntityComponent : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IGameSerializable
	{
		#region Fields

		/// <summary>
		/// The owner of this component.
		/// </summary>
		protected Entity _owner;

		#endregion

		#region Properties

		[Description("The name of the component.")]
		[Category("Common")]
		public string Name { get; set; }

		/// <summary>
		/// Whether or not this component is enabled.
		/// </summary>
		[DefaultValue(true)]
		[Category("Common")]
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the owner of the component.
		/// </summary>
		[Browsable(false)]
		public Entity Owner { [DebuggerStepThrough] get { return _owner; } set { _owner = value; OnOwnerChanged(); } }

		/// <summary>
		/// The <see cref="ComponentManager"/> that manages this component (obtained
		/// through the <see cref="Owner"/> property).
		/// </summary>
		[IgnoreDataMember]
		[Browsable(false)]
		public ComponentManager Manager { get { return Owner == null ? null : Owner.Components; } }

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected EntityComponent()
		{
			// Starts empty rather than null so ToString and editors never see a null name.
			Name = string.Empty;
			// Components are enabled by default; subclasses check this flag themselves in Update
			// and Draw.
			Enabled = true;
		}

		/// <summary>
		/// Only sets the name.
		/// </summary>
		/// <param name="name"></param>
		protected EntityComponent(string name)
			: this()
		{
			Name = name;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="toCopy">Component to be copied.</param>
		protected EntityComponent(EntityComponent toCopy)
		{
			Name = toCopy.Name;
			Enabled = toCopy.Enabled;
			// Assigned through the property, so the copy's OnOwnerChanged runs and subclasses
			// rebuild their owner-bound references for the shared owner.
			Owner = toCopy.Owner;
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static EntityComponent()
		{
			// Set once for all component types; ToString prefers the descriptor's friendly name
			// unless this is turned off.
			ToStringWithFriendly = true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Performs a deep copy.
		/// </summary>
		/// <returns>Deep copy of the component.</returns>
		public abstract IEntityComponent Copy();

		/// <summary>
		/// Initializes the component with its given <see cref="Owner"/>. It's recommended that
		/// this method is called by all subclasses by base.Initialize().
		/// </summary>
		/// <param name="owner">Owner of the component.</param>
		public virtual void Initialize(Entity owner)
		{
			// Goes through the Owner setter so OnOwnerChanged fires; overrides that skip
			// base.Initialize leave owner-bound references unset.
			Owner = owner;
		}

		/// <summary>
		/// Performs a game based update.
		/// </summary>
		public virtual void Update()
		{
		}

		/// <summary>
		/// Called before this datatype is serialized.
		/// </summary>
		public virtual void OnSerialize()
		{
		}

		/// <summary>
		/// Called after the object is deserialized completely.
		/// </summary>
		public virtual void OnDeserialize()
		{
		}

		/// <summary>
		/// Occurs when <see cref="Owner"/> has changed.
		/// </summary>
		protected virtual void OnOwnerChanged()
		{
		}

		/// <summary>
		/// Called when the component is added to a valid instance scene.
		/// </summary>
		public virtual void OnInstance()
		{

		}

		#endregion

		#region Overrides

		public static bool ToStringWithFriendly { get; set; }

		/// <summary>
		/// Returns a string with the instance name, the friendly or .NET type name and the enabled state.
		/// </summary>
		/// <returns>String representing this object.</returns>
		public override string ToString()
		{
			string enabledEx = Enabled ? string.Empty : "(disabled)";

			if (ToStringWithFriendly)
			{
				var att = this.GetType().GetCustomAttributes(typeof(ComponentDescriptorAttribute), false);
				// Only an attribute declared directly on this type counts, since inheritance is
				// not searched; otherwise the .NET type name is used.
				if (att.Length == 1)
				{
					var desc = att[0] as ComponentDescriptorAttribute;
					return string.Format("{0}: '{1}' {2}", Name, desc.FriendlyName, enabledEx);
				}
			}

			return string.Format("{0}: '{1}' {2}", Name, this.GetType().Name, enabledEx);
		}

		#endregion

		#region IDisposable pattern

		/// <summary>
		/// Whether this component is disposed or not.
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public bool IsDisposed { get; protected set; }

		/// <summary>
		/// Disposes the component and marks it as disposed.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Fake deconstructor.
		/// </summary>
		/// <param name="disposing">If true then Dispose was called. Otherwise
		/// the finalizer called Dispose.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Guard makes Dispose idempotent, so Destroy runs at most once even when Dispose is
			// called repeatedly.
			if (!IsDisposed)
			{
				if (disposing)
				{
					// Destroy only runs on an explicit Dispose, because other objects may already
					// be gone when a finalizer runs.
					Destroy();
				}

				IsDisposed = true;
			}
		}

		/// <summary>
		/// Called before this object dies.
		/// </summary>
		public virtual void Destroy()
		{
		}

		#endregion
	}
}
