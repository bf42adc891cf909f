/*
 * Builds a music-player window whose two drop-downs and two buttons drive Global.Game.Music. Both
 * drop-downs are filled from the same Music.Songs keys. Picking from the first calls PlaySong with
 * that key; picking from the second calls SetNextSong with it. "Next Song" calls
 * RandomizeNextSong, and "Play" calls PlaySong with no argument. Items are listed once, when the
 * window is built, so songs added to Songs later appear only after the window is recreated.
 */
namespace Yargis
{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Storage;
	
	using XEL;
	using XEL.GUI;
	using XEL.GUI.Controls;

	using Newtonsoft.Json;

    #region Screen Implementation
    namespace GUI.Screens
    {
        #region 07_OptionsGame
        internal static class OptionsGame
        {
            public static Window Create_UI_OPTIONS_GAME()
            {
                Window controls = new Window()
                {
                    Title = "Music Player",
                    Name  = "WINDOW_OPTIONS_GAME",
                    Style = new Style()
                    {
                        Width  = 430.Px(),
                        Height = 300.Px(),
                        X      = 10.Px(),
                        Y      = 10.Px()
                    }
                };

                // Labels are 80 px wide at x = 10 and drop-downs start at x = 100, leaving a 10 px
                // gap. The rows sit 40 px apart, at y = 10 and y = 50, with the buttons at y = 90.
                Label label_song = new Label()
                {
                    Style =
                    {
                        Width     = 80.Px(),
                        Height    = 30.Px(),
                        X         = 10.Px(),
                        Y         = 10.Px(),
                        TextAlign = HorizontalAlign.Left,
                        TextAlignVert = VerticalAlign.Top,
                    }
                };
                label_song.Text = "Current Song:";
                controls.Add( label_song );

                DropDownMenu drop_song = new DropDownMenu()
                {
                    Style =
                    {
                        Width  = 160.Px(),
                        Height = 30.Px(),
                        X      = 100.Px(),
                        Y      = 10.Px()
                    }
                };
                SetupSongDropDown( drop_song );
                // The handler receives the selected item control, whose Style.TextValue is the
                // song key added by SetupSongDropDown.
                drop_song.Menu.Events.OnSelectItem += SetCurrentSong;
                controls.Add( drop_song );


				Label label_playlist = new Label()
				{
					Style =
					{
						Width  = 80.Px(),
						Height = 30.Px(),
						X      = 10.Px(),
						Y      = 50.Px(),
						TextAlign = HorizontalAlign.Left,
						TextAlignVert = VerticalAlign.Top,
					}
				};
				label_playlist.Text = "Playlist:";
				controls.Add( label_playlist );

				DropDownMenu drop_playlist = new DropDownMenu()
				{
					Style =
					{
						Width  = 160.Px(),
						Height = 30.Px(),
						X      = 100.Px(),
						Y      = 50.Px()
					}
				};
                // Filled from the same Songs keys as the first menu; there is no separate playlist
                // collection.
                SetupSongDropDown(drop_playlist);
                // The lambda parameter named _ is the selected item control. Its TextValue goes to
                // SetNextSong rather than PlaySong.
                drop_playlist.Menu.Events.OnSelectItem += _ => { Global.Game.Music.SetNextSong(_.Style.TextValue); };
                controls.Add( drop_playlist );



				// The two buttons are 100 px wide at x = 10 and x = 120, leaving a 10 px gap.
				Button buttonRndSong = new Button()
				{
					Style =
					{
						Width     = 100.Px(),
						Height    = 30.Px(),
						X         = 10.Px(),
						Y         = 90.Px(),
					}
				};
				buttonRndSong.Text = "Next Song";
				buttonRndSong.Events.OnLeftClick += RandomizeNextSong;
				controls.Add( buttonRndSong );

                Button play = new Button()
                {
                    Style =
                    {
                        Width  = 100.Px(),
                        Height = 30.Px(),
                        X      = 120.Px(),
                        Y      = 90.Px(),
                    }
                };
                play.Text   = "Play";
                play.Events.OnLeftClick += PlayCurrentSong;
                controls.Add( play );

                return controls;
            }

			/// <summary>
			/// Sets a 30 px item height and adds one item per entry in Music.Songs, in the
			/// collection's enumeration order. An empty Songs leaves the menu with no items.
			/// </summary>
			static void SetupSongDropDown( DropDownMenu menu )
			{
				menu.SetItemHeight( 30 );
                
				foreach ( KeyValuePair<string, Microsoft.Xna.Framework.Media.Song> s in Global.Game.Music.Songs )
					menu.AddItem( s.Key );
			}

			static void SetCurrentSong( Control c )
			{
				// The item text is used directly as the key for PlaySong(id), which is why the
				// items were added from the Songs keys.
				string id = c.Style.TextValue;

				// Sets the melody
                Global.Game.Music.PlaySong( id );
			}

			static void RandomizeNextSong( Control c )
			{
                Global.Game.Music.RandomizeNextSong();
			}

			/// <summary>
			/// Calls PlaySong without a key, leaving the choice of song to the music player.
			/// </summary>
			static void PlayCurrentSong( Control c )
			{
				Global.Game.Music.PlaySong();
			}
        }
        #endregion
    }
    #endregion
}
