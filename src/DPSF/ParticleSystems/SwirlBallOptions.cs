/*
 * Per-emitter settings for a swirl ball of rings. The constructors size the per-ring Pitch, Yaw
 * and RingColor arrays from NumRings. UpdateAngles advances the angles each frame, and
 * UpdateRingColors derives one shade per ring from BaseColor and BrightVar. The copy constructor
 * gives the new options arrays of their own rather than sharing the source's.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using XEL;
namespace DPSF.ParticleSystems
{
    public class SwirlBallOptions : EmitterOptionsTemplate
    {

        #region Constructors

        public SwirlBallOptions()
            : base()
        {
            Radius = 60;
            TotalParticles = 180;
            NumRings = 4;
            ColorVariance = 0.2f;
            BrightVar = 0.8f;
            CRing = 0;
            Num = 0;
            ParticlesPerSecond = 160;

            // The arrays are sized from NumRings, so NumRings must be set first. With the default
            // of 4 rings, the loop below gives yaws of 0, π/2, π and 3π/2 with zero pitch.
            Pitch = new Single[NumRings];
            Yaw = new Single[NumRings];

            RingColor = new Color[NumRings];

            for (int i = 0; i < NumRings; i++)
            {
                Pitch[i] = 0;
                Yaw[i] = AngleBetweenRings * i;
            }

            // BaseColor's field initializer has already run, so the ring shades start from Gray.
            UpdateRingColors();

        }

        /// <summary>
        /// Required method to properly implement options structure copying.
        /// </summary>
        /// <param name="toCopy">Operand.</param>
        public SwirlBallOptions(SwirlBallOptions toCopy)
            : base()
        {
            Radius = toCopy.Radius;
            TotalParticles = toCopy.TotalParticles;
            NumRings = toCopy.NumRings;
            ColorVariance = toCopy.ColorVariance;
            BrightVar = toCopy.BrightVar;
            CRing = toCopy.CRing;
            Num = toCopy.Num;
            ParticlesPerSecond = toCopy.ParticlesPerSecond;

            // Defaults are filled in first, so rings beyond the length of the source arrays keep
            // evenly spread yaws and zero pitch.
            Pitch = new Single[NumRings];
            Yaw = new Single[NumRings];

            RingColor = new Color[NumRings];

            for (int i = 0; i < NumRings; i++)
            {
                Pitch[i] = 0;
                Yaw[i] = AngleBetweenRings * i;
            }

            // Only as many entries as both arrays hold are copied, so a source with a different
            // ring count cannot index past either array.
            for (int i = 0; i < toCopy.Pitch.Length && i < this.NumRings; i++)
            {
                Pitch[i] = toCopy.Pitch[i];
            }

            for (int i = 0; i < toCopy.Yaw.Length && i < this.NumRings; i++)
            {
                Yaw[i] = toCopy.Yaw[i];
            }

            // Assigned last because the setter rebuilds RingColor from the NumRings and BrightVar
            // copied above; RingColor itself is never copied.
            BaseColor = toCopy.BaseColor;
        }

        #endregion

        #region Public Properties

        private int _Radius;
        public int Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }

        private int _TotalParticles;
        public int TotalParticles
        {
            get { return _TotalParticles; }
            set { _TotalParticles = value; }
        }

        private int _NumRings;
        public int NumRings
        {
            get { return _NumRings; }
            set { _NumRings = value; }
        }

        private float[] _Pitch;
        public float[] Pitch
        {
            get { return _Pitch; }
            set { _Pitch = value; }
        }

        private float[] _Yaw;
        public float[] Yaw
        {
            get { return _Yaw; }
            set { _Yaw = value; }
        }

        public Color[] RingColor;

        /// <summary>
        /// The setter below recomputes every ring shade whenever the base colour changes.
        /// </summary>
        private Color _BaseColor = Color.Gray;
        public Color BaseColor
        {
            get { return _BaseColor; }
            set
            {
                _BaseColor = value;
                UpdateRingColors();
            }
        }

        private float _ColorVariance;
        public float ColorVariance
        {
            get { return _ColorVariance; }
            set { _ColorVariance = value; }
        }

        private float _BrightVar;
        public float BrightVar
        {
            get { return _BrightVar; }
            set { _BrightVar = value; }
        }

        private int _CRing;
        public int CRing
        {
            get { return _CRing; }
            set { _CRing = value; }
        }

        private int _Num;
        public int Num
        {
            get { return _Num; }
            set { _Num = value; }
        }

        private int _ParticlesPerSecond;
        public int ParticlesPerSecond
        {
            get { return _ParticlesPerSecond; }
            set { _ParticlesPerSecond = value; }
        }

        /// <summary>
        /// Integer division drops any remainder, for example 180 / 4 = 45. A NumRings of zero
        /// throws DivideByZeroException here.
        /// </summary>
        public int ParticlesPerRing { get { return this.TotalParticles / this.NumRings; } }
        /// <summary>
        /// With the defaults this is 2π / 45, about 0.14 radians.
        /// </summary>
        public float AngleBetweenParticles { get { return MathHelper.TwoPi / this.ParticlesPerRing; } }
        public float AngleBetweenRings { get { return MathHelper.TwoPi / this.NumRings; } }

        #endregion

        #region Member Methods

        /// <summary>
        /// Updates the pitch and yaw for each ring.
        /// </summary>
        /// <param name="time">The elapsed time, in seconds, since the last frame.</param>
        public void UpdateAngles(float time)
        {
            for (int i = 0; i < this.NumRings; i++)
            {
                // Yaw turns at 8 and pitch at 4 radians per second, and neither value is wrapped.
                Yaw[i] += time * 8;
                Pitch[i] += time * 4;
            }
        }

        /// <summary>
        /// Updates the colors of each ring.
        /// </summary>
        public void UpdateRingColors()
        {
            // A new array is allocated on each call, so a changed NumRings takes effect here.
            // Pitch and Yaw are not resized.
            this.RingColor = new Color[NumRings];
            for (int i = 0; i < this.NumRings; i++)
            {
                // The offsets are spread evenly and centred below zero. For BrightVar 0.8 and 4
                // rings, step is 0.2 and the offsets passed to Add are -0.4, -0.2, 0 and 0.2.
                float step = this.BrightVar / this.NumRings;
                float offset = (step * i) - ((step * this.NumRings / 2));
                this.RingColor[i] = this.BaseColor.Add(offset);
            }
        }

        /// <summary>
        /// Required method to properly implement options structure copying.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            return new SwirlBallOptions(this);
        }

        #endregion

    }

}
