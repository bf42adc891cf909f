/*
 * A textured-quad particle that also stores an emitter-independent position, zeroed on reset and
 * carried over when one particle is copied from another.
 */
using System;
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    [Serializable()]
    public class BallParticle : DefaultTexturedQuadParticle
    {
        public Vector3 sEmitterIndependentPosition;

        #region "Constructor, Initialization, & Update Methods"

        //  Class Constructor
        public BallParticle()
        {
            // Running Reset here gives a new particle the same starting state as a recycled one.
            this.Reset();
        }

        public override void Reset()
        {
            //  Let the base class reset its variables first
            base.Reset();

            this.sEmitterIndependentPosition = Vector3.Zero;
        }

        #endregion

        #region "Class methods"

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            // The cast throws if the source particle is not a BallParticle.
            BallParticle cOtherBallParticle = (BallParticle)ParticleToCopy;

            base.CopyFrom(cOtherBallParticle);

            this.sEmitterIndependentPosition = cOtherBallParticle.sEmitterIndependentPosition;
        }
        #endregion
    }
}
