/*
 * Starts the chosen song once during round 1. While Repeat is on, it keeps queuing that same song
 * as the next track through a game updater entry keyed by the owner's ID. Destroy cancels that
 * entry and randomizes the next song, so the music moves on after the entity is gone.
 */
using br=Yargis.ByteReplace;
using System;

namespace Yargis.Components
{
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Audio,
        FriendlyName = "Music Controller",
        Description = "Controls which song is playing."
    )]
    public class MusicControllerComponent : EntityComponent
    {
        public MusicControllerComponent() : base(CompNames.MUSIC) {
			HasSetSong = false;
			SongName = null;
			Repeat = true;
		}

		public MusicControllerComponent(MusicControllerComponent toCopy) : base(toCopy) {
			HasSetSong = toCopy.HasSetSong;
			SongName = toCopy.SongName;
			Repeat = toCopy.Repeat;
		}

		/// <summary>
		/// Built from the owner's ID, so each controller gets its own updater key and Destroy can
		/// cancel exactly the entry that Update added.
		/// </summary>
		protected string UpdaterName {
			get {
				return br.vc(1083381692) + Owner.ID.ToString(br.vc(1083382169));
			}
		}
		private bool hasSetSong;
		protected bool HasSetSong {
			get {
				return hasSetSong;
			}
			set {
                hasSetSong = value;
			}
		}
        private string songName;
		[EditorSongList]
        public string SongName {
            get {
                return songName;
            }
			set {
				songName = value;
			}
        }
		private bool repeat;
        [System.ComponentModel.DefaultValue(true)]
        public bool Repeat {
            get {
                return repeat;
            }
			set {
				repeat = value;
			}
        }
		public override IEntityComponent Copy() {
			return new MusicControllerComponent(this);
		}
		public override void Update() {
			if (Global.Game.Music != null && !String.IsNullOrEmpty(SongName)) {
				// HasSetSong makes PlaySong run once per component, and only during round 1, so
				// later rounds keep the current track instead of restarting it.
				if (!HasSetSong && Global.Session != null && Global.Session.Round == 1) {
					Global.Game.Music.PlaySong(SongName);
					HasSetSong = true;
				}
				if (Repeat) {
					// This runs on every Update while Repeat is set, registering under the same
					// key each time.
					Global.Game.Updater.Add(UpdaterName, () => {
						Global.Game.Music.SetNextSong(SongName);
					});
				}
			}
		}
		public override void Destroy() {
			base.Destroy();
			// Only when Repeat is set, matching the condition under which Update registered the
			// entry.
			if (Global.Game.Music != null && Repeat) {
				Global.Game.Updater.Cancel(UpdaterName);
				Global.Game.Music.RandomizeNextSong();
			}
		}
	}
}
