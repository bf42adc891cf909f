/*
 * Builds the multiplayer lobby where a session's players and level rules are set before a battle
 * starts. The constructor prepares the shared session, then Create lays out a players panel, which
 * RefreshPlayers fills and rebuilds from PlayerListItem rows, and an options panel built by
 * GameOptions. Picking a level loads it on a worker thread and hands the result to
 * Global.Game.Invoker, whose callback copies the level's rules into the option controls. The Start
 * button copies them back, and so does every option edit on a host that is also a client. The
 * static g_levelName carries the last level that loaded across instances, and many controls poll
 * session and network state in OnUpdate handlers instead of being told about changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XEL;
using XEL.GUI.Controls;
using XEL.GUI;
using Yargis.Network;
using Microsoft.Xna.Framework;
using Yargis.GUI.Screens;
using PlazSharp.Network.Helpers;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using XEL.GUI.Layers;

namespace Yargis.GUI.Screens
{
    /// <summary>
    /// Provides a GUI for setting up a session.
    /// </summary>
    public class GameSetupScreen : MenuScreen
    {
        /// <summary>
        /// The name of the level from the last
        /// instance of GameSetupScreen.
        /// </summary>
        static string g_levelName;

        /// <summary>
        /// The game rules from the last instance of
        /// GameSetupScreen.
        /// </summary>
        GameRules m_gameRules;

        /// <summary>
        /// Create a new instance of GameSetupScreen.
        /// </summary>
        public GameSetupScreen()
            : this(true)
        {
        }

        /// <summary>
        /// Create a new instance of GameSetupScreen.
        /// </summary>
        /// <param name="newSession">True if the session is new.</param>
        public GameSetupScreen(bool newSession)
            : base(Language.GUIStrings.MULTIPLAYER, Language.GUIStrings.GAME_SETUP)
        {
            // Refreshing the level list before Create runs means GameOptions reads the updated
            // Levels list when it fills the battle-type menu.
            Global.Game.MultiplayerLevelList.Update();

            // Fetch a new session if necessary.
            if (newSession)
            {
                // With a fresh session m_gameRules stays null, so once a level loads the option
                // boxes show that level's own rules.
                GameSession.SwitchToNew();
            }
            else
            {
                // Attempt to retain old UI settings.
                if (Global.Session.Level != null)
                {
                    // The rules are copied now because picking a level later replaces
                    // Global.Session.Level. The load callback applies this copy once, in place of
                    // the new level's rules, and then clears it.
                    m_gameRules = new GameRules(Global.Session.Level.Rules);
                }

                // A reused session with no players gets the active player, so the list is not
                // empty. If there is no active player the list stays empty.
                if (Global.Session.Players.Count == 0 &&
                    Global.ActivePlayer != null)
                {
                    Global.Session.Players.Add(Global.ActivePlayer);
                }   
            }

            // Create a theme for this screen.
            Theme.Add(

                new StyleDefinition(

                    ControlSelector.Parse(Language.GUIStyle.ENABLED),

                    new Style()
                        {
                            Border = new Border(2, HSL.Green.Saturate(-0.2f).Lighten(0.2f)),
                            BackColor = HSL.Green.Lighten(-0.1f).Saturate(-0.2f)
                        }

                ),

                new StyleDefinition(

                    ControlSelector.Parse(Language.GUIStyle.ENABLED_MOUSE_HOVER),

                    new Style()
                        {
                            BackColor = HSL.Chartreuse.Spin(20).Lighten(0.05f).Saturate(-0.15f),
                            TextColor = HSL.Black,
                            TextShadow = new TextShadow(1, 1, HSL.White),
                            Border = new Border(3, HSL.Chartreuse.Saturate(-0.3f).Lighten(-0.1f)),
                        }

                ),

                new StyleDefinition(

                    ControlSelector.Parse(Language.GUIStyle.ENABLED_MOUSE_DOWN),

                    new Style()
                        {
                            BackColor = HSL.SpringGreen.Spin(20).Lighten(-0.05f).Saturate(-0.15f),
                            TextColor = HSL.Black,
                            TextShadow = new TextShadow(1, 1, HSL.White),
                            Border = new Border(3, HSL.SpringGreen.Saturate(-0.3f).Lighten(-0.2f)),
                        }
                )

            );

            // Create adds all the controls before the flag call below, so the flag also reaches
            // every control just created.
            Create();

            // Flag things that need to be updated.
            FlagNeedsAttachmentOnAllBelow();
        }

        /// <summary>
        /// Lay out the controls of this screen.
        /// </summary>
        public void Create()
        {
            // The players panel, the options panel and the client chat box all share this width.
            // The options panel's X of (.5, 5) starts it just past the players panel, so the two
            // sit side by side.
            Scalar secondPanelWidth = new Scalar(.5f, -15);
            // The players panel is only .7 of the height minus 60, which leaves room under it for
            // the client chat box, sized .3 minus 20.
            Panel pnlPlayers = CreatePanel(Language.GUIStrings.PLAYERS, Language.GUIStyle.PLAYERS_,
                10, 50, secondPanelWidth, new Scalar(.7f, -60));
            Add(pnlPlayers);

            // PlayerList must come first: RefreshPlayers finds the list view and the new-player
            // menu by name, and it returns without doing anything if the list is not there yet.
            PlayerList(pnlPlayers);
            RefreshPlayers();

            Panel pnlOptions = CreatePanel(Language.GUIStrings.OPTIONS, Language.GUIStyle.OPTIONS_,
                new Scalar(.5f, 5), 50, secondPanelWidth, new Scalar(1, -60));
            Add(pnlOptions);

            // GameOptions creates the named rule controls that SetControlsWithGameRules,
            // SetGameRulesWithControls and the level-load callback later look up by selector.
            GameOptions(pnlOptions);

            // Only a connected client gets the chat box, the disconnect button and the server
            // button. The chat box sits 20 below the bottom of the players panel, at the same X
            // and width.
            if (Global.Network.IsClient)
            {
                // Add the chat box exclusively to the client.
                Add(Chat.CreateChatBox(pnlPlayers.Style.X, pnlPlayers.Style.Y + pnlPlayers.Style.Height + 20,
                    secondPanelWidth, new Scalar(.3f, -20), false));

                // The disconnect button sits on the top row, 200 left of the screen's centre line
                // and 195 wide, so it ends 5 short of the options panel.
                Button btn = new Button();

                btn.Style = new Style()
                {
                    Location = new Scalar2(
                        new Scalar(.5f, -200),
                        0
                    ),

                    Size = new Scalar2(
                        195, 
                        30
                    ),

                    TextValue = Language.GUIStrings.DISCONNECT
                };

                this.Add(btn);

                btn.Events.OnLeftClick += delegate(Control a)
                {
                    // The click only opens a confirmation dialog on the current screen. Leaving
                    // the session is up to that dialog.
                    Global.GUI.Screen.Add(Dialogs.CreateDisconnectDialog());
                };

                // The server's name opens its window (info, network, admin login and admin tabs);
                // an admin logs in there before the kick buttons act through the server.
                Button btnServer = new Button();
                // The server button sits 400 left of centre and is also 195 wide, so it ends 5
                // before the disconnect button starts. Its caption is the server's name as the
                // client reports it.
                btnServer.Style = new Style()
                {
                    Location = new Scalar2(new Scalar(.5f, -400), 0),
                    Size = new Scalar2(195, 30),
                    TextValue = Global.Network.Client.ServerName
                };
                this.Add(btnServer);
                btnServer.Events.OnLeftClick += delegate(Control a)
                {
                    // The window is added to whatever screen is current when the click happens.
                    Global.GUI.Screen.Add(ServerWindow.Create());
                };
            }

            // A server shows a label on the top row of the right half. It starts with the prompt
            // text and gets this machine's own address appended.
            if (Global.Network.IsServer)
            {
                Label lbl = new Label();
                lbl.Style = new Style()
                {
                    Location = new Scalar2(
                        new Scalar(.5f, 5),
                        0
                    ),

                    Size = new Scalar2(
                        395,
                        30
                    ),

                    TextValue = Language.GUIStrings.OTHER_DEVICES_CONNECT_HERE
                };

                // If no address is found, the label keeps only the prompt text.
                System.Net.IPAddress addr = IPHelper.GetOwnIP();

                if (addr != null)
                {
                    lbl.Style.TextValue += addr.ToString();
                }

                this.Add(lbl);
            }
        }

        /// <summary>
        /// Create the list item header for the player list.
        /// </summary>
        /// <returns>The list item header to be added.</returns>
        protected ListItem PlayerListHeaderItem()
        {
            // The header row has the same columns as the rows PlayerListItem builds: name, then
            // level and ship except on Android, then type and team.
            ListItem item = new ListItem();

            // Each label is placed at the right edge of the one before it. For example, name spans
            // 0 to 150, level 150 to 190, ship 190 to 290, and type 290 to 390.
            Control lastLayout;
                    
            lastLayout = item.Add(new Label()
            {
                Text = Language.GUIStrings.NAME,
                Style = { X = 0, Width = 150, Y = 10, Height = 30 },
            });

            // On Android the level and ship columns are left out, so the type column starts at 150
            // instead of 290.
            if (!Global.Settings.UIAndroid)
            {
                lastLayout = item.Add(new Label()
                {
                    Text = Language.GUIStrings.LV,
                    Style = { X = lastLayout.Style.Rectangle.Right, Width = 40, Y = 10, Height = 30 },
                });

                lastLayout = item.Add(new Label()
                {
                    Text = Language.GUIStrings.SHIP,
                    Style = { X = lastLayout.Style.Rectangle.Right, Width = 100, Y = 10, Height = 30 },
                });
            }

            lastLayout = item.Add(new Label()
            {
                Text = Language.GUIStrings.TYPE,
                Style = { X = lastLayout.Style.Rectangle.Right, Width = 100, Y = 10, Height = 30 },
            });

            lastLayout = item.Add(new Label()
            {
                Text = Language.GUIStrings.TEAM,
                Style = { X = lastLayout.Style.Rectangle.Right, Width = 50, Y = 10, Height = 30 },
            });

            // The header gets the same thin grey bottom border as each player row, which separates
            // the rows.
            item.Style.BorderBottom = new BorderEdge(1, HSL.Gray75);

            item.Group = Language.GUIStyle.PLAYER;

            return item;
        }

        /// <summary>
        /// Create a list item for each player.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns>The list item to be added.</returns>
        protected ListItem PlayerListItem(Player player)
        {
            // lastLayout chains the columns in the same way as the header, so each control's X is
            // the right edge of the previous one.
            Control lastLayout;
            ListItem item = new ListItem()
            {
                Style =
                {
                    BorderBottom = new BorderEdge(1, HSL.Gray75),
                }
            };

            // The player is stored on the row under a style key, so code that holds only the row
            // can get its player back.
            item.Style.Set(Language.GUIStyle.PLAYER_OBJ, player);

            lastLayout = item.Add(new Label()
            {
                Text = player.Name,
                Style = { X = 0, Width = 150, Y = 10, Height = 30 },
            });

            if (!Global.Settings.UIAndroid)
            {
                lastLayout = item.Add(new Label()
                {
                    Text = player.Level.ToString(),
                    Style = { X = lastLayout.Style.Rectangle.Right, Width = 40, Y = 10, Height = 30 },
                });

                lastLayout = item.Add(new Label()
                {
                    Text = player.CurrentShip.Name,
                    Style = { X = lastLayout.Style.Rectangle.Right, Width = 100, Y = 10, Height = 30 },
                });
            }

            // The type column is a dropdown instead of a label, and it sits where the header's
            // type label sits.
            DropDownMenu mnuType = new DropDownMenu();
            mnuType.SetItemHeight(30);
            mnuType.Style.X = lastLayout.Style.Rectangle.Right;
            mnuType.Style.Width = 100;
            mnuType.Style.Y = 10;
            mnuType.Style.Height = 30;

            lastLayout = item.Add(mnuType);

            System.Collections.IList playerTypeVals;

            // An AI player is offered only AI. Any other player chooses between Human and
            // Observer, so the menu can never turn a human into an AI or an AI into a human.
            if (player.PlayerType == PlayerType.AI)
            {
                playerTypeVals = new PlayerType[] { PlayerType.AI };
            }
            else
            {
                playerTypeVals = new PlayerType[] { PlayerType.Human, PlayerType.Observer };
            }

            for (int i = 0; i < playerTypeVals.Count; i++)
            {
                PlayerType type = (PlayerType)playerTypeVals[i];
                // Each entry carries its PlayerType under a style key, so the select handler reads
                // the enum value back instead of parsing the text.
                ListItem newItem = mnuType.AddItem(type.ToString()) as ListItem;

                // Select the current type.
                if (type == player.PlayerType) newItem.Select();

                newItem.Style.Set(Language.GUIStyle.PLAYER_TYPE, type);
            }

            // Picking an entry changes the player at once and sends that player's options to the
            // network.
            mnuType.Menu.Events.OnSelectItem += delegate(Control a)
            {
                player.PlayerType = (PlayerType)a.Style.Get(Language.GUIStyle.PLAYER_TYPE);

                // Send this player's options. They may not have been the ones who changed them.
                TransmitNetworkGame.SendPlayerOptions(player);
            };

            // The starting state matches what the update handler below then keeps re-checking
            // every update.
            mnuType.Enabled = ShouldAllowChange(player);

            mnuType.Events.OnUpdate += delegate(Control c)
            {
                // We don't want clients who don't have administration rights to be able to change
                // others' options.
                bool shouldEnable = ShouldAllowChange(player);
                if (mnuType.Enabled = shouldEnable)
                    mnuType.Enabled = shouldEnable;

                // The displayed text is compared with the player's current type on every update.
                // For example, if a network message makes a Human an Observer, the text no longer
                // matches, and the selection is rebuilt to point at the Observer entry.
                if (mnuType.SelectedDisplay.Text != player.PlayerType.ToString())
                {
                    // Reinitialize the values if the item has changed.
                    mnuType.SelectedDisplay.Destroy();
                    mnuType.Menu.Items.ForEach(delegate(Control a) { a.Deselect(); });

                    mnuType.Menu.Items
                        .First(
                            delegate(Control a) 
                            { return a.Style.GetAs<PlayerType>(Language.GUIStyle.PLAYER_TYPE) == player.PlayerType; })
                        .Select();
                }
            };

            // The team button shows the team number on its team colour, with white text and a
            // black shadow.
            Button btnTeam = new Button()
            {
                Group = Language.GUIStyle.TEAM,

                Text = player.Team.ToString(),

                Style = { X = lastLayout.Style.Rectangle.Right, Width = 40, Y = 10, Height = 30 },
            };

            btnTeam.Text = player.Team.ToString();
            btnTeam.Style.TextColor = HSL.White;
            btnTeam.Style.TextShadowColor = HSL.Black;
            btnTeam.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();

            btnTeam.AcceptsDoubleClick = false;

            // A left click moves the player up one team and a right click moves them down one,
            // using the whole session's player list. Both check ShouldAllowChange and then send
            // the player's options so peers see the new team.
            btnTeam.Events.OnLeftClick += delegate(Control a)
            {
                if (ShouldAllowChange(player))
                {
                    Teams.IncrementTeam(Global.Session.Players, player);
                    TransmitNetworkGame.SendPlayerOptions(player);
                }
            };

            btnTeam.Events.OnRightClick += delegate(Control a)
            {
                if (ShouldAllowChange(player))
                {
                    Teams.DecrementTeam(Global.Session.Players, player);
                    TransmitNetworkGame.SendPlayerOptions(player);
                }
            };

            // The button follows the player's state on every update. When the player is an
            // Observer, the button is blanked, given team 0's colour and disabled, and the
            // empty-text check stops this repeating each frame. Otherwise, when the text no longer
            // matches the team, the number, colour and enabled state are restored. For example, an
            // Observer who becomes Human with team 2 has empty text, which is not "2", so the
            // button is refreshed.
            btnTeam.Events.OnUpdate += delegate(Control c)
            {
                if (player.PlayerType == PlayerType.Observer)
                {
                    if (!string.IsNullOrEmpty(btnTeam.Text))
                    {
                        btnTeam.Text = string.Empty;
                        btnTeam.Style.BackColor = TeamColorHelp.ColorForTeam(0).ToRGB();
                        btnTeam.Enabled = false;
                    }
                }
                else if (btnTeam.Text != player.Team.ToString())
                {
                    btnTeam.Text = player.Team.ToString();
                    btnTeam.Style.BackColor = TeamColorHelp.ColorForTeam(player.Team).ToRGB();
                    btnTeam.Enabled = true;
                }
            };

            btnTeam.Style.Border = new Border(2, HSL.White);

            lastLayout = item.Add(btnTeam);

            // The kick button is placed 10 past the team button, unlike the columns before it,
            // which touch each other.
            Button btnKick = new Button()
                {
                    Text = Language.GUIStrings.KICK,
                    Style = { X = lastLayout.Style.Rectangle.Right + Scalar._10, Width = 40, Y = 10, Height = 30 },
                };

            // CreateKickButton adds the click and enabling handlers. RefreshPlayers is passed in
            // so a local kick rebuilds this list.
            CreateKickButton(btnKick, player, RefreshPlayers);

            lastLayout = item.Add(btnKick);

            if (!Global.Settings.UIAndroid)
            {
                Button btnKeys = new Button()
                {
                    Text = Language.GUIStrings.KEYS,
                    Style = { X = lastLayout.Style.Rectangle.Right + Scalar._10, Width = 80, Y = 10, Height = 30 },
                };

                // Whether the player's keys can be remapped is checked on every update, and
                // Enabled is only written when the answer changes.
                btnKeys.Events.OnUpdate += delegate(Control c)
                {
                    bool canRemap = KeyMapping.CanRemapPlayerKeys(player);

                    if (btnKeys.Enabled != canRemap) btnKeys.Enabled = canRemap;
                };

                btnKeys.Events.OnLeftClick += delegate(Control a)
                {
                    // The key-mapping dialog for this player is added to this screen.
                    this.Add(KeyMapping.CreateKeyMapDialog(player));
                };

                lastLayout = item.Add(btnKeys);
            }

            return item;
        }

        /// <summary>
        /// Lay out the player list.
        /// </summary>
        /// <param name="pnl">The parent panel.</param>
        public void PlayerList(Panel pnl)
        {
            // The new-player menu is anchored 260 from the panel's right edge and is 250 wide,
            // which leaves a 10 margin.
            pnl.Group = Language.GUIStyle.OPTIONS_;

            // A dropdown menu to select new players with.
            DropDownMenu mnuNewPlayer = new DropDownMenu()
            {
                Name = Language.GUIStyle.MNU_NEW_PLAYER,

                Style =
                {
                    Location = new Scalar2(new Scalar(1, -260), 10),

                    Size = new Scalar2(250, 30)
                },

                InitialText = Language.GUIStrings.ADD_A_NEW_PLAYER
            };

            mnuNewPlayer.SetItemHeight(40);

            // Choosing an entry clears the selection, so no entry stays selected. The actual work
            // is done by each entry's left-click handler, which RefreshPlayers adds.
            mnuNewPlayer.Menu.Events.OnSelectItem += delegate(Control a)
            {
                mnuNewPlayer.Menu.DeselectAll();
            };

            // A pure client cannot add players, so the menu is disabled. A host that is also a
            // client keeps it.
            if (Global.Network.IsClient && !Global.Network.IsServer)
            {
                mnuNewPlayer.Enabled = false;
            }

            pnl.Add(mnuNewPlayer);

            // The list is named so that RefreshPlayers can find it by selector, because it is
            // called from delegates that hold no reference to it.
            ListView lstPlayers = new ListView()
            {
                Name = Language.GUIStyle.LST_PLAYERS,

                Style =
                {
                    Location = new Scalar2(Scalar.Pct(.02f), 50),
                    Width = Scalar.Pct(.96f),
                    Height = new Scalar(1, -60),
                    OverflowY = OverflowMode.AsNeeded,
                }
            };

            // A row height of 50 fits the row controls, which sit at Y 10 and are 30 high.
            lstPlayers.SetItemHeight(50);

            pnl.Add(lstPlayers);
        }

        /// <summary>
        /// Update the list of players.
        /// </summary>
        public void RefreshPlayers()
        {
            // Both controls are looked up by name on each call, because kicks, the add-player
            // action and AI additions all call back into this method.
            ListView lstPlayers =
                ControlSelector.Parse(Language.GUIStyle.LST_PLAYERS).Get(this) as ListView;

            DropDownMenu mnuPlayers =
                ControlSelector.Parse(Language.GUIStyle.MNU_NEW_PLAYER).Get(this) as DropDownMenu;

            if (lstPlayers == null)
            {
                return;
            }

            // Every row is thrown away and built again, along with its controls and OnUpdate
            // delegates. This keeps the rows in step with Global.Session.Players after any add or
            // kick.
            lstPlayers.Children.Clear();

            // Create the header.
            ListItem item = PlayerListHeaderItem();

            lstPlayers.AddItem(item);

            // Add players.
            for (int i = 0; i < Global.Session.Players.Count; i++)
            {
                // A team is assigned before the row is built, so the team button starts with a
                // real team number and colour.
                Teams.EnsurePlayerHasTeam(Global.Session, Global.Session.Players[i]);
                item = PlayerListItem(Global.Session.Players[i]);
                lstPlayers.AddItem(item);
            }

            // The add menu is also rebuilt each time, so stored players who have just joined the
            // session drop out of the choices.
            mnuPlayers.Menu.DestroyChildren();

            // The dashed entry adds an AI player to the session and then rebuilds the list so the
            // new row appears.
            mnuPlayers.AddItem("---------").Events.OnLeftClick += delegate(Control a)
            {
                Global.Session.Players.AddAIPlayer();
                RefreshPlayers();
            };

            // Stored-player entries and the new-profile prompt share this action. It adds the
            // player, rebuilds the list, and on a server encodes the player and broadcasts
            // PLAYERJOIN with the compression value the encoder chose.
            Action<Player> actAddPlayer = delegate(Player a)
            {
                Global.Session.Players.Add(a);

                RefreshPlayers();

                if (Global.Network.IsServer)
                {
                    int compression;
                    string encoded;

                    TransmitNetworkGame.EncodeCompressed(
                        a, out compression, out encoded);

                    Global.Network.Server.Broadcast(
                        Command.PLAYERJOIN, compression, encoded);
                }
            };

            // Only stored players who are not already in the session get an entry.
            for (int i = 0; i < Global.PlayersStore.Count; i++)
            {
                if (!Global.Session.Players.Contains(Global.PlayersStore[i]))
                {
                    // The player is copied into a local variable inside the loop. Each delegate
                    // then captures its own player, whereas capturing i would give every delegate
                    // the loop's final value.
                    Player storedPlayer = Global.PlayersStore[i];
                    Control newItem = mnuPlayers.AddItem(Global.PlayersStore[i].Name);

                    newItem.Events.OnLeftClick += delegate(Control a)
                    {
                        actAddPlayer(storedPlayer);
                    };
                }
            }

            // The last entry opens the new-profile prompt, and the new player is passed to the
            // same add action.
            mnuPlayers.AddItem(Language.GUIStrings.ADD_A_NEW_PLAYER).Events.OnLeftClick += delegate(Control a)
            {
                Profiles.CreateNewPlayerPrompt(actAddPlayer);
            };
        }

        /// <summary>
        /// Creates an item to represent a LoadableLevel instance for
        /// a level-select dropdown menu.
        /// </summary>
        /// <param name="load">The loadable level.</param>
        /// <returns>The new control.</returns>
        public Control AddLevelSelectItem(LoadableLevel load, DropDownMenu mnuLevel)
        {
            // The entry shows the level's display name. The LoadableLevel itself is stored under
            // LOADABLE_LEVEL, so the click handler and AdminChangeLevel can read it back.
            Control lastLayout = mnuLevel.AddItem(load.DisplayName);

            lastLayout.Style.Set(Language.GUIStyle.LOADABLE_LEVEL, load);

            // When the setting is on, a level's colour shows where it came from: light blue for a
            // file in storage, light salmon for a cached file, and light green for one held in
            // memory. Any other file keeps the default colour.
            if (Global.Settings.UIUseLevelLoadColors)
            {
                if (load is LoadableFile)
                {
                    LoadableFile f = load as LoadableFile;

                    if (f.Location == DataLocation.Storage)
                    {
                        lastLayout.Style.TextColor = Microsoft.Xna.Framework.Color.LightBlue.ToRGB();
                    }
                    else if (f.Location == DataLocation.Cache)
                    {
                        lastLayout.Style.TextColor = Microsoft.Xna.Framework.Color.LightSalmon.ToRGB();
                    }
                }
                else if (load is LoadableMemory)
                {
                    lastLayout.Style.TextColor = Microsoft.Xna.Framework.Color.LightGreen.ToRGB();
                }
            }

            // Clicking a level opens a busy window with its buttons removed, so it cannot be
            // dismissed. It also marks the level as not loaded and clears Session.Level before the
            // worker starts, so the preview, map-name and description handlers show nothing during
            // the load.
            lastLayout.Events.OnLeftClick += delegate(Control a)
            {
                DialogWindow wndBusy = DialogWindow.Alert(this, Language.GUIStrings.PLEASE_WAIT,
                    Language.GUIStrings.LOADING_LEVEL, 200, 150);
                wndBusy.ButtonArea.Destroy();
                wndBusy.ExitButton.Destroy();

                this.Style.Set(Language.GUIStyle.LEVEL_LOADED, false);
                Global.Session.Level = null;

                // Loading runs on a named worker thread. Session and control changes are handed to
                // Global.Game.Invoker instead of being made on the worker.
                Threads.StartThread(Language.ThreadNames.LOAD_LEVEL, delegate()
                {
                    try
                    {
                        string error = null;

                        // The level comes from the clicked control's style, so a click raised
                        // through Events.Invoke loads the same level as a mouse click.
                        LoadableLevel toLoad = a.Style.GetAs<LoadableLevel>(Language.GUIStyle.LOADABLE_LEVEL);

                        try
                        {
                            // Attempt to load and deserialize the requested level.
                            toLoad.CalculateSHA();

                            // The level name is sent before the level is deserialized, so peers
                            // have been told about the choice even if the local load then throws.
                            TransmitNetworkGame.SendLevelName(toLoad);

                            Level level = Level.LoadDeserializeAndUpdate(toLoad, Global.Game.MultiplayerLevelList);

                            // Level and LoadedLevel are set together in one invoked delegate. The
                            // map-name label waits for both to be set before it shows anything.
                            Global.Game.Invoker.Invoke(delegate()
                                {
                                    Global.Session.Level = level;
                                    Global.Session.LoadedLevel = toLoad;
                                });
                        }
                        catch (Exception ex)
                        {
                            // Any exception during hashing, sending or loading is reduced to its
                            // message. The error branch below reports it.
                            error = ex.Message;
                        }

                        if (error != null)
                        {
                            Global.Game.Invoker.Invoke(delegate()
                                {
                                    // A pure client cannot pick another level, so it is sent to an
                                    // error screen. A host or offline player gets the busy window
                                    // closed and an alert with the message, and stays in the
                                    // lobby.
                                    if (Global.Network.IsClient && !Global.Network.IsServer)
                                    {
                                        Global.GUI.Screen = new ErrorScreen(Language.Messages.COULDNT_LOAD_LEVEL + error);
                                    }
                                    else
                                    {
                                        wndBusy.Destroy();

                                        DialogWindow.Alert(this, Language.GUIStrings.LOAD_LEVEL_FAILURE,
                                            error, 400, 300);
                                    }
                                });
                        }
                        else
                        {
                            Global.Game.Invoker.Invoke(delegate()
                            {
                                if (Global.Session.Level == null) return; // Prevent a crash if we erased the level data.

                                // Extra measure to ensure teams are correctly set up.
                                if (!Global.Network.IsClient || Global.Network.IsServer)
                                {
                                    // Only the host or an offline game resequences the teams,
                                    // makes them reasonable for the player list, and sends every
                                    // player's options, so all peers agree on the teams.
                                    Teams.ResequenceTeams(Global.Session, Global.Session.Players);
                                    Teams.EnsureReasonable(Global.Session.Players);

                                    TransmitNetworkGame.SendPlayerOptions(Global.Session.Players);
                                }

                                // The name is recorded only after a successful load, so the next
                                // lobby's automatic pick uses the last level that actually loaded.
                                g_levelName = toLoad.DisplayName;

                                // Retain the old UI level if we switched here from another session.
                                if (this.m_gameRules != null)
                                {
                                    // Rules saved by the constructor take priority once, and are
                                    // then cleared, so later level picks in this lobby show each
                                    // level's own rules.
                                    SetControlsWithGameRules(this.m_gameRules);

                                    this.m_gameRules = null;
                                }
                                else
                                {
                                    SetControlsWithGameRules(Global.Session.Level.Rules);
                                }

                                // The rule controls start disabled in GameOptions. Only the host
                                // or an offline player enables them here, so a pure client sees
                                // the values but cannot edit them. The scale menu stays disabled
                                // when the level forbids scaling.
                                if (!Global.Network.IsClient || Global.Network.IsServer)
                                {
                                    ControlSelector.Parse(Language.GUIStyle.TXT_ROUNDS).Get(this).Enabled = true;
                                    ControlSelector.Parse(Language.GUIStyle.TXT_SCORE).Get(this).Enabled = true;
                                    ControlSelector.Parse(Language.GUIStyle.TXT_GAME_LIMIT).Get(this).Enabled = true;
                                    ControlSelector.Parse(Language.GUIStyle.CHK_FRIENDLY_FIRE).Get(this).Enabled = true;
                                    ControlSelector.Parse(Language.GUIStyle.MNU_SCALE).Get(this).Enabled = !Global.Session.Level.Rules.ForbidScaling;
                                }

                                (ControlSelector.Parse(Language.GUIStyle.LBL_SCALE_FORBIDDEN).Get(this) as Label).Text = 
                                    Global.Session.Level.Rules.ForbidScaling ? Language.GUIStrings.YES : Language.GUIStrings.NO;

                                wndBusy.Destroy();
                            });
                        }
                    }
                    finally
                    {
                        // The finally block queues the loaded flag even when loading failed, so
                        // the flag set to false by the click does not stay false.
                        Global.Game.Invoker.Invoke(delegate()
                        {
                            this.Style.Set(Language.GUIStyle.LEVEL_LOADED, true);
                        });
                    }
                });
            };

            return lastLayout;
        }

        /// <summary>
        /// An admin's change of level (YargisServer.OnAdminChangeLevel, raised off the game thread):
        /// the level of that display name is picked as the host's click picks it when its lobby
        /// shows, and becomes the last level the next lobby picks.
        /// </summary>
        internal static void AdminChangeLevel(string displayName)
        {
            // The name is stored first, so a setup screen created later also picks this level even
            // if no setup screen is showing now.
            Global.Game.Invoker.Invoke(delegate()
            {
                g_levelName = displayName;
                if (Global.GUI.Screen is GameSetupScreen)
                {
                    DropDownMenu mnuLevel = ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE).Get(Global.GUI.Screen) as DropDownMenu;
                    // If several entries share the display name, the last one is used, which
                    // matches the way GameOptions keeps the last match for g_levelName. If none
                    // matches, only the stored name changes.
                    Control item = mnuLevel.Items.LastOrDefault(c => c.Style.GetAs<LoadableLevel>(Language.GUIStyle.LOADABLE_LEVEL).DisplayName == displayName);
                    if (item != null)
                    {
                        // Raising the left-click event runs the same load path as a host clicking
                        // the entry, and then the entry is shown as selected.
                        item.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, item);
                        item.Select();
                    }
                }
            });
        }

        /// <summary>
        /// Lay out the game options.
        /// </summary>
        /// <param name="pnl">The parent panel.</param>
        public void GameOptions(Panel pnl)
        {
            pnl.Group = Language.GUIStyle.OPTIONS_;

            Control lastLayout, previewCanvas;

            // The header is 70 wide at X 10, so its right edge is at 80, and the menu below is
            // placed relative to it.
            Label lblBattleTypeHeader = new Label()
            {
                Text = Language.GUIStrings.BATTLE_TYPE_,

                Style =
                {
                    Location = new Scalar2(10, 50),

                    Size = new Scalar2(70, 30),
                }
            };
            lblBattleTypeHeader.Style.TextAlignVert = VerticalAlign.Bottom;

            lastLayout = pnl.Add(lblBattleTypeHeader);

            // The menu starts 10 past the header, at X 90. Its width is the full width minus 100
            // (the header's right edge of 80 plus 20), so it ends 10 short of the panel's right
            // side.
            DropDownMenu mnuBattleType = new DropDownMenu()
            {
                Name = Language.GUIStyle.MNU_BATTLE_TYPE,

                Style =
                {
                    Location = new Scalar2(lastLayout.Style.X + lastLayout.Style.Width +
                        Scalar._10, lastLayout.Style.Y),

                    Size = new Scalar2(
                        new Scalar(1, 
                            -(lastLayout.Style.Rectangle.Right + Scalar._20)), 
                        40
                    )
                }
            };

            // A pure client sees a prompt that differs from the host's, because the host chooses
            // the level for it.
            if (Global.Network.IsClient && !Global.Network.IsServer)
            {
                mnuBattleType.InitialText = Language.GUIStrings.BATTLE_TYPE_1;
            }
            else
            {
                mnuBattleType.InitialText = Language.GUIStrings.SELECT_A_BATTLE_TYPE;
            }

            mnuBattleType.SetItemHeight(40);

            // Among the level entries, the last one whose name equals g_levelName becomes the one
            // picked automatically.
            Control selectedLevel = null;
            List<CachedLoadableFile> lvls = Global.Game.MultiplayerLevelList.Levels;

            for (int i = 0; i < lvls.Count; i++)
            {
                LoadableLevel lvl = lvls[i];
                Control newItem = AddLevelSelectItem(lvl, mnuBattleType);

                if (lvl.DisplayName == g_levelName)
                {
                    selectedLevel = newItem;
                }
            }

            lastLayout = pnl.Add(mnuBattleType);

            // Automatically select the last level.
            if (selectedLevel != null)
            {
                // Only the host or an offline player loads the remembered level automatically, by
                // raising its click event. A client waits for the host's choice.
                if (!Global.Network.IsClient || Global.Network.IsServer)
                {
                    selectedLevel.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, selectedLevel);
                    selectedLevel.Select();
                }
            }

            if (!Global.Settings.UIAndroid)
            {
                // On Android the map-name row is left out, and the round row is then placed under
                // the battle-type menu instead.
                Label lblMapNameHeader = new Label()
                {
                    Text = Language.GUIStrings.MAP_NAME_,

                    Style =
                    {
                        Size = new Scalar2(130, 30),

                        Location = new Scalar2(lblBattleTypeHeader.Style.X,
                            lblBattleTypeHeader.Style.Rectangle.Bottom + Scalar._20),
                    }
                };
                lastLayout = pnl.Add(lblMapNameHeader);

                // The name of the map. Text set dynamically.
                Label lblMapNameValue = new Label()
                {
                    Name = Language.GUIStyle.LBL_MAP_NAME,

                    Text = string.Empty,

                    Style =
                    {
                        Size = new Scalar2(new Scalar(.25f, 0), 30),

                        Location = new Scalar2(lblMapNameHeader.Style.Rectangle.Right + Scalar._10,
                            lblMapNameHeader.Style.Y),
                    }
                };
                // The label is polled on every update and written only when the loaded level's
                // name differs from what it shows.
                lblMapNameValue.Events.OnUpdate += delegate(Control a)
                {
                    if (Global.Session.Level != null && Global.Session.LoadedLevel != null)
                    {
                        // This label under the map-name heading shows the loaded level's name,
                        // refreshed only when it changes.
                        string name = Global.Session.LoadedLevel.DisplayName;

                        if (name != lblMapNameValue.Text)
                        {
                            lblMapNameValue.Text = name;
                        }
                    }
                };
                lastLayout = pnl.Add(lblMapNameValue);
            }

            // The round row goes 10 below lastLayout, which is the map-name value, or the
            // battle-type menu on Android.
            Label lblBattleRoundLimitHeader = new Label()
            {
                Text = Language.GUIStrings.BATTLE_ROUNDS_,

                Style =
                {
                    Size = new Scalar2(130, 30),

                    Location = new Scalar2(lblBattleTypeHeader.Style.X,
                        lastLayout.Style.Rectangle.Bottom + Scalar._10),
                }
            };

            pnl.Add(lblBattleRoundLimitHeader);

            TextBox txtRoundLimit = new TextBox()
            {
                Name = Language.GUIStyle.TXT_ROUNDS,

                Style =
                {
                    Size = new Scalar2(
                        new Scalar(.16f, 0), 30),

                    Location = new Scalar2(lblBattleRoundLimitHeader.Style.Rectangle.Right + Scalar._10,
                        lblBattleRoundLimitHeader.Style.Y),
                }
            };

            // The box stays disabled until the level-load callback enables it on the host or
            // offline.
            txtRoundLimit.Enabled = false;

            // Three characters is enough for the largest valid value, 999.
            txtRoundLimit.MaxLength = 3;

            // Each key press turns the text red, then back to white if it parses as a number from
            // 1 to 999. For example, "0" and "abc" stay red, and "12" turns white. This only
            // colours the text and does not stop the input.
            txtRoundLimit.Events.OnKeyPress += delegate(Control a)
            {
                txtRoundLimit.Style.TextColor = HSL.Red;

                int roundLimit;

                if (txtRoundLimit.Text.Length >= 1 &&
                    int.TryParse(txtRoundLimit.Text, out roundLimit) &&
                    roundLimit >= 1 && roundLimit <= 999)
                {
                    txtRoundLimit.Style.TextColor = HSL.White;
                }
            };

            lastLayout = pnl.Add(txtRoundLimit);

            Label lblScoreLimitHeader = new Label()
            {
                Text = Language.GUIStrings.SCORE_PER_ROUND_,

                Style =
                {
                    Size = new Scalar2(130, 30),

                    Location = new Scalar2(txtRoundLimit.Style.Rectangle.Right + Scalar._10,
                        txtRoundLimit.Style.Y),
                }
            };

            pnl.Add(lblScoreLimitHeader);

            TextBox txtScoreLimit = new TextBox()
            {
                Name = Language.GUIStyle.TXT_SCORE,

                Style =
                {
                    Size = new Scalar2(
                        new Scalar(.16f, 0), 30),

                    Location = new Scalar2(lblScoreLimitHeader.Style.Rectangle.Right,
                        lblScoreLimitHeader.Style.Y),
                }
            };
            // The score box starts disabled and is limited to three characters, like the round
            // box.
            txtScoreLimit.Enabled = false;
            txtScoreLimit.MaxLength = 3;

            txtScoreLimit.Events.OnKeyPress += delegate(Control a)
            {
                txtScoreLimit.Style.TextColor = HSL.Red;

                int scoreLimit;

                // The same 1 to 999 colour check applies. An empty score box stays red, even
                // though SetGameRulesWithControls reads an empty score as no limit.
                if (txtScoreLimit.Text.Length >= 1 &&
                    int.TryParse(txtScoreLimit.Text, out scoreLimit) &&
                    scoreLimit >= 1 && scoreLimit <= 999)
                {
                    txtScoreLimit.Style.TextColor = HSL.White;
                }
            };

            pnl.Add(txtScoreLimit);

            // lastLayout still refers to the round box here, because the score controls were not
            // assigned to it, so the time row goes 10 below the round row.
            Label lblTimeLimitHeader = new Label()
            {
                Text = Language.GUIStrings.GAME_LIMIT_,

                Style =
                {
                    Size = new Scalar2(130, 30),

                    Location = new Scalar2(lblBattleTypeHeader.Style.X,
                        lastLayout.Style.Rectangle.Bottom + Scalar._10),
                }
            };

            pnl.Add(lblTimeLimitHeader);

            TextBox txtTimeLimit = new TextBox()
            {
                Name = Language.GUIStyle.TXT_GAME_LIMIT,

                Style =
                {
                    Size = new Scalar2(
                        new Scalar(.16f, 0), 30),

                    Location = new Scalar2(
                        lblTimeLimitHeader.Style.Rectangle.Right + Scalar._10,
                        lblTimeLimitHeader.Style.Y),
                }
            };
            // Unlike the other two boxes, the time box has no MaxLength.
            txtTimeLimit.Enabled = false;
            
            // The text turns white only when the mm:ss parser returns a value. An empty box and an
            // unparsable one both stay red.
            txtTimeLimit.Events.OnKeyPress += delegate(Control a)
            {
                txtTimeLimit.Style.TextColor = HSL.Red;

                if (txtTimeLimit.Text.Length != 0)
                {
                    TimeSpan? ts = MiscUtils.ParseTimeSpanMMSS(txtTimeLimit.Text);

                    if (ts != null)
                    {
                        txtTimeLimit.Style.TextColor = HSL.White;
                    }
                }
            };

            lastLayout = pnl.Add(txtTimeLimit);

            Label lblFriendlyFireHeader = new Label()
            {
                Text = Language.GUIStrings.FRIENDLY_FIRE_,

                Style =
                {
                    Size = new Scalar2(130, 30),

                    Location = new Scalar2(txtTimeLimit.Style.Rectangle.Right + Scalar._10,
                        txtTimeLimit.Style.Y),
                }
            };

            // The friendly-fire header shares the time row, starting 10 past the time box, and the
            // checkbox touches its right edge.
            pnl.Add(lblFriendlyFireHeader);

            CheckBox chkFriendlyFire = new CheckBox()
            {
                Name = Language.GUIStyle.CHK_FRIENDLY_FIRE,

                Style =
                {
                    Location = new Scalar2(lblFriendlyFireHeader.Style.Rectangle.Right,
                        lblFriendlyFireHeader.Style.Y),
                }
            };
            chkFriendlyFire.Enabled = false;

            pnl.Add(chkFriendlyFire);

            // This label is both the scale row's caption and the forbidden-scaling indicator. The
            // level-load callback replaces its starting text with YES or NO according to the
            // level's ForbidScaling.
            Label lblScaleHeader = new Label()
            {
                Text = Language.GUIStrings.NO,

                Name = Language.GUIStyle.LBL_SCALE_FORBIDDEN,

                Style =
                {
                    Size = new Scalar2(130, 30),

                    Location = new Scalar2(lblTimeLimitHeader.Style.X,
                        lastLayout.Style.Rectangle.Bottom + Scalar._10),
                }
            };

            pnl.Add(lblScaleHeader);

            DropDownMenu mnuTimeScale = new DropDownMenu()
            {
                Name = Language.GUIStyle.MNU_SCALE,

                Style =
                {
                    Size = new Scalar2(
                        new Scalar(.16f, 0), 30),

                    Location = new Scalar2(lblScaleHeader.Style.Rectangle.Right + Scalar._10,
                        lblScaleHeader.Style.Y),
                }
            };

            mnuTimeScale.SetItemHeight(40);

            mnuTimeScale.Enabled = false;

            // Each entry shows the first part of a SCALES pair and stores the float factor from
            // the second part under SCALE_FACTOR. Both rule methods match entries by that stored
            // factor.
            for (int i = 0; i < GameRules.SCALES.Length; i++)
            {
                Control ctlTimeScaleItem =
                    mnuTimeScale.AddItem(GameRules.SCALES[i].Item1);

                ctlTimeScaleItem.Style.Set(Language.GUIStyle.SCALE_FACTOR, 
                    GameRules.SCALES[i].Item2);
            }

            lastLayout = pnl.Add(mnuTimeScale);

            // The events panel spans the options panel's width minus 20 and is 130 high. It
            // scrolls in either direction when the description is taller or wider.
            Panel pnlEvents = new Panel()
            {
                Name = Language.GUIStyle.PNL_EVENTS,

                Group = Language.GUIStyle.OPTIONS_,

                Style =
                {
                    Size = new Scalar2(new Scalar(1, -20), 130),

                    Location = new Scalar2(lblScaleHeader.Style.X,
                        lblScaleHeader.Style.Rectangle.Bottom + 10),

                    Overflow = new Pair<OverflowMode>(OverflowMode.AsNeeded, OverflowMode.AsNeeded),
                }
            };

            pnl.Add(pnlEvents);

            Label lblEvents = new Label()
            {
                Name = Language.GUIStyle.LBL_EVENTS
            };

            lblEvents.Style.Width = Scalar._100;
            lblEvents.Style.TextWrap = true;
            lblEvents.Style.TextAlign = HorizontalAlign.Left;
            lblEvents.Style.TextAlignVert = VerticalAlign.Top;
            lblEvents.Style.Font = new FontDescriptor(Language.Fonts._16, 24, FontStyle.Bold);
            lblEvents.Style.TextColor = HSL.White;
            lblEvents.Style.TextShadow = new TextShadow(1f, 1f, HSL.Black);

            // On every update the label is set to the level's description, with ESCAPE symbols
            // replaced by RETURN. When there is no level the text is empty. When the text changes,
            // its wrapped height is measured at the label's rendered width and becomes the label's
            // height, so the panel can scroll over all of it, and the panel is scrolled back to
            // the top.
            lblEvents.Events.OnUpdate += delegate(Control a)
            {
                string desc = string.Empty;

                if (Global.Session.Level != null)
                {
                    if ((Global.Session.Level.Preview.Description ?? string.Empty) != pnlEvents.Text)
                    {
                        desc = (Global.Session.Level.Preview.Description ?? string.Empty);
                    }
                }

                desc = desc.Replace(Language.UserSymbols.ESCAPE, Language.UserSymbols.RETURN);

                if (lblEvents.Text != desc)
                {
                    lblEvents.Text = desc;

                    float height = TextLayer.Measure(
                        lblEvents.CascadedStyle.Text.SFont,
                        lblEvents.Text,
                        true,
                        lblEvents.RenderStyle.Width,
                        1f).Y;

                    lblEvents.Style.Height = height;

                    pnlEvents.Style.ScrollY = 0;
                }
            };

            pnlEvents.Add(lblEvents);

            // Preview
            previewCanvas = new Canvas()
            {
                Name = Language.GUIStyle.CNV_MAP_PREVIEW,

                Group = Language.GUIStyle.OPTIONS_,

                Style =
                {
                    Location = new Scalar2(pnlEvents.Style.X,
                        pnlEvents.Style.Rectangle.Bottom + 10),

                    Size = new Scalar2(pnlEvents.Style.Width,
                        new Scalar(1f, -470)),
                },
            };

            // The preview is placed 10 below the events panel. Its height is the full height minus
            // 470, which leaves room for the fixed rows above it.
            previewCanvas.Style.BackColor = HSL.Black;

            // The preview texture is rebuilt through OnDeserialize when it or its graphics device
            // has been disposed. It is then fitted to the canvas's rendered size, keeping its
            // aspect ratio. With no level or no preview, an empty image style is used.
            previewCanvas.Events.OnUpdate += delegate(Control a)
            {
                ImageStyle style;

                if (Global.Session.Level != null &&
                    Global.Session.Level.Preview.LevelPreview != null)
                {
                    // Save CPU time doing less region / image redraws.
                    GamePreview gp = Global.Session.Level.Preview;

                    if (gp.LevelPreview != null)
                    {
                        if (gp.LevelPreview.IsDisposed ||
                            gp.LevelPreview.GraphicsDevice.IsDisposed)
                        {
                            gp.OnDeserialize();
                        }
                    }

                    // Create an image style with the level preview and scaled
                    // to fit its container control while maintaining aspect.
                    style = new ImageStyle(
                        gp.LevelPreview,
                        Scalar._50,
                        GUIHelp.SizeToFit(
                            gp.LevelPreview.Bounds.Size(),
                            previewCanvas.RenderStyle.Size.ToVector2()
                        )
                    );
                }
                else 
                {
                    style = new ImageStyle();
                }

                // BackImage is replaced only when the texture changes, not on every update.
                if (previewCanvas.Style.BackImage.Texture != style.Texture)
                {
                    previewCanvas.Style.BackImage = style;
                }
            };

            pnl.Add(previewCanvas);

            Button btnStart = new Button()
            {
                Name = Language.GUIStyle.BTN_START,

                Text = Language.GUIStrings.START_,

                Style =
                {
                    Size = new Scalar2(220, 50),
                }
            };

            // The button sits 10 in from the right and bottom edges of the options panel.
            btnStart.Style.Location = new Scalar2(
                new Scalar(1, -btnStart.Style.Width - Scalar._10),
                new Scalar(1, -btnStart.Style.Height - Scalar._10));

            // Nothing happens until a level entry is selected. SessionIsStarting is set for the
            // whole start and is reset in the finally block, even when StartSession or the rule
            // parsing throws.
            btnStart.Events.OnLeftClick += delegate(Control a)
            {
                Control sel = mnuBattleType.Selected.GetValueOrDefault<Control>();

                // No level has been selected.
                if (sel == null)
                {
                    return;
                }

                try
                {
                    SessionSendHelper.SessionIsStarting = true;

                    // Send level options to the other players.
                    if (!Global.Network.IsClient || Global.Network.IsServer)
                    {
                        // The host or offline player registers the results screen's handler before
                        // the session starts, so the end of the session can be shown.
                        Global.Session.OnSessionEnd +=
                            new OnSessionEnd(ResultsScreen.OnSessionEnd);
                    }

                    // The rules are copied from the controls just before starting. This throws if
                    // no level is loaded, for example while a load is still running.
                    SetGameRulesWithControls();

                    Global.Session.StartSession();

                    Global.GUI.Screen = new CombatScreen();
                }
                finally
                {
                    SessionSendHelper.SessionIsStarting = false;
                }
            };

            lastLayout = pnl.Add(btnStart);

            // Lock out some controls for clients.
            if (Global.Network.IsClient)
            {
                // A pure client cannot change the level or start the game. Both wait for the host.
                if (!Global.Network.IsServer)
                {
                    mnuBattleType.Enabled = false;

                    btnStart.Enabled = false;
                }
                else
                {
                    // A host that is also a client sends the rules to peers on every edit.
                    ControlEventHandler updateGameRules = delegate(Control a)
                    {
                        SetGameRulesWithControls();
                        // This runs after the rules are parsed.
                        TransmitNetworkGame.SendLevelOptions(Global.Session.Level.Rules);
                    };

                    // These handlers are added after the colour-check handlers. Each key press,
                    // friendly-fire change or scale pick then sends the whole rule set, not just
                    // the field that changed.
                    txtRoundLimit.Events.OnKeyPress += updateGameRules;
                    txtScoreLimit.Events.OnKeyPress += updateGameRules;
                    txtTimeLimit.Events.OnKeyPress += updateGameRules;

                    chkFriendlyFire.Events.OnCheckChanged += updateGameRules;
                    mnuTimeScale.Menu.Events.OnSelectItem += updateGameRules;
                }
            }
        }

        /// <summary>
        /// Sets the game rules with the UI control values.
        /// </summary>
        public void SetGameRulesWithControls()
        {
            // Everything below writes into the loaded level's rules, so without a level this
            // method stops with an exception.
            if (Global.Session.Level == null)
            {
                throw new NullReferenceException("No level has been selected to use for this session.");
            }

            // Rounds that are empty or not a number leave the rules' rounds as they are; the key-press
            // check only colours the text. A null cast result here raises a
            // NullReferenceException, not an InvalidCastException.
            int rounds, scoreLimit;
            if (int.TryParse((ControlSelector.Parse(Language.GUIStyle.TXT_ROUNDS).Get(this) as Label).Text, out rounds))
                Global.Session.Level.Rules.RoundsPerGame = rounds;
            
            // The score text is read the same way as the rounds text.
            string score = (ControlSelector.Parse(Language.GUIStyle.TXT_SCORE).Get(this) as Label).Text;

            // An empty score box, or one that isn't a number, means no score limit.
            if (int.TryParse(score, out scoreLimit))
            {
                Global.Session.Level.Rules.ScorePerRound = scoreLimit;
            }
            else
            {
                Global.Session.Level.Rules.ScorePerRound = null;
            }

            // The time limit is whatever the mm:ss parser returns. For example, an empty or
            // unparsable box gives null.
            Global.Session.Level.Rules.TimeLimit = MiscUtils.ParseTimeSpanMMSS(
                (ControlSelector.Parse(Language.GUIStyle.TXT_GAME_LIMIT).Get(this) as Label).Text);

            Global.Session.Level.Rules.FriendlyFire =
                (ControlSelector.Parse(Language.GUIStyle.CHK_FRIENDLY_FIRE).Get(this) as CheckBox).IsChecked;

            // If no scale entry is selected, the factor falls back to 1.
            ListItem selectedScale = (ControlSelector.Parse(Language.GUIStyle.MNU_SCALE).Get(this)
                as DropDownMenu).SelectedDisplay;

            if (selectedScale != null)
            {
                Global.Session.Level.Rules.ScaleFactor =
                    selectedScale.Style.GetAs<float>(Language.GUIStyle.SCALE_FACTOR);
            }
            else
            {
                Global.Session.Level.Rules.ScaleFactor = 1;
            }
        }

        /// <summary>
        /// Sets the UI controls to the specified game rules.
        /// </summary>
        /// <param name="rules">The rules.</param>
        public void SetControlsWithGameRules(GameRules rules)
        {
            (ControlSelector.Parse(Language.GUIStyle.TXT_ROUNDS).Get(this) as Label).Text =
                rules.RoundsPerGame.ToString();

            (ControlSelector.Parse(Language.GUIStyle.TXT_SCORE).Get(this) as Label).Text =
                rules.ScorePerRound.ToString();

            (ControlSelector.Parse(Language.GUIStyle.TXT_GAME_LIMIT).Get(this) as Label).Text =
                MiscUtils.StringMinSec(rules.TimeLimit);

            (ControlSelector.Parse(Language.GUIStyle.CHK_FRIENDLY_FIRE).Get(this) as CheckBox).IsChecked =
                rules.FriendlyFire;

            // The three text boxes above are filled first. A null ScorePerRound prints as an empty
            // string, which SetGameRulesWithControls reads back as null, so a missing score limit
            // survives the round trip. For the scale, every entry is deselected and the first
            // entry whose stored factor equals the rules' factor is selected. If none matches,
            // nothing is selected, and reading back gives 1.
            DropDownMenu mnuTimeScale = ControlSelector.Parse(Language.GUIStyle.MNU_SCALE).Get(this) as DropDownMenu;

            mnuTimeScale.Menu.DeselectAll();

            for (int i = 0; i < mnuTimeScale.Items.Count; i++)
            {
                if (mnuTimeScale.Items[i].Style.GetAs<float>(Language.GUIStyle.SCALE_FACTOR) == rules.ScaleFactor)
                {
                    mnuTimeScale.Items[i].Select();
                    break;
                }
            }
        }

        /// <summary>
        /// Destroys this control.
        /// </summary>
        public override void Destroy()
        {
            // When the lobby is destroyed without an active session, for example because the
            // player backed out instead of starting, a new session replaces the setup one. An
            // active session is left as it is.
            base.Destroy();

            if (Global.Session == null ||
                !Global.Session.IsActive)
            {
                GameSession.SwitchToNew();
            }
        }

        /// <summary>
        /// Create a kick button for the given player.
        /// </summary>
        /// <param name="btn">The button.</param>
        /// <param name="player">The player.</param>
        /// <param name="onKickCallback">The function to call after kicking.</param>
        public static void CreateKickButton(Control btn, Player player, Action onKickCallback)
        {
            // An admin asks the server to kick the player by name. Anyone else, including a host
            // that is not an admin, removes the player from the local session and calls the
            // callback, which in this file rebuilds the list.
            btn.Events.OnLeftClick += delegate(Control a)
            {
                if (Global.Network.IsAdmin)
                {
                    Global.Network.Client.SendToServer(Command.KICK,
                        player.Name, Language.WholeMessageVersions.KICK_PLAYER);
                }
                else
                {
                    Global.Session.Players.KickPlayer(player);

                    onKickCallback();
                }
            };

            // The button's enabled state is worked out again on every update. It is off for a pure
            // client who is not an admin, when only one player is left, and when this is the last
            // local player. For example, with two local players and one remote player, both local
            // buttons are enabled. After one is kicked, the remaining local player's button is
            // disabled.
            btn.Events.OnUpdate += delegate(Control btnKick)
            {
                bool canKick = true;

                if (Global.Network.IsClient && !Global.Network.IsServer && !Global.Network.IsAdmin)
                {
                    canKick = false;
                }

                if (Global.Session.Players.Count == 1)
                {
                    canKick = false;
                }

                if (player.Location == NetLocation.Local)
                {
                    if (Global.Session.Players.Where(
                        delegate(Player sessionPlayer)
                            {
                                return sessionPlayer.Location == NetLocation.Local;
                            }).Count() == 1)
                    {
                        canKick = false;
                    }
                }

                if (btn.Enabled != canKick)
                {
                    btn.Enabled = canKick;
                }
            };
        }

        /// <summary>
        /// Determines if a player can have their settings modified or not.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns>True if it is possible, false otherwise.</returns>
        static bool ShouldAllowChange(Player player)
        {
            // Changes are allowed offline and on any host. On a pure client they are allowed only
            // for players on this machine, or for anyone when the client is an admin. For example,
            // a non-admin client can change its own player but not a remote one.
            return !Global.Network.IsClient || Global.Network.IsServer ||
                (player.Location == NetLocation.Local) || Global.Network.IsAdmin;
        }
    }
}
