/*
 * Pulls textured quads toward the emitter with one attracting magnet. LoadEvents sets the
 * initializer, the per-particle events, the per-system UpdateMagnets event and automatic emission.
 * UpdateMagnets creates the magnet the first time it finds the magnet list empty. On every call it
 * then resizes the magnet from Radius and moves it onto the emitter. InitializeCharge spawns
 * particles inside a sphere of Radius around the emitter, coloured between Color and Color2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using DPSF;
using DPSF.ParticleSystems;

using Melnovia;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class PlasmaChargePS : DefaultTexturedQuadParticleSystem
    {
        /// <summary>
        /// Null until the first UpdateMagnets call adds it to MagnetList.
        /// </summary>
        MagnetPoint magnet;


        public PlasmaChargePS(Game game) : base(game) {}

        public Color Color { get; set; }

        public Color Color2 { get; set; }

        public float Radius { get; set; }

        public int Intensity { get; set; }

        public float Duration { get; set; }


        /// <summary>
        /// Additive blending brightens where quads overlap. With culling off, a quad stays visible
        /// from either side.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            this.RenderProperties.BlendState = BlendState.Additive;
            this.RenderProperties.RasterizerState.CullMode = CullMode.None;
        }


        public class ChargeState 
        {
        }


        public void LoadEvents()
        {
            // Set the initialization function
            this.ParticleInitializationFunction = InitializeCharge;

            // Set the particle events and add the events

            this.ParticleEvents.RemoveAllEvents();
            // Magnets adjust position and velocity before acceleration is applied. Fading and size
            // interpolation come after.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAccordingToMagnets);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityAccordingToMagnets);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);


            // A system event, so it runs once per update rather than once per particle.
            this.ParticleSystemEvents.AddEveryTimeEvent(UpdateMagnets);

            // Set the default position of the emitter and add more particles to it
            this.Emitter.PositionData.Position = new Vector3(0, 50, 0);
            this.Emitter.ParticlesPerSecond = 100;
            this.Emitter.EmitParticlesAutomatically = true;
        }

        public void UpdateMagnets(float time)
        {
            // A magnet is created only when the list is empty. The distances and force given here
            // are replaced just below on every call.
            if (MagnetList.Count == 0)
            {
                this.magnet = new MagnetPoint(Vector3.Zero, DefaultParticleSystemMagnet.MagnetModes.Attract, DefaultParticleSystemMagnet.DistanceFunctions.Linear,
                    0, this.Radius, 40, 0);
                MagnetList.Add(this.magnet);
            }
            
            // With Radius 20 the magnet works from 10 to 40 units away with a maximum force of 10.
            this.magnet.MinDistance = this.Radius / 2;
            this.magnet.MaxDistance = this.Radius * 2;
            this.magnet.MaxForce = this.Radius / 2;

            // Moves the magnet onto the emitter so particles are drawn to where the emitter is
            // now.
            this.magnet.PositionData.Position = this.Emitter.PositionData.Position;
        }

        public void InitializeCharge(DefaultTexturedQuadParticle particle)
        {
            particle.Lifetime = Rand.Float(0.5f, 2f);
            particle.Color = Rand.Color(Color, Color2);

            // A random unit direction scaled by Radius times a value in [0, 1]. With Radius 20,
            // the particle starts within 20 units of the emitter.
            Vector3 position = Rand.Float3Normal();

            particle.Position = position * Radius * Rand.Float(0f, 1f);

            particle.Position += this.Emitter.PositionData.Position;

            // The first random width, 0.1 to 1 times Radius, becomes the end size. A second random
            // width becomes the start size, so a particle may grow or shrink. With Radius 20, both
            // fall between 2 and 20.
            particle.ScaleToWidth(Rand.Float(0.1f, 1f) * Radius);
            particle.EndWidth = particle.Width;
            particle.EndHeight = particle.Height;

            particle.ScaleToWidth(Rand.Float(0.1f, 1f) * Radius);
            particle.StartWidth = particle.Width;
            particle.StartHeight = particle.Height;
        }

    }
}
