using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using XEL;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Fireworks: each emitter shoots shells (BasePerSec per second) that rise against gravity;
    /// when a shell burns out it bursts into MinExplosionParticles..MaxExplosionParticles sparks
    /// and leaves a few puffs of smoke. Each of the three particle kinds takes its start values
    /// from its own property set in FireworksPSOptions.
    /// </summary>
    [Serializable]
    public class FireworksPS : METexQuadPS<FireworksPSOptions>
    {
        enum Kind { Shell, Explosion, Smoke }

        /// <summary>
        /// Kept in each particle's Tag: what the particle is, and the friction that slows it.
        /// </summary>
        class FireworkTag
        {
            public Kind Kind;
            public float Friction;
        }

        struct Burst
        {
            public ParticleEmitter Emitter;
            public Vector3 Position;
        }

        // Kind and place of the particles added next; emitted particles are shells.
        Kind spawnKind = Kind.Shell;
        Vector3 spawnAt;
        readonly List<Burst> bursts = new List<Burst>();

        public FireworksPS(Game game)
            : base(game)
        {
        }

        protected override void Initialize()
        {
            PerformAutoInit("FireworksPS", "magickparticle2D", 1000, 10000, LoadEvents);
        }

        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeFireworkParticle;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateFireworkMotion);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
            this.ParticleEvents.AddEveryTimeEvent(DetectBurnedOutShell, 200);
        }

        public void InitializeFireworkParticle(TexQuadParticle p)
        {
            FireworksPSOptions ops = PHelp.SetUpParticle<FireworksPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops))
                return;

            YInitialPropertiesForQuad props;
            Vector3 origin;
            switch (spawnKind)
            {
                case Kind.Explosion:
                    props = ops.ExplosionProperties;
                    origin = spawnAt;
                    break;
                case Kind.Smoke:
                    props = ops.SmokeProperties;
                    origin = spawnAt;
                    break;
                default:
                    props = ops.FireworkProperties;
                    origin = Emitter.PositionData.Position;
                    break;
            }

            p.Lifetime = Rand.Float(props.LifetimeMin, props.LifetimeMax);
            p.Position = origin + Between(props.PositionMin, props.PositionMax);
            p.Velocity = Between(props.VelocityMin, props.VelocityMax);
            p.Acceleration = Between(props.AccelerationMin, props.AccelerationMax);
            p.ExternalForce = Between(props.ExternalForceMin, props.ExternalForceMax);

            Vector3 rotation = Between(props.RotationMin, props.RotationMax);
            p.Orientation = Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
            p.RotationalVelocity = Between(props.RotationalVelocityMin, props.RotationalVelocityMax);

            p.StartSize = p.Size = Rand.Float(props.StartSizeMin, props.StartSizeMax);
            p.EndSize = Rand.Float(props.EndSizeMin, props.EndSizeMax);

            p.StartColor = p.Color = Rand.Color(props.StartColorMin, props.StartColorMax);
            p.EndColor = Rand.Color(props.EndColorMin, props.EndColorMax);

            p.Tag = new FireworkTag { Kind = spawnKind, Friction = Rand.Float(props.FrictionMin, props.FrictionMax) };
            p.Visible = true;
        }

        static Vector3 Between(Vector3 min, Vector3 max)
        {
            return new Vector3(Rand.Float(min.X, max.X), Rand.Float(min.Y, max.Y), Rand.Float(min.Z, max.Z));
        }

        /// <summary>
        /// Acceleration and the external force (gravity) change the velocity; friction takes
        /// speed away until the particle stands still.
        /// </summary>
        public void UpdateFireworkMotion(TexQuadParticle p, float elapsed)
        {
            p.Velocity += (p.Acceleration + p.ExternalForce) * elapsed;

            FireworkTag tag = p.Tag as FireworkTag;
            if (tag != null && tag.Friction > 0)
            {
                float speed = p.Velocity.Length();
                float slowed = Math.Max(0, speed - tag.Friction * elapsed);
                p.Velocity = speed > 0 ? p.Velocity * (slowed / speed) : Vector3.Zero;
            }

            p.Position += p.Velocity * elapsed;
        }

        /// <summary>
        /// A shell in its last update (less than this update's time left to live) is queued to
        /// burst where it is.
        /// </summary>
        public void DetectBurnedOutShell(TexQuadParticle p, float elapsed)
        {
            FireworkTag tag = p.Tag as FireworkTag;
            if (tag == null || tag.Kind != Kind.Shell || p.Lifetime - p.ElapsedTime > elapsed)
                return;

            tag.Kind = Kind.Explosion;
            bursts.Add(new Burst { Emitter = p.Emitter, Position = p.Position });
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            base.AfterUpdate(fElapsedTimeInSeconds);
            this.UpdateMultipleLastLocations();

            if (bursts.Count == 0)
                return;

            ParticleEmitter current = Emitter;
            for (int i = 0; i < bursts.Count; i++)
            {
                Burst b = bursts[i];
                FireworksPSOptions ops = b.Emitter == null ? null : this.GetOptions(b.Emitter) as FireworksPSOptions;
                if (ops == null)
                    continue;

                Emitter = b.Emitter;
                spawnAt = b.Position;

                spawnKind = Kind.Explosion;
                AddParticles(Rand.Int(ops.MinExplosionParticles, ops.MaxExplosionParticles + 1));

                // A few puffs of smoke: one for every ten sparks.
                spawnKind = Kind.Smoke;
                AddParticles(1 + ops.MaxExplosionParticles / 10);
            }
            bursts.Clear();
            spawnKind = Kind.Shell;
            Emitter = current;
        }

        public override ParticleEmitter CreateEmitter(FireworksPSOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            e.ParticlesPerSecond = options.BasePerSec;
            return e;
        }
    }
}
