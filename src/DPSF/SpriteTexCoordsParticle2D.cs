#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
// Like the Default Sprite Texture Coordinates Particle, but with public member variables
#endregion //File Description

#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion //Using Directives

namespace DPSF
{
    /// <summary>
    /// Layers the same five emitter-related fields onto DefaultSpriteTextureCoordinatesParticle.
    /// The constructor does nothing, so each field starts at its default: null options, emitter and
    /// tag, a zero vector and zero steadiness.
    /// </summary>
    public class SpriteTexCoordsParticle2D : DefaultSpriteTextureCoordinatesParticle, EmitterReferencedParticle
    {
        private IEmitterOptions options;
        /// <summary>
        /// Held only as a reference; the setter just assigns, so the emitter is not told when it
        /// changes.
        /// </summary>
        private ParticleEmitter emitter;
        private Vector3 vectorFromEmitter;
        private object tag;
        private float steadiness;

        #region Constructor

        /// <summary>
        /// Creates the Sprite particle that can be used in conjunction with ParticleEmitter and various particle effects
        /// </summary>
        public SpriteTexCoordsParticle2D()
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
        /// Vector3 is a struct, so the getter returns a copy, and changing a component of that copy
        /// leaves the stored vector unchanged; assign a whole new vector instead.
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
        public float Steadiness
        {
            get { return steadiness; }
            set { steadiness = value; }
        }
    }
}
