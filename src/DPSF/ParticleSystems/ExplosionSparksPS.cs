/*
 * Spawns a burst of spark streaks for an explosion. Explode packs location, size, duration,
 * intensity and two colours into an options object, builds an emitter from it and triggers it.
 * InitializeParticleExplosion then sets up each particle from that emitter's options: a random
 * outward direction, a stretched quad aimed along its travel, and one of three texture strips.
 */
using System;
using Microsoft.Xna.Framework;

using DPSF;
using XEL;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class ExplosionSparksPS : METexQuadTexCoordsPS<ExplosionPartOptions>
    {
        public ExplosionSparksPS(Microsoft.Xna.Framework.Game game) : base(game){}

        /// <summary>
        /// Three strips, each 256 wide and 60 tall, taken from the fifth to seventh 64-pixel rows
        /// of the texture; the last one starts one pixel lower.
        /// </summary>
        static readonly Rectangle[] smokeTrailCoords = new[] { new Rectangle(0, (5-1)*64, 256, 60), new Rectangle(0, (6-1)*64, 256, 60), new Rectangle(0, (7-1)*64+1, 256, 60) };

        public void InitializeParticleExplosion(TexQuadTexCoordsParticle particle)
        {
            ExplosionPartOptions options = PHelp.SetUpParticle<ExplosionPartOptions>(this, particle);
            if (PHelp.EndOptionlessParticle(this, particle, options)) return;
            
            particle.Lifetime = options.Duration * Rand.Float(0.5f, 1f);
            particle.Color = Rand.Color(options.Color, options.Color2);
            
            // set position and velocity
            Vector3 direction = Rand.Float3Normal();
            // Offset and velocity share one unit direction, so each spark starts within 0.2 Radius
            // of the centre and flies straight out at 0.6 to 1.2 Radius.
            particle.Position = direction * options.Radius * Rand.Float(0, 0.2f);
            particle.Velocity = direction * options.Radius * Rand.Float(0.6f, 1.2f);
            
            // Pointing the right axis against the velocity lines the 8:1 streak up with its path.
            // With Explode(location), Radius is 600, so the end size uses a width of 480 and the
            // start size a width of 100 with triple height.
            particle.Right = -particle.Velocity;
            particle.Width = 8;
            particle.Height = 1;
            particle.ScaleToWidth(options.Radius * 0.8f);
            
            particle.EndWidth = particle.Width;
            particle.EndHeight = particle.Height;

            particle.ScaleToWidth(options.Radius/6);

            particle.StartWidth = particle.Width;
            particle.StartHeight = particle.Height * 3;

            Rectangle coords = smokeTrailCoords[Rand.Index(smokeTrailCoords)];
            particle.SetTextureCoordinates(coords, Texture.Width, Texture.Height);

            // Offsets are worked out around the origin and only then moved to the emitter.
            particle.Position += Emitter.PositionData.Position;
        }
        
        public void Explode(Vector3 explosionLocation, float size, float duration, float intensity, Color color, Color color2)
        {
            ExplosionOptions options = new ExplosionOptions
            {
                Position = explosionLocation, 
                Radius = size * 3, 
                Duration = duration, 
                Intensity = (int)intensity, 
                Color = color, 
                Color2 = color2
            };

            ParticleEmitter emitter = CreateEmitter(options);
            // Reads back the options stored for the new emitter, so Explode runs on that object
            // and not on the local initializer.
            options = this.GetOptions<ExplosionOptions>(emitter.ID);
            options.Explode();
        }

        public void Explode(Vector3 location, float size, float duration, float intensity) { Explode(location, size, duration, intensity, Color.Red, Color.Yellow); }
        public void Explode(Vector3 location, float size) { Explode(location, size, 0.8f, 12); }
        public void Explode(Vector3 location) { Explode(location, 200); }

        public override ParticleEmitter CreateEmitter(ExplosionPartOptions options) { return base.CreateEmitter(options); }

    }
}
