/*
 * Base emitter options that hold the owning system and the emitter. Destroying them removes that
 * emitter and its options from the system through PHelp. The copy constructor copies nothing, so a
 * copy has neither system nor emitter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;

namespace DPSF
{
    public class EmitterOptionsTemplate : IEmitterOptions
    {
        public EmitterOptionsTemplate()
        {
        }

        public EmitterOptionsTemplate(EmitterOptionsTemplate toCopy)
        {
        }

        private IMultipleEmitterPS _system;

        [Browsable(false)]
        public IMultipleEmitterPS System
        {
            get { return _system; }
            set { _system = value; }
        }

        private ParticleEmitter _Emitter;
        [Browsable(false)]
        public ParticleEmitter Emitter
        {
            get { return _Emitter; }
            set { _Emitter = value; }
        }

        public virtual void Destroy()
        {
            DestroySelfAndEmitter();
        }

        public void DestroySelfAndEmitter()
        {
            // With no system set, destroying does nothing.
            if (this.System != null)
                PHelp.RemoveEmitterAndOptions(this.System, Emitter.ID);
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        public virtual void Update()
        {

        }

        public virtual IEmitterOptions Copy()
        {
            return new EmitterOptionsTemplate(this);
        }
    }
}
