using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using DPSF;
using XEL;
using Yargis;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// This system shows how to make a fire ball.
    /// </summary>
    [Serializable]
    internal sealed partial class FireSwirlBallPS : DPSFDefaultSprite3DBillboardParticleSystem<SwirlParticle, DefaultSpriteParticleVertex>, IDPSFParticleSystem, IReinitializablePS
    {
        MagnetPoint magnet;
        private float totalTime = 0;
        public float Radius = 40;

        Vector3 prevLoc = Vector3.Zero;
        public float steadiness = 0.75f;

        // Constructor takes in a Game object and calls the Base
        public FireSwirlBallPS(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initializes all render properties to default settings.
        /// Overriding this allows you to change these default render properties.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            // Use additive blending
            this.RenderProperties.BlendState = BlendState.Additive;
            
        }

        public void Reinitialize()
        {
            // Reapplies the additive blend state along with the base render settings.
            this.InitializeRenderProperties();
        }

        // This method is called after initialization.
        protected override void AfterInitialize()
        {

        }

        // This method is called after the particle system is destroyed.
        protected override void AfterDestroy()
        {
        }

        // This method is called after the particle system is updated during Update().
        protected override void AfterUpdate(float dt)
        {
            // Recorded after the particles are updated, so the next frame's RotateEmitter measures
            // movement against this position.
            this.prevLoc = this.Emitter.PositionData.Position;
            totalTime += dt;
            // Any value assigned to steadiness is replaced by 1 at every update.
            steadiness = 1f;
            // The magnet is rebuilt from Radius every update, so a new Radius takes effect on the
            // next frame. Radius 40 gives MaxForce 40 and MaxDistance 160.
            this.magnet.DistanceFunction = DefaultParticleSystemMagnet.DistanceFunctions.LinearInverse;
            this.magnet.MaxForce = Radius;
            this.magnet.MinDistance = 0;
            this.magnet.MaxDistance = Radius * 4;
            this.magnet.Mode = DefaultParticleSystemMagnet.MagnetModes.Attract;
            this.magnet.PositionData.Position = this.Emitter.PositionData.Position;
        }

        // This method is called after the particle system is drawn during Draw().
        protected override void AfterDraw()
        {
        }


        // In AutoInitialize, you should initialize the particle system by calling one of the InitializeParticleSystem methods.
        // You can also set various other particle system options that will take affect when the particle system gets initialized.
        // This method gets called when the user specifies for the system to automatically initialize.
        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            // Set the initial and maximum number of particles of this system.
            this.InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 50000, @"DPSFSpriteSheet");
            
            this.Name = "Fire Swirl Ball";
            // Call the Emitter method.
            this.CreateEmitter();
            
            this.Emitter.ParticlesPerSecond = 500;
            
        }

        /// <summary>
        /// Sets the particle functions and events, and the magnet that keeps pulling the fire back
        /// toward the emitter (AfterUpdate keeps it on the emitter and sized by Radius).
        /// </summary>
        void CreateEmitter()
        {
            this.ParticleInitializationFunction = FireParticleInitialize;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityAccordingToMagnets);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(RotateEmitter);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);

            magnet = new MagnetPoint(Emitter.PositionData.Position, DefaultParticleSystemMagnet.MagnetModes.Attract,
                DefaultParticleSystemMagnet.DistanceFunctions.LinearInverse, 0, Radius * 4, Radius, 0);
            MagnetList.Add(magnet);
        }

        private float SinSquared(float offset, float speed)
        {
            // Returns sin²(totalTime * speed + offset), which always lies between 0 and 1 and
            // oscillates over time.
            return (float)(Math.Pow(Math.Sin(totalTime * speed + offset), 2));
        }



        #region Particle Emitter

        // Called when a particle is created
        public void FireParticleInitialize(SwirlParticle particle)
        {
            int angles = 16;
            Quaternion origLocationQuaternion = this.Emitter.OrientationData.Orientation;
            this.Emitter.OrientationData.Orientation = Quaternion.Identity;
            this.Emitter.OrientationData.Orientation = origLocationQuaternion;
           
            int yaw = XEL.Rand.Int(angles);
            int pitch = XEL.Rand.Int(angles);
            // Each step is 2π / 16, or 22.5 degrees, so spawn directions snap to a fixed grid on
            // the sphere.
            float radYaw = MathHelper.TwoPi / angles * yaw;
            float radPitch = MathHelper.TwoPi / angles * pitch;
            Vector3 spherePoint = DPSFHelper.PointOnSphere(radYaw, radPitch, Radius);
            
            // After the first spawn this replaces the rate of 500 set in AutoInitialize.
            this.Emitter.ParticlesPerSecond = 400;
            particle.Lifetime = RandomNumber.Between(1f, 4f);
           float distance = XEL.Rand.Float(Radius);
            Vector3 newPoint =
                Vector3.Normalize(spherePoint);
            particle.StartSize = Radius * XEL.Rand.Float(0.2f, 1);
            particle.EndSize = Radius * XEL.Rand.Float(0.1f, 0.4f);
            particle.Position = spherePoint;
            // The speed is up to 4 × Radius, so Radius 40 allows up to 160 units per second.
            particle.Velocity = Vector3.TransformNormal(newPoint, Matrix.CreateRotationZ(XEL.Rand.Float(MathHelper.TwoPi))) * XEL.Rand.Float(Radius) * 4;
            particle.Rotation = XEL.Rand.Angle();
            particle.RotationalVelocity = XEL.Rand.Angle(-0.5f, 0.5f);
            particle.RotationalAcceleration = XEL.Rand.Angle(-0.5f, 0.5f);

            // Give the particle some color
            particle.StartColor = XEL.Rand.Color(Color.Red, XEL.Rand.Color(Color.Red, Color.Yellow));
            particle.EndColor = XEL.Rand.Color(Color.Red, Color.Yellow);



            // Rotates about the origin before translating, so the emitter position itself is not
            // rotated.
            particle.Position = Vector3.Transform(particle.Position, this.Emitter.OrientationData.Orientation.ToMatrix());
            particle.Position += Emitter.PositionData.Position;

            particle.Visible = true;
        }

        // Called when a particle is updated
        public void FireParticleUpdate(SwirlParticle particle, float dt)
        {
            // Particles in these modes are placed on a sphere path every update, which overwrites
            // any velocity-based motion.
            if (particle.Mode < 4)
            {
                Vector3 pos = DPSFHelper.PointOnSphere(
                    MathHelper.SmoothStep(particle.StartYaw, particle.EndYaw, particle.NormalizedElapsedTime),
                    MathHelper.SmoothStep(particle.StartPitch, particle.EndPitch, particle.NormalizedElapsedTime),
                    MathHelper.SmoothStep(particle.StartRadius, particle.EndRadius, particle.NormalizedElapsedTime));
                // The quarter turn about Z is applied before the emitter orientation.
                pos = Vector3.Transform(pos, Matrix.CreateRotationZ(MathHelper.PiOver2));
                particle.Position = this.Emitter.PositionData.Position + Vector3.Transform(pos, this.Emitter.OrientationData.Orientation.ToMatrix());
            }
        }

        public void RotateEmitter(DPSFDefaultBaseParticle particle, float dt)
        {
            // Moves the particle by the emitter's travel since the last update. prevLoc is only
            // refreshed in AfterUpdate, so it still holds last frame's position here. With
            // steadiness 1 and dt equal to one target frame (1/60 s at 60 FPS), dt * TargetFPS is
            // 1 and the particle follows the full displacement.
            particle.Position += (this.Emitter.PositionData.Position - this.prevLoc) * this.steadiness * dt * ((YargisGame)this.Game).TargetFPS;
        }

        public Vector3 RandomPointBetweenTwoVectors()
        {
            Quaternion quat =
                Quaternion.CreateFromYawPitchRoll(
                RandomNumber.Between(-MathHelper.TwoPi, MathHelper.TwoPi),
                RandomNumber.Between(-MathHelper.TwoPi, MathHelper.TwoPi),
                RandomNumber.Between(-MathHelper.TwoPi, MathHelper.TwoPi));
            Vector3 offset = Vector3.Up * RandomNumber.Between(0, Radius);
            return CalculationHelp.AddToVector(Vector3.Zero, quat, offset);
        }
        #endregion
    }
}
