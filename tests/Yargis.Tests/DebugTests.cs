using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DPSF;
using DPSF.ParticleSystems;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Components;
using Yargis.GUI.Screens;
using Xunit;
using WinKeys = System.Windows.Forms.Keys;
using static Yargis.Tests.TestGame;

namespace Yargis.Tests
{
    // Debug tools and particle quality: the debug flag keys and window, the performance log,
    // the session travel menu, the AI's path drawing, the logs and the particles, in a running game.
    public class DebugTests
    {
        /// <summary>
        /// Keys pressed together and let go, as the game's window gets them (the XNA stand-in's
        /// keyboard reads the window's key events); returns once a frame has read them down and a
        /// later one up.
        /// </summary>
        internal static void Press(YargisGame game, params WinKeys[] keys)
        {
            var window = System.Windows.Forms.Control.FromHandle(game.Window.Handle);
            Action<string> raise = name =>
            {
                MethodInfo on = typeof(System.Windows.Forms.Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (WinKeys key in keys) on.Invoke(window, new object[] { new System.Windows.Forms.KeyEventArgs(key) });
            };
            OnGame(game, () => raise("OnKeyDown"));
            Assert.True(Until(game, () => Xel.Input.Keyboard.Current.Keys.Length == keys.Length), "no frame read the keys " + string.Join("+", keys));
            OnGame(game, () => raise("OnKeyUp"));
            Assert.True(Until(game, () => Xel.Input.Keyboard.Current.Keys.Length == 0), "no frame read the keys up");
        }

        /// <summary>Waits (frame by frame, 20 s at most) until cond holds on the game's thread.</summary>
        static bool Until(YargisGame game, Func<bool> cond)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (!OnGame(game, cond))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        static T Find<T>(string name) where T : Control
        {
            return ControlSelector.Parse(name).Get(Global.GUI.Screen) as T;
        }

        // As a click runs the control's own handler.
        static void Click(Control c)
        {
            c.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, c);
        }

        /// <summary>Single-player -> one bot on the shipped Arena level -> START, into combat.</summary>
        static void StartSkirmish(YargisGame game)
        {
            OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
            OnGame(game, () => Click(Find<Control>("btnSinglePlayerGame")));
            OnGame(game, () => Click(Find<DropDownMenu>(Language.GUIStyle.MNU_NEW_PLAYER).Items[0]));
            OnGame(game, () =>
            {
                // The screen itself picks again the level last loaded in this process, if any.
                DropDownMenu levels = Find<DropDownMenu>(Language.GUIStyle.MNU_BATTLE_TYPE);
                if (levels.Text == "Arena") return;
                Control arena = levels.Items.First(i => i.Text == "Arena");
                Click(arena);
                arena.Select();
            });
            Assert.True(Until(game, () => Global.Session.Level != null && Global.GUI.Screen.Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED)));
            OnGame(game, () => Click(Find<Control>(Language.GUIStyle.BTN_START)));
            Assert.True(Until(game, () => Global.GUI.Screen is CombatScreen && Global.Session.IsActive));
        }

        [Fact]
        public void FunctionKeysToggleDebugFlagsOnlyWithCheatKeysAndTheFlagsWindowSetsThem()
        {
            Play(game =>
            {
                OnGame(game, () => { Global.Settings.cheatKeys = false; });
                Press(game, WinKeys.F1);
                Assert.False(game.DebugFlags[DebugFlag.DisplayFPS]);

                OnGame(game, () => { Global.Settings.cheatKeys = true; });
                Press(game, WinKeys.F1);
                Assert.True(game.DebugFlags[DebugFlag.DisplayFPS]);
                Press(game, WinKeys.ShiftKey, WinKeys.F1);
                Assert.True(game.DebugFlags[DebugFlag.ShowUIList]);
                Press(game, WinKeys.ControlKey, WinKeys.ShiftKey, WinKeys.F12);
                Assert.True(game.DebugFlags[47]);
                Press(game, WinKeys.F1);
                Assert.False(game.DebugFlags[DebugFlag.DisplayFPS]);

                // Main menu -> Dev -> Debug Flags: the window's keypad enters 29, On sets it.
                OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
                OnGame(game, () => Click(Find<Control>("btnDev")));
                OnGame(game, () => Click(Find<Control>("btnDebugFlags")));
                OnGame(game, () =>
                {
                    Click(Find<Control>("2Button"));
                    Click(Find<Control>("9Button"));
                    Click(Find<Control>("Enable"));
                });
                Assert.True(game.DebugFlags[DebugFlag.Invincibility]);
                Assert.True(game.DebugFlags.HasCheatsEnabled());
                // Help lists the flags by number and name.
                OnGame(game, () => Click(Find<Control>("#FlagWindow #Help")));
                Assert.True(OnGame(game, () => Global.GUI.Screen.GetAllControls().Any(c => c.Text.Contains("29: Invincibility"))));
            });
        }

        /// <summary>The files a test made in a folder of the user's desktop (removed with the folder if it made it).</summary>
        /// <summary>
        /// Runs test and gives the text of each file it made in the folders on the desktop (the game's
        /// log folders), by path; the folders it made go again.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, string> Made(Action test)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Func<string[]> folders = () => Directory.Exists(desktop) ? Directory.GetDirectories(desktop) : new string[0];
            string[] foldersBefore = folders(), before = foldersBefore.SelectMany(Directory.GetFiles).ToArray();
            try
            {
                test();
                return folders().SelectMany(Directory.GetFiles).Except(before).ToDictionary(f => f, File.ReadAllText);
            }
            finally
            {
                foreach (string folder in folders().Except(foldersBefore)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CtrlShiftF10WritesThePerformanceLogUntilPressedAgainAndCtrlF1ShowsTheMonitor()
        {
            var made = Made(() =>
            {
                Play(game =>
                {
                    OnGame(game, () => { Global.Settings.cheatKeys = true; Global.GUI.Screen = new MainMenu(); });
                    bool shown = OnGame(game, () => Global.Settings.PerformanceShown);
                    Press(game, WinKeys.ControlKey, WinKeys.F1);
                    Assert.NotEqual(shown, OnGame(game, () => Global.Settings.PerformanceShown));
                    Assert.False(game.DebugFlags[DebugFlag.ToggleDebugShown]);

                    Press(game, WinKeys.ControlKey, WinKeys.ShiftKey, WinKeys.F10);
                    Assert.True(game.DebugFlags[DebugFlag.PerformanceLog]);
                    Thread.Sleep(300);
                    Press(game, WinKeys.ControlKey, WinKeys.ShiftKey, WinKeys.F10);
                    Assert.False(game.DebugFlags[DebugFlag.PerformanceLog]);
                });
            });
            Assert.Single(made);
            Assert.Matches(@"perflog_yt2087_[0-9.]+\.csv$", made.Keys.Single());
            string[] log = made.Values.Single().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The header names the date, the game's and the GUI's monitors, the screen and the control;
            // a row per frame follows, from the frame the keys went down to the one they did again.
            Assert.StartsWith("Date/Time,FPS,Update/Sec,", log[0]);
            Assert.EndsWith(",CurrentScreen,MouseOverControl", log[0]);
            Assert.True(log.Length > 3, "too few rows: " + log.Length);
            Assert.EndsWith(",MainMenu", log[1]);
            foreach (string row in log.Skip(1))
                DateTime.ParseExact(row.Split(',')[0], "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        static bool Shows(string text)
        {
            return Find<Control>("travelMenu").GetAllControls().Any(c => c.Text == text);
        }

        [Fact]
        public void TravelMenuFromTheCheatConsoleStepsTheStoppedSessionAndGoesBackToTheSnapshot()
        {
            Play(game =>
            {
                StartSkirmish(game);
                OnGame(game, () => { Global.Settings.cheatKeys = true; Global.Settings.cheatAnywhere = true; });
                Press(game, WinKeys.Apps, WinKeys.Oemtilde);
                OnGame(game, () =>
                {
                    Control console = Find<Control>("#CheatConsole");
                    console.Children.OfType<TextBox>().Single().InsertAtCursor("CheatConsole.ShowFrameAdvance()");
                    Click(console.Children.OfType<Button>().Single());
                });
                // Ctrl+F8 stops the session's updates; the menu steps it a frame at a time.
                Press(game, WinKeys.ControlKey, WinKeys.F8);
                Assert.True(game.DebugFlags[DebugFlag.NoSessionUpdates]);
                GameSession live = null;
                System.Collections.Generic.Dictionary<Guid, Microsoft.Xna.Framework.Vector3> stopped = null;
                Func<GameSession, System.Collections.Generic.Dictionary<Guid, Microsoft.Xna.Framework.Vector3>> places = session =>
                    session.Objects.Where(o => o.GetComp<WorldComponent>() != null).ToDictionary(o => o.ID, o => o.GetComp<WorldComponent>().Location);
                TimeSpan time = TimeSpan.Zero;
                OnGame(game, () =>
                {
                    live = Global.Session;
                    time = live.TimeInGame;
                    stopped = places(live);
                    Control menu = Find<Control>("travelMenu");
                    menu.GetAllControls().OfType<TextBox>().Single().InsertAtCursor("0.25");
                    Click(menu.GetAllControls().OfType<Button>().Single(b => b.Text == ">>"));
                });
                OnGame(game, () =>
                {
                    // ">>" kept a copy and stepped the live session by the 0.25 s entered.
                    Assert.Same(live, Global.Session);
                    Assert.Equal(time + TimeSpan.FromSeconds(0.25), live.TimeInGame);
                    Assert.NotEqual(stopped, places(live));
                });
                Assert.True(Until(game, () => Shows("FrameCount: 1 / 1")));
                OnGame(game, () => Click(Find<Control>("travelMenu").GetAllControls().OfType<Button>().Single(b => b.Text == ">")));
                OnGame(game, () =>
                {
                    // ">" went back to a copy of the session as it was before the step.
                    Assert.NotSame(live, Global.Session);
                    Assert.Equal(stopped, places(Global.Session));
                });
                Assert.True(Until(game, () => Shows("FrameCount: 0 / 1")));
                // Let go with Ctrl+F8, the session restored plays on.
                Press(game, WinKeys.ControlKey, WinKeys.F8);
                TimeSpan restored = OnGame(game, () => Global.Session.TimeInGame);
                Assert.True(Until(game, () => Global.Session.TimeInGame > restored + TimeSpan.FromSeconds(0.5)), "the restored session did not play on");
            });
        }

        [Fact]
        public void AIWalkKeysGiveThePlayersShipAnAIWhosePathIsDrawn()
        {
            FieldInfo rayEffect = typeof(RayRenderer).GetField("rayEffect", BindingFlags.Static | BindingFlags.NonPublic);
            PropertyInfo targetLocation = typeof(EnhancedAIComponent).GetProperty("TargetLocation", BindingFlags.Instance | BindingFlags.NonPublic);
            Play(game =>
            {
                StartSkirmish(game);
                OnGame(game, () => { Global.Settings.cheatKeys = true; });
                Press(game, WinKeys.ControlKey, WinKeys.ShiftKey, WinKeys.F6);
                Press(game, WinKeys.ControlKey, WinKeys.ShiftKey, WinKeys.F7);
                Assert.True(game.DebugFlags[DebugFlag.DrawAIWalk] && game.DebugFlags[DebugFlag.AddAIToPlayer]);
                Assert.True(Until(game, () =>
                {
                    var ai = Global.ActivePlayer.CurrentShipInSession.GetComp<EnhancedAIComponent>();
                    return ai != null && ai.Steering.CurrentPath != null && ai.Steering.NextNode != null;
                }), "the player's ship found no path");
                // The debug overlay is drawn last: its last line, through the ray renderer's effect,
                // is the red one from the ship to the AI's target, whose arrow head is at the target.
                Assert.True(Until(game, () =>
                {
                    var ai = Global.ActivePlayer.CurrentShipInSession.GetComp<EnhancedAIComponent>();
                    var target = (Microsoft.Xna.Framework.Vector3?)targetLocation.GetValue(ai);
                    var effect = (Microsoft.Xna.Framework.Graphics.BasicEffect)rayEffect.GetValue(null);
                    return target != null && effect.DiffuseColor == Microsoft.Xna.Framework.Color.Red.ToVector3()
                        && Microsoft.Xna.Framework.Vector3.Distance(effect.World.Translation, target.Value) < 100;
                }), "no line drawn to the AI's target");
            });
        }

        [Fact]
        public void LognetLogsTheHostsServerAndClientMessages()
        {
            var made = Made(() =>
            {
                Play(game =>
                {
                    OnGame(game, () =>
                    {
                        Global.Settings.NetTCPPort = MultiplayerTests.FreeTcpPort();
                        Global.Settings.NetUDPPort = 0;
                        Global.Settings.NetDiscoveryPort = null;
                        Global.Settings.NetCheckFirewall = false;
                        Global.GUI.Screen = new ConnectionsScreen();
                    });
                    Thread.Sleep(100);
                    OnGame(game, () =>
                    {
                        Control start = MultiplayerTests.FindByText(Global.GUI.Screen, DefaultLanguage.GetKey("CONNECTION_SCREEN_STARTSERVER"));
                        Click(start);
                    });
                    Assert.True(Until(game, () => Global.GUI.Screen is GameSetupScreen), "the host did not enter its lobby");
                }, "lognet");
            });
            string server = made.Single(f => Path.GetFileName(f.Key).StartsWith("netlog_server.txt-")).Value;
            string client = made.Single(f => Path.GetFileName(f.Key).StartsWith("netlog_client.txt-")).Value;
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}: ", server);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}: ", client);
        }

        [Fact]
        public void ParticleQualityFromTheSettingsScreenScalesTheEffectsEmittedInASkirmish()
        {
            Play(game =>
            {
                OnGame(game, () => { Global.GUI.Screen = new MainMenu(); });
                OnGame(game, () => Click(Find<Control>("btnSettings")));
                OnGame(game, () =>
                {
                    DropDownMenu quality = Global.GUI.Screen.GetAllControls().OfType<DropDownMenu>()
                        .Single(d => d.InitialText == Defines.GRAPHICS_AMOUNT_SE_PARTICLES_STUFF);
                    Click(quality.Items.First(i => i.Text == Defines.GRAPHICS_LEVEL_LOW));
                });
                Assert.Equal(0f, OnGame(game, () => Global.Settings.GraphicsParticles));
                StartSkirmish(game);
                // The ships' engines leave trails and the bot's shots carry plasma bolts.
                Assert.True(Until(game, () => Global.Particles.EngineTrail.NumberOfActiveParticles > 0
                    && Global.Particles.PlasmaBolt.NumberOfActiveParticles > 0), "no trail or shot particles");
                OnGame(game, () =>
                {
                    // Low quality: each trail emits at 80% of its engine state's rate.
                    EngineTrailPS trail = Global.Particles.EngineTrail;
                    Assert.Contains(trail.Emitters.Emitters, e => e.ParticlesPerSecond > 0);
                    foreach (ParticleEmitter emitter in trail.Emitters.Emitters)
                    {
                        var o = (EngineTrailPSOptions)trail.Options[emitter.ID];
                        float[] low = { 0, o.IdlePPS * o.NumberOfTrails * .8f, o.ActivePPS * o.NumberOfTrails * .8f, o.BoostPPS * o.NumberOfTrails * .8f };
                        Assert.Contains(low, r => Math.Abs(r - emitter.ParticlesPerSecond) < .01f);
                    }
                });
            });
        }
    }
}
