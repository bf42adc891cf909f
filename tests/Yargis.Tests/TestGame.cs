using System;
using System.Threading;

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

        /// <summary>Runs the game's queued main-thread work until cond holds or the time is up.</summary>
        public static bool PumpUntil(Func<bool> cond, int ms = 5000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                Get().Invoker.Update();
                if (cond()) return true;
                Thread.Sleep(10);
            }
            return cond();
        }
    }
}
