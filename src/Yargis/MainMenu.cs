/*
 * Builds the level briefing window: Back and Next buttons along the top, and two side-by-side
 * panels below them that list the level's objectives on the left and show its briefing text on the
 * right. All content is read from Global.Level at the moment Create runs, so it shows whichever
 * level is loaded then. With no level loaded, both panels get empty labels. Back replaces the GUI
 * screen with a new Hangar. Next does nothing of its own and re-raises OnLeftClick on the window's
 * ExitButton.
 */
namespace Yargis
{
	using System;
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
	
    

	using Yargis.GUI.Screens;

    using DWORD = System.UInt32;

    #region Screen Implementation
    namespace GUI.Screens
    {
        #region 01_MainMenu
        internal static class ObjectiveBriefingWindow
        {
            public static Window Create()
            {
                Window mainMenu = new Window()
                {
                    Name  = "MAIN_MENU",
                    Title = "SPRINT TO ORBIT",
                    Style = new Style()
                    {
                        Size     = new Scalar2( Scalar._75, Scalar._75 ),
                        Location = new Scalar2( Scalar.Pct( 0.125f ), Scalar.Pct( 0.125f ) )
                    }
                };

                // The level number is appended only when a level is loaded and its
                // _singlePlayerLevel is above zero. For example, 3 gives "SPRINT TO ORBIT -- Level
                // 3", while 0 or no level leaves the title as it is.
                if ( Global.Level != null && Global.Level._singlePlayerLevel > 0 )
                    mainMenu.Title += " -- Level " + Global.Level._singlePlayerLevel;

                Button exitButton = new Button()
                {
                    Name  = "EXIT_BUTTON",
                    Style = new Style()
                    {
                        Location  = new Scalar2( 10.Px(), 10.Px() ),
                        Size      = new Scalar2( Scalar._25, 30.Px() ),
                        TextValue = "Back"
                    }
                };
                // Unlike the title, this reads the level from Global.Session. It passes that
                // level's _singlePlayerLevel to Hangar, or -1 when there is no session or the
                // session has no level.
                exitButton.Events.OnLeftClick += _ => { Global.GUI.Screen = new Hangar( Global.Session != null && Global.Session.Level != null ? Global.Session.Level._singlePlayerLevel : -1 ); };
                mainMenu.Add( exitButton );

                Button acceptButton = new Button()
                {
                    Name  = "ACCEPT_BUTTON",
                    Group = Button.ACCEPT_BUTTON_GROUP,
                    
                    Style = new Style()
                    {
                        Location  = new Scalar2( Scalar._75, 10.Px() ),
                        Size      = new Scalar2( Scalar._25, 30.Px() ),
                        TextValue = "Next",
                    }
                };
                // Next has no behaviour of its own: it invokes the OnLeftClick handlers of
                // whatever control the window reports as ExitButton, passing the clicked control
                // along.
                acceptButton.Events.OnLeftClick += ( Control c ) => { mainMenu.ExitButton.Events.Invoke( "OnLeftClick", c ); };
                mainMenu.Add( acceptButton );


                // The two panels share one size expression and differ only in horizontal offset, 0
                // versus 0.5 of the parent. That places them side by side, starting 50 px down,
                // below the button row at 10 to 40 px.
                var objectivesPanel = new Panel()
                {
                    Style =
                    {
                        Location = new Scalar2( new Scalar( 0, 10 ), 50.Px() ),
                        Size     = new Scalar2( new Scalar( 0.5f, -15 ), new Scalar( 1.0f, -60 ) ),
                    }
                };
                mainMenu.Add( objectivesPanel );
                CreateObjectives( objectivesPanel );

                var briefingPanel = new Panel()
                {
                    Style =
                    {
                        Location = new Scalar2( new Scalar( 0.5f, 10 ), 50.Px() ),
                        Size     = new Scalar2( new Scalar( 0.5f, -15 ), new Scalar( 1.0f, -60 ) ),
                    }
                };
                mainMenu.Add( briefingPanel );
                CreateBriefing( briefingPanel );

                return mainMenu;
            }

            /// <summary>
            /// Turns the right panel into a vertically scrolling container for one wrapping,
            /// top-aligned label that holds the level's briefing text.
            /// </summary>
            static void CreateBriefing( Panel pan )
            {
                pan.Name   = "SubpanelBriefing";
                pan.Group  = "Panel";
                pan.Text   = "SPRINT TO ORBIT";

                // Scroll with the text overflow
                pan.Style.OverflowY = OverflowMode.Scroll;

                Label label = new Label()
                {
                    Name = "TEXTBLOCK_BRIEFING",
                    Text = string.Empty,
                };

                if ( Global.Level != null )
                {
                    string text = Global.Level.Briefing;
                    // Rewrites each Windows-style ".\Textures\Levels\" prefix in the briefing to
                    // "Textures/Levels/", so embedded texture paths use forward slashes. Other
                    // text is left untouched.
                    text = text.Replace( ".\\Textures\\Levels\\", "Textures/Levels/" );
                    label.Text = text;
                }

                // Height starts at zero. The label is then handed to
                // TextScrolling.AddSetHeightOnTextChange after its text has been assigned.
                label.Style.Height = Scalar.Zero;
                // Full panel width less 20 px, placed 10 px from the left, so a 10 px margin
                // remains on each side. The label starts 25 px down.
                label.Style.Width = new Scalar( 1, -20 );
                label.Style.Location = new Scalar2( new Scalar( 0, 10 ), new Scalar( 0, 25 ) );
                label.Style.TextWrap = true;
                label.Style.TextAlignVert = VerticalAlign.Top;

                TextScrolling.AddSetHeightOnTextChange( label );
                pan.Add( label );
            }

            /// <summary>
            /// Fills the left panel with a single label that carries one line per objective that
            /// has a display name.
            /// </summary>
            static void CreateObjectives( Panel pan )
            {
                pan.Name   = "SubpanelObjectives";
                pan.Group  = "Panel";
                pan.Text   = "Objectives";

                Label label = new Label()
                {
                    Name = "TEXTBLOCK_BRIEFING",
                    Text = string.Empty,
                };

                if ( Global.Level != null && Global.Level.Objectives != null )
                {
                    for ( int i = 0; i < Global.Level.Objectives.Count; ++i )
                    {
                        // Objectives whose display name is null or empty are skipped, so they add
                        // no line at all.
                        if ( string.IsNullOrEmpty( Global.Level.Objectives[i].ObjectiveDisplayName ) )
                            continue;

                        // Each name passes through MessageSubstitution.SubstituteMessages for the
                        // active player before it is appended. Every kept line ends in "\n", the
                        // last one included. For example, names "A" and "B" with nothing to
                        // substitute give "A\nB\n".
                        label.Text += ( Yargis.GUI.MessageSubstitution.SubstituteMessages(Global.ActivePlayer, Global.Level.Objectives[i].ObjectiveDisplayName ) +
                                        "\n" );
                    }
                }

                // Unlike the briefing label, this one gets a fixed size filling the panel less
                // margins. No overflow mode is set here, so long lists only wrap within that area.
                label.Style.Size = new Scalar2( new Scalar( 1, -20 ), new Scalar( 1, -25 ) );
                label.Style.Location = new Scalar2( new Scalar( 0, 10 ), new Scalar( 0, 25 ) );
                label.Style.TextWrap = true;
                label.Style.TextAlignVert = VerticalAlign.Top;

                pan.Add( label );
            }
        }
        #endregion
    }
    #endregion
}
