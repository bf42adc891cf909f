/*
 * Composite particle system built from three child systems (spinning rings, a plasma cloud and a
 * spark ball), each registered in Systems. CreateEmitter makes the composite's emitter, then gives
 * each child system its own copy of the options. The copies are linked into the parent options and
 * its Children list, so later radius or colour changes on the parent reach every part. InitSystems
 * must have run first because CreateEmitter uses the child references.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Audio;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class PlasmaBallPS : BaseCompositePS<PlasmaBallOptions>, IDPSFParticleSystem, IMultipleEmitterPS
    {
        /// <summary>
        /// Null until InitSystems runs; CreateEmitter depends on all three.
        /// </summary>
        public SpinningRingsPS Rings;
        public PlasmaCloudPS Cloud;
        public SparkBallPS Sparks;

        public PlasmaBallPS(Game game)
            : base(game)
        {

        }

        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            base.AutoInitialize(graphicsDevice, contentManager, spriteBatch);

            Name = "PS_PlasmaBall";

            LoadEvents();
        }

        /// <summary>
        /// Each child is kept as a field for CreateEmitter and also added to Systems.
        /// </summary>
        public override void InitSystems()
        {
            Rings = new SpinningRingsPS(Game);
            Systems.Add(Rings);

            Cloud = new PlasmaCloudPS(Game);
            Systems.Add(Cloud);

            Sparks = new SparkBallPS(Game);
            Systems.Add(Sparks);
        }

        public override ParticleEmitter CreateEmitter(PlasmaBallOptions options)
        {
            // The base call makes the composite's own emitter, which is the one returned.
            var emitter = base.CreateEmitter(options) as OptionsParticleEmitter;

            // Copy taken from the parent options; linking it as options.Sparks lets the parent's
            // Radius, MinColor and MaxColor setters update it later.
            var plasmaBallOptions = new PlasmaBallOptions(options);
            options.Sparks = plasmaBallOptions;
            Sparks.CreateEmitter(plasmaBallOptions);
            // Also recorded in Children, alongside the typed Sparks link.
            options.Children.Add(plasmaBallOptions);

            plasmaBallOptions = new PlasmaBallOptions(options);
            options.Cloud = plasmaBallOptions;
            Cloud.CreateEmitter(plasmaBallOptions);
            options.Children.Add(plasmaBallOptions);

            plasmaBallOptions = new PlasmaBallOptions(options);
            plasmaBallOptions = new PlasmaBallOptions(options);
            // Linked as Rings and used for the rings emitter, like the two parts above.
            options.Rings = plasmaBallOptions;
            Rings.CreateEmitter(plasmaBallOptions);
            options.Children.Add(plasmaBallOptions);

            return emitter;
        }
    }

}
