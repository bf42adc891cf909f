namespace Yargis
{
    /// <summary>
    /// The two sides an AI target filter tells apart (see the flag item in ItemList); the values
    /// are compared with an entity property by PropertyEqualCriteria, which parses a string into
    /// the property's enum type.
    /// </summary>
    public static class Faction
    {
        public const string PLAYER = "Player";
        public const string ENEMY = "Enemy";
    }
}
