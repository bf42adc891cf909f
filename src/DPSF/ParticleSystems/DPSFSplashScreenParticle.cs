using Microsoft.Xna.Framework;
using DPSF;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// The description of a single particle in the DPSF Splash Screen.
    /// </summary>
    public class DPSFSplashScreenParticle : DefaultAnimatedTexturedQuadParticle
    {
        /// <summary>
        /// The XYZ Coordinates where the Particle should be right before exploding (at _ImagePositionTime)
        /// </summary>
        public Vector3 ImagePosition;

        /// <summary>
        /// The Rotation of the Particle while it is still at the ImagePosition.
        /// </summary>
        public Quaternion ImageOrientation;

        /// <summary>
        /// The current rotation of the particle - will keep rotating it around while it is near the
        /// Image and slowly rotates back to the ImageOrientation as it gets closer.
        /// </summary>
        public Vector3 Rotation;
     

        /// <summary>
        /// If True, the particle should attempt to move to the ImagePosition.
        /// </summary>
        public bool IsGoingToImagePosition;

        /// <summary>
        /// If True, the particle has reached the ImagePosition.
        /// </summary>
        public bool IsImagePositionReached;

        /// <summary>
        /// If True, the particle has reached the ImageOrientation.
        /// </summary>
        public bool IsImageOrientationReached;

        /// <summary>
        /// The orientation of the particle before automatic movement.
        /// </summary>
        public Quaternion OrientationBeforeAutomaticMovement;


        /// <summary>
        /// Initializes the particle and resets it's position to the origin.
        /// </summary>
        public DPSFSplashScreenParticle() { this.Reset(); }

        /// <summary>
        /// Resets all the particle's data.
        /// </summary>
        public override void Reset()
        {
            // The base particle is reset first so its defaults are in place before this type's
            // fields are cleared.
            base.Reset();
            this.ImagePosition = Vector3.Zero;
            this.ImageOrientation = Quaternion.Identity;
            this.Rotation = Vector3.Zero;
            // Cleared so a reused particle does not begin already heading to, or sitting at, its
            // image position.
            this.IsGoingToImagePosition = this.IsImagePositionReached = this.IsImageOrientationReached = false;
            this.OrientationBeforeAutomaticMovement = Quaternion.Identity;
        }


        /// <summary>
        /// Copies another particle data (everything) except the Position and IsInitialized fields to 
        /// this particle.
        /// </summary>
        /// <param name="ParticleToCopy">The particle to copy the data from.</param>
        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            // The cast throws if the source is not a DPSFSplashScreenParticle, so particles of
            // this system can only be copied from their own kind.
            DPSFSplashScreenParticle par = (DPSFSplashScreenParticle)ParticleToCopy;
            base.CopyFrom(par);

            // Every field declared in this class must be copied here and reset in Reset, or
            // recycled particles will carry stale image state.
            this.ImagePosition = par.ImagePosition;
            this.ImageOrientation = par.ImageOrientation;
            this.Rotation = par.Rotation;
            this.IsGoingToImagePosition = par.IsGoingToImagePosition;
            this.IsImagePositionReached = par.IsImagePositionReached;
            this.IsImageOrientationReached = par.IsImageOrientationReached;
            this.OrientationBeforeAutomaticMovement = par.OrientationBeforeAutomaticMovement;
        }


    }
}
