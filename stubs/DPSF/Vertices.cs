// Stand-in for DPSF's particle vertex types: nothing is drawn, so they carry no data.
namespace DPSF
{
    /// <summary>Marks a struct as a vertex type of a particle system.</summary>
    public interface IDPSFParticleVertex
    {
    }

    /// <summary>Vertex of the sprite and 3D billboard sprite particle systems.</summary>
    public struct DefaultSpriteParticleVertex : IDPSFParticleVertex
    {
    }

    /// <summary>Vertex of the (textured) quad particle systems.</summary>
    public struct DefaultTexturedQuadParticleVertex : IDPSFParticleVertex
    {
    }

    /// <summary>Vertex of the no-display particle system (never drawn).</summary>
    public struct DefaultNoDisplayParticleVertex : IDPSFParticleVertex
    {
    }
}
