#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
// Like the Default Textured Quad Particle, but with public member variables
#endregion //File Description

#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion //Using Directives

namespace DPSF
{
    /// <summary>
    /// Gives DefaultTexturedQuadParticle the same emitter-related fields as the sprite variants.
    /// Each property's getter and setter touch only its own field, so reading or writing one has no
    /// side effect on the others or on the base particle.
    /// </summary>
    public class TexQuadParticle : DefaultTexturedQuadParticle, EmitterReferencedParticle
    {
        private IEmitterOptions options;
        private ParticleEmitter emitter;
        private Vector3 vectorFromEmitter;
        private object tag;
        private float steadiness;

        #region Constructor

        /// <summary>
        /// Creates the Sprite particle that can be used in conjunction with ParticleEmitter and various particle effects
        /// </summary>
        public TexQuadParticle()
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
        
        /// <summary>
        /// The getter returns a copy of the struct, so only assigning the whole property changes
        /// the stored value.
        /// </summary>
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
        /// <summary>
        /// Stored as a raw float with no clamping, so negative, very large or NaN values are kept
        /// as given.
        /// </summary>
        public float Steadiness
        {
            get { return steadiness; }
            set { steadiness = value; }
        }
    }
}
