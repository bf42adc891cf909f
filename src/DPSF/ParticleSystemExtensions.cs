/*
 * Adds helper operations to DPSF particle systems that run one emitter per options object, keeping
 * the options in a dictionary keyed by emitter ID. Emitters are walked by position in the emitter
 * collection's ID list, and an emitter without an options entry is skipped. Per-frame helpers
 * record each emitter's last location and pull emitter-referenced particles along with their
 * emitter. The clearing helpers destroy options before removing emitters and then recurse into
 * child systems. The manager overloads repeat the clearing over every registered system.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PlazSharp;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using XEL;
using Microsoft.Xna.Framework.Input;
using DPSF.ParticleSystems;
using Yargis;

namespace DPSF
{
    public static class ParticleSystemExtensions
    {
        public delegate void MultipleEmitterDelegate(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter);
        public delegate void MultipleEmitterIDDelegate(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter, int eID);
        public delegate void MultipleEmitterTimeDelegate(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter, float timeDif);

        /// <summary>
        /// A sequence holding just this one item, e.g. a single child system as a list of children.
        /// </summary>
        public static IEnumerable<T> ObjectAsEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static void UpdateMultipleLastLocations(this IMultipleEmitterPS ps)
        {
            ps.ForAllEmitters(UpdateLastLocation);
        }

        /// <summary>
        /// Requires the emitter's options to implement IEmitterOptionsLastLocation, because the
        /// result of the `as` cast is used without a check.
        /// </summary>
        public static void UpdateLastLocation(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter)
        {
            (options as IEmitterOptionsLastLocation).LastLoc = emitter.PositionData.Position;
        }

        /// <summary>
        /// The index is a position in the IDs list, not an emitter ID, so 0 gives the first emitter
        /// in list order whatever its ID is.
        /// </summary>
        public static ParticleEmitter Get(this ParticleEmitterCollection list, int _index)
        {
            return list[list.IDs[_index]];
        }

        public static IEmitterOptions GetOptions(this IMultipleEmitterPS ps, ParticleEmitter emitter)
        {
            // An OptionsParticleEmitter carries its own options, so the dictionary lookup by ID is
            // only used for plain emitters.
            if (emitter is OptionsParticleEmitter)
                return (emitter as OptionsParticleEmitter).Options;

            return ps.GetOptions(emitter.ID);
        }

        public static OptionsType GetOptions<OptionsType>(this IMultipleEmitterPS ps, ParticleEmitter emitter) where OptionsType : IEmitterOptions
        {
            // A direct cast, so options of a different type throw InvalidCastException rather than
            // returning null.
            return (OptionsType)ps.GetOptions(emitter);
        } 

        public static OptionsType GetOptions<OptionsType>(this IMultipleEmitterPS ps, int id) where OptionsType : IEmitterOptions
        {
            return (OptionsType)ps.GetOptions(id);
        }

        public static IEmitterOptions GetOptions(this IMultipleEmitterPS ps, int id)
        {
            // The ContainsKey check and the read run under one lock on the dictionary, so the
            // entry cannot be removed between them by code that takes the same lock; an unknown ID
            // returns null.
            lock (ps.Options)
            {
                if (ps.Options.ContainsKey(id))
                    return ps.Options[id];
            }

            return null;
        }

        public static void ForAllEmitters(this IMultipleEmitterPS ps, Action<IMultipleEmitterPS, IEmitterOptions, ParticleEmitter> action)
        {
            // Looks up each emitter by the ID at position i and calls the action only when that ID
            // has options. The two overloads below do the same and also pass the ID or the elapsed
            // time.
            for (int i = 0; i < ps.Emitters.Count; i++)
            {
                int id = ps.Emitters.IDs[i];
                if (ps.Options.ContainsKey(id))
                    action(ps, ps.Options[id], ps.Emitters[id]);
            }
        }

        public static void ForAllEmitters(this IMultipleEmitterPS ps, Action<IMultipleEmitterPS, IEmitterOptions, ParticleEmitter, int> action)
        {
            for (int i = 0; i < ps.Emitters.Count; i++)
            {
                int id = ps.Emitters.IDs[i];
                if (ps.Options.ContainsKey(id))
                    action(ps, ps.Options[id], ps.Emitters[id], id);
            }
        }

        public static void ForAllEmitters(this IMultipleEmitterPS ps, Action<IMultipleEmitterPS, IEmitterOptions, ParticleEmitter, float> action, float timeDif)
        {
            for (int i = 0; i < ps.Emitters.Count; i++)
            {
                int id = ps.Emitters.IDs[i];
                if (ps.Options.ContainsKey(id))
                    action(ps, ps.Options[id], ps.Emitters[id], timeDif);
            }
        }

        /// <summary>
        /// Only emitter-referenced particles are moved here. Position and the stored offset from
        /// the emitter get the same step, so the two stay consistent: velocity (10,0,0) over 0.5 s
        /// shifts both by (5,0,0).
        /// </summary>
        public static void MoveParticle(this IDPSFParticleSystem ps, DPSFDefaultBaseParticle p, float time)
        {
            if (p is EmitterReferencedParticle)
            {
                p.Position = p.Position + p.Velocity * time;

                (p as EmitterReferencedParticle).VectorFromEmitter += p.Velocity * time;
            }
        }

        public static void KeepSteadyDistanceBased(this IMultipleEmitterPS ps, DPSFDefaultBaseParticle particle, float time)
        {
            if (!(particle is EmitterReferencedParticle))
                return;

            EmitterReferencedParticle p = particle as EmitterReferencedParticle;

            if (p.Emitter == null)
                return;

            ParticleEmitter emitter = p.Emitter;

            Vector3 emitterLoc = emitter.PositionData.Position;
            Vector3 curParticleLoc = particle.Position;

            // The ideal spot is the emitter's current position plus the particle's offset from it.
            Vector3 ideal = ((emitterLoc + p.VectorFromEmitter));

            // Steadiness is the lerp amount: 1 snaps onto the ideal spot and 0 leaves the particle
            // where it is. From (0,0,0) toward (10,0,0) with 0.9 the particle moves to (9,0,0).
            if (p.Options is IEmitterOptionsLastLocation)
                particle.Position = Vector3.Lerp(curParticleLoc, ideal, (p.Options as IEmitterOptionsLastLocation).Steadiness);
        }

        public static void KeepSteadyMovementBased(this IMultipleEmitterPS ps, DPSFDefaultBaseParticle particle, float time)
        { 
            if (!(particle is EmitterReferencedParticle))
                return;

            EmitterReferencedParticle p = particle as EmitterReferencedParticle;

            if (p.Emitter == null)
                return;

            if (!(p.Emitter is OptionsParticleEmitter))
                return;

            OptionsParticleEmitter emitter = p.Emitter as OptionsParticleEmitter;

            Vector3 curParticleLoc = particle.Position;

            if (emitter.Movement.HasNaN())
                return;

            // Moves the particle by the emitter's own movement rather than toward a target, scaled
            // by the options' steadiness and the particle's steadiness. Movement (4,0,0) with 1.0
            // and 0.5 adds (2,0,0); options that do not track last location pass the movement
            // through unscaled.
            Vector3 ideal = emitter.Movement;

            if (emitter.Options is IEmitterOptionsLastLocation)
                ideal = ideal * (emitter.Options as IEmitterOptionsLastLocation).Steadiness * p.Steadiness;

            particle.Position = particle.Position + ideal;
        }

        public static void KeepSteady(this IMultipleEmitterPS ps, DPSFDefaultBaseParticle particle, float time)
        {
            // The movement-based variant is the one used; the distance-based variant is not called
            // from here.
            ps.KeepSteadyMovementBased(particle, time);
        }

        public static void ClearEmitters(this IDPSFParticleSystem ps)
        {
            if (ps is IMultipleEmitterPS)
            {
                var multipleEmitterPS = ps as IMultipleEmitterPS;

                // Options go first because DestroyOptions finds them by walking the emitter list,
                // which RemoveAll empties.
                multipleEmitterPS.DestroyOptions();
            }

            ps.Emitters.RemoveAll();

            if (ps is IParentPS)
            {
                var parentPS = ps as IParentPS;
                // Child systems are cleared recursively, so a tree of systems is emptied from its
                // root.
                foreach (var childPS in parentPS.ChildSystems)
                    ClearEmitters(childPS);
            }
        }

        internal static void DestroyOptions(this IMultipleEmitterPS ps)
        {
            for (int i = 0; i < ps.Emitters.Count; i++)
            {
                // Destroy is called only for options that belong to an emitter still in the list;
                // Clear then drops every entry, including ones with no emitter, without calling
                // Destroy on them.
                if (ps.Options.ContainsKey(ps.Emitters[ps.Emitters.IDs[i]].ID))
					ps.Options[ps.Emitters.IDs[i]].Destroy();
            }

            ps.Options.Clear();
        }

        public static void ClearEmitters(this ParticleSystemManager psm)
        {
            for (int i = 0; i < psm.ParticleSystems.Count; i++)
            {
                psm.ParticleSystems[i].ClearEmitters();
            }
        }

        public static void ClearParticles(this ParticleSystemManager psm)
        {
            for (int i = 0; i < psm.ParticleSystems.Count; i++)
            {
                psm.ParticleSystems[i].RemoveAllParticles();
            }
        }

        /// <summary>
        /// Removes only the options entry; RemoveEmitter below removes only the emitter, so
        /// dropping both takes two calls.
        /// </summary>
        public static void RemoveOptions(this IMultipleEmitterPS ps, int emitterID)
        {
            if (ps.Options.ContainsKey(emitterID))
                ps.Options.Remove(emitterID);
        }

        public static void RemoveEmitter(this IMultipleEmitterPS ps, int emitterID)
        {
            ps.Emitters.Remove(emitterID);
        }

        /// <summary>
        /// Reads the Particles property by reflection as an object array. Because this is an
        /// iterator, particles are hidden only as the result is enumerated; an unenumerated call
        /// changes nothing. Only particles that were visible are yielded.
        /// </summary>
        public static IEnumerable<DPSFDefaultBaseParticle> DisableAllParticles(this IDPSFParticleSystem ps)
        {
            var prop = ps.GetType().GetProperty("Particles");
            var particles = prop.GetValue(ps, null) as object[];
            foreach (object o in particles)
            {
                var particle = o as DPSFDefaultBaseParticle;
                if (particle.Visible)
                {
                    particle.Visible = false;
                    yield return particle;
                }
            }
        }
    }
}
