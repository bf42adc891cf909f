// Stand-in for DPSF's ParticleSystemManager: keeps particle systems and updates/draws them all.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// Holds particle systems in a list and passes each call on to every one of them. Update,
    /// AutoInitialize and Destroy loop over a copy of the list, so a system can be added or removed
    /// during that loop. Drawing goes through a stable insertion sort by DrawOrder, so systems with
    /// equal DrawOrder keep the order they were added in.
    /// </summary>
    public class ParticleSystemManager
    {
        private readonly List<IDPSFParticleSystem> _particleSystems = new List<IDPSFParticleSystem>();

        public ParticleSystemManager()
        {
        }

        /// <summary>The managed systems, in the order they were added.</summary>
        public List<IDPSFParticleSystem> ParticleSystems
        {
            get { return _particleSystems; }
        }

        public int TotalNumberOfParticlesAllocatedInMemory
        {
            get
            {
                int total = 0;
                foreach (IDPSFParticleSystem particleSystem in _particleSystems)
                    total += particleSystem.TotalNumberOfParticlesAllocatedInMemory;
                return total;
            }
        }

        /// <summary>Adds the system unless it is already managed.</summary>
        public void AddParticleSystem(IDPSFParticleSystem cParticleSystemToAdd)
        {
            if (cParticleSystemToAdd != null && !_particleSystems.Contains(cParticleSystemToAdd))
                _particleSystems.Add(cParticleSystemToAdd);
        }

        /// <summary>Stops managing the system (it is not destroyed).</summary>
        public bool RemoveParticleSystem(IDPSFParticleSystem cParticleSystemToRemove)
        {
            return _particleSystems.Remove(cParticleSystemToRemove);
        }

        public void RemoveAllParticleSystems()
        {
            _particleSystems.Clear();
        }

        public void DestroyAndRemoveAllParticleSystems()
        {
            foreach (IDPSFParticleSystem particleSystem in _particleSystems.ToArray())
                particleSystem.Destroy();
            _particleSystems.Clear();
        }

        public void AutoInitializeAllParticleSystems(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            foreach (IDPSFParticleSystem particleSystem in _particleSystems.ToArray())
                particleSystem.AutoInitialize(cGraphicsDevice, cContentManager, cSpriteBatch);
        }

        public void SetCameraPositionForAllParticleSystems(Vector3 cCameraPosition)
        {
            foreach (IDPSFParticleSystem particleSystem in _particleSystems)
                particleSystem.SetCameraPosition(cCameraPosition);
        }

        public void SetWorldViewProjectionMatricesForAllParticleSystems(Matrix cWorld, Matrix cView, Matrix cProjection)
        {
            foreach (IDPSFParticleSystem particleSystem in _particleSystems)
                particleSystem.SetWorldViewProjectionMatrices(cWorld, cView, cProjection);
        }

        public void UpdateAllParticleSystems(float fElapsedTimeInSeconds)
        {
            foreach (IDPSFParticleSystem particleSystem in _particleSystems.ToArray())
                particleSystem.Update(fElapsedTimeInSeconds);
        }

        /// <summary>Draws the systems by increasing DrawOrder (equal ones in the order they were added).</summary>
        public void DrawAllParticleSystems()
        {
            List<IDPSFParticleSystem> ordered = new List<IDPSFParticleSystem>(_particleSystems);
            for (int i = 1; i < ordered.Count; i++)
            {
                IDPSFParticleSystem item = ordered[i];
                int j = i - 1;
                while (j >= 0 && ordered[j].DrawOrder > item.DrawOrder)
                {
                    ordered[j + 1] = ordered[j];
                    j--;
                }
                ordered[j + 1] = item;
            }
            foreach (IDPSFParticleSystem particleSystem in ordered)
                particleSystem.Draw();
        }
    }
}
