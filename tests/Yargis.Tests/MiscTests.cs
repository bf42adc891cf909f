/*
 * Two tests that drive the game's save loader and its sound code through process-wide state
 * (Global, Xel, the test game's fields and the MediaPlayer). The first writes a real save into a
 * temporary home and rewrites the version inside the settings file. It then expects the loader to
 * migrate the save, refuse it as incompatible and move it to a backup, and finally to refuse a
 * home that is gone. The second loads sound through the private LoadSound, toggles mute twice with
 * Ctrl+M and plays an embedded Ogg clip. Each test restores what it changed.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XEL;
using Yargis.Components;
using Yargis.LoadSave;
using Xunit;

namespace Yargis.Tests
{
    // Save compatibility (the loader's version steps, the backup of an old save, a missing user
    // folder) and sound: the music list, Ctrl+M mute and OGG decoding.
    public class MiscTests
    {
        /// <summary>
        /// Order matters here: the save is written with the running version first, so the loader
        /// meets a complete settings file, and only the version text inside it is swapped
        /// afterwards.
        /// </summary>
        [Fact]
        public void OldSaveIsMigratedStepByStepThenBackedUpAsIncompatibleAndAMissingHomeIsRefused()
        {
            SaveLoadTests.WithTempHome((game, home) =>
            {
                // SMAA on with post-processing off gives the migration something to change, and
                // the later assertion sees it as a change from None to SMAA.
                game.Settings.GraphicsSMAA = 1;
                game.Settings.GraphicsPostProcess = (int)Rendering.Renderer.PostProcessingMethod.None;
                // A named player who is also the active one lets the assertions after the failed
                // load show that the player data was still read.
                game.PlayersStore.Add(new Player("Old"));
                Global.ActivePlayer = game.PlayersStore[0];
                new Saver().SavePlayerData(false, false);

                // The save of an old version (FINAL-26).
                string settingsFile = Path.Combine(FileNames.StorageContainerPath, FileNames.Settings);
                // Replace swaps every occurrence of the running GameVersion in the file's text, so
                // the loader sees the save as written by the older version.
                File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace(game.Settings.GameVersion, "FINAL-26"));

                // The exception comes at the end of loading, so the next assertions can read the
                // Global.Settings and Global.ActivePlayer that the migration steps left behind.
                Assert.Throws<IncompatibleSaveFileException>(() => new Loader().LoadPlayerData(true, false, false));

                // The steps ran up to RC-1: FINAL-32 turned the running settings' SMAA into its post-processing choice.
                Assert.Equal((int)Rendering.Renderer.PostProcessingMethod.SMAA, Global.Settings.GraphicsPostProcess);
                Assert.Equal("Old", Global.ActivePlayer.Name);
                // The save is moved aside as the backup the message tells of, so the next start goes on without it.
                Assert.False(File.Exists(settingsFile));
                // The backup path is the settings path with ".bak" appended, and it still holds
                // the old version text.
                Assert.Contains("FINAL-26", File.ReadAllText(settingsFile + ".bak"));

                // Without the user's folder there is nothing to load.
                Directory.Delete(home, true);
                // The recursive delete removes the temporary home and everything under it, and
                // loading must then throw instead of starting from nothing.
                Assert.Throws<MissingFileException>(() => new Loader().LoadPlayerData(true, false, false));
            });
        }

        // Two seconds of a 440 Hz mono tone at 8 kHz, made for this test (oggenc of a generated WAV).
        const string Tone =
            "T2dnUwACAAAAAAAAAAB48RAXAAAAAOOzekABHgF2b3JiaXMAAAAAAUAfAAAAAAAAQB8AAAAAAACZAU9nZ1MAAAAAAAAAAAAAePEQFwEAAADtzZP9CkT/" +
            "/////////5ADdm9yYmlzNAAAAFhpcGguT3JnIGxpYlZvcmJpcyBJIDIwMjAwNzA0IChSZWR1Y2luZyBFbnZpcm9ubWVudCkAAAAAAQV2b3JiaXMPQkNW" +
            "AQAAAQAMUhQhJRlTSmMIlVJSKQUdY1BbRx1j1DlGIWQQU4hJGaV7TyqVWErIEVJYKUUdU0xTSZVSlilFHWMUU0ghU9YxZaFzFEuGSQklbE2udBZL6Jlj" +
            "ljFGHWPOWkqdY9YxRR1jUlJJoXMYOmYlZBQ6RsXoYnwwOpWiQii+x95S6S2FiluKvdcaU+sthBhLacEIYXPttdXcSmrFGGOMMcbF4lMogtCQVQAAAQAA" +
            "QAQBQkNWAQAKAADCUAxFUYDQkFUAQAYAgAAURXEUx3EcR5IkywJCQ1YBAEAAAAIAACiO4SiSI0mSZFmWZVmWpnmWqLmqL/uuLuuu7eq6DoSGrAQAgAAA" +
            "GEahdUwqgxBDykOEFGPQM6MQQwxMxhxjTjSkDDKIM8WQMohbLC6oEAShISsCgCgAAMAYxBhiDDnnpGRSIueYlE5KA52j1FHKKJUUS4wZpRJbiTGCzlHq" +
            "KGWUQoylxYxSibHEVAAAQIADAECAhVBoyIoAIAoAgDAGKYWUQowp5hRziDHlHIMMMcYgZM4p6BiTTkrlnJPOSYkYY84xB5VzTkrnpHLQScmkEwAAEOAA" +
            "ABBgIRQasiIAiBMAMEiSplmaJoqWpomiZ4qq6omiqlqeZ5qeaaqqZ5qqaqqq65qq6sqW55mmZ5qq6pmmqoqm6rqmqrqup6q2bLqqLpuuatuu7Pq2a7u+" +
            "7qmqbJuqK+um6sq66sq27rq27Uuep6qiqrquZ6quq7qubquua9uaasquqbqybbquLbuybOuuLOu6ZqqubLqqLZuuLOuu7Nq2Ksu6L7qubquyrPuqLPu+" +
            "bOu67tq68Iuua+uqLOu+Ksu+Mdu28Mu6LhyTJ6qqp6qu65mq66qua9uq69q6ppqubLquLZuqK9uqLOu2K8u2rpmqLJuuK9um68qyKsu+78qybouu6+um" +
            "LOu6KsvC7uq6Mcy2rfui6+q6Ksu6r8qyrru67vuybgu7pqq6bsqyr5uyrPu2rgvLrNu6Mbqu76uyLfyqLAu/rvvCMus+Y3RdX1dtWRhW2fZ93feVY9Z1" +
            "YVltW/ldW2e8vm4Mu278yq0Ly7LatrHMuq0sr68bwy7sfFv4lZqq2rbpurpuyrKvy7outHXdV0bX9X3Vtn1flWXft4VfaRvDsIyuq/uqLOvCa8vKL+u6" +
            "sOzCLyyrbSu/q+vKMNu6sNy+sCy/7gvLqtu+7+q60rV1Zbl9n7Ert/ELAAAYcAAACDChDBQasiIAiBMAQBByDikGoWIKQgihpBBCKhVjUjLmpGTOSSml" +
            "lBRKSa1iTErmnJTMMSmhlJZKKamEUloqpcQUSmktpdZiSqnFUEprpaTWSkmtpZRiTK3FGDEmJXNOSuaclJJSayWV1jLnKGUOSuogpJRKKq2k1GLmnKQO" +
            "OisdhNRKKjGVlGILqcRWSmqtpBRjKzHV1FqOIaUYS0qxlZRabTHV1lqrNWJMSuaclMw5KiWl1koqrWXOSeogtNQ5KKmk1GIqKcXKOUkdhJQyyKiUlFor" +
            "qcQSUomttBRjKanF1GKuKcUWQ0ktlpRaLKnE1mKMtbVUUyelxZJSjCWVGFusubbWagylxFZKi7GklFtrMdcWY46hpBZLK7GVlFpsteXYWss1tVRjSq3W" +
            "FmONMeWUa609p9ZiTTHV2lqsudWWW8y1505Ka6WUFktKMbbWYo0x5hxKaa2kFFspKcbWWq2txVxDKbGV0losqcTYYqy1xVZjaq3GFlutpbVaa629xlZb" +
            "Lq3V3GKsPbWUa6y15lhTbQUAAAw4AAAEmFAGCg1ZCQBEAQAAxjDGGIRGKceck9Io5ZxzUirnIISQUuYchBBSypyDUEpLmXMQSkkplJJSaq2FUlJqrbUC" +
            "AAAKHAAAAmzQlFgcoNCQlQBAKgCAwXE0TRRV1XV9X7EsUVRV15Vt41csTRRVVXZtW/g1UVRV17Vt2xZ+TRRVVXZl2baFoqq6sm3bsm4Lw6iqrmvbsm3r" +
            "qK6r27qt27ovVF1Zlm1bt3Ud17Z13fZ1XfgZs23rtm7rvvAjDEff+CHk4/t0QggAAE9wAAAqsGF1hJOiscBCQ1YCABkAAIAxShmFGDNIMaYYY0wxxpgA" +
            "AIABBwCAABPKQKEhKwKAKAAAwDnnnHPOOeecc84555xzzjnnnHOOMcYYY4wxxhhjjDHGGGOMMcYYY4wxxhhjjDHGGGNMAMBOhAPAToSFUGjISgAgHAAA" +
            "QAghKSmllFJKEVPOQUkppZRSqhSDjEpKKaWUUqQUdZRSSimllCKloKSSUkoppZRJSSmllFJKKaWMOkoppZRSSimllFJKKaWUUkoppZRSSimllFJKKaWU" +
            "UkoppZRSSimllFJKKaWUUkoppZRSSimllFJKKaWUUkoppZRSSimlVEoppZRSSimllFJKKaUUAGDy4AAAlWDjDCtJZ4WjwYWGrAQAcgMAAIUYgxBCaa2k" +
            "VFJKJVXOQSgllJRKSimVlFKqmIMQSiqppZJSSim10kEooZRQSikllFJKKCWEEEoJoZRUQiuphFJKB6GEEkIpoYRUSikllM5BKCGFDkJJpZTUQkgddFRS" +
            "KSGVUkopJaWUOgihlJJSSy2VUlpKqXQSUimpldRSaqm1klIJoaRWSkklpdJaSSW1EkpJJaWUUksphVRSSSWEklIqJbWWWkqptdZSSKmVlFJKqaXUUkol" +
            "pZBKSqmUklJqJZWUUmohlZRKSSmk1EoppaRUQkmppVJaSi21lEpJqbRUUkmllJRKSSmlUkpLKaUSSkqppZRaSSmFklJKKZWSUksltVRKCiWllFJJqbSU" +
            "UksplZJSAQBABw4AAAFGVFqInWZceQSOKGSYgAIAAEAAQIAJIDBAUDAKQYAwAgEAAAAAwAAAHwAARwEQEdGcwQFCgsICQ4PDAwAAAAAAAAAAAAAAgE9n" +
            "Z1MABIA+AAAAAAAAePEQFwIAAAD1KLTYQBEODhAPDxAQDg8QDw8PDg8PDw8PDw0PEA8QDg4QDw8QEA4PEA8PDw4PDw8PDw8NDxAPEA4OEA8PEBAODxAP" +
            "EROmm5l5VQIAfSoNAJCRccSzDrKcmXOnEgDolgIAAEwdrpyZbVUCAEoBAACiIwCynJlzpxIA6JQCAADcrm8AspyZc6cSAKwf5QAAwOsWrpyZs1MJANaP" +
            "AwCA97oAspyZc6cSAKwf5QEAwNtXArKcmXOnEgDoXUoAAHB/fwmunJltVQIASgkAAPLKBLKcmXOnEgDolhIAABw6AbKcmXOnEgDod0kAAPD2IwGunJmz" +
            "UwkA3u8aAABc7w+unJmzUwkA3u8KAABc+wOynJlzpxIA6FsCAAB8PAKunJltVQIALwUAAJjdAbKcmXOnEgBYKQAAQHXNALKcmXOnEgDoXQIAAFzXG66c" +
            "mbNTCQDWjwYAALx9Aa6cmbNTCQDWjxYAAHj7ArKcmXOnEgDoXRIAAFzXm7KcmXOnEgDolBIAAIz3SK6cmW1VAgAvJQAAyJaynJlzpxIA6FsSAAB8PROy" +
            "nJlzpxIAvN9lAADA9f4ArpyZs1MJAN7vAQCA6/0BspyZc6cSALzfZQEAAFf/A7KcmXOnEgDolgIAAEwdrpyZbVUCAEoBAACiIwCynJlzpxIA6JQCAADc" +
            "rm8AspyZc6cSAKwf5QAAwOsWrpyZs1MJANaPAwCA97oAspyZc6cSAKwf5QEAwNtXArKcmXOnEgDoXUoAAHB/fwmunJltVQIASgkAAPLKBLKcmXOnEgDo" +
            "lhIAABw6AbKcmXOnEgDod0kAAPD2IwGunJmzUwkA3u8aAABc7w+unJmzUwkA3u8KAABc+wOynJlzpxIA6FsCAAB8PAKunJltVQIALwUAAJjdAbKcmXOn" +
            "EgBYKQAAQHXNALKcmXOnEgDoXQIAAFzXG66cmbNTCQDWjwYAALx9Aa6cmbNTCQDWjxYAAHj7ArKcmXOnEgDoXRIAAFzXm7KcmXOnEgDolBIAAIz3SK6c" +
            "mW1VAgAvJQAAyJaynJlzpxIA6FsSAAB8PROynJlzpxIAvN9lAADA9f4ArpyZs1MJAN7vAQCA6/0BspyZc6cSALzfZQEAAFf/A7KcmXOnEgDolgIAAEwd" +
            "rpyZbVUCAEoBAACiIwCynJlzpxIA6JQCAADcrm8AspyZc6cSAKwf5QAAwOsWrpyZs1MJANaPAwCA97oAspyZc6cSAKwf5QEAwNtXArKcmXOnEgDoXUoA" +
            "AHB/fwmunJltVQIASgkAAPLKBLKcmXOnEgDolhIAABw6AbKcmXOnEgDod0kAAPD2IwGunJmzUwkA3u8aAABc7w+q1FB4rQQA73cFAODIPUb+ApZPrZYL" +
            "JQB4H5YDAJhzzllkcQI=";

        /// <summary>
        /// Every value this test changes on the game, Xel or the content manager is captured first
        /// and put back in the finally block.
        /// </summary>
        [Fact]
        public void SoundLoadsTheMusicListMutesWithCtrlMAndDecodesOgg()
        {
            YargisGame game = TestGame.Get();
            string oldRoot = Xel.Assets.Content.RootDirectory;
            GameSettings oldSettings = game.Settings;
            XEL.Input.InputManager oldInput = Xel.Input;
            XEL.GUI.GUIManager oldGui = game.GUI;
            // The component is created before the try, so the finally block can stop it even when
            // an earlier step throws.
            var ogg = new OggAudioComponent { AudioData = Tone };
            try
            {
                // The path is built from the application's base directory, so the Music folder is
                // found whatever the working directory is.
                Xel.Assets.Content.RootDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"); // as LoadContent sets it
                game.Settings = new GameSettings();
                game.GUI = Xel.GUI;
                // LoadSound is private and is reached through reflection; the fresh settings and
                // the shared GUI set just above are what it runs with.
                typeof(YargisGame).GetMethod("LoadSound", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);

                // The music list is the Content/Music folder; its "Menu" song plays at the start.
                Assert.NotNull(game.SoundBank);
                Assert.Contains("Menu", game.Music.Songs.Keys);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // The music player starts at the volume held in the fresh default settings.
                Assert.Equal(game.Settings.SoundMusicVolume, MediaPlayer.Volume);

                // Ctrl+M, read by the game's Update through XEL's keyboard, mutes everything and the music player.
                Xel.Initialize(Xel.Game, Xel.Graphics, new XEL.Input.InputManager(), Xel.Assets);
                // A fresh InputManager, then an empty state, makes the following Ctrl+M update
                // count as a new press rather than a held key.
                Xel.Input.Keyboard.Update(new KeyboardState());
                Xel.Input.Keyboard.Update(new KeyboardState(Keys.LeftControl, Keys.M));
                Sound.CheckMuteKey();
                // The first check of the mute key mutes: the game volume drops to zero together
                // with the music player.
                Assert.Equal(0f, Global.Settings.SoundGameVolume);
                Assert.Equal(0f, MediaPlayer.Volume);
                // Releasing and pressing again produces a second press, and the second check
                // unmutes.
                Xel.Input.Keyboard.Update(new KeyboardState());
                Xel.Input.Keyboard.Update(new KeyboardState(Keys.LeftControl, Keys.M));
                Sound.CheckMuteKey();
                // Unmuting brings back the default settings' music volume, the value that
                // game.Settings started from.
                Assert.Equal(new GameSettings().SoundMusicVolume, MediaPlayer.Volume);

                // An Ogg Vorbis clip plays through NVorbis: the decode thread fills the instance when it asks.
                ogg.Start();
                // The playing instance is a private field of the component, read through
                // reflection.
                var instance = (DynamicSoundEffectInstance)typeof(OggAudioComponent).GetField("soundEffectInstance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ogg);
                Assert.Equal(SoundState.Playing, instance.State);
                // This static, non-public method is called once by hand, as each frame would call
                // it, so the instance asks for data.
                typeof(DynamicSoundEffectInstance).GetMethod("UpdateAll", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null); // the game loop's per-frame call
                // The decoding thread fills the buffer on its own, so the loop polls every 10 ms
                // and gives up after two seconds.
                DateTime end = DateTime.UtcNow.AddSeconds(2);
                while (instance.PendingBufferCount == 0 && DateTime.UtcNow < end) System.Threading.Thread.Sleep(10);
                Assert.Equal(1, instance.PendingBufferCount); // the whole two seconds, in one buffer
            }
            finally
            {
                // Playback is stopped before anything else is restored.
                ogg.Stop();
                Xel.Initialize(Xel.Game, Xel.Graphics, oldInput, Xel.Assets);
                // These audio fields are cleared so that later tests don't see the sound loaded
                // here.
                game.Music = null;
                game.SoundBank = null;
                game.WaveBank = null;
                game.AudioEngine = null;
                game.Settings = oldSettings;
                game.GUI = oldGui;
                // The content root goes back last; LoadSound read its assets from the path set at
                // the start.
                Xel.Assets.Content.RootDirectory = oldRoot;
            }
        }
    }
}
