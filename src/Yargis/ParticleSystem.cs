using System;
using System.Collections.Generic;
using System.Linq;
using DPSF;
using System.Runtime.Serialization;
using System.ComponentModel;
using Yargis.Components;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Yargis
{
	/// <summary>
	/// Provides a basic Yargis entity component for DPSF particle systems.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particles", Description = "Links a particle effect to an object.")]
	[System.ComponentModel.Browsable(false)]
	public class ParticleSystem : DPSFComponent<IDPSFParticleSystem>
	{
		/// <summary>
		/// Creates a new Yargis Particle System component.
		/// </summary>
		public ParticleSystem() :
			base()
		{ }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public ParticleSystem(ParticleSystem toCopy) :
			base(toCopy)
		{ }

		/// <summary>
		/// Sets the name after the chained constructor has attached the system and its emitter.
		/// </summary>
		public ParticleSystem(string name, IDPSFParticleSystem system) : this(system)
		{
			this.Name = name;
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so base defaults apply before the system
		/// and emitter are attached.
		/// </summary>
		public ParticleSystem(IDPSFParticleSystem system) : this()
		{
			this.System = system;
			// The emitter is taken from the system itself, so the component drives the system's
			// own emitter and never builds a new one.
			this.Emitter = system.Emitter;
		}

		/// <summary>
		/// A reference to the particle system options.
		/// </summary>
		[IgnoreDataMember]
		public override IEmitterOptions Options
		{
			// Always null here, so callers that copy options through this property must check for
			// null.
			get
			{
				// No options for the basic system.
				return null;
			}
			// Writes are ignored, so options cannot be stored on this basic component.
			set
			{ }
		}

		public override void Update()
		{
			// The base update runs even on the frame where the owner is found inactive.
			base.Update();

			// Remove this system after being dead.
			if (Owner.status != EntityStatus.alive)
			{
				// Any owner status other than Active destroys the component, so a paused or ending
				// owner loses its effect as well.
				Destroy();
			}
		}

		public override void Destroy()
		{
			// Base teardown runs before removal from the manager.
			base.Destroy();

			// Manager may be null when the component was never added, so the removal is skipped in
			// that case.
			if (Manager != null)
			{
				Manager.Remove(this);
			}
		}

		public override void OnDeserialize()
		{
			base.OnDeserialize();
			// A deserialized system is destroyed straight away, so a particle effect is only
			// rebuilt through a template and never restored as is.
			Destroy();		// Systems can't be deserialized.
		}

		/// <summary>
		/// Creates a template for this system.
		/// </summary>
		public ParticleTemplate CreateTemplate()
		{
			// Options is always null on this class, so the template gets no options unless a
			// subclass overrides Options.
			IEmitterOptions ops = Options;
			ParticleTemplate template = new ParticleTemplate(this.System.GetType(), ops != null ? ops.Copy() : null);
			template.LockEmitterToObjectLocation = this.LockEmitterToObjectLocation;
			template.LockEmitterToObjectRotation = this.LockEmitterToObjectRotation;
			template.DrawAsComponent = this.DrawAsComponent;
			template.UpdateAsComponent = this.UpdateAsComponent;
			template.Name = this.Name;
			template.Adjust = this.Adjust;
			template.Alpha = this.Alpha;
			return template;
		}
		
		public override IEntityComponent Copy()
		{
			return new ParticleSystem(this);
		}
	}

	/// <summary>
	/// Holds what is needed to build a particle effect later; while CreatingTypes is set,
	/// OnInstance builds no effect.
	/// </summary>
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particle Template", Description = "Stores data needed to create a particle effect.")]
	public class ParticleTemplate : ParticleBaseComponent
	{
		/// <summary>
		/// The type of system to use for this emitter.
		/// </summary>
		private Type _SystemType;

		#region Static Members
		/// <summary>
		/// If > 0, there's active particle types in progress.
		/// </summary>
		public static int _CreatingTypes = 0;

		/// <summary>
		/// Gets or sets whether particle types are being registered for serialization.
		/// </summary>
		public static bool CreatingTypes
		{
			get
			{
				// This is a nesting counter, not a flag, so two sets of true need two sets of
				// false before it reads false again.
				return _CreatingTypes > 0;
			}
			set
			{
				// Each true must be paired with a false; an extra false drives the counter
				// negative and the getter reads false until the count climbs back above zero.
				if (value)
					_CreatingTypes++;
				else
					_CreatingTypes--;
			}
		}
		#endregion

		/// <summary>
		/// Creates a new template.
		/// </summary>
		public ParticleTemplate()
		{ }

		/// <summary>
		/// Creates a new particle template.
		/// </summary>
		/// <param name="name">The name of this template.</param>
		/// <param name="particleType">The type of system to use.</param>
		/// <param name="ops">The options to use when creating the system.</param>
		public ParticleTemplate(string name, Type particleType, IEmitterOptions ops) :
			this()
		{
			this.Name = name;
			this.SystemType = particleType;
			this.Options = ops;
			// A new template follows both the owner's location and its rotation, and is drawn but
			// not updated as a component.
			this.LockEmitterToObjectLocation = true;
			this.LockEmitterToObjectRotation = true;
			this.UpdateAsComponent = false;
			this.DrawAsComponent = true;
		}

		/// <summary>
		/// Creates a new particle template, but uses the base name.
		/// </summary>
		/// <param name="particleType">The type of system to use.</param>
		/// <param name="ops">The options to use when creating the system.</param>
		public ParticleTemplate(Type particleType, IEmitterOptions ops) :
			this(Strings.DefaultTemplateName, particleType, ops)
		{ }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public ParticleTemplate(ParticleTemplate toCopy) :
			base(toCopy)
		{
			SystemType = toCopy.SystemType;
			// Options are deep-copied so that edits on the copy leave the source template
			// untouched.
			if (toCopy.Options != null)
				Options = toCopy.Options.Copy();
		}

		/// <summary>
		/// The type of system to use for this emitter.
		/// </summary>
		[Browsable(false)]
		public Type SystemType
		{
			get
			{
				return _SystemType;
			}
			set
			{
				_SystemType = value;
			}
		}

		/// <summary>
		/// The type of system to use for this emitter as a string.
		/// </summary>
		[EditorParticleList()]
		public string Type
		{
			get
			{
				// When no type is set, the default template name is returned in place of a type
				// name.
				if (SystemType == null)
					return Strings.DefaultTemplateName;
				return SystemType.ToString();
			}

			set
			{
				// Get the type from the running assembly.
				SystemType = Assembly.GetAssembly(typeof(ParticleTemplate)).GetType(value, false, true);

				// Try to find the type if we still don't have it.
				if (SystemType == null)
				{
					// Each assembly is tried in order and the loop stops at the first match, so an
					// earlier assembly wins when two define the same name.
					for (int i = 0; i < ModLoader.SearchAssemblies.Count && SystemType == null; i++)
					{
						SystemType = ModLoader.SearchAssemblies[i].GetType(value, false, true);
					}
				}

				// Found nothing, don't continue.
				if (SystemType == null)
				{
					// For an unknown name, both the type and the options are cleared.
					Options = null;
					return;
				}
				
				// Move back up through the hierarchy looking for the default properties.
				Type current = SystemType;
				// Options are cleared before the search, so a type that has no defaults property
				// in its hierarchy leaves Options null.
				Options = null;
				while (current != null)
				{
					// Walks up the base types until one declares the defaults property; the
					// nearest declaring type is used.
					if (current.GetProperty(Strings.LoadDefaultOptionsPropertyName) != null)
						break;
					current = current.BaseType;
				}

				// If we found the static property, invoke the Defaults property and get the defaults.
				if (current != null)
				{
					// Invoked with a null target, so the property must be static.
					Options = (IEmitterOptions)current.GetProperty(Strings.LoadDefaultOptionsPropertyName).GetValue(null, null);
				}
			}
		}

		public override void Update()
		{ }

		public override void Draw()
		{ }
		
		/// <summary>
		/// Creates an effect from this template.
		/// </summary>
		/// <returns>The created effect, or null if an effect could not be created.</returns>
		public ParticleEffect CreateEffect()
		{
			// No particle manager, shouldn't have particles.
			if (Global.Particles == null)
				return null;

			// Try to create the particle system and emitter.
			IMultipleEmitterPS system = Global.Particles[this.SystemType] as IMultipleEmitterPS;
			// Returns null when the particle manager has no system for this type, that system
			// does not implement IMultipleEmitterPS, or the template has no options.
			if (system != null && Options != null)
			{
				// Create the effect and use options.
				ParticleEffect effect = system.CreateEffect(Options.Copy());
				effect.LockEmitterToObjectLocation = this.LockEmitterToObjectLocation;
				effect.LockEmitterToObjectRotation = this.LockEmitterToObjectRotation;
				effect.DrawAsComponent = this.DrawAsComponent;
				effect.UpdateAsComponent = this.UpdateAsComponent;
				effect.Name = this.Name;
				effect.Adjust = this.Adjust;
				effect.Alpha = this.Alpha;
				effect.Owner = this.Owner;
				return effect;
			}
			return null;
		}

		public override void OnInstance()
		{
			base.OnInstance();

            // No effect is created while types are being registered or while the debug flag turns
            // off new effects.
            if (Global.Session != null && !CreatingTypes && !Global.Game.DebugFlags[DebugFlag.NoNewParticleEffects])
            {
				// Only owners that have no parent get an effect, so child objects never spawn one
				// from their template.
				if (Enabled && Owner != null && Owner.Parent == null)
				{
					ParticleEffect e = CreateEffect();
					if (e != null)
						Manager.Add(e);
				}
			}
		}

		public override IEntityComponent Copy()
		{
			return new ParticleTemplate(this);
		}
	}
}
