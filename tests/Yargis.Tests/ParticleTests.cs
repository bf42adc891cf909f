using System.Collections;
using System.Linq;
using System.Reflection;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Yargis.Tests
{
    // Issue 5 (DPSF): the game's flashing-light effect runs on the DPSF stand-in: its emitter's rate,
    // its own initialisation (place, life, size) and its blink and keep-steady events.
    public class ParticleTests
    {
        class DeviceServices : System.IServiceProvider, IGraphicsDeviceService
        {
            public GraphicsDevice GraphicsDevice { get; set; }
            public object GetService(System.Type t) { return t == typeof(IGraphicsDeviceService) ? this : null; }
        }

        static SpriteParticle[] Particles(FlashingLightPS ps)
        {
            // The stand-in keeps its live particles in a private list (DPSF exposes no accessor the game uses).
            for (System.Type t = ps.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField("_activeParticles", BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return ((IEnumerable)f.GetValue(ps)).Cast<SpriteParticle>().ToArray();
            }
            throw new System.MissingFieldException("_activeParticles");
        }

        [Fact]
        public void FlashingLightEmitsAtItsEmitterBlinksAndFollowsIt()
        {
            var services = new DeviceServices();
            services.GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef, new PresentationParameters());
            var ps = new FlashingLightPS(null);
            ps.AutoInitialize(services.GraphicsDevice, new ContentManager(services), null);

            var options = new FlashingLightPSOptions { Size = 100, Life = 1, ParticlesPerSecond = 4 };
            ParticleEmitter emitter = ps.CreateEmitter(options);
            emitter.PositionData.Position = new Vector3(10, 20, 30);

            for (int i = 0; i < 4; i++) ps.Update(0.25f); // one flash per quarter second
            Assert.Equal(4, ps.NumberOfActiveParticles);
            SpriteParticle oldest = Particles(ps).OrderByDescending(p => p.ElapsedTime).First();
            Assert.Equal(new Vector3(10, 20, 30), oldest.Position);
            Assert.Equal(1f, oldest.Lifetime);
            Assert.Equal(0.75f, oldest.NormalizedElapsedTime, 3);
            Assert.Equal(60f, oldest.Size, 3);   // second half of the blink: shrinking from 100 toward 20
            Assert.Equal(127, oldest.Color.A);   // and fading out

            // The emitter moves by (5,0,0) since its last location: the flashes move with it.
            options.LastLoc = emitter.PositionData.Position;
            emitter.PositionData.Position = new Vector3(15, 20, 30);
            ps.Update(0.25f);
            Assert.Equal(4, ps.NumberOfActiveParticles); // the oldest ended at its life, a new one came
            Assert.All(Particles(ps), p => Assert.Equal(new Vector3(15, 20, 30), p.Position));
        }
    }
}
