/*
 * Builds one-shot shockwaves: a burst of flat ring quads sharing one centre, each facing a
 * different axis, that grow outward or, for an implosion, shrink inward. ShockwavePS.Explode turns
 * settings into an emitter, fetches the options stored for it and calls their Explode. In
 * ShockwaveOptions, Explode adds one particle per entry of AllowedAxes. Each particle is first set
 * up by InitializeParticleShockwave, which draws its lifetime, sizes and colours, and is then
 * given its axis and the explosion position. The events from LoadEvents resize, recolour and fade
 * it each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using CoreClasses;

namespace DPSF.ParticleSystems
{
    public class ShockwaveOptions:ExplosionPartOptions
    {
        public float Transparency = 0.9f ;
        public bool Implosion = false;
        public enum AxisSelection{Random, RandomFromAllowed,AllAllowed};
        public AxisSelection AxesSelect = AxisSelection.AllAllowed;
        /// <summary>
        /// One ring is created per entry.
        /// </summary>
        public List<Vector3> AllowedAxes = new List<Vector3>();
        bool _xBool, _yBool,_zBool, _xyBool,_xzBool, _yzBool,_xynBool, _xznBool,_yznBool;

        /// <summary>
        /// Fills AllowedAxes with nine normalized axes: the three coordinate axes, the three
        /// positive diagonals of the XY, XZ and YZ planes, and three diagonals with one negative
        /// component. An explosion therefore makes nine rings.
        /// </summary>
        public ShockwaveOptions()
        {
            
            // Reserves room for the nine axes added below.
            AllowedAxes.Capacity = Math.Max(AllowedAxes.Capacity,9);
            AllowedAxes.Add(Vector3.UnitX);
            AllowedAxes.Add(Vector3.UnitY);
            AllowedAxes.Add(Vector3.UnitZ);
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitX + Vector3.UnitY));
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitX + Vector3.UnitZ));
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitY + Vector3.UnitZ));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(-1, 1, 0)));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(-1, 0, 1)));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(0, 1, -1)));
        }

        /// <summary>
        /// AllowedAxes starts empty from its initializer here, so AddRange yields exactly the
        /// source's axes rather than the defaults plus the source's.
        /// </summary>
        public ShockwaveOptions(ShockwaveOptions toCopy)
            : base(toCopy)
        {
            Transparency = toCopy.Transparency;
            Implosion = toCopy.Implosion;
            AxesSelect = toCopy.AxesSelect;
            AllowedAxes.AddRange(toCopy.AllowedAxes);
        }
        
        /// <summary>
        /// Turns plain explosion settings into shockwave settings, adding the same nine default
        /// axes as the parameterless constructor.
        /// </summary>
        public ShockwaveOptions(ExplosionPartOptions toCopy)
            : base(toCopy)
        {
            AllowedAxes.Capacity = Math.Max(AllowedAxes.Capacity, 9);
            AllowedAxes.Add(Vector3.UnitX);
            AllowedAxes.Add(Vector3.UnitY);
            AllowedAxes.Add(Vector3.UnitZ);
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitX + Vector3.UnitY));
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitX + Vector3.UnitZ));
            AllowedAxes.Add(Vector3.Normalize(Vector3.UnitY + Vector3.UnitZ));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(-1, 1, 0)));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(-1, 0, 1)));
            AllowedAxes.Add(Vector3.Normalize(new Vector3(0, 1, -1)));
        }

        public bool XAxisEnabled { get { return _xBool; } set { _xBool = value; } }
        public bool YAxisEnabled { get { return _yBool; } set { _yBool = value; } }
        public bool ZAxisEnabled { get { return _zBool; } set { _zBool = value; } }
        public bool XYAxisEnabled { get { return _xyBool; } set { _xyBool = value; } }
        public bool XZAxisEnabled { get { return _xzBool; } set { _xzBool = value; } }
        public bool YZAxisEnabled { get { return _yzBool; } set { _yzBool = value; } }
        public bool XYNegativeAxisEnabled { get { return _xynBool; } set { _xynBool = value; } }
        public bool XZNegativeAxisEnabled { get { return _xznBool; } set { _xznBool = value; } }
        public bool YZNegativeAxisEnabled { get { return _yznBool; } set { _yznBool = value; } }

        public override void Explode()
        {
            this.CreateParticles();
        }

        /// <summary>
        /// Points the system at this emitter before any particle is initialized. For each axis it
        /// then initializes a particle, sets its Normal to the axis and its Position to the
        /// explosion centre, and adds it. These assignments come after initialization, so they
        /// replace whatever InitializeParticleShockwave set.
        /// </summary>
        public void CreateParticles()
        {
            this.System.Emitter = Emitter;
            for (int i = 0; i < AllowedAxes.Count; i++)
            {
                TexQuadParticle particle = new TexQuadParticle();
                (System as ShockwavePS).InitializeParticleShockwave(particle);
                particle.Normal = AllowedAxes[i];
                particle.Position = Position;
                System.AddParticle(particle);
            }
        }

        public override IEmitterOptions Copy()
        {
            return new ShockwaveOptions(this);
        }
    }

    [Serializable]
    public class ShockwavePS : METexQuadPS<ShockwaveOptions>
    {
        public ShockwavePS(Game game) : base(game) { }

        
        protected override void Initialize()
        {
            PerformAutoInit("ShockwavePS", "ring", LoadEvents);
        }
        /// <summary>
        /// Lifetime is 40% to 80% of Duration, and the larger size is 85% to 125% of Radius. With
        /// Radius 30 and a draw of 1.0, a ring grows from 1 to 30, or shrinks from 30 to 1 for an
        /// implosion.
        /// </summary>
        public void InitializeParticleShockwave(TexQuadParticle particle)
        {
            ShockwaveOptions op = this.SetUpParticle<ShockwaveOptions>(particle);

            if (this.EndOptionlessParticle(particle, op)) return;
            particle.Lifetime = op.Duration * XEL.Rand.Float(0.4f, 0.8f);
            float trueMax = op.Radius * XEL.Rand.Float(0.85f, 1.25f);

            if (op.Implosion)
            {
                // Size is set together with the starting value, so the ring has that size from the
                // moment it is added.
                particle.Size = particle.EndSize = 1;
                particle.StartSize = trueMax;
                
            }
            else
            {
                particle.Size = particle.StartSize = 1;
                particle.EndSize = trueMax ; 
            }


            // Both ends are drawn independently between Color and Color2, so a ring can shift
            // colour; when the two colours are equal it keeps one.
            particle.StartColor = XEL.Rand.Color(op.Color, op.Color2);
            particle.EndColor = XEL.Rand.Color(op.Color, op.Color2);
        }

        /// <summary>
        /// Each ring widens (or, for an implosion, narrows), changes colour and fades.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleShockwave;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        /// <summary>
        /// Radius is three times size, so size 10 gives 30; both colours are color1, so the rings
        /// keep a single colour.
        /// </summary>
        public void Explode(Vector3 explosionLocation, Color color1, int size, float duration)
        {
            ExplosionPartOptions options = new ExplosionPartOptions() { Position = explosionLocation, Radius = size * 3, 
                                                                              Duration = duration, Color = color1, Color2 = color1 };
            this.Explode(options);
        }

        /// <summary>
        /// Explode is called on the options held in Options under the new emitter's ID rather than
        /// on the argument, so that instance's override, such as ShockwaveOptions.Explode, creates
        /// the particles.
        /// </summary>
        public void Explode(ExplosionPartOptions ops)
        {

            ParticleEmitter em = this.CreateEmitter(ops);
            ops = this.Options[em.ID] as ExplosionPartOptions;
            ops.Explode();
        }
        public override ParticleEmitter CreateEmitter(ShockwaveOptions options)
        {
            return base.CreateEmitter(options);
            
        }
    }
}
