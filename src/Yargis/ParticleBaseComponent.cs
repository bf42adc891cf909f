/*
 * A common base for components bound to a multiple-emitter particle system. It adds scaling on top
 * of the shared particle component base.
 */
using System;
using Yargis;
using Yargis.Components;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using br=Yargis.ByteReplace;

namespace Yargis
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particles", Description = "A component relating to DPSF particles. (Using Multiple Emitter Particle Systems)")]
	public abstract class ParticleBaseComponent : DPSFComponent<IMultipleEmitterPS>, ICopyable<IEntityComponent>, IDisposable,
												  IEntityComponent, IScalableComponent, IGameSerializable
	{
		protected ParticleBaseComponent () : base() {}

		protected ParticleBaseComponent (ParticleBaseComponent toCopy) : base(toCopy) {}

		public void ApplyScale(float scaleFactor)
		{
			// Only zone emitter options have a size to scale. Their BoxSize is multiplied, so a
			// factor of 2 doubles the zone's box; other option types are left unchanged.
			if(Options is ZonePSOptions)
				((ZonePSOptions) Options).BoxSize *= scaleFactor;
		}

		public int GetScaleOrdering()
		{
			// A fixed ordering value of 30 for this component among the scalable components.
			return 30;
		}
	}
}
