/*
 * Holds min/max ranges for the starting rotation, rotational velocity, rotational acceleration,
 * width, height and size of quad particles, on top of the shared settings kept by
 * YInitialProperties. Values are set through the properties and copied field by field by the copy
 * constructor. ToCInitialPropetriesForQuad hands them to DPSF: it first lets the base class fill
 * the common settings, then writes every quad-specific range and flag onto the same
 * CInitialPropertiesForQuad object.
 */
using Microsoft.Xna.Framework;

using Newtonsoft.Json;

namespace DPSF.ParticleSystems
{
  [JsonNoToString]
  public class YInitialPropertiesForQuad : YInitialProperties
  {
    /// <summary>
    /// Rotation range as a Vector3, one component per axis; both ends stay at zero unless set,
    /// since the default constructor leaves them alone.
    /// </summary>
    private Vector3 rotationMin;
    private Vector3 rotationMax;

    /// <summary>
    /// Rotational velocity range per axis, handed unchanged to the DPSF properties by
    /// ToCInitialPropetriesForQuad.
    /// </summary>
    private Vector3 rotVelMin;
    private Vector3 rotVelMax;

    /// <summary>
    /// Rotational acceleration range per axis, forwarded the same way as the velocity range.
    /// </summary>
    private Vector3 rotAccelMin;
    private Vector3 rotAccelMax;

    /// <summary>
    /// Start and end width and height ranges; the default constructor gives all eight of these the
    /// value 10.
    /// </summary>
    private float startWidthMin;
    private float startWidthMax;

    private float startHeightMin;
    private float startHeightMax;

    private float endWidthMin;
    private float endWidthMax;

    private float endHeightMin;
    private float endHeightMax;

    /// <summary>
    /// Uniform size ranges, kept apart from the width/height pairs; they stay 0 unless set, because
    /// the default constructor does not touch them.
    /// </summary>
    private float startSizeMin;
    private float startSizeMax;

    private float endSizeMin;
    private float endSizeMax;

    /// <summary>
    /// Flags copied as they are onto the DPSF settings of the same names for rotation, rotational
    /// velocity and rotational acceleration.
    /// </summary>
    private bool interpolateBetweenMinAndMaxRotation;
    private bool interpolateBetweenMinAndMaxRotationalVelocity;
    private bool interpolateBetweenMinAndMaxRotationalAcceleration;

    /// <summary>
    /// Sets only the start and end width and height ranges to 10; every other range and flag keeps
    /// its type default of zero or false.
    /// </summary>
    public YInitialPropertiesForQuad()
    {
      this.StartWidthMin = 10.0f;
      this.StartWidthMax = 10.0f;
      this.StartHeightMin = 10.0f;
      this.StartHeightMax = 10.0f;

      this.EndWidthMin = 10.0f;
      this.EndWidthMax = 10.0f;
      this.EndHeightMin = 10.0f;
      this.EndHeightMax = 10.0f;
    }
    /// <summary>
    /// Lets the base copy its own settings first, then copies each quad field through its property.
    /// All values are Vector3, float or bool, so the new object shares no mutable state with
    /// toCopy.
    /// </summary>
    public YInitialPropertiesForQuad(YInitialPropertiesForQuad toCopy)
      : base(toCopy)
    {
      this.RotationMin = toCopy.RotationMin;
      this.RotationMax = toCopy.RotationMax;

      this.RotationalVelocityMin = toCopy.RotationalVelocityMin;
      this.RotationalVelocityMax = toCopy.RotationalVelocityMax;

      this.RotationalAccelerationMin = toCopy.RotationalAccelerationMin;
      this.RotationalAccelerationMax = toCopy.RotationalAccelerationMax;

      this.StartWidthMin = toCopy.StartWidthMin;
      this.StartWidthMax = toCopy.StartWidthMax;

      this.StartHeightMin = toCopy.StartHeightMin;
      this.StartHeightMax = toCopy.StartHeightMax;

      this.EndWidthMin = toCopy.EndWidthMin;
      this.EndWidthMax = toCopy.EndWidthMax;

      this.EndHeightMin = toCopy.EndHeightMin;
      this.EndHeightMax = toCopy.EndHeightMax;
      
      this.StartSizeMin = toCopy.StartSizeMin;
      this.StartSizeMax = toCopy.StartSizeMax;

      this.EndSizeMin = toCopy.EndSizeMin;
      this.EndSizeMax = toCopy.EndSizeMax;

      this.InterpolateBetweenMinAndMaxRotation = toCopy.InterpolateBetweenMinAndMaxRotation;
      this.InterpolateBetweenMinAndMaxRotationalVelocity = toCopy.InterpolateBetweenMinAndMaxRotationalVelocity;
      this.InterpolateBetweenMinAndMaxRotationalAcceleration = toCopy.InterpolateBetweenMinAndMaxRotationalAcceleration;
    }

    public Vector3 RotationMin { get { return this.rotationMin; } set { this.rotationMin = value; } }
    public Vector3 RotationMax { get { return this.rotationMax; } set { this.rotationMax = value; } }

    public Vector3 RotationalVelocityMin { get { return this.rotVelMin; } set { this.rotVelMin = value; } }
    public Vector3 RotationalVelocityMax { get { return this.rotVelMax; } set { this.rotVelMax = value; } }

    public Vector3 RotationalAccelerationMin { get { return this.rotAccelMin; } set { this.rotAccelMin = value; } }
    public Vector3 RotationalAccelerationMax { get { return this.rotAccelMax; } set { this.rotAccelMax = value; } }

    public float StartWidthMin { get { return this.startWidthMin; } set { this.startWidthMin = value; } }
    public float StartWidthMax { get { return this.startWidthMax; } set { this.startWidthMax = value; } }

    public float StartHeightMin { get { return this.startHeightMin; } set { this.startHeightMin = value; } }
    public float StartHeightMax { get { return this.startHeightMax; } set { this.startHeightMax = value; } }

    public float EndWidthMin { get { return this.endWidthMin; } set { this.endWidthMin = value; } }
    public float EndWidthMax { get { return this.endWidthMax; } set { this.endWidthMax = value; } }

    public float EndHeightMin { get { return this.endHeightMin; } set { this.endHeightMin = value; } }
    public float EndHeightMax { get { return this.endHeightMax; } set { this.endHeightMax = value; } }

    public float StartSizeMin { get { return this.startSizeMin; } set { this.startSizeMin = value; } }
    public float StartSizeMax { get { return this.startSizeMax; } set { this.startSizeMax = value; } }

    public float EndSizeMin { get { return this.endSizeMin; } set { this.endSizeMin = value; } }
    public float EndSizeMax { get { return this.endSizeMax; } set { this.endSizeMax = value; } }

    public bool InterpolateBetweenMinAndMaxRotation { get { return this.interpolateBetweenMinAndMaxRotation; } set { this.interpolateBetweenMinAndMaxRotation = value; } }
    public bool InterpolateBetweenMinAndMaxRotationalVelocity { get { return this.interpolateBetweenMinAndMaxRotationalVelocity; } set { this.interpolateBetweenMinAndMaxRotationalVelocity = value; } }
    public bool InterpolateBetweenMinAndMaxRotationalAcceleration { get { return this.interpolateBetweenMinAndMaxRotationalAcceleration; } set { this.interpolateBetweenMinAndMaxRotationalAcceleration = value; } }

    /// <summary>
    /// Fills props for a DPSF quad system of any particle and vertex type and returns it. Callers
    /// should use the returned object, because the parameter is replaced by the base call's result.
    /// </summary>
    public DPSFDefaultQuadParticleSystem<Particle, Vertex>.CInitialPropertiesForQuad ToCInitialPropetriesForQuad<Particle, Vertex>(DPSFDefaultQuadParticleSystem<Particle, Vertex>.CInitialPropertiesForQuad props)
      where Particle : DPSFParticle, new() where Vertex : struct, IDPSFParticleVertex
    {
      // The base call sets the shared initial properties. The explicit cast throws
      // InvalidCastException if the base returns anything other than a CInitialPropertiesForQuad.
      props = (DPSFDefaultQuadParticleSystem<Particle, Vertex>.CInitialPropertiesForQuad)base.ToCInitialPropetries(props);

      props.RotationMin = RotationMin;
      props.RotationMax = RotationMax;

      props.RotationalVelocityMin = RotationalVelocityMin;
      props.RotationalVelocityMax = RotationalVelocityMax;

      props.RotationalAccelerationMin = RotationalAccelerationMin;
      props.RotationalAccelerationMax = RotationalAccelerationMax;

      props.StartWidthMin = StartWidthMin;
      props.StartWidthMax = StartWidthMax;

      props.StartHeightMin = StartHeightMin;
      props.StartHeightMax = StartHeightMax;

      props.EndWidthMin = EndWidthMin;
      props.EndWidthMax = EndWidthMax;

      props.EndHeightMin = EndHeightMin;
      props.EndHeightMax = EndHeightMax;

      props.StartSizeMin = StartSizeMin;
      props.StartSizeMax = StartSizeMax;

      props.EndSizeMin = EndSizeMin;
      props.EndSizeMax = EndSizeMax;

      props.InterpolateBetweenMinAndMaxRotation = InterpolateBetweenMinAndMaxRotation;
      props.InterpolateBetweenMinAndMaxRotationalVelocity = InterpolateBetweenMinAndMaxRotationalVelocity;
      props.InterpolateBetweenMinAndMaxRotationalAcceleration = InterpolateBetweenMinAndMaxRotationalAcceleration;

      return props;
    }
  }
}
