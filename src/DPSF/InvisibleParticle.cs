/*
 * A no-display particle that only stores data: references to its emitter and that emitter's
 * options, an offset from the emitter, a free-form tag and a steadiness value.
 */
using Microsoft.Xna.Framework;

namespace DPSF
{
    public class InvisibleParticle : DefaultNoDisplayParticle, EmitterReferencedParticle
    {
        public InvisibleParticle() : base()
        {

        }

        private IEmitterOptions _Options;
        public IEmitterOptions Options
        {
            get { return _Options; }
            set { _Options = value; }
        }

        private ParticleEmitter _Emitter;
        public ParticleEmitter Emitter
        {
            get { return _Emitter; }
            set { _Emitter = value; }
        }

        /// <summary>
        /// Offset of this particle relative to its emitter's position.
        /// </summary>
        private Vector3 _vectorFromEmitter;
        public Vector3 VectorFromEmitter
        {
            get { return _vectorFromEmitter; }
            set { _vectorFromEmitter = value; }
        }

        /// <summary>
        /// Untyped slot for any data the user attaches.
        /// </summary>
        private object _tag;
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        private float _steadiness;
        public float Steadiness
        {
            get { return _steadiness; }
            set { _steadiness = value; }
        }
    }
}
