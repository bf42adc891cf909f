/*
 * Runs a sprite billboard particle system that fills a circular or box-shaped zone with additively
 * blended particles. It keeps one ZonePSOptions per emitter in the Options dictionary, keyed by
 * the emitter's ID. CreateEmitter registers the options, makes the new emitter current and sets
 * its spawn rate. For each new particle, InitializeParticleZone reads the current emitter's
 * options, places the particle in or on the zone relative to the emitter, and sizes it from the
 * zone's extent. AutoInitialize must run first: it loads the texture and calls LoadEvents to
 * install the initializer and the per-frame updates.
 */
using System;
using System.Collections.Generic;

using XEL;

using Yargis;

using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
  [Serializable]
  public class ZonePS : DefaultSprite3DBillboardParticleSystem, IDPSFParticleSystem, IMultipleEmitterPS, IReinitializablePS
  {
    #region Constructor
    public ZonePS(Game cGame)
      : base(cGame) { }
    #endregion

    /// <summary>
    /// Builds a fresh ZonePSOptions with default values on every access, so callers can edit the
    /// result without affecting other instances.
    /// </summary>
    public static IEmitterOptions OptionsType { get { return new ZonePSOptions(); } }

    /// <summary>
    /// Maps emitter ID to its options; each ID may appear once, as Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    private Dictionary<Int32, IEmitterOptions> _options = new Dictionary<Int32, IEmitterOptions>();
    public Dictionary<Int32, IEmitterOptions> Options { get { return this._options; } set { this._options = value; } }

    #region PS Initialization and Basic Functions!
    protected override void InitializeRenderProperties()
    {
      base.InitializeRenderProperties();

      // Set after the base call so it replaces whatever blend state the base assigned.
      RenderProperties.BlendState = BlendState.Additive;
    }

    /// <summary>
    /// Re-applies the render settings, which restores additive blending.
    /// </summary>
    public void Reinitialize()
    {
      InitializeRenderProperties();
    }

    protected override void AfterInitialize() { }
    protected override void AfterDestroy() { }
    protected override void AfterUpdate(float fElapsedTimeInSeconds) { }
    protected override void AfterDraw() { }
    #endregion

    public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
    {
      // Allocates room for 1000 particles up front, allows growth up to 100000, and uses the zone
      // particle texture.
      base.InitializeSpriteParticleSystem
      (
        cGraphicsDevice, cContentManager,
        1000, 100000,
        "ZoneParticleTexture"
      );
      Name = "ZonePS";

      LoadEvents();
    }
    public void LoadEvents()
    {
      ParticleInitializationFunction = InitializeParticleZone;

      // Clears all existing events first, so calling LoadEvents again does not register the
      // updates twice.
      ParticleEvents.RemoveAllEvents();

      ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
      // The numbers set DPSF execution order: width/height at the default order, color at 50, then
      // transparency at 100, so the fade's alpha is applied after the color lerp.
      ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp, 50);
      ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
    }

    #region Particle Initialization Functions
    /// <summary>
    /// Requires the current Emitter's ID to be in Options; otherwise the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void InitializeParticleZone(DefaultSprite3DBillboardParticle p)
    {
      // Get options to the particle
      ZonePSOptions options = Options[Emitter.ID] as ZonePSOptions;

      // Recomputes the spawn rate from the options on every particle, so changed options take
      // effect.
      UpdateDensity(Emitter, options);

      // Set the lifetime of the particle
      p.Lifetime = Rand.Float(0.1f, 1);

      p.StartColor = Rand.Color(options.Color1, options.Color2);
      p.EndColor = Rand.Color(options.Color1, options.Color2);

      // Determine whether the particle will spawn on the edge of the zone
      bool onEdge = Rand.Float() < options.OutlineRatio;

      // Zone extent used to scale particle size; it stays 0 for a type that is neither Box nor
      // Circle, which gives the particle size 0.
      float range = 0;
      if (options.Type == ZoneType.Box)
      {
        if (!options.Is3D)
        {
          // In a flat box, onEdge chooses between the rectangle's border and its interior; Z is 0
          // either way.
          p.Position = onEdge ? Rand.OnRectangleEdge(options.BoxSize.ToVector2()).ToVector3() : Rand.InsideRectangle(options.BoxSize.ToVector2()).ToVector3();

          range = (options.BoxSize.X + options.BoxSize.Y) / 2; // x y average
        }
        else
        {
          // Both 3D branches, for boxes and for spheres, ignore onEdge and always fill the volume.
          p.Position = Rand.PointInsideBox(options.BoxSize);

          // With the default BoxSize of (100, 100, 0), range is (100 + 100 + 0) / 3, about 66.7.
          range = (options.BoxSize.X + options.BoxSize.Y + options.BoxSize.Z) / 3;
        }
      }

      if (options.Type == ZoneType.Circle)
      {
        if (!options.Is3D)
        {
          p.Position = onEdge ? Rand.OnCircle(options.Radius).ToVector3() : Rand.InsideCircle(options.Radius).ToVector3();
        }
        else
        {
          p.Position = Rand.PointInsideSphere(options.Radius);
        }

        range = options.Radius;
      }

      // Size is the zone extent times a factor drawn from ParticleSize.X and .Y; for example, a
      // radius of 100 and a factor of 0.25 give a size of 25.
      p.Size = range * Rand.Float(options.ParticleSize.X, options.ParticleSize.Y);
      p.StartSize = p.Size;
      p.EndSize = Rand.Float(1, 0.5f * p.Size);

      // Positions are built relative to the zone's center and become world positions only here, as
      // the final step.
      p.Position += Emitter.PositionData.Position;
    }
    #endregion

    #region Emitter Creation Functions
    /// <summary>
    /// Makes e the current Emitter, so particles spawned next look up these options by e.ID.
    /// </summary>
    public ParticleEmitter CreateEmitter(ZonePSOptions options)
    {
      ParticleEmitter e = new ParticleEmitter();
      Emitter = e;
      Options.Add(e.ID, options);

      UpdateDensity(e, options);

      return e;
    }
    public ParticleEffect CreateEffect(ZonePSOptions options)
    {
      ParticleEffect effect = new ParticleEffect(this, CreateEmitter(options));
      effect.Options = options;
      return effect;
    }

    /// <summary>
    /// An argument that is not a ZonePSOptions becomes null through the as cast and is stored as
    /// null; UpdateDensity then returns without setting a rate.
    /// </summary>
    public ParticleEmitter CreateEmitter(IEmitterOptions options)
    {
      return CreateEmitter(options as ZonePSOptions);
    }
    public ParticleEffect CreateEffect(IEmitterOptions options)
    {
      return CreateEffect(options as ZonePSOptions);
    }

    /// <summary>
    /// Rate is zone area over squared particle extent times Density. For example, a Box of 100x100
    /// with ParticleSize (0.1, 0.4) and Density 0.005 gives particleArea ((0.5/2)*100)^2 = 625,
    /// density 10000, then 10000/625*0.005 = 0.08, multiplied by 10 to 0.8 per second.
    /// </summary>
    public static void UpdateDensity(ParticleEmitter e, ZonePSOptions ops)
    {
      if (ops == null) return;

      float density = 1;

      float particleArea = 1;
      particleArea = (ops.ParticleSize.X + ops.ParticleSize.Y) / 2 * ops.Size;
      particleArea = (float)Math.Pow(particleArea, 2);

      if (ops.Type == ZoneType.Box)
        density = ops.BoxSize.X * ops.BoxSize.Y;
      if (ops.Type == ZoneType.Circle)
        density = MathHelper.Pi * (float)Math.Pow(ops.Radius, 2) * ops.Density;

      e.ParticlesPerSecond = density / particleArea * ops.Density;

      if (ops.Type == ZoneType.Box)
        e.ParticlesPerSecond *= 10;
    }
    #endregion
  }
}
