/*
 * Holds the loaded songs and drives MediaPlayer through them. LoadMusic fills Songs from the Music
 * content tree. Every song whose key does not start with Menu\ goes into the random rotation.
 * Playing uses NextSong, or a random rotation song when none is set, and then picks the following
 * song at once. The constructor hooks MediaStateChanged to Play, so whenever playback stops and
 * the game has control of the player, the next song starts.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using XEL;

namespace Yargis
{
	public class Music
    {
        internal Song NextSong, CurrentSong, PrevSong;
		private float _Volume;

		/// <summary>
		/// Contains all the songs laoded in the game.
		/// </summary>
		public Dictionary<string, Song> Songs { get; private set; }
		public List<string> SongRotation { get; private set; }

		public Music()
        {
			this.Songs = new Dictionary<string, Song>();
			this.SongRotation = new List<string>();

            MediaPlayer.ActiveSongChanged += new EventHandler<EventArgs>(MediaPlayer_ActiveSongChanged);
            // Repeat is off, so a finished song changes the state to Stopped and this handler
            // starts the next one.
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>((a, b) => Play());
            MediaPlayer.IsRepeating = false;
        }

		public float Volume
		{
			get
			{
				return _Volume;
			}
			set
			{
				// Accepts 0 to 1 inclusive. Any value out of range throws and leaves both the
				// stored volume and MediaPlayer unchanged.
				if (value >= 0 && value <= 1)
				{
					_Volume = value;
					MediaPlayer.Volume = value;
				}
				else
					throw new ArgumentOutOfRangeException("Volume", "The volume must be between 0 and 1");
			}
		}

		public TimeSpan PlayedSoFar
		{
			get
			{
				return MediaPlayer.PlayPosition;
			}
		}

		public TimeSpan TimeLeftOnSong
		{
			get
			{
				var playedSoFar = MediaPlayer.PlayPosition;

				if(CurrentSong != null)
				{
					// Without a current song the raw play position is returned. For example, a
					// 3:00 song at 1:10 leaves 1:50, and a position past the end is clamped to
					// zero.
					playedSoFar = CurrentSong.Duration - playedSoFar;
				}
				if( playedSoFar.Ticks<= 0)
				{
					return TimeSpan.Zero;
				}
				else
				{
					return playedSoFar;
				}
			}
		}

        void MediaPlayer_ActiveSongChanged(object sender, EventArgs e)
        {
        }

		public void LoadMusic(YargisGame game)
		{
			Songs = MiscUtils.LoadFileTreeUnpreservePath<Song>(Xel.Assets.Content, game, "Music");
			foreach (var s in Songs.Keys)
			{
				// Menu songs stay out of the rotation but can still be played by name.
				if (!s.StartsWith(@"Menu\"))
				{
					SongRotation.Add(s);
				}
			}
		}

        public void Play()
        {
			if (MediaPlayer.GameHasControl && 
				MediaPlayer.State == MediaState.Stopped && 
				Songs.Count > 0)
            {
                PlaySong();
            }
        }

		/// <summary>
		/// Sets the song to a specific one
		/// </summary>
		public void SetNextSong(string name)
		{
			if (Songs.ContainsKey(name))
			{
				NextSong = Songs[name];
			}
		}

		/// <summary>
		/// Selects a randomly chosen song loaded in the loop.
		/// </summary>
		public string RandomizeNextSong()
		{
			if (SongRotation.Count > 0)
			{
				var index = Rand.Index(SongRotation);
				string nextSong = SongRotation[index];
				NextSong = Songs[nextSong];
				return nextSong;
			}
			return null;
		}

		/// <summary>
		/// Plays a song, unless a song is already playing.
		/// </summary>
        public void PlaySong()
        {
			PrevSong = CurrentSong;
			if(NextSong == null)
			{
				RandomizeNextSong();
			}
			if(NextSong != null)
			{
				CurrentSong = NextSong;
				try
				{
					// Playback errors are swallowed, but CurrentSong stays set and the next pick
					// below still happens.
					MediaPlayer.Play(CurrentSong);
				}
				catch (Exception e)
				{
					
				}
				// NextSong is re-chosen right after playing, so the following PlaySong() uses this
				// pick unless SetNextSong replaces it.
				RandomizeNextSong();
			}
        }

		/// <summary>
		/// Plays a song of a certain name.
		/// </summary>
		public bool PlaySong(string name)
		{
			Song s = null;
			if (Songs.ContainsKey(name))
			{
				s = Songs[name];
			}
			// An unknown name leaves s null, which clears NextSong so PlaySong falls back to a
			// random rotation song. False is returned only when s equals CurrentSong, which
			// includes an unknown name before any song has played.
			if(s != CurrentSong)
			{
				NextSong = s;
				PlaySong();
				return true;
			}
			return false;
		}
    }
}
