/*
 * Extension predicates on PlayerType: AI players are neither human nor input-processing, all other
 * types are both, and every type spawns ships.
 */
namespace Yargis
{
    public static class PlayerTypeExt
    {
        public static bool ShouldSpawnShip(this PlayerType t)
        {
            return true;
        }

        public static bool ShouldProcessInput(this PlayerType t)
        {
            return (t != PlayerType.AI);
        }

        public static bool IsHuman(this PlayerType t)
        {
            return (t != PlayerType.AI);
        }
    }
}
