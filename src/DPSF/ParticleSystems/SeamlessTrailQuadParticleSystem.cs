using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Textured quad trail whose head is at Position. The emission rate follows how fast the head
    /// moves (see UpdateParticleSystemDynamicallyUpdateParticlesEmittedBasedOnSpeed), so a fast
    /// head leaves as dense a trail as a slow one and the trail shows no gaps.
    /// </summary>
    [Serializable]
    public class SeamlessTrailQuadParticleSystem : DefaultTexturedQuadParticleSystem
    {
        Vector3 lastPosition;
        bool hasLastPosition;

        public SeamlessTrailQuadParticleSystem(Game game)
            : base(game)
        {
            TrailStartColor = Color.White;
            TrailEndColor = Color.White;
            TrailStartSize = 10;
            TrailEndSize = 1;
            NumberOfParticlesToEmitScale = 1f;
        }

        /// <summary>Head of the trail, where new particles are placed.</summary>
        public Vector3 Position { get; set; }

        public Color TrailStartColor { get; set; }
        public Color TrailEndColor { get; set; }
        public float TrailStartSize { get; set; }
        public float TrailEndSize { get; set; }

        /// <summary>
        /// Particles emitted per unit the head moves; 0.05 gives one particle every 20 units.
        /// </summary>
        public float NumberOfParticlesToEmitScale { get; set; }

        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            InitializeTexturedQuadParticleSystem(graphicsDevice, contentManager, 1000, 10000, UpdateVertexProperties, "Particles/2D/magickparticle2D");
            Name = "SeamlessTrailQuadParticleSystem";
        }

        /// <summary>
        /// Sets the emitter's rate from the distance the head moved since the last call, e.g. 200
        /// units in 0.1 s at scale 0.05 gives 100 particles per second.
        /// </summary>
        public void UpdateParticleSystemDynamicallyUpdateParticlesEmittedBasedOnSpeed(float elapsedTimeInSeconds)
        {
            if (hasLastPosition && elapsedTimeInSeconds > 0)
            {
                float distance = Vector3.Distance(Position, lastPosition);
                Emitter.ParticlesPerSecond = distance / elapsedTimeInSeconds * NumberOfParticlesToEmitScale;
            }
            lastPosition = Position;
            hasLastPosition = true;
        }
    }
}
