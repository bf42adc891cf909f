using System;
using System.Collections.Generic;
using System.IO;
using NLua;
using Xunit;

namespace Yargis.Tests
{
    // Lua: the game's own Lua set-up (YargisGame.LoadLua: LuaHelp, LuaGamePlay, LuaGUI,
    // LuaRunner registrations, the CLR imports, then the removal of the dangerous functions) on NLua.
    public class LuaTests
    {
        static void WithGameLua(Action<Lua> body)
        {
            ScriptingTests.WithGameLua(game =>
            {
                game.Mods = new List<IYargisMod>();
                ScriptingTests.LoadLua(game);
                body(Global.Lua);
            });
        }

        [Fact]
        public void ScriptsCallTheGameFunctionsButNotTheRemovedOnes()
        {
            WithGameLua(lua =>
            {
                lua["items"] = new List<object> { "a", "b", "c" };
                // ForEach runs a Lua function per element and stops when it returns true;
                // a string script is run through LuaRunner for every element.
                LuaRunner.Execute("count = 0 ForEach(items, function() count = count + 1 return count == 2 end)");
                Assert.Equal(2.0, Convert.ToDouble(lua["count"]));
                LuaRunner.Execute("ForEach(items, 'count = count + 10')");
                Assert.Equal(32.0, Convert.ToDouble(lua["count"]));

                // A shot's place by its component name, on a shot built as the catalogue builds them
                // (the bounds effect before the place).
                lua["shot"] = new Entity("shot", new Yargis.Components.BoundsComponent(), CompFactory.World());
                object[] place = LuaRunner.Execute("return GetComponentOn(shot, '" + Yargis.Components.CompNames.WORLD + "')");
                Assert.IsType<Yargis.Components.WorldComponent>(place[0]);

                object[] removed = LuaRunner.Execute("return os.execute == nil, io == nil, dofile == nil, os.time ~= nil");
                Assert.Equal(new object[] { true, true, true, true }, removed);
            });
        }

        [Fact]
        public void ScriptErrorIsReportedToTheLuaOutputAndNotThrown()
        {
            WithGameLua(lua =>
            {
                var text = new MemoryStream();
                LuaHelp.LuaDebugOutput = new StreamWriter(text) { AutoFlush = true };
                var runner = new LuaRunner("x = = 1");

                Assert.Null(runner.Run());
                Assert.True(runner.IsDisposed);
                string report = System.Text.Encoding.UTF8.GetString(text.ToArray());
                Assert.StartsWith("Exception in Lua code: ", report);
                Assert.Contains("x = = 1", report); // the chunk is named after its code
            });
        }
    }
}
