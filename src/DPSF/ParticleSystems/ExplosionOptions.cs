/*
 * Options for a whole explosion. Besides its own radius, intensity, duration and colours, it holds
 * one part option set for each of five sub-effects, plus a Children list of them. The UpdateChild
 * methods push the parent's values down to the parts, with fixed adjustments for some. ExplodeAll
 * does that push before firing every part, and Destroy passes on to each part that is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    public class ExplosionOptions : ExplosionPartOptions, IEmitterOptions, IEmitterOptionsChildren
    {
        /// <summary>
        /// Filled by ExplosionPS.CreateEmitter; they stay null on options made any other way,
        /// including through Copy.
        /// </summary>
        public ExplosionPartOptions Shockwave, Flash, FireSmoke, RoundSparks, SmokeTrails;
        protected List<IEmitterOptions> _children = new List<IEmitterOptions>();

        public ExplosionOptions()
        {
        }

        /// <summary>
        /// Copies only the fields the ExplosionPartOptions copy constructor copies; the five parts
        /// stay null and Children starts empty.
        /// </summary>
        public ExplosionOptions(ExplosionOptions toCopy)
            : base(toCopy)
        {
        }

        public List<IEmitterOptions> Children
        {
            get { return _children; }
        }


        public override IEmitterOptions Copy()
        {
            return new ExplosionOptions(this);
        }

        /// <summary>
        /// Base options are destroyed first, then each part that is not null.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (Shockwave != null)
                Shockwave.Destroy();
            if (FireSmoke != null)
                FireSmoke.Destroy();
            if (SmokeTrails != null)
                SmokeTrails.Destroy();
            if (Flash != null)
                Flash.Destroy();
            if (RoundSparks != null)
                RoundSparks.Destroy();
        }

        /// <summary>
        /// Shockwave gets 1.5 times the radius (300 becomes 450); every other part gets the same
        /// radius.
        /// </summary>
        public void UpdateChildRadius()
        {
            if (Shockwave != null)
                Shockwave.Radius = Radius * 1.5f;
            if (RoundSparks != null)
                RoundSparks.Radius = Radius;
            if (SmokeTrails != null)
                SmokeTrails.Radius = Radius;
            if (Flash != null)
                Flash.Radius = Radius;
            if (FireSmoke != null)
                FireSmoke.Radius = Radius;
        }
        /// <summary>
        /// Flash gets 80% and FireSmoke 120% of the intensity, truncated to int: 12 gives 9 (from
        /// 9.6) and 14 (from 14.4).
        /// </summary>
        public void UpdateChildIntensity()
        {
            if (Shockwave != null)
                Shockwave.Intensity = Intensity;
            if (RoundSparks != null)
                RoundSparks.Intensity = Intensity;
            if (SmokeTrails != null)
                SmokeTrails.Intensity = Intensity;
            if (Flash != null)
                Flash.Intensity = (int)(Intensity * .8);
            if (FireSmoke != null)
                FireSmoke.Intensity = (int)(Intensity * 1.2);
        }
        public void UpdateChildDuration()
        {
            if (Shockwave != null)
                Shockwave.Duration = Duration;
            if (RoundSparks != null)
                RoundSparks.Duration = Duration;
            if (SmokeTrails != null)
                SmokeTrails.Duration = Duration;
            if (Flash != null)
                Flash.Duration = Duration;
            if (FireSmoke != null)
                FireSmoke.Duration = Duration;
        }
        public void UpdateChildColor()
        {
            if (Shockwave != null)
                Shockwave.Color = Color;
            if (RoundSparks != null)
                RoundSparks.Color = Color;
            if (SmokeTrails != null)
                SmokeTrails.Color = Color;
            if (Flash != null)
                Flash.Color = Color;
            if (FireSmoke != null)
                FireSmoke.Color = Color;
        }
        public void UpdateChildColor2()
        {
            if (Shockwave != null)
                Shockwave.Color2 = Color2;
            if (RoundSparks != null)
                RoundSparks.Color2 = Color2;
            if (SmokeTrails != null)
                SmokeTrails.Color2 = Color2;
            if (Flash != null)
                Flash.Color2 = Color2;
            if (FireSmoke != null)
                FireSmoke.Color2 = Color2;
        }
        /// <summary>
        /// Each push sets a different field, so their order here does not change the result.
        /// </summary>
        public void UpdateChildDetails()
        {
            UpdateChildRadius();
            UpdateChildIntensity();
            UpdateChildDuration();
            UpdateChildColor();
            UpdateChildColor2();
        }
        /// <summary>
        /// All five parts must be set, as none is null-checked here. Details are pushed first so
        /// each burst uses the parent's current values.
        /// </summary>
        public void ExplodeAll(ExplosionPS ps)
        {
            UpdateChildDetails();
            Flash.Explode();
            FireSmoke.Explode();
            SmokeTrails.Explode();
            Shockwave.Explode();
            RoundSparks.Explode();
        }
    }
}
