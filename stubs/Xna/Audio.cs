// Stand-in for XNA's audio (Microsoft.Xna.Framework.Audio): SoundEffect, SoundEffectInstance, DynamicSoundEffectInstance and the XACT AudioEngine, WaveBank, SoundBank, Cue, AudioCategory; silent, keeping their state.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioChannels { Mono = 1, Stereo = 2 }

    public enum SoundState { Playing, Paused, Stopped }

    public enum AudioStopOptions { AsAuthored, Immediate }

    public class NoAudioHardwareException : Exception
    {
        public NoAudioHardwareException() { }
        public NoAudioHardwareException(string message) : base(message) { }
        public NoAudioHardwareException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class AudioListener
    {
        public AudioListener()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    /// <summary>A silent sound; CreateInstance gives instances that keep their state.</summary>
    public sealed class SoundEffect : IDisposable
    {
        internal SoundEffect(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Both scales start at 0 and take any value in this stub; XNA starts them at 1 and rejects
        /// out-of-range values, such as a DistanceScale of zero or less.
        /// </summary>
        public static float DistanceScale { get; set; }
        public static float DopplerScale { get; set; }

        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(); }

        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>Keeps volume, pitch, pan and the Playing / Paused / Stopped state.</summary>
    public class SoundEffectInstance : IDisposable
    {
        float volume = 1f, pitch, pan;

        internal SoundEffectInstance()
        {
            State = SoundState.Stopped;
        }

        public float Volume
        {
            get { return volume; }
            set
            {
                if (value < 0f || value > 1f) throw new ArgumentOutOfRangeException("value");
                volume = value;
            }
        }

        public float Pitch
        {
            get { return pitch; }
            set
            {
                if (value < -1f || value > 1f) throw new ArgumentOutOfRangeException("value");
                pitch = value;
            }
        }

        public float Pan
        {
            get { return pan; }
            set
            {
                if (value < -1f || value > 1f) throw new ArgumentOutOfRangeException("value");
                pan = value;
            }
        }

        public SoundState State { get; protected set; }
        public bool IsDisposed { get; private set; }

        public virtual void Play()
        {
            CheckDisposed();
            // The state stays Playing until Stop or Dispose, because the silent sound never ends;
            // in XNA an instance that is not looped goes back to Stopped once its sound has played
            // out.
            State = SoundState.Playing;
        }

        public virtual void Pause()
        {
            CheckDisposed();
            if (State == SoundState.Playing) State = SoundState.Paused;
        }

        public virtual void Resume()
        {
            CheckDisposed();
            if (State == SoundState.Paused) State = SoundState.Playing;
        }

        public virtual void Stop()
        {
            CheckDisposed();
            State = SoundState.Stopped;
        }

        protected void CheckDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        public virtual void Dispose()
        {
            State = SoundState.Stopped;
            IsDisposed = true;
        }
    }

    /// <summary>
    /// Keeps the buffers submitted to it. While playing they are used up at the rate of real
    /// time (by their length in samples), and BufferNeeded is raised, from the game loop, whenever
    /// fewer than three are left.
    /// </summary>
    public sealed class DynamicSoundEffectInstance : SoundEffectInstance
    {
        const int TargetPendingBufferCount = 3;

        static readonly List<DynamicSoundEffectInstance> playing = new List<DynamicSoundEffectInstance>();

        readonly object locker = new object();
        readonly Queue<TimeSpan> pending = new Queue<TimeSpan>();
        readonly Stopwatch clock = new Stopwatch();
        readonly int sampleRate;
        readonly AudioChannels channels;
        TimeSpan consumedTime;

        public DynamicSoundEffectInstance(int sampleRate, AudioChannels channels)
        {
            if (sampleRate < 8000 || sampleRate > 48000) throw new ArgumentOutOfRangeException("sampleRate");
            if (channels != AudioChannels.Mono && channels != AudioChannels.Stereo) throw new ArgumentOutOfRangeException("channels");
            this.sampleRate = sampleRate;
            this.channels = channels;
        }

        public event EventHandler<EventArgs> BufferNeeded;

        public int PendingBufferCount
        {
            get
            {
                lock (locker)
                {
                    Consume();
                    return pending.Count;
                }
            }
        }

        /// <summary>Play time of 16-bit samples.</summary>
        TimeSpan GetSampleDuration(int sizeInBytes)
        {
            return TimeSpan.FromTicks((long)(sizeInBytes / (2.0 * (int)channels) * TimeSpan.TicksPerSecond / sampleRate));
        }

        public void SubmitBuffer(byte[] buffer, int offset, int count)
        {
            CheckDisposed();
            if (buffer == null || buffer.Length == 0) throw new ArgumentException("The buffer is empty.", "buffer");
            if (offset < 0 || count <= 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException("count");
            if (count % (2 * (int)channels) != 0) throw new ArgumentException("The count must hold whole samples.", "count");
            lock (locker)
            {
                pending.Enqueue(GetSampleDuration(count));
            }
        }

        public override void Play()
        {
            base.Play();
            lock (locker) clock.Start();
            lock (playing) if (!playing.Contains(this)) playing.Add(this);
        }

        public override void Resume()
        {
            base.Resume();
            lock (locker) if (State == SoundState.Playing) clock.Start();
        }

        public override void Pause()
        {
            base.Pause();
            lock (locker)
            {
                Consume();
                clock.Stop();
            }
        }

        public override void Stop()
        {
            base.Stop();
            lock (locker)
            {
                clock.Reset();
                consumedTime = TimeSpan.Zero;
                pending.Clear();
            }
            lock (playing) playing.Remove(this);
        }

        /// <summary>Drops the buffers whose time has been played.</summary>
        void Consume()
        {
            while (pending.Count > 0 && clock.Elapsed - consumedTime >= pending.Peek())
                consumedTime += pending.Dequeue();
            if (pending.Count == 0)
            {
                // Nothing queued: playback waits (silence) until the next buffer comes.
                clock.Reset();
                consumedTime = TimeSpan.Zero;
                if (State == SoundState.Playing) clock.Start();
            }
        }

        void Update()
        {
            bool needed;
            lock (locker)
            {
                if (State != SoundState.Playing) return;
                Consume();
                needed = pending.Count < TargetPendingBufferCount;
            }
            if (needed && BufferNeeded != null) BufferNeeded(this, EventArgs.Empty);
        }

        /// <summary>Called by the game loop each frame.</summary>
        internal static void UpdateAll()
        {
            DynamicSoundEffectInstance[] instances;
            lock (playing) instances = playing.ToArray();
            foreach (DynamicSoundEffectInstance instance in instances) instance.Update();
        }

        public override void Dispose()
        {
            lock (playing) playing.Remove(this);
            base.Dispose();
        }
    }

    /// <summary>An XACT engine; the settings file is not read (there is no audio to play).</summary>
    public class AudioEngine : IDisposable
    {
        readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();

        public AudioEngine(string settingsFile)
        {
            // Only the path string is checked: the settings file is never opened, so a missing or
            // unreadable file raises nothing here, while XNA's engine fails to load it.
            if (string.IsNullOrEmpty(settingsFile)) throw new ArgumentNullException("settingsFile");
        }

        public bool IsDisposed { get; private set; }

        public AudioCategory GetCategory(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            AudioCategory category;
            // Any name gets a category, made on the first request and reused after that; XNA
            // throws for a name the settings file does not define.
            if (!categories.TryGetValue(name, out category))
            {
                category = new AudioCategory(name);
                categories[name] = category;
            }
            return category;
        }

        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>A named category; its volume is kept by name, shared by every copy.</summary>
    public struct AudioCategory : IEquatable<AudioCategory>
    {
        sealed class Settings
        {
            internal float Volume = 1f;
        }

        readonly Settings settings;

        internal AudioCategory(string name)
        {
            Name = name;
            settings = new Settings();
        }

        public string Name { get; private set; }

        /// <summary>The last volume set (1 at first).</summary>
        public float Volume { get { return settings == null ? 1f : settings.Volume; } }

        public void SetVolume(float volume)
        {
            if (volume < 0f) throw new ArgumentOutOfRangeException("volume");
            if (settings != null) settings.Volume = volume;
        }

        public bool Equals(AudioCategory other) { return settings == other.settings; }
        public override bool Equals(object obj) { return obj is AudioCategory && Equals((AudioCategory)obj); }
        public override int GetHashCode() { return Name == null ? 0 : Name.GetHashCode(); }
        public override string ToString() { return Name; }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (audioEngine == null) throw new ArgumentNullException("audioEngine");
            // As with the engine, the file name is only checked for being empty, and the bank
            // reads nothing.
            if (string.IsNullOrEmpty(nonStreamingWaveBankFilename)) throw new ArgumentNullException("nonStreamingWaveBankFilename");
        }

        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            if (audioEngine == null) throw new ArgumentNullException("audioEngine");
            if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
        }

        public bool IsDisposed { get; private set; }

        public Cue GetCue(string name)
        {
            if (IsDisposed) throw new ObjectDisposedException("SoundBank");
            if (name == null) throw new ArgumentNullException("name");
            // Every name gives a new cue, unlike XNA, which rejects a cue name the sound bank does
            // not hold.
            return new Cue(name);
        }

        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>
    /// A cue keeps its variables and its state: Play makes it playing until Stop (a silent cue has
    /// no length of its own); a cue plays once.
    /// </summary>
    public class Cue : IDisposable
    {
        readonly Dictionary<string, float> variables = new Dictionary<string, float>();
        bool stopped;

        internal Cue(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            CheckDisposed();
            if (IsPlaying || stopped) throw new InvalidOperationException("A cue can be played only once.");
            // IsPlaying then stays true until Stop or Dispose; a real cue stops playing on its own
            // when its sound ends.
            IsPlaying = true;
        }

        public void Stop(AudioStopOptions options)
        {
            CheckDisposed();
            // The options are ignored: AsAuthored and Immediate both end the cue at once, with no
            // authored release to wait for.
            IsPlaying = false;
            stopped = true;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            CheckDisposed();
            if (listener == null) throw new ArgumentNullException("listener");
            // Past the null checks nothing happens, so positions and velocities have no effect on
            // the silent cue.
            if (emitter == null) throw new ArgumentNullException("emitter");
        }

        public float GetVariable(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            float value;
            return variables.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetVariable(string name, float value)
        {
            if (name == null) throw new ArgumentNullException("name");
            variables[name] = value;
        }

        void CheckDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException("Cue");
        }

        public void Dispose()
        {
            IsPlaying = false;
            IsDisposed = true;
        }
    }
}
