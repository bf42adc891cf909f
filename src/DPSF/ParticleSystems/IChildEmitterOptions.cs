namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Options that a composite system copies for each of its child systems' emitters.
    /// </summary>
    public interface IChildEmitterOptions : IEmitterOptions
    {
    }
}
