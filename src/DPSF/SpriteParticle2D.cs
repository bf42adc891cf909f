#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
// Like the Default Sprite Particle, but with public member variables
#endregion //File Description

#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion //Using Directives

namespace DPSF
{
    /// <summary>
    /// Adds emitter bookkeeping to DefaultSpriteParticle. Every member is a plain backing field
    /// behind a get/set property with no validation, so a null options or emitter and any
    /// steadiness value are stored exactly as given.
    /// </summary>
    public class SpriteParticle2D : DefaultSpriteParticle, EmitterReferencedParticle
    {
        private IEmitterOptions options;
        private ParticleEmitter emitter;
        /// <summary>
        /// Starts as the zero vector, and nothing in this class computes it; it holds whatever the
        /// last setter assigned.
        /// </summary>
        private Vector3 vectorFromEmitter;
        /// <summary>
        /// An untyped slot for caller data that this class itself never reads.
        /// </summary>
        private object tag;
        /// <summary>
        /// Defaults to 0 and has no range check.
        /// </summary>
        private float steadiness;

        #region Constructor

        /// <summary>
        /// Creates the Sprite particle that can be used in conjunction with ParticleEmitter and various particle effects
        /// </summary>
        public SpriteParticle2D()
        {
        }
        #endregion //Constructor
                
        public IEmitterOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public ParticleEmitter Emitter
        {
            get { return emitter; }
            set { emitter = value; }
        }

        public Vector3 VectorFromEmitter 
        {
            get { return vectorFromEmitter; } 
            set { vectorFromEmitter = value; } 
        }
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public float Steadiness
        {
            get { return steadiness; }
            set { steadiness = value; }
        }
    }
}
