/*
 * Ties one emitter of a shared multiple-emitter particle system to an entity. The emitter's
 * options live in the system's Options table under the emitter ID, so this component reads and
 * writes them there. Destroy removes the emitter, its options and the component itself. Update
 * calls Destroy once the owner is no longer alive. CreateTemplate captures the system type and a
 * copy of the options so the effect can be reused.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Yargis;
using Yargis.Components;
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using br=Yargis.ByteReplace;

namespace Yargis
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particles", Description = "Links a particle effect to an object.")]
	[System.ComponentModel.Browsable(false)]
	public class ParticleEffect : ParticleBaseComponent
	{
		public ParticleEffect () : base() {	}

		public ParticleEffect (ParticleEffect toCopy) : base(toCopy) {}

		public ParticleEffect (IMultipleEmitterPS system, ParticleEmitter em) : this()
		{
			System = system;
			Emitter = em; 
		}
		
		[IgnoreDataMember]
		public override IEmitterOptions Options
		{
			get
			{
				// Returns null when there is no system or when the system holds no options for
				// this emitter's ID.
				return (System == null || !System.Options.ContainsKey(Emitter.ID)) ? (null) : (System.Options[Emitter.ID]);
			}
			set
			{
				// Writes are dropped when no system is attached.
				if(System != null)
					System.Options[Emitter.ID] = value;
			}
		}
		
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			UpdatePosition();
		}

		public override void Update()
		{
			base.Update();
			if(Owner.status != EntityStatus.alive)
			{
				Destroy();
			}
		}
		
		/// <summary>
		/// Each cleanup step is guarded by its own null check, so an effect that was only partly
		/// set up can still be torn down.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			if(System != null)
				System.RemoveEmitter(Emitter.ID);
			if(Options != null)
				Options.Destroy();
			if(Manager != null)
				Manager.Remove(this);
		}

		public override void OnDeserialize()
		{
			// A deserialized effect is torn down and removed rather than kept.
			base.OnDeserialize();
			Destroy();
			Manager.Remove(this);
		}
		
		/// <summary>
		/// Returns a template able to be applied to other particles.
		/// </summary>
		public ParticleTemplate CreateTemplate()
		{
			IEmitterOptions ops = Options;
			// The template receives ops.Copy() rather than the live options object; when there are
			// no options, it receives null.
			ParticleTemplate template = new ParticleTemplate(System.GetType(), ops != null ? ops.Copy() : null);
			template.LockEmitterToObjectLocation = LockEmitterToObjectLocation;
			template.LockEmitterToObjectRotation = LockEmitterToObjectRotation;
			template.DrawAsComponent = DrawAsComponent;
			template.UpdateAsComponent = UpdateAsComponent;
			template.Name = Name;
			template.Adjust = Adjust;
			template.Alpha = Alpha;
			return template;
		}

	    public override IEntityComponent Copy()
        {
            return new ParticleEffect(this);
        }
	}
}
