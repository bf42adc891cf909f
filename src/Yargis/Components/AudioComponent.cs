/*
 * Plays a named sound bank cue positioned in 3D at the owning entity's world transform, and keeps
 * it alive after the entity is destroyed so it can fade out. Playback starts from OnInstance,
 * which passes Instance to the game invoker instead of playing at once. Update then re-applies the
 * emitter each frame and, once a fade countdown is running, lowers the cue's instance volume.
 * Destroy either releases the cue at once or, if it is still playing, starts the countdown and
 * hands the component to the session as an orphan, which IsOrphanFinished and DestroyOrphan then
 * close out.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using XEL;

namespace Yargis.Components
{
	[ComponentDescriptor(FriendlyName = "Sound Effect", Description = "Plays a built in sound effect.", ComponentCategory = ComponentCategory.Audio)]
	public class AudioComponent : EntityComponent, ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IOrphanableComponent, IGameSerializable
	{
		/// <summary>
		/// Created once in the constructor and refilled with the entity's transform before every 3D
		/// update.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		private AudioEmitter emitter;
		/// <summary>
		/// Null until Instance obtains a cue, and set back to null after any failure in Instance or
		/// Update, or after DestroyOrphan.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		private Cue cue;

		/// <summary>
		/// Rebuilt whenever the owner changes, so it looks up the world component of the current
		/// owner.
		/// </summary>
		protected ComponentReferencer<WorldComponent> World;

		/// <summary> Instantiates an audio component. </summary>
		public AudioComponent()
		{
			this.Name = CompNames.AUDIO;
			this.emitter = new AudioEmitter();
			this.cue = null;
			this.FadeTime = 2.6f;
			// Null means no fade is in progress; Destroy sets it to FadeTime to start the
			// countdown.
			this.timeElapsedSinceSoundEnded = null;
		}
		/// <summary> Copies an audio component. </summary>
		/// <param name="other"></param>
		public AudioComponent(AudioComponent other) : this()
		{
			// Only settings are copied; the copy keeps its own new emitter and has no cue until it
			// is instanced.
			this.SoundEffectName = other.SoundEffectName;
			this.FadeTime = other.FadeTime;
		}
		/// <summary> Creates a new audio component with the given sound effect name. </summary>
		/// <param name="effectName"></param>
		public AudioComponent(string effectName) : this()
		{
			this.SoundEffectName = effectName;
		}

		/// <summary> Sound effect to play when this entity is instantiated. </summary>
		[Description("Sound effect to play when this entity is instantiated."), Category("Sound")]
		public string SoundEffectName { get; set; }
		/// <summary> How long, in seconds, to fade the sound when it is aborted. Blank to maintain volume. </summary>
		[Description("How long, in seconds, to fade the sound when it is aborted. Blank to maintain volume."), Category("Sound")]
		public float? FadeTime { get; set; }

		/// <summary>
		/// Any failure, including a null cue, yields 0 instead of an exception.
		/// </summary>
		internal float GetInstanceVolumeVariable() { try { return this.cue.GetVariable(INSTANCE_VOLUME_VARIABLE); } catch { return 0; } }

		protected internal static readonly string INSTANCE_VOLUME_VARIABLE = "InstanceVolume";

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
		}
		public override void OnInstance()
		{
			base.OnInstance();
			Global.Game.Invoker.Invoke(Instance);
		}
		public override void Update()
		{
			// Any exception drops the cue reference without disposing it, which stops further
			// updates and makes IsOrphanFinished true.
			try
			{
				if (cue != null)
				{
					// Without a world component the cue keeps its last 3D settings.
					if (World.HasValue)
					{
						emitter.Position = World.Value.Location;
						emitter.Velocity = World.Value.Velocity;
						emitter.Up = World.Value.Matrix.Up;
						emitter.Forward = World.Value.Matrix.Forward;
						cue.Apply3D(Global.Session.Camera.Listener, emitter);
					}
					if (timeElapsedSinceSoundEnded.HasValue)
					{
						float volume = 0;
						// The countdown runs from FadeTime down to zero, so this fraction rises
						// from 0 to 1; with FadeTime 2.6 and 1.3 seconds left it is 0.5 and the
						// volume becomes -48.
						float elapseTimePercentage = 1 - ((timeElapsedSinceSoundEnded.Value) / ((float)FadeTime));
						// Once the countdown drops below zero the fraction exceeds 1 and the
						// volume is set back to 0.
						if (elapseTimePercentage > 1)
						{
							volume = 0;
						}
						else
						{
							volume = elapseTimePercentage * (-96);
						}
						this.appliedVolumeFadeoutFactor = volume;
						cue.SetVariable(INSTANCE_VOLUME_VARIABLE, volume);
						// Subtracting the frame time moves the countdown toward the point where
						// IsOrphanFinished reports true.
						this.timeElapsedSinceSoundEnded = timeElapsedSinceSoundEnded - Xel.DeltaTime;
					}
				}
			}
			catch { this.cue = null; }
		}
		/// <summary> Plays the sound effect on the instance. </summary>
		private void Instance()
		{
			// Nothing plays without an active session, and the cue stays null.
			if (Global.Session != null && Global.Session.IsActive)
			{
				try
				{
					if (Global.Game.SoundBank != null && World.HasValue)
					{
						cue = Global.Game.SoundBank.GetCueUnique(this.SoundEffectName);
						emitter.Position = World.Value.Location;
						emitter.Velocity = World.Value.Velocity;
						emitter.Up = World.Value.Matrix.Up;
						emitter.Forward = World.Value.Matrix.Forward;
						// 3D settings are applied before Play so the sound starts at the entity's
						// position.
						cue.Apply3D(Global.Session.Camera.Listener, emitter);
						cue.Play();
					}
				}
				catch { this.cue = null; }
			}
		}

		/// <summary> Plays a sound effect. May cause the audio to stop unexpectedly (because no reference to the emitter will persist.) </summary>
		[Obsolete("May cause the audio to stop unexpectedly (because no reference to the emitter will persist.)")]
		public static void PlaySoundEffect(string effect, Info3D where)
		{
			// Any error is swallowed and nothing plays.
			try
			{
				if (Global.Game.SoundBank != null)
				{
					Cue cue = Global.Game.SoundBank.GetCueUnique(effect);
					AudioEmitter emitter = new AudioEmitter();
					emitter.Position = where.Location;
					emitter.Velocity = where.Velocity;
					emitter.Up = where.Matrix.Up;
					emitter.Forward = where.Matrix.Forward;
					cue.Apply3D(Global.Session.Camera.Listener, emitter);
					cue.Play();
				}
			}
			catch { }
		}

		public override void Destroy()
		{
			base.Destroy();
			// A playing cue outlives the entity; a null FadeTime leaves the countdown unset, so
			// the volume is never changed and the orphan ends only when the cue stops.
			if (cue != null && cue.IsPlaying)
			{
				this.timeElapsedSinceSoundEnded = this.FadeTime;
				Global.Game.Session.MakeComponentOrphan(this);
			}
			else
			{
				// With nothing playing, the cue is released immediately.
				DestroyOrphan();
			}
		}

		/// <summary>
		/// An orphan is done when a set FadeTime has counted down to zero or below, or otherwise
		/// when the cue is gone or has stopped.
		/// </summary>
		public bool IsOrphanFinished
		{
			get
			{
				if (FadeTime.HasValue)
				{
					if (timeElapsedSinceSoundEnded.HasValue)
					{
						if (timeElapsedSinceSoundEnded <= 0)
						{
							return true;
						}
					}
				}
				return (cue == null || !cue.IsPlaying);
			}
		}

		/// <summary>
		/// Stops a playing cue as authored and disposes it, clearing the reference even if either
		/// call throws, so later calls do nothing.
		/// </summary>
		public void DestroyOrphan()
		{
			if (cue != null)
			{
				try
				{
					if (cue.IsPlaying)
					{
						cue.Stop(AudioStopOptions.AsAuthored);
					}
					cue.Dispose();
				}
				catch { }
				cue = null;
			}
		}

		public override IEntityComponent Copy()
		{
			return new AudioComponent(this);
		}

		private float? timeElapsedSinceSoundEnded;
		/// <summary>
		/// Last volume written to the cue's instance variable; stays 0 until a fade begins.
		/// </summary>
		internal float appliedVolumeFadeoutFactor = 0f;
	}
}
