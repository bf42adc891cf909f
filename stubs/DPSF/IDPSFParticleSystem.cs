// Stand-in for DPSF's particle system interface and small settings types.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>What every particle system offers, whatever its particle and vertex types.</summary>
    public interface IDPSFParticleSystem
    {
        void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch);
        bool AddParticle();
        bool AddParticle(DPSFParticle cParticleToAdd);
        void RemoveAllParticles();
        void Update(float fElapsedTimeInSeconds);
        void Draw();
        void Destroy();
        void SetCameraPosition(Vector3 cameraPosition);
        void SetDefaultEffect();
        void SetWorldViewProjectionMatrices(Matrix cWorld, Matrix cView, Matrix cProjection);

        string ClassName { get; }
        ContentManager ContentManager { get; set; }
        ParticleEmitter Emitter { get; set; }
        ParticleEmitterCollection Emitters { get; }
        AutoMemoryManagerSettings AutoMemoryManagerSettings { get; }
        float InternalSimulationSpeed { get; set; }
        int MaxNumberOfParticlesAllowed { get; set; }
        int NumberOfActiveParticles { get; }
        int TotalNumberOfParticlesAllocatedInMemory { get; }
        int DrawOrder { get; set; }
        Matrix View { get; set; }
        Matrix Projection { get; set; }
    }

    /// <summary>How a particle system's memory may grow or shrink (kept as a setting only).</summary>
    public enum AutoMemoryManagerModes
    {
        Disabled,
        IncreaseOnly,
        DecreaseOnly,
        IncreaseAndDecrease
    }

    public class AutoMemoryManagerSettings
    {
        public AutoMemoryManagerModes MemoryManagementMode = AutoMemoryManagerModes.IncreaseAndDecrease;
    }

    /// <summary>What a particle system does when its own Lifetime (ParticleSystemEvents.LifetimeData) ends.</summary>
    public enum EndOfLifeOptions
    {
        /// <summary>Nothing: the system just keeps ageing.</summary>
        Normal,
        /// <summary>The system's age starts again at 0, so its timed events run again.</summary>
        Restart
    }

    /// <summary>Render states a particle system would draw with.</summary>
    public class RenderProperties
    {
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
    }

    /// <summary>Settings shared by all particle systems.</summary>
    public static class DPSFDefaultSettings
    {
        internal static GraphicsDevice SharedEffectsGraphicsDevice;

        /// <summary>The device the shared default effects are made on (nothing is drawn, so it is only kept).</summary>
        public static void SetGraphicsDeviceForSharedEffectsForAllParticleSystems(GraphicsDevice graphicsDevice)
        {
            SharedEffectsGraphicsDevice = graphicsDevice;
        }
    }
}
