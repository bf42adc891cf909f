/*
 * Shows the end-of-match results screen and builds the tabbed results panel that other screens can
 * also use. OnSessionEnd swaps in a new screen. Its constructor builds the controls, then saves
 * player data when storage saving is on and graphics are running. CreateResultsPanel adds three
 * tab toggles. Checking a tab removes the current inner list named InnerPanel and adds an empty
 * ListView in its place. On each update that list rebuilds its rows through the matching Refresh
 * method whenever the row count stops matching the session. Rows are built by header and item
 * factories that place columns left to right, and their labels re-read the live player or team
 * scores on each update.
 */
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using DPSF;
using Microsoft.Xna.Framework;
using Yargis.Network;

namespace Yargis.GUI.Screens
{
	/// <summary>
	/// Menu screen titled after the level just played. It holds the results panel, chat for network
	/// clients, and buttons whose targets depend on whether the game is single-player, a client or
	/// the host.
	/// </summary>
	public class ResultsScreen : MenuScreen
	{
		public ResultsScreen() : base("Results")
		{
			InitializeControls();

            // Player data is written here only when storage saving is enabled and graphics are
            // running; otherwise reaching the results saves nothing.
            if (Global.Settings.saveStorage && !Global.NoGraphics)
            {
                new LoadSave.Saver().SavePlayerData(true, false);
            }
		}

		private void InitializeControls()
		{
			// Opens on tab 3, the players' money and XP list, rather than on the overview.
			var resultsPanel = CreateResultsPanel(true, 3);

			Add(resultsPanel);
			
			if (Global.Network.IsClient)
			{
				// Chat is aligned to the results panel's left edge and placed 20 units below its
				// bottom edge; only network clients get it.
				Add(Chat.CreateChatBox(resultsPanel.Style.X, resultsPanel.Style.Y + resultsPanel.Style.Height + 20, new Scalar(0.5f, 0f), new Scalar(0.3f, -12), false));
			}

			// Single-player gets the Next button and the winnings panel. Otherwise a network
			// client gets the Switch Level button. Both use the same spot, 210 left of and 140
			// above the bottom-right corner, so at most one of them exists.
			if (Global.Session != null && Global.Session.Level.SinglePlayer == true)
			{
                // Next always opens the hangar with argument 0, apart from the campaign logic of
                // the MENU button below.
                var next = new Button
                {
                    Name          = "Next",
                    Style = new Style {
                        TextValue = "Next Level!",
                        Location  = new Scalar2(new Scalar(1f, -210), new Scalar(1f, -140)),
                        Size      = new Scalar2(200, 60)
                    },
                    Events = { OnLeftClick = (c2) => XEL.GUI.Control.GUI.Screen = new Hangar(0) }
                };
                Add(next);

                
				// The points panel is looked up by selector in either of two places; the results
				// panel (WinBanner) has it as its Players tab.
				var pointsPanel = ControlSelector.Parse(".win > .PointsPanel").Get(this) ?? ControlSelector.Parse("#WinBanner > .PointsPanel").Get(this);
				
				Panel winnings;
                // Winnings starts 10 units right of the points tab's top-right corner, so it lines
                // up with the tab row. It is then handed to Hangar.PlayerPanel with the active
                // player.
                Add(winnings = new Panel
                {
                    Name            = "Winnings",
                    Group           = "Level",
                    Style           = { Location = pointsPanel.CascadedStyle.Rectangle.TopRight + new Scalar2(10, 0), Size = new Scalar2(384, 75) },
                });
                Hangar.PlayerPanel(winnings, Global.ActivePlayer);
			}
			else if (Global.Network.IsClient)
			{
				var switchLevel = new Button
				{
					Name          = "SwitchLevel",
					Style = new Style {
						TextValue = "Switch Level",
						Location  = new Scalar2(new Scalar(1f, -210), new Scalar(1f, -140)),
						Size      = new Scalar2(200, 60)
					},
					Events = {
						OnLeftClick = c2 => {
							// The dialog is added to whatever screen is current at click time.
							XEL.GUI.Control.GUI.Screen.Add(LevelSwitchDialog.Create());
						}
					}
				};

				Add(switchLevel);
			}

			// Requires an active session: OnSessionEnd only builds this screen when Global.Session
			// is set.
			var level = Global.Session.LoadedLevel;
			var currentLevel = Global.Session.Level;
			// Spans 310 to 10 left of the right edge and 70 to 10 above the bottom. That is below
			// the Next or Switch Level button, which ends 80 above the bottom, with the same right
			// edge.
			var newGame = new Button
			{
				Group = XEL.GUI.Controls.Button.ACCEPT_BUTTON_GROUP,
				Style = new Style {
					Size = new Scalar2(300, 60),
					Location = new Scalar2(new Scalar(1f, -310), new Scalar(1f, -70))
				}
			};

            if (currentLevel.SinglePlayer) 
            {
                newGame.Text = "MENU";
            }
            else
            {
                newGame.Text = "NEW GAME";
            }
			
			// In a campaign, level i moves on to level i+1 when that level exists, so level 4
			// enters level 5; an index of -1 or a missing next level returns to the main menu. In
			// multiplayer, the setup screen is shown with newSession false before the game is
			// transmitted.
			newGame.Events.OnLeftClick += c2 => 
			{
                if (currentLevel.SinglePlayer)
                {
                    if (currentLevel._singlePlayerLevel != -1 && SinglePlayer.SinglePlayerLevelExists(currentLevel._singlePlayerLevel + 1))
                    {
                        SinglePlayer.EnterSinglePlayerLevel(currentLevel._singlePlayerLevel + 1);
                    }
                    else
                    {
                        XEL.GUI.Control.GUI.Screen = new MainMenu();
                    }
                }
                else
                {
				    XEL.GUI.Control.GUI.Screen = new GameSetupScreen(newSession: false);
				    TransmitNetworkGame.SendMultiplayer();
                }
			};
			
			// Disabled only for clients that are not also the server, so in a network game only
			// the host can start the next game.
			if (Global.Network.IsClient && !Global.Network.IsServer)
			{
				newGame.Enabled = false;
			}
			
			Add(newGame);

			// Campaign levels show their index and other levels show the loaded level's display
			// name. With no loaded level, the title passed to the base constructor stays.
			if (currentLevel.SinglePlayer && currentLevel._singlePlayerLevel != -1 )
			{
				Style.TextValue = $"CAMPAIGN LEVEL {currentLevel._singlePlayerLevel}";
			}
            else
            {
                if (level != null)
                {
			        Style.TextValue = $"LEVEL {level.DisplayName}";
                }
            }
		}

      
		/// <summary>
		/// Returns without changing screens when no session exists, which keeps the constructor's
		/// session reads from failing.
		/// </summary>
		public static void OnSessionEnd()
		{
			if (Global.Session == null) return;
			
			GUI.Screen = new ResultsScreen();
		}
		
		/// <summary>
		/// With offset false the panel gets zero and full-size scalars instead of inset ones, and
		/// its text is cleared.
		/// </summary>
		public static Panel CreateResultsPanel(bool offset, int defaultTab = 1) // defaultTab here = {1,2,3}
		{
			var panel = CreatePanel("Results", "WinBanner",
				offset ? new Scalar(0f, 10f) : new Scalar(0f, 0f),
				offset ? new Scalar(0.3f, 10f) : new Scalar(0f, 0f),
				offset ? new Scalar(1f, -20f) : new Scalar(1f, 0f),
				offset ? new Scalar(0.45f, -60f) : new Scalar(1f, 0f));

			panel.Group = "Level";
			if (!offset) panel.Text = string.Empty;

			// Three tabs, each 90 wide, sit side by side at x 0, 90 and 180, 30 units down. Each
			// handler builds its list only on becoming checked, so unchecking builds nothing.
			ToggleButton overview = new ToggleButton(),
				teams = new ToggleButton(),
				players = new ToggleButton();

			overview.Text = "Overview";
			overview.Style.Size = new Scalar2(90, 35);
			overview.Style.Location = new Scalar2(0, 30);
			overview.AffectsSiblings = true;
			overview.Events.OnCheckChanged += c =>
			{
				if (overview.IsChecked)
					CreateResultsOverviewPanel(panel);
			};
			panel.Add(overview);

			teams.Text = "Teams";
			teams.Style.Size = new Scalar2(90, 35);
			teams.Style.Location = new Scalar2(90, 30);
			teams.AffectsSiblings = true;
			teams.Events.OnCheckChanged += c =>
			{
				if (teams.IsChecked)
					CreateResultsTeamsPanel(panel);
			};
			panel.Add(teams);

			players.Text = "Players";
			// The tab of the players' points (money and XP), which the single-player winnings sit beside.
			players.Name = "PointsPanel";
			players.Style.Size = new Scalar2(90, 35);
			players.Style.Location = new Scalar2(180, 30);
			players.AffectsSiblings = true;
			players.Events.OnCheckChanged += c =>
			{
				if (players.IsChecked)
					CreateResultsPlayersPanel(panel);
			};
			panel.Add(players);

			// Toggling after the handlers are attached lets the chosen tab build its list. Any
			// value other than 2 or 3 falls through to the overview.
			switch (defaultTab)
			{
				case 2: teams.ToggleCheck(); break;
				case 3: players.ToggleCheck(); break;
				default: overview.ToggleCheck(); break;
			}
			
			panel.FlagStylesOnAllBelow();
			
			return panel;
		}

		/// <summary>
		/// Removes the panel's current inner list, if there is one, so only one list sits under the
		/// tabs at a time.
		/// </summary>
		static void RemoveResultsPanel(Panel panel)
		{
			var innerPanel = ControlSelector.Parse("#InnerPanel").Get(panel);
			if (innerPanel != null)
				panel.Remove(innerPanel);
		}
		
		/// <summary>
		/// The list starts 65 down, just under the tabs (30 from the top plus 35 tall), and fills
		/// the rest of the panel. It starts empty, so its item count minus the header is -1, which
		/// never equals a player count. The first update therefore fills it, and later updates
		/// rebuild it whenever the number of players changes.
		/// </summary>
		static Control CreateResultsOverviewPanel(Panel panel)
		{
			RemoveResultsPanel(panel);
			
			var overview = new ListView { Name = "InnerPanel" };
			overview.Style.Location = new Scalar2(0, 65);
			overview.Style.Width = Scalar.Pct(1);
			overview.Style.Height = new Scalar(1, -65);
			overview.SetItemHeight(50);
			overview.Events.OnUpdate += c =>
			{
				if (Global.Session.Players.Count != overview.Items.Count-1) // -1 header
				{
					RefreshResultsOverviewPanel();
				}
			};
									
			return panel.Add(overview);
		}
		
		/// <summary>
		/// Same layout as the overview list, but rebuilt when the number of teams in the game stops
		/// matching the rows below the header.
		/// </summary>
		static Control CreateResultsTeamsPanel(Panel panel)
		{
			RemoveResultsPanel(panel);
			
			var teams = new ListView { Name = "InnerPanel" };
			teams.Style.Location = new Scalar2(0, 65);
			teams.Style.Width = Scalar.Pct(1);
			teams.Style.Height = new Scalar(1, -65);
			teams.SetItemHeight(50);
			teams.Events.OnUpdate += c =>
			{
				if (Teams.GetNumTeamsInGame(Global.Session.Players) != teams.Items.Count-1) // -1 header
				{
					RefreshResultsTeamsPanel();
				}
			};
									
			return panel.Add(teams);
		}
		
		/// <summary>
		/// Same as the overview list, except that its rows show each player's temporary money and
		/// XP rewards.
		/// </summary>
		static Control CreateResultsPlayersPanel(Panel panel)
		{
			RemoveResultsPanel(panel);
			
			var players = new ListView { Name = "InnerPanel" };
			players.Style.Location = new Scalar2(0, 65);
			players.Style.Width = Scalar.Pct(1);
			players.Style.Height = new Scalar(1, -65);
			players.SetItemHeight(50);
			players.Events.OnUpdate += c =>
			{
				if (Global.Session.Players.Count != players.Items.Count-1) // -1 header
				{
					RefreshResultsPlayersPanel();
				}
			};
									
			return panel.Add(players);
		}

		/// <summary>
		/// Looks the list up from the current screen rather than from a panel. It rebuilds the
		/// first InnerPanel found there and does nothing if none exists.
		/// </summary>
		private static void RefreshResultsOverviewPanel()
		{
			var list = ControlSelector.Parse("#InnerPanel").Get(Control.GUI.Screen) as ListView;
			if (list == null) return;
			
			// Children are cleared before the header is added, so a rebuild never duplicates rows.
			// The header stays the first item, followed by one row per session player in list
			// order.
			list.Children.Clear();
			var li = ResultsOverviewHeader();
			list.AddItem(li);
			for (int i = 0; i < Global.Session.Players.Count; i++)
			{
				li = ResultsOverviewListItem(Global.Session.Players[i]);
				list.AddItem(li);
			}
		}

		/// <summary>
		/// Walks team numbers from 0 up to the highest in the game, inclusive, and adds a row only
		/// for teams that have players. With teams 1 and 3, the list gets a header plus rows for 1
		/// and 3.
		/// </summary>
		private static void RefreshResultsTeamsPanel()
		{
			var list = ControlSelector.Parse("#InnerPanel").Get(Control.GUI.Screen) as ListView;
			if (list == null) return;
			
			list.Children.Clear();
			var li = ResultsTeamsHeader();
			list.AddItem(li);
			for (long teamNum = 0; teamNum <= Teams.GetMaxTeamInGame(Global.Session.Players); teamNum++)
			{
				if (Teams.IsTeamInGame(Global.Session.Players, teamNum))
				{
					li = ResultsTeamsListItem(teamNum);
					list.AddItem(li);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the players tab the same way as the overview: header first, then one row per
		/// player.
		/// </summary>
		private static void RefreshResultsPlayersPanel()
		{
			var list = ControlSelector.Parse("#InnerPanel").Get(Control.GUI.Screen) as ListView;
			if (list == null) return;
			
			list.Children.Clear();
			var li = ResultsPlayersHeader();
			list.AddItem(li);
			for (int i = 0; i < Global.Session.Players.Count; i++)
			{
				li = ResultsPlayersListItem(Global.Session.Players[i]);
				list.AddItem(li);
			}
		}
		
		/// <summary>
		/// Columns are chained, with each label's X set to the previous control's right edge. NAME
		/// spans 32 to 182, LVL 182 to 222, SHIP 222 to 322 and TEAM 322 to 372, leaving 0 to 32
		/// for the rows' trophy.
		/// </summary>
		private static ListItem ResultsOverviewHeader()
		{
			var list = new ListItem();
			list.Group = "Header";
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			Control last;

			var name = new Label { Text = "NAME"};
			name.Style.X = 32;
			name.Style.Width = 150;
			name.Style.Y = 10;
			name.Style.Height = 30;
			last = list.Add(name);

			var level = new Label { Text = "LVL" };
			level.Style.X = last.Style.Rectangle.Right;
			level.Style.Width = 40;
			level.Style.Y = 10;
			level.Style.Height = 30;
			last = list.Add(level);
			
			var ship = new Label { Text = "SHIP" };
			ship.Style.X = last.Style.Rectangle.Right;
			ship.Style.Width = 100;
			ship.Style.Y = 10;
			ship.Style.Height = 30;
			last = list.Add(ship);
			
			var team = new Label { Text = "TEAM" };
			team.Style.X = last.Style.Rectangle.Right;
			team.Style.Width = 50;
			team.Style.Y = 10;
			team.Style.Height = 30;
			last = list.Add(team);
			
			Label roundLabel = null;
			
			// Only objectives that show in columns get a column. The 10-unit gap is added only
			// when Objectives[0] itself is shown, so a hidden first objective means no gap.
			foreach (var o in Global.Session.Level.Objectives)
			{
				if (o.ShowInColumns())
				{
					var lbl = new Label { Text = o.ColumnName };
					lbl.Style.X = last.Style.Rectangle.Right + (XEL.GUI.Scalar) (o == Global.Session.Level.Objectives[0] ? 10 : 0);
					lbl.Style.Y = 10;
					lbl.Style.Height = 30;
					last = list.Add(lbl);
					// Width is set after the label is added, using the font from its cascaded
					// style: the column name's width plus 10.
					lbl.Style.Width = lbl.CascadedStyle.Text.SFont.MeasureString(lbl.Text).X + 10;
				}
			}

			// The W column for rounds won exists only when a game has more than one round.
			if (Global.Session.Level.Rules.RoundsPerGame > 1)
			{
				roundLabel = new Label { Text = "W" };
				roundLabel.Style.X = last.Style.Rectangle.Right;
				roundLabel.Style.Y = 10;
				roundLabel.Style.Height = 30;
				last = list.Add(roundLabel);
				roundLabel.Style.Width = roundLabel.CascadedStyle.Text.SFont.MeasureString(roundLabel.Text).X + 10;
			}

			return list;
		}
		/// <summary>
		/// Uses the same chaining as the overview header. TEAM spans 32 to 82, # PLAYERS starts 20
		/// later at 102 and ends at 172, and objective columns follow with no extra gap.
		/// </summary>
		private static ListItem ResultsTeamsHeader()
		{
			var list = new ListItem();
			list.Group = "Header";
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			Control last;
			
			var team = new Label { Text = "TEAM" };
			team.Style.X = 32;
			team.Style.Width = 50;
			team.Style.Y = 10;
			team.Style.Height = 30;
			last = list.Add(team);
			
			var numPlayers = new Label { Text = "# PLAYERS" };
			numPlayers.Style.X = last.Style.Rectangle.Right + 20;
			numPlayers.Style.Width = 70;
			numPlayers.Style.Y = 10;
			numPlayers.Style.Height = 30;
			last = list.Add(numPlayers);
			
			Label roundLabel = null;
			
			foreach (var o in Global.Session.Level.Objectives)
			{
				if (o.ShowInColumns())
				{
					var lbl = new Label { Text = o.ColumnName };
					lbl.Style.X = last.Style.Rectangle.Right;
					lbl.Style.Y = 10;
					lbl.Style.Height = 30;
					last = list.Add(lbl);
					lbl.Style.Width = lbl.CascadedStyle.Text.SFont.MeasureString(lbl.Text).X + 10;
				}
			}

			if (Global.Session.Level.Rules.RoundsPerGame > 1)
			{
				roundLabel = new Label { Text = "W" };
				roundLabel.Style.X = last.Style.Rectangle.Right;
				roundLabel.Style.Y = 10;
				roundLabel.Style.Height = 30;
				last = list.Add(roundLabel);
				roundLabel.Style.Width = roundLabel.CascadedStyle.Text.SFont.MeasureString(roundLabel.Text).X + 10;
			}

			return list;
		}
		/// <summary>
		/// Keeps the overview header's first four columns, ending at 372, then adds MONEY and XP,
		/// each sized to its own text plus 10.
		/// </summary>
		private static ListItem ResultsPlayersHeader()
		{
			var list = new ListItem();
			list.Group = "Header";
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			Control last;

			var name = new Label { Text = "NAME"};
			name.Style.X = 32;
			name.Style.Width = 150;
			name.Style.Y = 10;
			name.Style.Height = 30;
			last = list.Add(name);

			var level = new Label { Text = "LVL" };
			level.Style.X = last.Style.Rectangle.Right;
			level.Style.Width = 40;
			level.Style.Y = 10;
			level.Style.Height = 30;
			last = list.Add(level);
			
			var ship = new Label { Text = "SHIP" };
			ship.Style.X = last.Style.Rectangle.Right;
			ship.Style.Width = 100;
			ship.Style.Y = 10;
			ship.Style.Height = 30;
			last = list.Add(ship);
			
			var team = new Label { Text = "TEAM" };
			team.Style.X = last.Style.Rectangle.Right;
			team.Style.Width = 50;
			team.Style.Y = 10;
			team.Style.Height = 30;
			last = list.Add(team);
			
			var moneyText = new Label { Text = "MONEY" };
			moneyText.Style.X = last.Style.Rectangle.Right;
			moneyText.Style.Y = 10;
			moneyText.Style.Height = 30;
			last = list.Add(moneyText);
			moneyText.Style.Width = moneyText.CascadedStyle.Text.SFont.MeasureString(moneyText.Text).X + 10;
			
			var xpText = new Label { Text = "XP" };
			xpText.Style.X = last.Style.Rectangle.Right;
			xpText.Style.Y = 10;
			xpText.Style.Height = 30;
			last = list.Add(xpText);
			xpText.Style.Width = xpText.CascadedStyle.Text.SFont.MeasureString(xpText.Text).X + 10;

			return list;
		}

		/// <summary>
		/// Returns true as soon as any player is on the network or is not human; an empty list
		/// gives false.
		/// </summary>
		private static bool AnyPlayerOfSameComputerAndKickable(PlayerList players)
		{
			for (int i = 0; i < players.Count; i++)
				if (players[i].Location == NetLocation.Network || !players[i].PlayerType.IsHuman())
					return true;
			return false;
		}
		
		/// <summary>
		/// Builds one overview row for a player. Name, level and ship are set once, while the
		/// trophy, team, score and rounds cells refresh themselves on each update from the live
		/// player object.
		/// </summary>
		private static ListItem ResultsOverviewListItem(Player player)
		{
			var list = new ListItem();
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			list.Style.Set("PLAYER", player);
			if (player.Location == NetLocation.Local && player.PlayerType.IsHuman() && AnyPlayerOfSameComputerAndKickable(Global.Session.Players))
				list.Group = "Result Row"; // player must be able to be changed (host or local not human)



			Control last;
			
			// The trophy cell spans 0 to 32. It gets the trophy image once the player wins the
			// game and keeps it; checking the image name avoids building a new image style on
			// every update.
			var trophy = new Label { Text = "" };
			trophy.Style.X = 0;
			trophy.Style.Width = 32;
			trophy.Style.Y = 10;
			trophy.Style.Height = 32;
			trophy.Events.OnUpdate += c =>
			{
				if (player.currentTotalScores.IsGameWinner(Global.Session.Players))
				{
					if(trophy.Style.BackImageName != "Yargis_Trophy")
						trophy.Style.BackImage = new ImageStyle("Yargis_Trophy");
				}
			};
			last = list.Add(trophy);
			
			var name = new Label { Text = player.Name };
			name.Style.X = last.Style.Rectangle.Right;
			name.Style.Width = 150;
			name.Style.Y = 10;
			name.Style.Height = 30;
			last = list.Add(name);

			var level = new Label { Text = player.Level.ToString() };
			level.Style.X = last.Style.Rectangle.Right;
			level.Style.Width = 40;
			level.Style.Y = 10;
			level.Style.Height = 30;
			last = list.Add(level);
			
			var ship = new Label { Text = player.CurrentShip.Name };
			ship.Style.X = last.Style.Rectangle.Right;
			ship.Style.Width = 100;
			ship.Style.Y = 10;
			ship.Style.Height = 30;
			last = list.Add(ship);
			
			// The team button is 40 wide, 10 narrower than the TEAM header, so it ends at 362.
			var teamButton = new Button { Group = "Team" };
			teamButton.Text = player.Team.ToString();
			teamButton.Style.X = last.Style.Rectangle.Right;
			teamButton.Style.Width = 40;
			teamButton.Style.Y = 10;
			teamButton.Style.Height = 30;
			teamButton.Text = player.Team.ToString();
			teamButton.Style.TextColor = HSL.White;
			teamButton.Style.TextShadowColor = HSL.Black;
			teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();
			teamButton.Events.OnMouseEnter = c => c.Style.TextShadowColor = teamButton.Style.TextShadowColor = HSL.Black;
			// Observers show no number and team 0's color; other players show their team.
			// Comparing the text first means the color is recomputed only when the shown team
			// changes, such as after a team switch.
			teamButton.Events.OnUpdate += c =>
			{
				if (player.PlayerType == PlayerType.Observer)
				{
					if (!string.IsNullOrEmpty(teamButton.Text))
					{
						teamButton.Text = string.Empty;
						teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(0).ToRGB();
					}
				}
				else
				{
					if (teamButton.Text != player.Team.ToString())
					{
						teamButton.Text = player.Team.ToString();
						teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();
					}
				}
			};
			teamButton.Style.Border = new Border(2, HSL.White);
			last = list.Add(teamButton);

			foreach (var objective in player.currentTotalScores.Objectives)
				if (objective.ShowInColumns())
				{
					var val = new Label { Text = "" };
					// The first objective adds 20, so its cell starts at 382. That matches the
					// header's 372 plus 10 despite the narrower team button.
					val.Style.X = last.Style.Rectangle.Right + (XEL.GUI.Scalar) (objective == player.currentTotalScores.Objectives[0] ? 20 : 0);
					val.Style.Y = 10;
					val.Style.Height = 30;
					// The value is re-read on each update and assigned only when it differs.
					val.Events.OnUpdate += c =>
					{
						if(val.Text != objective.GetColumnDisplayValue())
							val.Text = objective.GetColumnDisplayValue();
					};
					last = list.Add(val);
					// Width comes from the column name, not from the value, so each cell matches
					// its header column.
					val.Style.Width = val.CascadedStyle.Text.SFont.MeasureString(objective.ColumnName).X + 10;
				}
			if (Global.Session.Level.Rules.RoundsPerGame > 1)
			{
				var roundsWonLabel = new Label { Text = "" };
				roundsWonLabel.Style.X = last.Style.Rectangle.Right;
				roundsWonLabel.Style.Y = 10;
				roundsWonLabel.Style.Height = 30;
				roundsWonLabel.Events.OnUpdate += c =>
				{
					if (roundsWonLabel.Text != player.currentTotalScores.RoundsWon.ToString())
						roundsWonLabel.Text = player.currentTotalScores.RoundsWon.ToString();
				};
				last = list.Add(roundsWonLabel);
				roundsWonLabel.Style.Width = roundsWonLabel.CascadedStyle.Text.SFont.MeasureString("W").X + 10;
			}

			// KICK sits 10 units after the last column. CreateKickButton receives the overview's
			// refresh method as its callback.
			var kick = new Button { Text = "KICK" };
			kick.Style.X = last.Style.Rectangle.Right + 10;
			kick.Style.Width = 40;
			kick.Style.Y = 10;
			kick.Style.Height = 30;
            GameSetupScreen.CreateKickButton(kick, player, RefreshResultsOverviewPanel);
			last = list.Add(kick);
			return list;
		}
		
		/// <summary>
		/// Players-tab row: the same first five cells as the overview row, then the player's
		/// temporary money and XP rewards.
		/// </summary>
		private static ListItem ResultsPlayersListItem(Player player)
		{
			var list = new ListItem();
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			list.Style.Set("PLAYER", player);
			if (player.Location == NetLocation.Local && player.PlayerType.IsHuman() && AnyPlayerOfSameComputerAndKickable(Global.Session.Players))
				list.Group = "Result Row"; // player must be able to be changed (host or local not human)

			Control last;

			var trophy = new Label { Text = "" };
			trophy.Style.X = 0;
			trophy.Style.Width = 32;
			trophy.Style.Y = 10;
			trophy.Style.Height = 32;
			trophy.Events.OnUpdate += c =>
			{
				if (player.currentTotalScores.IsGameWinner(Global.Session.Players))
				{
					if(trophy.Style.BackImageName != "Yargis_Trophy")
						trophy.Style.BackImage = new ImageStyle("Yargis_Trophy");
				}
			};
			last = list.Add(trophy);

			var name = new Label { Text = player.Name };
			name.Style.X = last.Style.Rectangle.Right;
			name.Style.Width = 150;
			name.Style.Y = 10;
			name.Style.Height = 30;
			last = list.Add(name);

			var level = new Label { Text = player.Level.ToString() };
			level.Style.X = last.Style.Rectangle.Right;
			level.Style.Width = 40;
			level.Style.Y = 10;
			level.Style.Height = 30;
			last = list.Add(level);
			
			var ship = new Label { Text = player.CurrentShip.Name };
			ship.Style.X = last.Style.Rectangle.Right;
			ship.Style.Width = 100;
			ship.Style.Y = 10;
			ship.Style.Height = 30;
			last = list.Add(ship);
			
			var teamButton = new Button { Group = "Team" };
			teamButton.Text = player.Team.ToString();
			teamButton.Style.X = last.Style.Rectangle.Right;
			teamButton.Style.Width = 40;
			teamButton.Style.Y = 10;
			teamButton.Style.Height = 30;
			teamButton.Text = player.Team.ToString();
			teamButton.Style.TextColor = HSL.White;
			teamButton.Style.TextShadowColor = HSL.Black;
			teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();
			teamButton.Events.OnMouseEnter = c => c.Style.TextShadowColor = teamButton.Style.TextShadowColor = HSL.Black;
			teamButton.Events.OnUpdate += c =>
			{
				if (player.PlayerType == PlayerType.Observer)
				{
					if (!string.IsNullOrEmpty(teamButton.Text))
					{
						teamButton.Text = string.Empty;
						teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(0).ToRGB();
					}
				}
				else
				{
					if (teamButton.Text != player.Team.ToString())
					{
						teamButton.Text = player.Team.ToString();
						teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();
					}
				}
			};
			teamButton.Style.Border = new Border(2, HSL.White);
			last = list.Add(teamButton);
			
			var money = new Label { Text = "" };
			// The +10 brings money to 372, matching the MONEY header despite the narrower team
			// button.
			money.Style.X = last.Style.Rectangle.Right + 10;
			money.Style.Y = 10;
			money.Style.Height = 30;
			money.Events.OnUpdate += c =>
			{
				// Formatted on each update through Hangar.FormatMoney and assigned only on change.
				// The width below comes from the header word MONEY, so the column matches.
				if(money.Text != Hangar.FormatMoney(player.TempRewards.money))
					money.Text = Hangar.FormatMoney(player.TempRewards.money);
			};
			last = list.Add(money);
			money.Style.Width = money.CascadedStyle.Text.SFont.MeasureString("MONEY").X + 10;
			
			var xp = new Label { Text = "" };
			xp.Style.X = last.Style.Rectangle.Right;
			xp.Style.Y = 10;
			xp.Style.Height = 30;
			xp.Events.OnUpdate += c =>
			{
				if(xp.Text != player.TempRewards.xp.ToString())
					xp.Text = player.TempRewards.xp.ToString();
			};
			last = list.Add(xp);
			xp.Style.Width = xp.CascadedStyle.Text.SFont.MeasureString("XP").X + 10;
			
			return list;
		}

		/// <summary>
		/// Team row. Its trophy, player count, objective and rounds cells recompute the team's
		/// totals from the whole player list on each update.
		/// </summary>
		private static ListItem ResultsTeamsListItem(long teamNum)
		{
			var list = new ListItem();
			list.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);
			list.Style.Set("TEAM", teamNum);

			// Marked as a Result Row only when some player is on the network or not human and a
			// local human is on this team. The loop stops at the first such player.
			if (AnyPlayerOfSameComputerAndKickable(Global.Session.Players))
			{
				for (int i = 0; i < Global.Session.Players.Count; i++)
				{
					var p = Global.Session.Players[i];
					if (p.Team == teamNum && p.Location == NetLocation.Local && p.PlayerType.IsHuman())
					{
						list.Group = "Result Row"; // there is a local human player on this team
						break;
					}
				}
			}


			Control last;

			var trophy = new Label { Text = "" };
			trophy.Style.X = 0;
			trophy.Style.Width = 32;
			trophy.Style.Y = 10;
			trophy.Style.Height = 32;
			trophy.Events.OnUpdate += c =>
			{
				Scores teamScore = Teams.TotalGameTeamScores(Global.Session.Players, teamNum);
				if (teamScore.IsGameWinner(Global.Session.Players))
				{
					if(trophy.Style.BackImageName != "Yargis_Trophy")
						trophy.Style.BackImage = new ImageStyle("Yargis_Trophy");
				}
			};
			last = list.Add(trophy);
			
			var teamButton = new Button { Group = "Team" };
			teamButton.Text = teamNum.ToString();
			teamButton.Style.X = last.Style.Rectangle.Right;
			teamButton.Style.Width = 40;
			teamButton.Style.Y = 10;
			teamButton.Style.Height = 30;
			teamButton.Text = teamNum.ToString();
			teamButton.Style.TextColor = HSL.White;
			teamButton.Style.TextShadowColor = HSL.Black;
			teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(teamNum).ToRGB();
			teamButton.Events.OnMouseEnter = c => c.Style.TextShadowColor = teamButton.Style.TextShadowColor = HSL.Black;
			teamButton.Events.OnUpdate += c =>
			{
				if (teamButton.Text != teamNum.ToString())
				{
					teamButton.Text = teamNum.ToString();
					teamButton.Style.BackColor = TeamColorHelp.ColorForTeam(teamNum).ToRGB();
				}
			};
			teamButton.Style.Border = new Border(2, HSL.White);
			last = list.Add(teamButton);
			
			var numPlayers = new Label { Text = "" };
			// The team button ends at 72, and the +30 puts the count at 102, where the # PLAYERS
			// header begins.
			numPlayers.Style.X = last.Style.Rectangle.Right + 30;
			numPlayers.Style.Width = 70;
			numPlayers.Style.Y = 10;
			numPlayers.Style.Height = 30;
			numPlayers.Events.OnUpdate += c =>
			{
				var playerCount = Teams.GetPlayersOnTeam(Global.Session.Players, teamNum).Count.ToString();
				if(numPlayers.Text != playerCount)
					numPlayers.Text = playerCount;
			};
			last = list.Add(numPlayers);

			// The set of columns is fixed from this snapshot of the team totals; only their values
			// refresh later.
			Scores totalScores = Teams.TotalGameTeamScores(Global.Session.Players, teamNum);
			for (int idx = 0; idx < totalScores.Objectives.Count; idx++)
			{
				if (totalScores.Objectives[idx].ShowInColumns())
				{
					// Copied because a lambda capturing idx would share the single for-loop
					// variable and read its final value, one past the last index.
					int objectiveIndex = idx;
					var val = new Label { Text = "" };
					val.Style.X = last.Style.Rectangle.Right;
					val.Style.Y = 10;
					val.Style.Height = 30;
					val.Events.OnUpdate += c =>
					{
						// Recomputes the team totals on every update and reads the objective by
						// index, so it depends on the objective order staying the same as in the
						// snapshot.
						Scores teamScore = Teams.TotalGameTeamScores(Global.Session.Players, teamNum);
						if (val.Text != teamScore.Objectives[objectiveIndex].GetColumnDisplayValue())
							val.Text = teamScore.Objectives[objectiveIndex].GetColumnDisplayValue();
					};
					last = list.Add(val);
					val.Style.Width = val.CascadedStyle.Text.SFont.MeasureString(totalScores.Objectives[idx].ColumnName).X + 10;
				}
			}
			// Follows the header's rule: the rounds-won column exists only when a game has more
			// than one round.
			if (Global.Session.Level.Rules.RoundsPerGame > 1)
			{
				var roundsWonLabel = new Label { Text = "" };
				roundsWonLabel.Style.X = last.Style.Rectangle.Right;
				roundsWonLabel.Style.Y = 10;
				roundsWonLabel.Style.Height = 30;
				roundsWonLabel.Events.OnUpdate += c =>
				{
					Scores teamScore = Teams.TotalGameTeamScores(Global.Session.Players, teamNum);
					if (roundsWonLabel.Text != teamScore.RoundsWon.ToString())
						roundsWonLabel.Text = teamScore.RoundsWon.ToString();
				};
				last = list.Add(roundsWonLabel);
				roundsWonLabel.Style.Width = roundsWonLabel.CascadedStyle.Text.SFont.MeasureString("W").X + 10;
			}
			
			return list;
		}
	}
}
