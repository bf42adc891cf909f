/*
 * Plays a Base64-encoded Ogg Vorbis clip held in AudioData by streaming decoded samples into a
 * DynamicSoundEffectInstance. Start stops any earlier playback, opens a VorbisReader and the
 * instance, and registers an updater entry that applies volume, pitch, pan and pause state each
 * tick. It then starts a background thread, which waits for BufferNeeded to signal tooFewBuffers
 * and then decodes and submits 16-bit PCM until three buffers are pending or the clip runs out.
 * One lock object guards the reader, the instance and the pause state, which the updater, the
 * thread and Stop share. Stop signals the thread, joins it, and then disposes the instance and
 * reader.
 */
using br=Yargis.ByteReplace;
using System;
using System.Linq;
using System.Text;
using NVorbis;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Yargis.Components
{
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Audio,
        FriendlyName = "Ogg Audio",
        Description = "Plays an Ogg Vorbis audio file."
    )]
    public class OggAudioComponent : EntityComponent
    {
        private System.Threading.Thread audioThread;
        private VorbisReader vorbisReader;
        private DynamicSoundEffectInstance soundEffectInstance;
        private object locker = new object();
        private bool wasPaused;
        /// <summary>
        /// The updater key for the current playback; non-null only while that entry is registered.
        /// </summary>
        private string componentName;
        /// <summary>
        /// Set by Stop to end the decode thread, and reset by Start before a new thread starts.
        /// </summary>
        private System.Threading.ManualResetEvent stopper = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Set from BufferNeeded; the decode thread resets it after each fill.
        /// </summary>
        private System.Threading.ManualResetEvent tooFewBuffers = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// The whole Ogg file as Base64; null or empty means nothing plays.
        /// </summary>
        [DefaultValue(null)]
        public string AudioData;

        /// <summary>
        /// These defaults match the DefaultValue attributes on the properties.
        /// </summary>
        public OggAudioComponent()
        {
            Name = CompNames.AUDIO;
            AutoStart = true;
            Looped = false;
            this.vorbisReader = null;
            Volume = 1;
            Pan = 0;
            Pitch = 0;
            Pausable = false;
            this.Mixing = Mixing.Game;
        }

        public OggAudioComponent(OggAudioComponent toCopy) : base(toCopy)
        {
            AudioData = toCopy.AudioData;
            Volume = toCopy.Volume;
            Pitch = toCopy.Pitch;
            Pan = toCopy.Pan;
            AutoStart = toCopy.AutoStart;
            Looped = toCopy.Looped;
            Pausable = toCopy.Pausable;
            this.Mixing = toCopy.Mixing;
        }

        [Category("Export")]
        [IgnoreDataMember]
        [Description("Export custom Ogg Vorbis audio.")]
        public EditorExport Export
        {
            get
            {
                // Built fresh from AudioData on each read; the empty setter below discards any
                // assigned value.
                return new EditorExport(AudioData, br.vc(1083381668), br.vc(1083381374));
            }
            set
            {
            }
        }

        [EditorOggAudioCustom]
        [Description("Select an Ogg Vorbis file to add to the level. Ogg audio files can be created in Audacity, a free audio editor.")]
        [DefaultValue("Load audio from file...")]
        [IgnoreDataMember]
        public string File
        {
            get
            {
                // With no clip, a fixed placeholder text is shown.
                if (this.AudioData == null)
                {
                    return br.vc(1083381364);
                }
                try
                {
                    // Decodes the whole clip on every read just to report its length. Any failure,
                    // such as bad Base64 or data that is not Vorbis, returns a fixed text instead
                    // of throwing.
                    using (var reader = new VorbisReader(new MemoryStream(Convert.FromBase64String(AudioData)), true))
                    {
                        return string.Format(br.vc(1083381270), MiscUtils.StringMinSec(reader.TotalTime));
                    }
                }
                catch
                {
                    return br.vc(1083381290);
                }
            }
            set
            {
                // Null or empty input leaves both Name and AudioData unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    // The value is expected as "name,base64"; without a comma parts[1] throws
                    // IndexOutOfRangeException.
                    string[] parts = value.Split(new char[] { ',' }, 2);
                    // Split with a count of 2 keeps everything after the first comma in parts[1].
                    // The name part replaces the component's Name, which later feeds the updater
                    // key and the thread name.
                    Name = parts[0];
                    AudioData = parts[1];
                }
            }
        }

        private float volume;
        [Description("Volume this clip is to be played at, between 0.0 and 1.0. The player's game volume will also be applied when the audio is played.")]
        [Category("Sound")]
        [DefaultValue(1f)]
        public float Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // Out-of-range values throw rather than being clamped; 0 and 1 are both allowed.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(br.vc(1083381452), br.vc(1083381499));
                }
                volume = value;
            }
        }

        private float pitch;
        [Category("Sound")]
        [Description("Pitch adjustment for this clip, between -1.0 and 1.0 inclusive.")]
        [DefaultValue(0f)]
        public float Pitch
        {
            get
            {
                return pitch;
            }
            set
            {
                // Same pattern as Volume: throws outside -1..1.
                if (value < -1 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(br.vc(1083381392), br.vc(1083381391));
                }
                pitch = value;
            }
        }

        private float pan;
        [Category("Sound")]
        [DefaultValue(0f)]
        [Description("Pan adjustment for this clip, between -1.0 (left) and 1.0 (right) inclusive.")]
        public float Pan
        {
            get
            {
                return pan;
            }
            set
            {
                // Same pattern: throws outside -1..1.
                if (value < -1 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(br.vc(1083381075), br.vc(1083381070));
                }
                pan = value;
            }
        }

        private bool autoStart;
        [Description("If true, sound will start playing as soon as the component is created and enabled.")]
        [DefaultValue(true)]
        [Category("Sound")]
        public bool AutoStart
        {
            get
            {
                return autoStart;
            }
            set
            {
                autoStart = value;
            }
        }

        private bool looped;
        [DefaultValue(false)]
        [Description("If true, sound will restart after it finishes.")]
        [Category("Sound")]
        public bool Looped
        {
            get
            {
                return looped;
            }
            set
            {
                looped = value;
            }
        }

        private bool pausable;
        [Category("Sound")]
        [Description("If true, sound will pause while the game is paused.")]
        [DefaultValue(false)]
        public bool Pausable
        {
            get
            {
                return pausable;
            }
            set
            {
                pausable = value;
            }
        }

        private Mixing mixing;
        [DefaultValue(Mixing.Game)]
        [Category("Sound")]
        [Description("How the sound is mixed (which volume control effects it)")]
        public Mixing Mixing
        {
            get { return mixing; }
            set { mixing = value; }
        }

        public override void Update()
        {
            // Start runs again on every Update while no instance exists, including when AudioData
            // is empty or audio is disabled. After a non-looped clip ends, the instance remains,
            // so it is not restarted.
            if (Global.Session != null && Global.Session.IsActive && Enabled && AutoStart && this.soundEffectInstance == null)
            {
                Start();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // Releases the updater entry, the decode thread, the instance and the reader.
            Stop();
        }
        public void Start()
        {
            // Stopping first means a second Start never leaves an older thread or instance
            // running.
            Stop();
            if (!String.IsNullOrEmpty(AudioData) && Sound.IsAudioEnabled())
            {
                lock (this.locker)
                {
                    try
                    {
                        this.vorbisReader = new VorbisReader(new MemoryStream(Convert.FromBase64String(this.AudioData)), true);
                        // Only mono and stereo are accepted. Other channel counts throw a
                        // FormatException, caught below, so nothing plays.
                        if (this.vorbisReader.Channels != 1 && this.vorbisReader.Channels != 2)
                        {
                            throw new FormatException(br.vc(1083381020));
                        }
                        this.soundEffectInstance = new DynamicSoundEffectInstance(this.vorbisReader.SampleRate, this.vorbisReader.Channels == 2 ? AudioChannels.Stereo : AudioChannels.Mono);
                        // The handler only raises a flag; decoding happens on the background
                        // thread, not inside the event.
                        soundEffectInstance.BufferNeeded += (a, b) =>
                        {
                            this.tooFewBuffers.Set();
                        };
                        // Volume is scaled by the mixing channel's level, for example 0.5 times
                        // 0.8 gives 0.4.
                        soundEffectInstance.Volume = Volume * this.Mixing.GetVolume();
                        soundEffectInstance.Pitch = Pitch;
                        soundEffectInstance.Pan = Pan;
                        soundEffectInstance.Play();
                    }
                    catch (NoAudioHardwareException)
                    {
                        this.vorbisReader.Dispose();
                    }
                    catch (FormatException)
                    {
                        if (this.vorbisReader != null)
                        {
                            this.vorbisReader.Dispose();
                            this.vorbisReader = null;
                        }
                    }
                    // Null when there is no audio hardware or the clip could not be read; in that
                    // case no updater entry or thread is created.
                    if (this.soundEffectInstance != null)
                    {
                        // A new GUID makes each playback's updater key unique, and Stop cancels by
                        // this stored name.
                        this.componentName = Name + br.vc(1083381026) + Guid.NewGuid().ToString();
                        Global.Game.Updater.Add(this.componentName, delegate
                        {
                            lock (this.locker)
                            {
                                if (Pausable)
                                {
                                    var isPaused = (Global.Session == null || Global.Session.Paused);
                                    // wasPaused holds the previous paused state, so Pause and
                                    // Resume run only when that state changes.
                                    if (isPaused && !wasPaused)
                                    {
                                        soundEffectInstance.Pause();
                                    }
                                    else if (!isPaused && wasPaused)
                                    {
                                        soundEffectInstance.Resume();
                                    }
                                    wasPaused = isPaused;
                                }
                                // Reapplied every tick so that property edits and changes to the
                                // mixing volume take effect during playback.
                                soundEffectInstance.Volume = Volume * this.Mixing.GetVolume();
                                soundEffectInstance.Pitch = Pitch;
                                soundEffectInstance.Pan = Pan;
                            }
                        });
                        // The previous Stop left this set; without the reset the new thread would
                        // exit immediately.
                        stopper.Reset();
                        this.audioThread = new System.Threading.Thread(LoopThread);
                        this.audioThread.Name = br.vc(1083381213) + Name;
                        // A background thread does not keep the process alive on exit.
                        audioThread.IsBackground = true;
                        audioThread.Start();
                    }
                }
            }
        }

        private void LoopThread()
        {
            while (true)
            {
                // Polls every 100 ms until a stop or a buffer request arrives.
                if (!stopper.WaitOne(0) && !tooFewBuffers.WaitOne(0))
                {
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                // Checked before filling, so a stop wins when both signals are set.
                if (stopper.WaitOne(0))
                {
                    return;
                }
                lock (this.locker)
                {
                    bool didSubmit = true;
                    while (didSubmit)
                    {
                        float[] buf = new float[1024 * 64];
                        // Twice the float buffer's length, because each sample becomes two bytes
                        // of 16-bit PCM.
                        byte[] submitBuf = new byte[1024 * 64 * 2];
                        int samplesRead = this.vorbisReader.ReadSamples(buf, 0, buf.Length);
                        // At the end of the stream, a looped clip rewinds and reads again.
                        // Otherwise 0 samples stops the filling, and playback drains the buffers
                        // already queued.
                        if (samplesRead == 0 && Looped)
                        {
                            this.vorbisReader.SamplePosition = 0;
                            samplesRead = this.vorbisReader.ReadSamples(buf, 0, buf.Length);
                        }
                        if (samplesRead > 0)
                        {
                            for (int i = 0; i < samplesRead; i++)
                            {
                                float convFloat = buf[i];
                                // Example: 0.5 becomes 16383.5, and the cast truncates it to
                                // 16383; 1.2 becomes 39320.4, clamped to 32767.
                                convFloat *= short.MaxValue;
                                if (convFloat > short.MaxValue)
                                {
                                    convFloat = short.MaxValue;
                                }
                                if (convFloat < short.MinValue)
                                {
                                    convFloat = short.MinValue;
                                }
                                short conv = (short)convFloat;
                                // BitConverter writes in the machine's byte order, which is
                                // little-endian on typical PCs.
                                byte[] bytes = BitConverter.GetBytes(conv);
                                submitBuf[i * 2] = bytes[0];
                                submitBuf[(i * 2) + 1] = bytes[1];
                            }
                            // The count is in bytes, two per sample.
                            this.soundEffectInstance.SubmitBuffer(submitBuf, 0, samplesRead * 2);
                        }
                        // Keeps filling while fewer than three buffers are queued and data is
                        // still coming.
                        didSubmit = (samplesRead > 0 && this.soundEffectInstance.PendingBufferCount < 3);
                    }
                }
                // Clears the request so the loop returns to polling until the next BufferNeeded.
                this.tooFewBuffers.Reset();
            }
        }
        public void Stop()
        {
            // The thread is joined outside this lock, so a decode thread waiting for the lock can
            // finish its fill and exit.
            System.Threading.Thread thread = null;
            lock (this.locker)
            {
                // Cancelling first stops the updater delegate from touching the instance that is
                // disposed below.
                if (this.componentName != null)
                {
                    Global.Game.Updater.Cancel(this.componentName);
                    this.componentName = null;
                }
                if (this.audioThread != null)
                {
                    // The thread sees this on its next poll, within about 100 ms, or after its
                    // current fill.
                    stopper.Set();
                    thread = this.audioThread;
                    this.audioThread = null;
                }
            }
            if (thread != null)
            {
                // Blocks until the decode thread returns.
                thread.Join();
            }
            lock (this.locker)
            {
                // Disposed only after the thread has exited, so no SubmitBuffer call can run
                // against a disposed instance.
                if (this.soundEffectInstance != null)
                {
                    this.soundEffectInstance.Stop();
                    this.soundEffectInstance.Dispose();
                    this.soundEffectInstance = null;
                }
                if (this.vorbisReader != null)
                {
                    this.vorbisReader.Dispose();
                    this.vorbisReader = null;
                }
            }
        }

        public override IEntityComponent Copy()
        {
            // The copy gets only settings and AudioData; no reader, instance or thread is shared.
            return new OggAudioComponent(this);
        }
    }
}
