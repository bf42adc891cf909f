/*
 * Child-holding emitter options that also track a last location and a steadiness value. LastLoc
 * uses a vector of NaN as its unset marker, set on construction, on copy and on destroy.
 */
namespace DPSF
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System.ComponentModel;

    public class EmitterOptionsLastLocChildrenTemplate : EmitterOptionsChildrenTemplate, IEmitterOptions, IEmitterOptionsLastLocation
    {
        public EmitterOptionsLastLocChildrenTemplate()
            : base()
        {
            LastLoc = new Vector3(float.NaN);
            // Steadiness defaults to 1; LastLoc starts unset.
            Steadiness = 1;
        }

        public EmitterOptionsLastLocChildrenTemplate(EmitterOptionsLastLocChildrenTemplate toCopy)
            : base(toCopy)
        {
            // Only Steadiness is copied, so a copy starts without a last location: its LastLoc is
            // the NaN "unset" marker.
            this.Steadiness = toCopy.Steadiness;
            this.LastLoc = new Vector3(float.NaN);
        }

        private float _steadiness;
        public float Steadiness
        {
            get { return _steadiness; }
            set { _steadiness = value; }
        }

        private Vector3 _lastLoc;
        /// <summary>
        /// Hidden from property grids, since it is runtime state rather than a setting.
        /// </summary>
        [Browsable(false)]
        public Vector3 LastLoc
        {
            get { return _lastLoc; }
            set { _lastLoc = value; }
        }

        public override IEmitterOptions Copy()
        {
            return new EmitterOptionsLastLocChildrenTemplate(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Runs after the emitter is removed and the children are destroyed, so reused options
            // start with no last location.
            this.LastLoc = new Vector3(float.NaN);
        }
    }
}
