/*
 * Runs Lua through the game's own paths: component scripts, an interceptor clamping a value, an AI
 * target's targeted and untargeted scripts, the cheat console on the Settings screen, and a mod
 * loaded from a Mods folder. LoadLua reaches the game's non-public Lua setup by reflection, and
 * WithGameLua wraps each test body, saving the global Lua state, the mod list and the Lua debug
 * output and putting them back afterwards. Any Lua state the body leaves behind is disposed before
 * the old one is restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NLua;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Components;
using Xunit;

namespace Yargis.Tests
{
    // Scripting: component scripts on the game's Lua state (also an AI target's), the cheat console
    // and the mods from a Mods folder (the example mod under examples/ExampleMod).
    public class ScriptingTests
    {
        internal static void LoadLua(YargisGame game)
        {
            // The method is private, so it is found with Instance | NonPublic binding flags;
            // Invoke passes no arguments, and an exception thrown inside arrives wrapped in a
            // TargetInvocationException.
            typeof(YargisGame).GetMethod("LoadLua", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
        }

        internal static void WithGameLua(Action<YargisGame> body)
        {
            YargisGame game = TestGame.Get();
            Lua oldLua = Global.Lua;
            List<IYargisMod> oldMods = game.Mods;
            StreamWriter oldOutput = LuaHelp.LuaDebugOutput;
            // Bodies may read or replace game.Mods, so a null list is swapped for an empty one;
            // the finally block restores the original value, null included.
            if (game.Mods == null) game.Mods = new List<IYargisMod>();
            try
            {
                body(game);
            }
            finally
            {
                // Only a Lua state installed during the body is disposed, never the saved one, so
                // the state put back on the next line is still usable.
                if (Global.Lua != null && Global.Lua != oldLua) Global.Lua.Dispose();
                Global.Lua = oldLua;
                LuaHelp.LuaDebugOutput = oldOutput;
                game.Mods = oldMods;
            }
        }

        [Fact]
        public void ScriptComponentRunsItsCodeOnTheEntityUpdateWithItselfAsThis()
        {
            WithGameLua(game =>
            {
                LoadLua(game);
                var hp = new HPComponent(100f) { Current = 100f };
                var script = new ScriptComponent(new LuaRunner(
                    "local hp = LuaRunner.PeekLuaThis().Owner:GetComp('Health') hp.Current = hp.Current - 25"));
                var ship = new Entity("ship", hp, script);

                // Each update runs the script once against the owner's Health component: 100 - 25
                // - 25 = 50 after two updates.
                ship.Update();
                ship.Update();
                Assert.Equal(50f, hp.Current);

                // An interceptor's script gets the value set on the component it watches (var1)
                // and returns the value kept.
                var hp2 = new HPComponent(100f);
                // The script receives the value being set as var1 and returns what is stored:
                // setting 100 keeps min(100, 80) = 80, while a value below 80 would pass through
                // unchanged.
                var shield = new LuaInterceptorComponent<float>("Shield", 0f, new LuaRunner("return math.min(LuaRunner.PeekLuaVar1(), 80)"),
                    new ComponentSelector(CompNames.HP, typeof(HPComponent)), EntitySelector.Self, false, true);
                new Entity("shielded", hp2, shield);
                hp2.Current = 100f;
                Assert.Equal(80f, hp2.Current);
            });
        }

        [Fact]
        public void TargetsScriptRunsWhenABotTakesItAndItsUntargetedScriptWhenTheBotLetsGo()
        {
            WithGameLua(game =>
            {
                LoadLua(game);
                GameSession oldSession = game.Session;
                try
                {
                    // Targeting runs against a fresh session with an empty level; the caller's
                    // session is restored in the finally block.
                    game.Session = new GameSession() { Level = new Level() };
                    var beacon = new AITargetComponent
                    {
                        OnTargeted = new LuaRunner("targets = (targets or '') .. '+'"),
                        OnUntargeted = new LuaRunner("targets = targets .. '-'"),
                    };
                    new Entity("beacon", CompFactory.World(), beacon);
                    var bot = new EnhancedAIComponent();
                    new Entity("bot", CompFactory.World(), bot);

                    // Setting the target runs OnTargeted, which appends '+' to a Lua global that
                    // starts as nil; clearing it runs OnUntargeted, which appends '-', giving
                    // "+-". OnUntargeted has no nil guard, so it only works after OnTargeted has
                    // run.
                    bot.Target = beacon;
                    bot.Target = null;
                    Assert.Equal("+-", Global.Lua["targets"]);
                }
                finally
                {
                    game.Session = oldSession;
                }
            });
        }

        [Fact]
        public void ConsoleLineFromTheSettingsVersionLabelChangesTheGameAndMarksTampering()
        {
            WithGameLua(game =>
            {
                GUIManager oldGui = game.GUI;
                GameSettings oldSettings = game.Settings;
                // The private static flag is cleared before the console is used, so the TamperBit
                // assertion can only pass if the console line set it; the old value is put back in
                // the finally block.
                FieldInfo tamper = typeof(ErrorHandler).GetField("hasTweekedDM", BindingFlags.Static | BindingFlags.NonPublic);
                bool oldTamper = ErrorHandler.TamperBit;
                try
                {
                    LoadLua(game);
                    game.GDM.ApplyChanges();
                    game.GUI = Xel.GUI;
                    game.Settings = new GameSettings();
                    game.Settings.SetVersionNumber();
                    tamper.SetValue(null, false);
                    var screen = new Yargis.GUI.Screens.Settings();
                    Xel.GUI.Screen = screen;
                    Xel.GUI.Update(0.016f);

                    // A double click on the version label opens the console.
                    Control version = null;
                    foreach (Control c in screen.Children)
                        if (c is Label && c.Text == Yargis.GUI.Screens.Settings.CreateGameVersionLabel().Text) version = c;
                    // (on its right end, where its text is, clear of the reset button over its middle)
                    TestGame.Click(version, 0.95f);
                    TestGame.Click(version, 0.95f);
                    Control console = ControlSelector.Parse("#CheatConsole").Get(screen);
                    Assert.NotNull(console);

                    TextBox box = null;
                    Button go = null;
                    foreach (Control c in console.Children)
                    {
                        if (c is TextBox) box = (TextBox)c;
                        if (c is Button) go = (Button)c;
                    }
                    // The console's output label is looked up by name inside the console window,
                    // not on the whole screen.
                    var output = (Label)ControlSelector.Parse("Output").Get(console);

                    // One line both sets cheatAnywhere and prints it, so the setting and the
                    // output label are checked from a single Go click.
                    box.InsertAtCursor("Global.Settings.cheatAnywhere = true WriteLine(Global.Settings.cheatAnywhere)");
                    TestGame.Click(go);
                    Assert.True(game.Settings.cheatAnywhere);
                    Assert.True(ErrorHandler.TamperBit);
                    Assert.Contains("True", output.Text);

                    // A broken line is shown as an error and the console goes on.
                    box.InsertAtCursor("x = = 1");
                    TestGame.Click(go);
                    Assert.Contains("< ", output.Text);
                    // This line runs after the syntax error, which shows that a failed line does
                    // not stop later ones.
                    box.InsertAtCursor("WriteLine('still here')");
                    TestGame.Click(go);
                    Assert.Contains("still here", output.Text);

                    // Its close button, which the Go button reaches over, closes it.
                    TestGame.Click(((Window)console).ExitButton);
                    // After the exit button is clicked, the selector no longer finds the console
                    // id on the screen.
                    Assert.Null(ControlSelector.Parse("#CheatConsole").Get(screen));
                }
                finally
                {
                    Xel.GUI.SwitchToScreenNoHistory(null);
                    game.GUI = oldGui;
                    game.Settings = oldSettings;
                    tamper.SetValue(null, oldTamper);
                }
            });
        }

        [Fact]
        public void ExampleModInTheModsFolderIsLoadedAndItsLuaHookRuns()
        {
            var mods = new DirectoryInfo("Mods");
            // The test needs a Mods folder that does not exist yet, because it deletes the folder
            // recursively when done; a leftover folder fails here instead of being wiped.
            Assert.False(mods.Exists);
            PropertyInfo search = typeof(ModLoader).GetProperty("SearchAssemblies");
            // SearchAssemblies is saved before loading and restored afterwards, so whatever mod
            // loading leaves there does not carry over into other tests.
            object oldSearch = search.GetValue(null);
            WithGameLua(game =>
            {
                try
                {
                    mods.Create();
                    // ExampleMod.dll is taken from the same directory as the test assembly.
                    string dll = Path.Combine(Path.GetDirectoryName(typeof(ScriptingTests).Assembly.Location), "ExampleMod.dll");
                    File.Copy(dll, Path.Combine(mods.FullName, "ExampleMod.dll"));

                    // Order matters: mods are loaded, then finished, and LoadLua runs last, so the
                    // hook is called on a Lua state built after the mod is in place. DoString
                    // returns an array of results, and [0] is the string the hook returns.
                    game.Mods = ModLoader.LoadMods();
                    Assert.Equal(new[] { "Example Mod" }, game.Mods.ConvertAll(m => m.Name).ToArray());
                    ModLoader.FinishLoadingMods(game.Mods);
                    LoadLua(game);
                    Assert.Equal("Hello tester from Example Mod", Global.Lua.DoString("return ExampleModHello('tester')")[0]);
                }
                finally
                {
                    search.SetValue(null, oldSearch);
                    mods.Delete(true);
                }
            });
        }
    }
}
