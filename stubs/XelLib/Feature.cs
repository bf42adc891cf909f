// Stand-in for XelLib's Feature enum (XelLib): the particle set-ups the game's particle systems name.
namespace XelLib
{
    public enum Feature
    {
        xEditor3dParticlesBasic,
        xEditor3dParticlesJustColor
    }
}
