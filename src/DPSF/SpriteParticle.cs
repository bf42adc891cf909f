/*
 * Extends DPSF's default billboard sprite particle with the same emitter-linked fields as
 * QuadParticle, so the PHelp setup and finishing helpers work for sprite systems too.
 */
using Microsoft.Xna.Framework;
using DPSF.ParticleSystems;

namespace DPSF
{
  public class SpriteParticle : DefaultSprite3DBillboardParticle, EmitterReferencedParticle
  {
    IEmitterOptions options;
    ParticleEmitter emitter;
    Vector3 dEmitter;
    /// <summary>
    /// Set to 1 by SetUpParticle when the particle is linked to its emitter.
    /// </summary>
    float _steadiness;
    object tag;

    public SpriteParticle() : base() { }

    public IEmitterOptions Options
    {
      get { return options; }
      set { this.options = value; }
    }
    public ParticleEmitter Emitter
    {
      get { return this.emitter; }
      set { this.emitter = value; }
    }
    public Vector3 VectorFromEmitter
    {
      get { return this.dEmitter; }
      set { this.dEmitter = value; }
    }
    public object Tag
    {
      get { return this.tag; }
      set { this.tag = value; }
    }
    public float Steadiness
    {
      get { return this._steadiness; }
      set { this._steadiness = value; }
    }
    
  }
}
