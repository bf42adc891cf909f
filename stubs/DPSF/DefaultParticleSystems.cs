// Stand-in for DPSF's default particle systems: initial properties, default update functions, magnets; draws nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>Base of the default particle systems, whose particles are DPSFDefaultBaseParticles.</summary>
    public abstract class DPSFDefaultBaseParticleSystem<Particle, Vertex> : DPSF<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        /// <summary>Magnets that pull or push particles through the ...AccordingToMagnets update functions.</summary>
        public List<DefaultParticleSystemMagnet> MagnetList = new List<DefaultParticleSystemMagnet>();

        protected DPSFDefaultBaseParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>Ranges new particles are given values from by InitializeParticleUsingInitialProperties.</summary>
        public class CInitialProperties
        {
            public float LifetimeMin = 1f;
            public float LifetimeMax = 1f;
            public Vector3 PositionMin;
            public Vector3 PositionMax;
            public Vector3 VelocityMin;
            public Vector3 VelocityMax;
            public Vector3 AccelerationMin;
            public Vector3 AccelerationMax;
            public Vector3 ExternalForceMin;
            public Vector3 ExternalForceMax;
            public float FrictionMin;
            public float FrictionMax;
            public Color StartColorMin = Color.White;
            public Color StartColorMax = Color.White;
            public Color EndColorMin = Color.White;
            public Color EndColorMax = Color.White;
            /// <summary>True: one random point on the line from min to max; false: each component on its own.</summary>
            public bool InterpolateBetweenMinAndMaxPosition;
            public bool InterpolateBetweenMinAndMaxVelocity;
            public bool InterpolateBetweenMinAndMaxAcceleration;
            public bool InterpolateBetweenMinAndMaxExternalForce;
            public bool InterpolateBetweenMinAndMaxColors;
            /// <summary>The emitter's position is added to the particle's.</summary>
            public bool PositionIsAffectedByEmittersPosition = true;
            /// <summary>The particle's velocity is turned by the emitter's orientation.</summary>
            public bool VelocityIsAffectedByEmittersOrientation = true;
        }

        /// <summary>Gives the particle its lifetime, motion and colours from the ranges.</summary>
        private protected void InitializeBaseParticle(DPSFDefaultBaseParticle particle, CInitialProperties properties)
        {
            RandomNumbers random = RandomNumber;
            particle.Lifetime = random.Between(properties.LifetimeMin, properties.LifetimeMax);
            particle.Position = RandomVector(properties.PositionMin, properties.PositionMax, properties.InterpolateBetweenMinAndMaxPosition);
            particle.Velocity = RandomVector(properties.VelocityMin, properties.VelocityMax, properties.InterpolateBetweenMinAndMaxVelocity);
            particle.Acceleration = RandomVector(properties.AccelerationMin, properties.AccelerationMax, properties.InterpolateBetweenMinAndMaxAcceleration);
            particle.ExternalForce = RandomVector(properties.ExternalForceMin, properties.ExternalForceMax, properties.InterpolateBetweenMinAndMaxExternalForce);
            particle.Friction = random.Between(properties.FrictionMin, properties.FrictionMax);
            particle.StartColor = RandomColor(properties.StartColorMin, properties.StartColorMax, properties.InterpolateBetweenMinAndMaxColors);
            particle.EndColor = RandomColor(properties.EndColorMin, properties.EndColorMax, properties.InterpolateBetweenMinAndMaxColors);
            particle.Color = particle.StartColor;

            if (Emitter != null)
            {
                if (properties.PositionIsAffectedByEmittersPosition)
                    particle.Position += Emitter.PositionData.Position;
                if (properties.VelocityIsAffectedByEmittersOrientation)
                    particle.Velocity = Vector3.Transform(particle.Velocity, Emitter.OrientationData.Orientation);
            }
        }

        private protected Vector3 RandomVector(Vector3 min, Vector3 max, bool interpolate)
        {
            if (interpolate)
                return Vector3.Lerp(min, max, RandomNumber.NextFloat());
            return new Vector3(RandomNumber.Between(min.X, max.X), RandomNumber.Between(min.Y, max.Y), RandomNumber.Between(min.Z, max.Z));
        }

        private Color RandomColor(Color min, Color max, bool interpolate)
        {
            if (interpolate)
                return DPSFHelper.LerpColor(min, max, RandomNumber.NextFloat());
            return new Color(
                (int)RandomNumber.Between(min.R, max.R), (int)RandomNumber.Between(min.G, max.G),
                (int)RandomNumber.Between(min.B, max.B), (int)RandomNumber.Between(min.A, max.A));
        }

        #region Default update functions

        protected void UpdateParticlePositionUsingVelocity(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        }

        protected void UpdateParticlePositionAndVelocityUsingAcceleration(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Velocity += cParticle.Acceleration * fElapsedTimeInSeconds;
            cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        }

        /// <summary>Color goes from StartColor to EndColor over the particle's life.</summary>
        protected void UpdateParticleColorUsingLerp(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Color = DPSFHelper.LerpColor(cParticle.StartColor, cParticle.EndColor, cParticle.NormalizedElapsedTime);
        }

        /// <summary>Fades in over the first 10% of the life and out over the last 10%.</summary>
        protected void UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            float t = cParticle.NormalizedElapsedTime;
            float alpha = t < 0.1f ? t / 0.1f : (t > 0.9f ? (1f - t) / 0.1f : 1f);
            cParticle.Color.A = ToByte(alpha);
        }

        /// <summary>Fades in over the first 10% of the life, then slowly out over the rest.</summary>
        protected void UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            float t = cParticle.NormalizedElapsedTime;
            float alpha = t < 0.1f ? t / 0.1f : 1f - (t - 0.1f) / 0.9f;
            cParticle.Color.A = ToByte(alpha);
        }

        /// <summary>Moves the particle by the magnets' forces.</summary>
        protected void UpdateParticlePositionAccordingToMagnets(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            foreach (DefaultParticleSystemMagnet magnet in MagnetList)
                cParticle.Position += magnet.ForceOn(cParticle.Position) * fElapsedTimeInSeconds;
        }

        /// <summary>Accelerates the particle by the magnets' forces.</summary>
        protected void UpdateParticleVelocityAccordingToMagnets(DPSFDefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
        {
            foreach (DefaultParticleSystemMagnet magnet in MagnetList)
                cParticle.Velocity += magnet.ForceOn(cParticle.Position) * fElapsedTimeInSeconds;
        }

        private static byte ToByte(float amount)
        {
            return (byte)(MathHelper.Clamp(amount, 0f, 1f) * 255f);
        }

        #endregion
    }

    /// <summary>Base of the 2D sprite particle systems.</summary>
    public abstract class DPSFDefaultSpriteParticleSystem<Particle, Vertex> : DPSFDefaultBaseParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        private CInitialPropertiesForSprite _initialProperties = new CInitialPropertiesForSprite();

        protected DPSFDefaultSpriteParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>Sprite ranges; StartSize/EndSize are used instead of width and height when not both 0.</summary>
        public class CInitialPropertiesForSprite : CInitialProperties
        {
            public float RotationMin;
            public float RotationMax;
            public float RotationalVelocityMin;
            public float RotationalVelocityMax;
            public float RotationalAccelerationMin;
            public float RotationalAccelerationMax;
            public float StartWidthMin = 10f;
            public float StartWidthMax = 10f;
            public float StartHeightMin = 10f;
            public float StartHeightMax = 10f;
            public float EndWidthMin = 10f;
            public float EndWidthMax = 10f;
            public float EndHeightMin = 10f;
            public float EndHeightMax = 10f;
            public float StartSizeMin;
            public float StartSizeMax;
            public float EndSizeMin;
            public float EndSizeMax;
        }

        public CInitialPropertiesForSprite InitialProperties
        {
            get { return _initialProperties; }
            set { _initialProperties = value; }
        }

        /// <summary>Sets a (sprite) particle up from InitialProperties.</summary>
        protected void InitializeParticleUsingInitialProperties(DPSFParticle cParticle)
        {
            DefaultSpriteParticle particle = (DefaultSpriteParticle)cParticle;
            CInitialPropertiesForSprite properties = _initialProperties;
            InitializeBaseParticle(particle, properties);
            particle.Rotation = RandomNumber.Between(properties.RotationMin, properties.RotationMax);
            particle.RotationalVelocity = RandomNumber.Between(properties.RotationalVelocityMin, properties.RotationalVelocityMax);
            particle.RotationalAcceleration = RandomNumber.Between(properties.RotationalAccelerationMin, properties.RotationalAccelerationMax);
            if (properties.StartSizeMin != 0f || properties.StartSizeMax != 0f)
                particle.StartSize = RandomNumber.Between(properties.StartSizeMin, properties.StartSizeMax);
            else
            {
                particle.StartWidth = RandomNumber.Between(properties.StartWidthMin, properties.StartWidthMax);
                particle.StartHeight = RandomNumber.Between(properties.StartHeightMin, properties.StartHeightMax);
            }
            if (properties.EndSizeMin != 0f || properties.EndSizeMax != 0f)
                particle.EndSize = RandomNumber.Between(properties.EndSizeMin, properties.EndSizeMax);
            else
            {
                particle.EndWidth = RandomNumber.Between(properties.EndWidthMin, properties.EndWidthMax);
                particle.EndHeight = RandomNumber.Between(properties.EndHeightMin, properties.EndHeightMax);
            }
            particle.Width = particle.StartWidth;
            particle.Height = particle.StartHeight;
        }

        protected void UpdateParticleRotationUsingRotationalVelocity(DefaultSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Rotation += cParticle.RotationalVelocity * fElapsedTimeInSeconds;
        }

        /// <summary>Width and height go from their start to their end values over the particle's life.</summary>
        protected void UpdateParticleWidthAndHeightUsingLerp(DefaultSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Width = MathHelper.Lerp(cParticle.StartWidth, cParticle.EndWidth, cParticle.NormalizedElapsedTime);
            cParticle.Height = MathHelper.Lerp(cParticle.StartHeight, cParticle.EndHeight, cParticle.NormalizedElapsedTime);
        }
    }

    /// <summary>Base of the sprite systems drawn as billboards in 3D, facing the camera.</summary>
    public abstract class DPSFDefaultSprite3DBillboardParticleSystem<Particle, Vertex> : DPSFDefaultSpriteParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        protected DPSFDefaultSprite3DBillboardParticleSystem(Game cGame) : base(cGame)
        {
        }

        public Vector3 CameraPosition { get; set; }

        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }
    }

    /// <summary>3D billboard sprite system whose particles show a rectangle of the texture.</summary>
    public abstract class DPSFDefaultSprite3DBillboardTextureCoordinates<Particle, Vertex> : DPSFDefaultSprite3DBillboardParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        protected DPSFDefaultSprite3DBillboardTextureCoordinates(Game cGame) : base(cGame)
        {
        }
    }

    /// <summary>Base of the quad particle systems (quads turned freely in 3D).</summary>
    public abstract class DPSFDefaultQuadParticleSystem<Particle, Vertex> : DPSFDefaultBaseParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        private CInitialPropertiesForQuad _initialProperties = new CInitialPropertiesForQuad();

        protected DPSFDefaultQuadParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>Quad ranges; rotations are (pitch, yaw, roll) in radians as X, Y, Z.</summary>
        public class CInitialPropertiesForQuad : CInitialProperties
        {
            public Vector3 RotationMin;
            public Vector3 RotationMax;
            public Vector3 RotationalVelocityMin;
            public Vector3 RotationalVelocityMax;
            public Vector3 RotationalAccelerationMin;
            public Vector3 RotationalAccelerationMax;
            public float StartWidthMin = 10f;
            public float StartWidthMax = 10f;
            public float StartHeightMin = 10f;
            public float StartHeightMax = 10f;
            public float EndWidthMin = 10f;
            public float EndWidthMax = 10f;
            public float EndHeightMin = 10f;
            public float EndHeightMax = 10f;
            public float StartSizeMin;
            public float StartSizeMax;
            public float EndSizeMin;
            public float EndSizeMax;
            public bool InterpolateBetweenMinAndMaxRotation;
            public bool InterpolateBetweenMinAndMaxRotationalVelocity;
            public bool InterpolateBetweenMinAndMaxRotationalAcceleration;
        }

        public CInitialPropertiesForQuad InitialProperties
        {
            get { return _initialProperties; }
            set { _initialProperties = value; }
        }

        public Vector3 CameraPosition { get; set; }

        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }

        /// <summary>Sets a (quad) particle up from InitialProperties.</summary>
        protected void InitializeParticleUsingInitialProperties(DPSFParticle cParticle)
        {
            DefaultQuadParticle particle = (DefaultQuadParticle)cParticle;
            CInitialPropertiesForQuad properties = _initialProperties;
            InitializeBaseParticle(particle, properties);
            Vector3 rotation = RandomVector(properties.RotationMin, properties.RotationMax, properties.InterpolateBetweenMinAndMaxRotation);
            particle.Orientation = Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
            particle.RotationalVelocity = RandomVector(properties.RotationalVelocityMin, properties.RotationalVelocityMax, properties.InterpolateBetweenMinAndMaxRotationalVelocity);
            particle.RotationalAcceleration = RandomVector(properties.RotationalAccelerationMin, properties.RotationalAccelerationMax, properties.InterpolateBetweenMinAndMaxRotationalAcceleration);
            if (properties.StartSizeMin != 0f || properties.StartSizeMax != 0f)
                particle.StartSize = RandomNumber.Between(properties.StartSizeMin, properties.StartSizeMax);
            else
            {
                particle.StartWidth = RandomNumber.Between(properties.StartWidthMin, properties.StartWidthMax);
                particle.StartHeight = RandomNumber.Between(properties.StartHeightMin, properties.StartHeightMax);
            }
            if (properties.EndSizeMin != 0f || properties.EndSizeMax != 0f)
                particle.EndSize = RandomNumber.Between(properties.EndSizeMin, properties.EndSizeMax);
            else
            {
                particle.EndWidth = RandomNumber.Between(properties.EndWidthMin, properties.EndWidthMax);
                particle.EndHeight = RandomNumber.Between(properties.EndHeightMin, properties.EndHeightMax);
            }
            particle.Width = particle.StartWidth;
            particle.Height = particle.StartHeight;
        }

        /// <summary>Turns the quad by its RotationalVelocity (pitch, yaw, roll per second).</summary>
        protected void UpdateParticleRotationUsingRotationalVelocity(DefaultQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            Vector3 turn = cParticle.RotationalVelocity * fElapsedTimeInSeconds;
            Quaternion rotation = Quaternion.CreateFromYawPitchRoll(turn.Y, turn.X, turn.Z);
            cParticle.Orientation = DPSFHelper.NormalizeOrientation(cParticle.Orientation * rotation);
        }

        /// <summary>Turns the quad's face towards CameraPosition.</summary>
        protected void UpdateParticleToFaceTheCamera(DefaultQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            Vector3 toCamera = CameraPosition - cParticle.Position;
            if (toCamera != Vector3.Zero)
                cParticle.Normal = Vector3.Normalize(toCamera);
        }

        /// <summary>Width and height go from their start to their end values over the particle's life.</summary>
        protected void UpdateParticleWidthAndHeightUsingLerp(DefaultQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Width = MathHelper.Lerp(cParticle.StartWidth, cParticle.EndWidth, cParticle.NormalizedElapsedTime);
            cParticle.Height = MathHelper.Lerp(cParticle.StartHeight, cParticle.EndHeight, cParticle.NormalizedElapsedTime);
        }
    }

    /// <summary>Base of the textured quad particle systems.</summary>
    public abstract class DPSFDefaultTexturedQuadParticleSystem<Particle, Vertex> : DPSFDefaultQuadParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        protected DPSFDefaultTexturedQuadParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>Would write the particle's corners into the vertex buffer; nothing is drawn here.</summary>
        protected virtual void UpdateVertexProperties(ref DefaultTexturedQuadParticleVertex[] cVertexBuffer, int iIndex, DPSFParticle Particle)
        {
        }
    }

    /// <summary>Textured quad system whose particles show a rectangle of the texture.</summary>
    public abstract class DPSFDefaultTexturedQuadTextureCoordinatesParticleSystem<Particle, Vertex> : DPSFDefaultTexturedQuadParticleSystem<Particle, Vertex>
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        protected DPSFDefaultTexturedQuadTextureCoordinatesParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    public abstract class DefaultSpriteTextureCoordinatesParticleSystem : DPSFDefaultSpriteParticleSystem<DefaultSpriteTextureCoordinatesParticle, DefaultSpriteParticleVertex>
    {
        protected DefaultSpriteTextureCoordinatesParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    public abstract class DefaultSprite3DBillboardParticleSystem : DPSFDefaultSprite3DBillboardParticleSystem<DefaultSprite3DBillboardParticle, DefaultSpriteParticleVertex>
    {
        protected DefaultSprite3DBillboardParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    public abstract class DefaultSprite3DBillboardTextureCoordinatesParticleSystem : DPSFDefaultSprite3DBillboardTextureCoordinates<DefaultSprite3DBillboardTextureCoordinatesParticle, DefaultSpriteParticleVertex>
    {
        protected DefaultSprite3DBillboardTextureCoordinatesParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    public abstract class DefaultTexturedQuadParticleSystem : DPSFDefaultTexturedQuadParticleSystem<DefaultTexturedQuadParticle, DefaultTexturedQuadParticleVertex>
    {
        protected DefaultTexturedQuadParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    /// <summary>A particle system whose particles are never drawn (used to drive other systems).</summary>
    public abstract class DefaultNoDisplayParticleSystem : DPSFDefaultBaseParticleSystem<DefaultNoDisplayParticle, DefaultNoDisplayParticleVertex>
    {
        protected DefaultNoDisplayParticleSystem(Game cGame) : base(cGame)
        {
        }
    }
}
