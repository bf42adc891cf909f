/*
 * Checks a game's players and throws InvalidGameStateException for the first failed condition: no
 * players at all, or a player whose CurrentShip is null or whose Ships list is empty.
 */
namespace Yargis.LoadSave
{
    static class InvalidGameState
    {
        internal static void Check(YargisGame game)
        {
            if (game.PlayersStore.Count == 0)
            {
                throw new InvalidGameStateException("game.PlayersStore.Count == 0");
            }

            // Players are checked in index order, and CurrentShip before Ships, so the message
            // names the first problem found and its index.
            for (int i = 0; i < game.PlayersStore.Count; i++)
            {
                if (game.PlayersStore[i].CurrentShip == null)
                {
                    throw new InvalidGameStateException("game.PlayersStore[" + i + "].CurrentShip == null");
                }
                if (game.PlayersStore[i].Ships.Count == 0)
                {
                    throw new InvalidGameStateException("game.PlayersStore[" + i + "].Ships.Count == 0");
                }
            }
        }
    }
}
