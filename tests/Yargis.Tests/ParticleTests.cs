using System.Collections.Generic;
using System.Linq;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Xunit;

namespace Yargis.Tests
{
    // Particles: the game's particle manager (YargisPSM) built as the game's load builds it, and a
    // shot's flashing light made from its particle template as the shot is made, placed by the
    // shot and run by the manager's updates: its rate, place, life and blink; a fireball's and a
    // zone's first particles; and a reward's floating text.
    public class ParticleTests
    {
        [Fact]
        public void ShotsFlashingLightFlashesWhereTheShotIsAndBlinks()
        {
            YargisGame game = TestGame.Get();
            YargisPSM oldParticles = Global.Particles;
            GameSession oldSession = Global.Session;
            try
            {
                game.GDM.ApplyChanges(); // the device the systems are made on
                Yargis.Components.SpriteComponent.LoadAllSprites(); // the logo's systems take their sprites
                Global.Particles = new YargisPSM();
                Global.Particles.InitializeAll(1f);
                Global.Session = new VSession(); // effects are made for a session's objects
                // The flashes as the game's particle events see them, after the system's own events.
                var flashes = new List<SpriteParticle>();
                Global.Particles.FlashingLight.ParticleEvents.AddEveryTimeEvent((p, t) => flashes.Add(p), 1);

                var type = new Entity("shot", CompFactory.World(), new ParticleTemplate(typeof(FlashingLightPS), new FlashingLightPSOptions { Size = 100, Life = 1, ParticlesPerSecond = 4 }));
                Entity shot = type.CreateInstance(XEL.Info3D.FromLocation(new Vector3(10, 20, 30)));
                for (int i = 0; i < 4; i++) // one flash per quarter second
                {
                    flashes.Clear();
                    shot.Update();
                    Global.Particles.UpdateAllParticleSystems(0.25f);
                }
                Assert.Equal(4, Global.Particles.FlashingLight.NumberOfActiveParticles);
                SpriteParticle oldest = flashes.OrderByDescending(p => p.ElapsedTime).First();
                Assert.Equal(new Vector2(10, 20), new Vector2(oldest.Position.X, oldest.Position.Y));
                Assert.Equal(1f, oldest.Lifetime);
                Assert.Equal(0.75f, oldest.NormalizedElapsedTime, 3);
                Assert.Equal(60f, oldest.Size, 3);   // second half of the blink: shrinking from 100 toward 20
                Assert.Equal(127, oldest.Color.A);   // and fading out
                SpriteParticle young = flashes.Single(p => p.NormalizedElapsedTime > 0.2f && p.NormalizedElapsedTime < 0.3f);
                Assert.Equal(60f, young.Size, 3);    // first half: growing from 20 toward 100
                Assert.Equal(140, young.Color.A);    // and fading in

                // The shot moves on: the oldest flash ends at its life, the next comes where the shot is
                // and the others keep to the shot.
                shot.GetComp<Yargis.Components.WorldComponent>().Location = new Vector3(15, 20, 30);
                shot.Update();
                Global.Particles.UpdateAllParticleSystems(0.25f);
                flashes.Clear();
                Global.Particles.UpdateAllParticleSystems(0f);
                Assert.Equal(4, flashes.Count);
                Assert.All(flashes, p => Assert.Equal(new Vector2(15, 20), new Vector2(p.Position.X, p.Position.Y)));

                // A fireball's first flames, made before its emitter has a last place, start where the
                // shot is; a zone keeps the density it was given.
                var flames = new List<SpriteParticle>();
                Global.Particles.SolarBurst.ParticleEvents.AddEveryTimeEvent((p, t) => flames.Add(p), 1);
                var fireball = new Entity("fireball", CompFactory.World(), new ParticleTemplate(typeof(FireBallPS), new FireBallPSOptions { Radius = 75 }));
                var zone = new Entity("zone", CompFactory.World(), new ParticleTemplate(typeof(ZonePS), new ZonePSOptions { BoxSize = new Vector3(500, 500, 0), Type = ZoneType.Box, Density = 1 }));
                Entity zoneShown = zone.CreateInstance(XEL.Info3D.FromLocation(Vector3.Zero));
                fireball.CreateInstance(XEL.Info3D.FromLocation(new Vector3(10, 20, 30))).Update();
                zoneShown.Update();
                Global.Particles.UpdateAllParticleSystems(0.25f);
                Global.Particles.UpdateAllParticleSystems(0f);
                Assert.NotEmpty(flames);
                Assert.All(flames, p => Assert.False(float.IsNaN(p.Position.X)));
                Assert.True(Global.Particles.Zone.NumberOfActiveParticles > 0);
                Assert.Equal(1f, ((ZonePSOptions)zoneShown.GetComp<ParticleEffect>().Options).Density);

                // A reward's text, as Player.Award shows it, floats up from where it is shown.
                var letters = new List<DefaultSprite3DBillboardTextureCoordinatesParticle>();
                Global.Particles.Text.ParticleEvents.AddEveryTimeEvent((p, t) => letters.Add(p), 1);
                Global.Particles.showText("+5", Vector3.Zero, Color.Gold, 1f);
                Global.Particles.UpdateAllParticleSystems(0.1f);
                Assert.Equal(2, letters.Count);
                Assert.All(letters, p => Assert.True(p.Position.Y > 0));
            }
            finally
            {
                Global.Particles = oldParticles;
                Global.Session = oldSession;
            }
        }
    }
}
