// The game's own names of the Lua contexts its scripts run in (shown in Lua error messages).
namespace Yargis
{
    public static class LuaCtx
    {
        public const string SpawnZone_ShouldSpawnPlayer = "SpawnZone.ShouldSpawnPlayer";
        public const string Level_OnPlayerSpawn = "Level.OnPlayerSpawn";
    }
}
