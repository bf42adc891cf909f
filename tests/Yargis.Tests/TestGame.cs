using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using NLua;
using XEL;
using XEL.GUI;
using Yargis.Network;
using Xunit;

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

        /// <summary>
        /// Runs a game behind the licence check as Program.Run does (nosplash, noupdate) while
        /// play acts as its player from a thread of its own; puts back what the game's load set.
        /// </summary>
        public static void Play(Action<YargisGame> play, params string[] switches)
        {
            Play(play, true, switches);
        }

        /// <summary>As Play; with ownSaves false the game runs on the saves there are and leaves them (a restart).</summary>
        public static void Play(Action<YargisGame> play, bool ownSaves, params string[] switches)
        {
            if (ownSaves)
            {
                WithSaves(() => Play(play, false, switches));
                return;
            }
            YargisGame testGame = TestGame.Get();
            GraphicsManager oldGraphics = Xel.Graphics;
            XEL.Input.InputManager oldInput = Xel.Input;
            XEL.IO.AssetManager oldAssets = Xel.Assets;
            GUIManager oldXelGui = Xel.GUI;
            Player oldActive = Global.ActivePlayer;
            NetworkManager oldNetwork = Global.Network;
            Lua oldLua = Global.Lua;
            DPSF.ParticleSystems.YargisPSM oldParticles = Global.Particles;
            // The level the setup screen picks again on its next opening (a static of the process).
            System.Reflection.FieldInfo lastLevel = typeof(Yargis.GUI.Screens.GameSetupScreen).GetField("g_levelName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object oldLastLevel = lastLevel.GetValue(null);
            var game = new YargisGame(new YargisArguments(new[] { "nosplash", "noupdate" }.Concat(switches).ToArray()));
            Exception failed = null;
            try
            {
                var player = new Thread(() =>
                {
                    try { play(game); }
                    catch (Exception e) { failed = e; }
                    finally { game.Exit(); }
                }) { IsBackground = true };
                game.LoadContentDone += player.Start;
                game.Run();
            }
            finally
            {
                // Leaving the game's screen waits for the save it started, also after a failed run,
                // so no save writes on into the saves folder afterwards.
                Xel.GUI.SwitchToScreenNoHistory(null);
                if (Global.Network != null && Global.Network != oldNetwork) Global.Network.Disconnect();
                if (Global.Session != null) Global.Session.Dispose();
                if (Global.Lua != null && Global.Lua != oldLua) Global.Lua.Dispose();
                typeof(YargisGame).GetProperty("Instance").SetValue(null, testGame);
                Xel.Initialize(testGame, oldGraphics, oldInput, oldAssets);
                Xel.GUI = oldXelGui;
                Global.ActivePlayer = oldActive;
                Global.Network = oldNetwork;
                Global.Lua = oldLua;
                Global.Particles = oldParticles;
                lastLevel.SetValue(null, oldLastLevel);
            }
            if (failed != null) throw new Exception("the player's part failed", failed);
        }

        /// <summary>
        /// Runs a test on a saves folder of its own: the games it plays (Play with ownSaves false)
        /// run one after the other on it, as restarts of the game; any saves there are kept aside
        /// until the end.
        /// </summary>
        public static void WithSaves(Action test)
        {
            string saves = FileNames.StorageContainerPath, keptSaves = saves + ".kept";
            if (Directory.Exists(saves)) Directory.Move(saves, keptSaves);
            try
            {
                test();
            }
            finally
            {
                if (Directory.Exists(saves)) Directory.Delete(saves, true);
                if (Directory.Exists(keptSaves)) Directory.Move(keptSaves, saves);
            }
        }

        /// <summary>
        /// A left click through XEL's input path (the mouse, then the GUI manager's update) at
        /// across the control's width (the middle by default), halfway down.
        /// </summary>
        public static void Click(Control c, float across = 0.5f)
        {
            ScalarRectangle r = c.DisplayRectangle;
            ClickAt((int)(r.X.ToFloat(0) + r.Width.ToFloat(0) * across), (int)(r.Y.ToFloat(0) + r.Height.ToFloat(0) / 2));
        }

        /// <summary>A left press and release at a point of the screen through XEL's input path.</summary>
        public static void ClickAt(int x, int y, int wheel = 0)
        {
            Xel.Input.Mouse.Update(new MouseState(x, y, wheel, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Xel.GUI.Update(0.016f);
            Xel.Input.Mouse.Update(new MouseState(x, y, wheel, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Xel.GUI.Update(0.016f);
        }

        /// <summary>Runs a step on the game's thread between frames and waits for it.</summary>
        public static T OnGame<T>(YargisGame game, Func<T> step)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            game.Invoker.Invoke(() =>
            {
                try { result = step(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            Assert.True(done.WaitOne(20000), "the game ran no frame");
            if (error != null) throw new Exception("step failed", error);
            return result;
        }

        public static void OnGame(YargisGame game, Action step)
        {
            OnGame(game, () => { step(); return 0; });
        }
    }
}
