/*
 * Holds the settings one zone emitter reads: its shape type, circle radius or box size,
 * per-particle size range, density, two colors, edge ratio and 3D flag. ZonePS uses them both when
 * spawning each particle and when computing the emitter's particles per second.
 */
using System;

using XEL;

using Yargis;

using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System.ComponentModel;

namespace DPSF.ParticleSystems
{
  public class ZonePSOptions : EmitterOptionsTemplate
  {
    private float _radius;
    [Description("Radius of the zone when using Circle ZoneType.")]
    public float Radius { get { return _radius; } set { _radius = value; } }

    private Vector2 _size;
    [Description("Size of each zone particle.")]
    public Vector2 ParticleSize { get { return _size; } set { _size = value; } }

    private Vector3 _boxsize;
    [Description("Size of the zone when using Box ZoneType.")]
    public Vector3 BoxSize { get { return _boxsize; } set { _boxsize = value; } }

    private float _density;
    [Description("Controls the number of particles.")]
    public float Density { get { return _density; } set { _density = value; } }

    private Color _color1;
    public Color Color1 { get { return _color1; } set { _color1 = value; } }

    private Color _color2;
    public Color Color2 { get { return _color2; } set { _color2 = value; } }

    private ZoneType _type;
    public ZoneType Type { get { return _type; } set { _type = value; } }

    /// <summary>
    /// Zone extent used by ZonePS.UpdateDensity: the radius for a circle, otherwise the mean of the
    /// box's X and Y, ignoring Z. The default box gives (100 + 100) / 2 = 100.
    /// </summary>
    public float Size
    {
      get
      {
        if (Type != ZoneType.Circle)
          return (BoxSize.X + BoxSize.Y) / 2;
        return Radius;
      }
    }

    private float _outline;
    [Description("Probability of a particle being spawned on the border of the zone.")]
    public float OutlineRatio { get { return _outline; } set { _outline = value; } }

    private bool _is3d;
    [DefaultValue(false)]
    [Description("Whether particles will be spawned with Z not equal to 0.")]
    public bool Is3D { get { return _is3d; } set { _is3d = value; } }

    /// <summary>
    /// The defaults describe a flat, white circle of radius 100 with an outline ratio of 0.9.
    /// </summary>
    public ZonePSOptions()
    {
      BoxSize = new Vector3(100, 100, 0);
      Radius = 100;
      ParticleSize = new Vector2(0.1f, 0.4f);
      Density = 0.005f;
      Color1 = Color.White;
      Color2 = Color.White;
      Type = ZoneType.Circle;
      OutlineRatio = 0.9f;
      Is3D = false;
    }
    /// <summary>
    /// Sets only the six given values.
    /// </summary>
    public ZonePSOptions(float density, ZoneType type, Color c1, Color c2, float outline, bool is3D)
    {
      this.Density = density;
      this.Type = type;
      this.Color1 = c1;
      this.Color2 = c2;
      this.OutlineRatio = outline;
      this.Is3D = is3D;
    }

    /// <summary>
    /// Starts from the default constructor and then overwrites all nine settings. Vector and Color
    /// are value types, so the copy shares nothing mutable with this instance.
    /// </summary>
    public override IEmitterOptions Copy()
    {
      ZonePSOptions copy = new ZonePSOptions();
      copy.BoxSize = BoxSize;
      copy.Radius = Radius;
      copy.ParticleSize = ParticleSize;
      copy.Density = Density;
      copy.Color1 = Color1;
      copy.Color2 = Color2;
      copy.Type = Type;
      copy.OutlineRatio = OutlineRatio;
      copy.Is3D = Is3D;

      return copy;
    }
  }
}
