/*
 * Named states and phases for particle systems. LogoPSState values are not sequential and not in
 * declaration order, so its members cannot stand in for an ordered index.
 */
namespace DPSF.ParticleSystems
{
    public enum EngineState
    {
        Off = 0,
        Idle = 1,
        Active = 2,
        Boost = 3,
    }

    public enum GlowingBallPhaseName
    {
        BuildBall = 0,
        Ball = 1,
        ExlodeBall = 2,
        RushTowardCamera = 3,
    }

    public enum LogoPSState
    {
        Flared = 3000,
        Flare = 100,
        UnFlare = 50,
        Normal = 850,
        Dead = 0,
        Die = 40,
    }

    public enum SmokeType
    {
        Rising = 0,
        Foggy = 1,
    }

    public enum textEffect
    {
        floatUp = 0,
        fadeIn = 1,
        fadeOut = 2,
    }
}
