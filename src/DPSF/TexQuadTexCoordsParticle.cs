#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
// Like the Default Textured Quad Texture Coordinates Particle, but with public member variables
#endregion //File Description

#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion //Using Directives

namespace DPSF
{
    /// <summary>
    /// Textured quad particle with texture coordinates and an emitter back reference. All fields
    /// start at their defaults and nothing in this class sets them.
    /// </summary>
    public class TexQuadTexCoordsParticle : DefaultTextureQuadTextureCoordinatesParticle, EmitterReferencedParticle
    {
       
        private IEmitterOptions options;
        private ParticleEmitter emitter;
        /// <summary>
        /// Offset from the emitter, stored as a Vector3 for every particle type.
        /// </summary>
        private Vector3 vectorFromEmitter;
        private object tag;
        private float steadiness;

        #region Constructor

        /// <summary>
        /// Creates the Sprite particle that can be used in conjunction with ParticleEmitter and various particle effects
        /// </summary>
        public TexQuadTexCoordsParticle()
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
