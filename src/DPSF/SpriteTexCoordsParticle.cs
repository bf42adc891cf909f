#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
// Like the Default Sprite 3D Billboard Texture Coordinates Particle, but with public member variables
#endregion //File Description

#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion //Using Directives

namespace DPSF
{
    /// <summary>
    /// Billboard texture-coordinate particle with the same emitter back reference as the other
    /// particle types. Options and Emitter are null until the emitting code assigns them, so
    /// readers must allow for null.
    /// </summary>
    public class SpriteTexCoordsParticle : DefaultSprite3DBillboardTextureCoordinatesParticle, EmitterReferencedParticle
    {
        private IEmitterOptions options;
        private ParticleEmitter emitter;
        /// <summary>
        /// Offset from the emitter, stored per particle so it can be read again on later updates.
        /// </summary>
        private Vector3 vectorFromEmitter;
        private object tag;
        private float steadiness;

        #region Constructor

        /// <summary>
        /// Creates the Sprite particle that can be used in conjunction with ParticleEmitter and various particle effects
        /// </summary>
        public SpriteTexCoordsParticle()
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
