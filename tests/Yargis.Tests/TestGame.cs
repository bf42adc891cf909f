using System;

namespace Yargis.Tests
{
    // One game object for the tests whose game code reads Global (Settings, Session, Network, Game):
    // built as Program.Run builds it, with the Xel managers XELGame.LoadContent sets; not run (no
    // window loop, no device, no content loaded).
    static class TestGame
    {
        static YargisGame game;

        public static YargisGame Get()
        {
            if (game == null)
            {
                game = new YargisGame(new YargisArguments(new string[0]));
                XEL.Xel.Initialize(game, new XEL.GraphicsManager(game, game.GDM), new XEL.Input.InputManager(), new XEL.IO.AssetManager(game.Content));
            }
            return game;
        }

        /// <summary>Drops the main-thread work still queued by a test's connections (its errors are ignored).</summary>
        public static void DropQueuedWork()
        {
            while (Get().Invoker.Count > 0)
            {
                try { Get().Invoker.Update(); }
                catch (Exception) { }
            }
        }
    }
}
