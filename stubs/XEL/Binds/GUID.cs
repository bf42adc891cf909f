// Stand-in for XEL's bound keys of entity types (the engine library XEL can't be had): the names by
// which the game's test level looks types up in its type list (a type's Name is its key).
namespace XEL.Binds
{
    public static class GUID
    {
        public const string VAL_MANAGER = "Manager";
        public const string VAL_NOISEPARTICLE = "NoiseParticle";
        public const string VAL_SPLITTER = "Splitter";
        public const string VAL_SPAWNZONE = "SpawnZone";
    }
}
