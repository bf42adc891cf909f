// Stand-in for DPSF's particle magnets: a real force that pulls or pushes particles.
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>
    /// A magnet acting on particles between MinDistance and MaxDistance from it, with a force of at
    /// most MaxForce shaped by DistanceFunction.
    /// </summary>
    public abstract class DefaultParticleSystemMagnet
    {
        public enum MagnetModes
        {
            /// <summary>Pulls particles towards the magnet.</summary>
            Attract,
            /// <summary>Pushes particles away from the magnet.</summary>
            Repel
        }

        public enum DistanceFunctions
        {
            /// <summary>The force grows linearly from 0 at MinDistance to MaxForce at MaxDistance.</summary>
            Linear,
            /// <summary>The force falls linearly from MaxForce at MinDistance to 0 at MaxDistance.</summary>
            LinearInverse
        }

        public MagnetModes Mode;
        public DistanceFunctions DistanceFunction;
        public float MinDistance;
        public float MaxDistance;
        public float MaxForce;
        public int MagnetID;

        protected DefaultParticleSystemMagnet(MagnetModes eMode, DistanceFunctions eDistanceFunction,
            float fMinDistance, float fMaxDistance, float fMaxForce, int iMagnetID)
        {
            Mode = eMode;
            DistanceFunction = eDistanceFunction;
            MinDistance = fMinDistance;
            MaxDistance = fMaxDistance;
            MaxForce = fMaxForce;
            MagnetID = iMagnetID;
        }

        /// <summary>The vector from the magnet to the given point.</summary>
        protected abstract Vector3 VectorFromMagnetTo(Vector3 position);

        /// <summary>The force the magnet puts on a particle at the given position.</summary>
        internal Vector3 ForceOn(Vector3 position)
        {
            Vector3 away = VectorFromMagnetTo(position);
            float distance = away.Length();
            if (distance <= 0f || distance < MinDistance || distance > MaxDistance)
                return Vector3.Zero;

            float range = MaxDistance - MinDistance;
            float normalized = range > 0f ? (distance - MinDistance) / range : 0f;
            float amount = DistanceFunction == DistanceFunctions.Linear ? normalized : 1f - normalized;
            Vector3 direction = away / distance;
            if (Mode == MagnetModes.Attract)
                direction = -direction;
            return direction * (MaxForce * amount);
        }
    }

    /// <summary>A magnet at a point.</summary>
    public class MagnetPoint : DefaultParticleSystemMagnet
    {
        public Position3D PositionData = new Position3D();

        public MagnetPoint(Vector3 sPosition, MagnetModes eMode, DistanceFunctions eDistanceFunction,
            float fMinDistance, float fMaxDistance, float fMaxForce, int iMagnetID)
            : base(eMode, eDistanceFunction, fMinDistance, fMaxDistance, fMaxForce, iMagnetID)
        {
            PositionData.Position = sPosition;
        }

        protected override Vector3 VectorFromMagnetTo(Vector3 position)
        {
            return position - PositionData.Position;
        }
    }
}
