// Stand-in for XNA's MediaPlayer, Song and MediaState (Microsoft.Xna.Framework.Media): silent, keeping the state, volume and play position.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    /// <summary>A silent song; placeholders from the content manager are DefaultDuration long.</summary>
    public sealed class Song : IEquatable<Song>, IDisposable
    {
        public static readonly TimeSpan DefaultDuration = TimeSpan.FromMinutes(3);

        internal Song(string name) : this(name, DefaultDuration) { }

        internal Song(string name, TimeSpan duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }
        public bool IsDisposed { get; private set; }

        public static bool operator ==(Song a, Song b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return a.Name == b.Name && a.Duration == b.Duration;
        }

        public static bool operator !=(Song a, Song b) { return !(a == b); }
        public bool Equals(Song other) { return this == other; }
        public override bool Equals(object obj) { return this == obj as Song; }
        public override int GetHashCode() { return Name == null ? 0 : Name.GetHashCode(); }
        public override string ToString() { return Name; }

        /// <summary>
        /// Only sets IsDisposed; unlike XNA's Song, this one holds no audio resource, so there is
        /// nothing to release.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>
    /// Plays one song at a time, silently. The position runs with real time while playing; when
    /// it passes the song's duration the song repeats (IsRepeating) or the player stops.
    /// </summary>
    public static class MediaPlayer
    {
        static readonly Stopwatch clock = new Stopwatch();
        static MediaState state = MediaState.Stopped;
        static float volume = 1f;
        static Song activeSong;

        public static event EventHandler<EventArgs> ActiveSongChanged;
        public static event EventHandler<EventArgs> MediaStateChanged;

        /// <summary>
        /// Fixed at true in this stub, whereas XNA reports false while the user's own music, not
        /// the game, controls playback.
        /// </summary>
        public static bool GameHasControl { get { return true; } }
        public static bool IsRepeating { get; set; }

        public static float Volume
        {
            get { return volume; }
            set { volume = MathHelper.Clamp(value, 0f, 1f); }
        }

        public static MediaState State
        {
            get
            {
                CheckEnd();
                return state;
            }
        }

        public static TimeSpan PlayPosition
        {
            get
            {
                CheckEnd();
                return clock.Elapsed;
            }
        }

        public static void Play(Song song)
        {
            if (song == null) throw new ArgumentNullException("song");
            bool changed = song != activeSong;
            activeSong = song;
            clock.Reset();
            clock.Start();
            if (changed && ActiveSongChanged != null) ActiveSongChanged(null, EventArgs.Empty);
            SetState(MediaState.Playing);
        }

        public static void Pause()
        {
            if (state != MediaState.Playing) return;
            clock.Stop();
            SetState(MediaState.Paused);
        }

        public static void Resume()
        {
            if (state != MediaState.Paused) return;
            clock.Start();
            SetState(MediaState.Playing);
        }

        public static void Stop()
        {
            clock.Reset();
            SetState(MediaState.Stopped);
        }

        static void CheckEnd()
        {
            if (state != MediaState.Playing || activeSong == null || clock.Elapsed < activeSong.Duration) return;
            if (IsRepeating)
            {
                clock.Reset();
                clock.Start();
            }
            else
            {
                Stop();
            }
        }

        static void SetState(MediaState value)
        {
            if (state == value) return;
            state = value;
            if (MediaStateChanged != null) MediaStateChanged(null, EventArgs.Empty);
        }
    }
}
