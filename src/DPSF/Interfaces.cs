using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace DPSF
{
    // A particle that keeps a reference to its emitter
    public interface EmitterReferencedParticle
    {
        /// <summary>
        /// Ties each particle to the options and emitter that spawned it.
        /// </summary>
        IEmitterOptions Options { get; set; }
        ParticleEmitter Emitter { get; set; }
        /// <summary>
        /// Offset of the particle from its emitter's position.
        /// </summary>
        Vector3 VectorFromEmitter { get; set; }
        object Tag { get; set; }
        float Steadiness { get; set; }
    }

    // Options of a single emitter
    [Newtonsoft.Json.JsonNoToString]
    public interface IEmitterOptions
    {
        /// <summary>
        /// Back-reference to the multi-emitter system that owns these options.
        /// </summary>
        IMultipleEmitterPS System { get; set; }
        ParticleEmitter Emitter { get; set; }
        void Destroy();
        /// <summary>
        /// Returns a separate set of options so one emitter's changes do not affect another.
        /// </summary>
        IEmitterOptions Copy();
    }

    // Emitter options that have child options
    public interface IEmitterOptionsChildren : IEmitterOptions
    {
        List<IEmitterOptions> Children { get; }
    }

    // Emitter options that track the last location
    public interface IEmitterOptionsLastLocation : IEmitterOptions
    {
        [Browsable(false)]
        Vector3 LastLoc { get; set; }
        float Steadiness { get; set; }
    }

    // A particle system with multiple emitters
    public interface IMultipleEmitterPS : IDPSFParticleSystem
    {
        /// <summary>
        /// Emitter options keyed by an integer ID.
        /// </summary>
        Dictionary<int, IEmitterOptions> Options { get; set; }
        ParticleEmitter CreateEmitter(IEmitterOptions options);
        Yargis.ParticleEffect CreateEffect(IEmitterOptions options);
    }

    // A particle system owning child systems
    public interface IParentPS : IDPSFParticleSystem
    {
        /// <summary>
        /// Child systems owned by this one.
        /// </summary>
        IEnumerable<IDPSFParticleSystem> ChildSystems { get; }
    }

    // A particle system whose quality can be tuned
    public interface IPerformanceTunablePS : IDPSFParticleSystem
    {
        /// <summary>
        /// A level value that lets the system lower its quality to save work.
        /// </summary>
        void SetPerformanceLevel(float performance);
    }

    // A particle system that can be reinitialized
    public interface IReinitializablePS : IDPSFParticleSystem
    {
        void Reinitialize();
    }
}
