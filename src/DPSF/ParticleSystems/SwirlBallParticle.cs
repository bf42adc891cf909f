using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XEL;
namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A sprite particle carrying extra position, ring and angle data for the swirl ball effect.
    /// </summary>
    [System.Serializable]
    public class SwirlBallParticle : SpriteParticle
    {


        /// <summary>
        /// Only Pos is cleared by Reset; RingNum, Num, Yaw and Pitch keep
        /// their old values when a particle is reused.
        /// </summary>
        public Vector3 Pos;
        public int RingNum;
        public int Num;
        public float Yaw;
        public float Pitch;

        public SwirlBallParticle() {
            this.Reset();
        }

        public override void Reset() {
            base.Reset();
            Pos = Vector3.Zero;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy) {
            var p = (SwirlBallParticle)ParticleToCopy;
            base.CopyFrom(p);
            Pos = p.Pos;
            RingNum = p.RingNum;
            Num = p.Num;
            Yaw = p.Yaw;
            Pitch = p.Pitch;
        }

    }

}
