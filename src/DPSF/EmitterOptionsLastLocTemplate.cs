/*
 * Emitter options that track a last location and a steadiness value, without children. LastLoc
 * uses a vector of NaN as its unset marker, set on construction, on copy and on destroy.
 */
namespace DPSF
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System.ComponentModel;

    public class EmitterOptionsLastLocTemplate : EmitterOptionsTemplate, IEmitterOptions, IEmitterOptionsLastLocation
    {
        public EmitterOptionsLastLocTemplate()
            : base()
        {
            LastLoc = new Vector3(float.NaN);
            // Steadiness defaults to 1; LastLoc starts unset.
            Steadiness = 1;
        }

        public EmitterOptionsLastLocTemplate(EmitterOptionsLastLocTemplate toCopy)
            : base(toCopy)
        {
            // LastLoc is not copied; the copy's LastLoc starts at the NaN "unset" marker.
            this.LastLoc = new Vector3(float.NaN);
            this.Steadiness = toCopy.Steadiness;
        }

        private float _steadiness;
        public float Steadiness
        {
            get { return _steadiness; }
            set { _steadiness = value; }
        }

        private Vector3 _lastLoc;
        [Browsable(false)]
        public Vector3 LastLoc
        {
            get { return _lastLoc; }
            set { _lastLoc = value; }
        }

        public override IEmitterOptions Copy()
        {
            return new EmitterOptionsLastLocTemplate(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Runs after the emitter is removed, so reused options start with no last location.
            this.LastLoc = new Vector3(float.NaN);
        }
    }
}
