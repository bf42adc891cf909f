/*
 * A particle emitter that carries its options and exposes its current position, last position and
 * movement. The last position comes from options implementing IEmitterOptionsLastLocation;
 * otherwise it is a NaN vector, so Movement is NaN until a last location is known.
 */
using Microsoft.Xna.Framework;

namespace DPSF
{
    public class OptionsParticleEmitter : ParticleEmitter
    {
        public IEmitterOptions Options;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OptionsParticleEmitter(IEmitterOptions ops)
        {
            this.Options = ops;
            // Position and orientation lerping is turned off at once, for the current and the next
            // update.
            this.LerpEmittersPositionAndOrientation = false;
            this.LerpEmittersPositionAndOrientationOnNextUpdate = false;
        }

        /// <summary>
        /// Copy Constructor.
        /// </summary>
        /// <param name="emit">The ParticleEmitter you want to copy from.</param>
        public OptionsParticleEmitter(ParticleEmitter emit)
            : base(emit)
        {
            // A copy shares the same options object; copying a plain ParticleEmitter leaves
            // Options null.
            OptionsParticleEmitter optionsEmitter = emit as OptionsParticleEmitter;
            if (optionsEmitter != null)
                this.Options = optionsEmitter.Options;
        }

        public Vector3 Position
        {
            get { return this.PositionData.Position; }
            set { this.PositionData.Position = value; }
        }

        public Vector3 LastPosition
        {
            get
            {
                if (Options != null && Options is IEmitterOptionsLastLocation)
                    return (Options as IEmitterOptionsLastLocation).LastLoc;
                return new Vector3(float.NaN);
            }
        }

        public Vector3 Movement
        {
            get
            {
                // Example: Position (2,0,0) and LastLoc (1,0,0) give Movement (1,0,0); an unset
                // LastLoc gives NaN in every component.
                return this.Position - this.LastPosition;
            }
        }
    }
}
