using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HostEditor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yargis.Components;
using Yargis.GUI.Screens;
using Xunit;

namespace Yargis.Tests
{
    // The editor support (EditorExport, nothing written without data, the game drawn into a host
    // editor's panel) and the graphics pipeline's Alt+Enter and pause on focus loss, on the stand-in
    // renderer.
    public class EditorTests
    {
        [Fact]
        public void ExportWritesASpritesEmbeddedTextureAndAnOggComponentsAudio()
        {
            TestGame.Get();
            string dir = Path.Combine(Path.GetTempPath(), "yargis-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var texture = new Texture2D(null, 3, 2);
                texture.SetData(Enumerable.Repeat(Color.Red, 6).ToArray());
                byte[] audio = Encoding.ASCII.GetBytes("OggS: audio loaded from a file");
                var sprite = new SpriteComponent(texture, "Flag");
                var ogg = new OggAudioComponent { AudioData = Convert.ToBase64String(audio) };

                EditorForm.Export(sprite, Path.Combine(dir, "flag.png"));
                EditorForm.Export(ogg, Path.Combine(dir, "sound.ogg"));

                // The sprite's texture is written as the PNG it is stored as, the audio as it was loaded.
                using (FileStream png = File.OpenRead(Path.Combine(dir, "flag.png")))
                {
                    Texture2D back = Texture2D.FromStream(null, png);
                    var pixels = new Color[6];
                    back.GetData(pixels);
                    Assert.Equal(new[] { 3, 2 }, new[] { back.Width, back.Height });
                    Assert.All(pixels, p => Assert.Equal(Color.Red, p));
                }
                Assert.Equal(audio, File.ReadAllBytes(Path.Combine(dir, "sound.ogg")));
                // A component holding no embedded data has nothing written.
                Assert.False(EditorForm.Export(new OggAudioComponent(), Path.Combine(dir, "none.ogg")));
                Assert.False(File.Exists(Path.Combine(dir, "none.ogg")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GameMadeWithAHostHandleRunsItsFramesIntoTheEditorsPanel()
        {
            string[] seen = InOwnDomain<HostedEditor>().Run();

            Assert.Equal(new[]
            {
                "drawn into the panel, 800x577 of 800x577, own window hidden",
                "after a resize 900x577 of 900x577",
            }, seen.Take(2).ToArray());
            // The editor lists the ship's components by their friendly names.
            Assert.Contains("Graphics - Model: '3D Model' ", seen);
            Assert.Contains("Action Slot Manager: 'Slot Manager' ", seen);
        }

        // A key as the game's window reports it: a press or a release with Alt held.
        static void Key(Form form, Keys key, bool down)
        {
            typeof(Control).GetMethod(down ? "OnKeyDown" : "OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { new KeyEventArgs(key | Keys.Alt) });
        }

        [Fact]
        public void AltEnterTogglesFullScreenAndFocusLossPausesCombat()
        {
            var seen = new List<string>();
            TestGame.Play(game =>
            {
                var form = (Form)Control.FromHandle(game.Window.Handle);
                Until(game, () => Global.Perf.monitors["PostProcessing"].Count > 0);
                seen.Add(TestGame.OnGame(game, () => (game.GDM.IsFullScreen ? "full screen" : "windowed") +
                    (Global.Perf.monitors["PostProcessing"].Count > 0 ? ", frames post-processed" : "")));
                TestGame.OnGame(game, () => { Key(form, Keys.Menu, true); Key(form, Keys.Return, true); });
                if (Until(game, () => game.GDM.IsFullScreen))
                    seen.Add("Alt+Enter: full screen" + (form.FormBorderStyle == FormBorderStyle.None ? ", borderless" : ""));
                TestGame.OnGame(game, () => { Key(form, Keys.Return, false); Key(form, Keys.Menu, false); });

                TestGame.OnGame(game, () => SinglePlayer.EnterSinglePlayerLevel(0));
                if (Until(game, () => Global.GUI.Screen is CombatScreen))
                    seen.Add("combat");
                TestGame.OnGame(game, () => typeof(Form).GetMethod("OnDeactivate", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { EventArgs.Empty }));
                if (Until(game, () => Global.Session.Paused))
                    seen.Add("focus lost: paused" + (Global.GUI.Screen.Children.Any(c => c.Name == "pause-game-window") ? ", pause menu shown" : ""));
            }, "windowed");

            Assert.Equal(new[]
            {
                "windowed, frames post-processed",
                "Alt+Enter: full screen, borderless",
                "combat",
                "focus lost: paused, pause menu shown",
            }, seen);
        }

        /// <summary>
        /// Makes T in an application domain of its own (the test's folder and configuration), so
        /// the game it runs has its own Global and Xel and leaves the test process's as they were.
        /// The domain stays loaded: unloading one that ran Windows Forms ends Mono's process.
        /// </summary>
        static T InOwnDomain<T>() where T : MarshalByRefObject
        {
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            AppDomain domain = AppDomain.CreateDomain(typeof(T).Name, null, new AppDomainSetup
            {
                ApplicationBase = setup.ApplicationBase,
                ConfigurationFile = setup.ConfigurationFile,
            });
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        /// <summary>Asks on the game's thread, frame after frame, until the condition holds (20 s at most).</summary>
        internal static bool Until(YargisGame game, Func<bool> condition)
        {
            bool met = false;
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !met && DateTime.UtcNow < end; Thread.Sleep(20))
            {
                met = TestGame.OnGame(game, condition);
            }
            return met;
        }
    }

    /// <summary>The host editor example with its game (no saves read or written).</summary>
    public class HostedEditor : MarshalByRefObject
    {
        public string[] Run()
        {
            var seen = new List<string>();
            var editor = new EditorForm(new[] { "noload", "nosave", "noupdate" });
            YargisGame game = editor.Game;
            Func<string> backBuffer = () =>
            {
                PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
                return pp.BackBufferWidth + "x" + pp.BackBufferHeight + " of " + editor.View.Width + "x" + editor.View.Height;
            };
            // Once the game has loaded, a thread of its own looks on between frames, then ends it.
            game.LoadContentDone += () => new Thread(() =>
            {
                try
                {
                    EditorTests.Until(game, () => game.DrawsPerSecondFloat > 0);
                    TestGame.OnGame(game, () =>
                    {
                        bool intoPanel = game.GraphicsDevice.PresentationParameters.DeviceWindowHandle == editor.View.Handle;
                        seen.Add((intoPanel ? "drawn into the panel, " : "drawn elsewhere, ") + backBuffer() +
                            (Control.FromHandle(game.Window.Handle).Visible ? ", own window shown" : ", own window hidden"));
                        editor.Width += 100;
                    });
                    TestGame.OnGame(game, () => seen.Add("after a resize " + backBuffer()));
                    TestGame.OnGame(game, () => seen.AddRange(editor.Components.Items.Cast<object>().Select(editor.Components.GetItemText)));
                }
                finally { game.Exit(); }
            }) { IsBackground = true }.Start();
            game.Run();
            game.Dispose();
            editor.Dispose();
            return seen.ToArray();
        }
    }
}
