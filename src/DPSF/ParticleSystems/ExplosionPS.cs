/*
 * Composite explosion system that owns five sub-systems and drives them together. InitSystems
 * creates and registers the sub-systems. CreateEmitter then gives each sub-system an emitter with
 * its own part options derived from the explosion options. Explode builds the options, creates the
 * emitters, fires every part through ExplodeAll and destroys the options straight after.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DPSF;
using DPSF.ParticleSystems;
using XEL;

namespace DPSF.ParticleSystems
{
    /// <summary>
    ///     Creates an explosion at the specified point given a radius, center, duration, intensity.
    /// </summary>
    [Serializable]
    public class ExplosionPS : BaseCompositePS<ExplosionOptions>
    {
        public ExplosionFireSmokePS FireSmoke;
        public ExplosionFlashPS Flash;
        public ExplosionRoundSparksPS RoundSparks;
        public ShockwavePS Shockwave;
        public ExplosionSparksPS SmokeTrails;

        public ExplosionPS(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Radius is size × 3 and intensity is truncated to int, as in ExplosionFlashPS.
        /// </summary>
        public void Explode(Vector3 explosionLocation, float size, float duration, float intensity,
            Color color, Color color2)
        {
            var options = new ExplosionOptions
            {
                Position = explosionLocation,
                Radius = size * 3,
                Duration = duration,
                Intensity = (int)intensity,

                Color = color,
                Color2 = color2
            };
            ParticleEmitter e = CreateEmitter(options);
            // Works on the options instance the emitter holds, which CreateEmitter has filled with
            // the five parts.
            options = ParticleSystemExtensions.GetOptions(this, e) as ExplosionOptions; 
            options.ExplodeAll(this);
            // Any exception thrown while destroying is discarded, so Explode returns normally once
            // the parts have fired.
            try { options.Destroy(); }
            catch { }
        }

        public void Explode(Vector3 location, float size, float duration, float intensity)
        {
            Explode(location, size, duration, intensity, Color.Red, Color.Yellow);
        }

        /// <summary>
        /// Uses duration 0.8 and intensity 12; Explode(location) adds size 100, so Radius is 300.
        /// Each part then bursts Intensity / 2 particles: 6 for RoundSparks and SmokeTrails, 4 for
        /// Flash (9 / 2) and 7 for FireSmoke.
        /// </summary>
        public void Explode(Vector3 location, float size)
        {
            Explode(location, size, 0.8f, 12f);
        }
        
        public void Explode(Vector3 location)
        {
            Explode(location, 100);
        }

        /// <summary>
        /// Each part options object is copied from the explosion options, given an emitter on its
        /// sub-system and added to Children. The sub-system fields must already be set by
        /// InitSystems, as they are used without null checks.
        /// </summary>
        public override ParticleEmitter CreateEmitter(ExplosionOptions options)
        {
            var emitter = PHelp.DefaultSetUpEmitter(this, options);
            emitter.PositionData.Position = options.Position;
            options.Flash = new ExplosionPartOptions(options);
            Flash.CreateEmitter(options.Flash);
            options.Children.Add(options.Flash);
            options.RoundSparks = new ExplosionPartOptions(options);
            RoundSparks.CreateEmitter(options.RoundSparks);
            options.Children.Add(options.RoundSparks);
            options.FireSmoke = new ExplosionPartOptions(options);
            FireSmoke.CreateEmitter(options.FireSmoke);
            options.Children.Add(options.FireSmoke);
            options.Shockwave = new ShockwaveOptions(options);
            Shockwave.CreateEmitter((IEmitterOptions)options.Shockwave);
            options.Children.Add(options.Shockwave);
            options.SmokeTrails = new ExplosionPartOptions(options);
            SmokeTrails.CreateEmitter(options.SmokeTrails);
            options.Children.Add(options.SmokeTrails);
            return emitter;
        }

        /// <summary>
        /// The same five instances are kept in the fields that CreateEmitter uses and added to
        /// Systems.
        /// </summary>
        public override void InitSystems()
        {
            FireSmoke = new ExplosionFireSmokePS(Game);
            Flash = new ExplosionFlashPS(Game);
            RoundSparks = new ExplosionRoundSparksPS(Game);
            Shockwave = new ShockwavePS(Game);
            SmokeTrails = new ExplosionSparksPS(Game);

            Systems.Add(FireSmoke);
            Systems.Add(Flash);
            Systems.Add(RoundSparks);
            Systems.Add(Shockwave);
            Systems.Add(SmokeTrails);
        }
    }
}
