/*
 * Builds a two-panel profile screen: player profiles with their action buttons and stat labels on
 * the left, and the selected player's ships with ship actions on the right. Selecting a player
 * through the list, a double-click or a dialog goes through the Player setter, which rebuilds the
 * whole ship panel and re-evaluates which player buttons are enabled; selecting a ship goes
 * through the Ship setter, which re-evaluates the ship buttons. Labels and list rows recompute
 * their text on every OnUpdate event and assign it only when it differs. Player records live in
 * Global.PlayersStore and the active one in Global.ActivePlayer, both shared with other screens.
 * Create must run before Player is assigned, because the setter's ship rebuild reads the existing
 * ship panel's rectangle.
 */
using System;
using System.Linq;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens
{
    public class Profiles : MenuScreen
    {
        #region Constructor

        /// <summary>
        /// Both panels are built here, so the instance is complete and Player can be set as soon as
        /// the constructor returns.
        /// </summary>
        public Profiles()
            : base("PROFILES", "SELECT A PROFILE TO CHANGE") 
        {
            this.Theme.Add(new StyleDefinition("Panel", new Style { MouseThrough = true }));
            this.Create();
        }

        #endregion

        #region Current

        /// <summary>
        /// Currently selected profile, which may differ from Global.ActivePlayer; null until
        /// something is selected, and most buttons stay disabled while it is null.
        /// </summary>
        private Player player = null;
        public Player Player
        {
            get { return this.player; }
            // The ship list is rebuilt first, and the player buttons are refreshed after it.
            set
            {
                this.player = value;
                this.ResetShips();
                this.UpdatePlayerButtons();
            }
        }

        /// <summary>
        /// Currently selected ship in the right-hand list; it is cleared after a successful sale
        /// and starts as null whenever the ship panel is rebuilt.
        /// </summary>
        private Entity ship = null;
        public Entity Ship
        {
            get { return this.ship; }
            set
            {
                this.ship = value;
                this.UpdateShipButtons();
            }
        }
        
        #endregion

        #region Panels
        
        public Panel pnlPlayers;
        public ListView lstPlayers;

        public Panel pnlShips;
        public ListView lstShips;
        
        #endregion

        #region Create

        /// <summary>
        /// Reading each Scalar as a fraction of the parent plus a pixel offset, on an 800-wide
        /// parent the left panel spans x 10 to 395 and the right panel 405 to 790, leaving 10-pixel
        /// margins and a 10-pixel gap; both start 50 down and end 10 above the bottom.
        /// </summary>
        public void Create()
        {
            // Players

            this.pnlPlayers = new Panel();
            this.pnlPlayers.Style.Location = new Scalar2(10, 50);
            this.pnlPlayers.Style.Size = new Scalar2(new Scalar(0.5f, -15), new Scalar(1, -60));
            this.Add(this.pnlPlayers);

            // The player panel is filled before the ship panel exists, which is fine because the
            // ship button lookups tolerate missing controls.
            this.PlayerList(this.pnlPlayers);

            // Ships

            this.pnlShips = new Panel();
            this.pnlShips.Style.Location = new Scalar2(new Scalar(0.5f, 5), 50);
            this.pnlShips.Style.Size = new Scalar2(new Scalar(0.5f, -15), new Scalar(1, -60));
            this.Add(this.pnlShips);

            // Player is still null here, so the first ship list is empty until a player is
            // selected.
            this.ShipList(this.pnlShips);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Creates a dialog window prompt for adding a new player.
        /// </summary>
        public static void CreateNewPlayerPrompt(Action<Player> callback)
        {
            // It is parented to whatever screen is current rather than to an instance, so this
            // static helper can be called from other screens too.
            var dialog = DialogWindow.Prompt(Control.GUI.Screen,
                "ENTER PLAYER NAME", "WHAT'S YOUR NAME?", 300, 200);
            dialog.PromptBox.MaxLength = Player.MaxCharactersForName;
            dialog.PromptBox.Text = Global.Option_DefaultPlayerName;
            dialog.PromptBox.SelectAllText();
            dialog.PromptBox.Focus();
            // Nothing happens on cancel; on confirm the new player is stored, made active and only
            // then handed to the callback.
            dialog.Events.OnDialogResponse += cc =>
                {
                    if ((cc as DialogWindow).ResponseBool)
                    {
                        var newPlayer = PlayerSetup.CreateDefaultPlayer(
                            dialog.PromptBox.Text);
                        Global.PlayersStore.Add(newPlayer);
                        Global.ActivePlayer = newPlayer;
                        callback(newPlayer);
                    }
                };
        }

        #endregion

        #region Players

        #region PlayerList

        public void PlayerList(Panel pnl)
        {
            // The selectors in UpdatePlayerButtons match this panel by the name "lstPlayers", so
            // renaming it would leave every player button permanently in its initial enabled
            // state.
            pnl.Name = "lstPlayers";
            pnl.Group = "Label";
            pnl.Text = "PLAYERS";

            // Each new control is positioned from the previous one, so the buttons stack as a
            // column of 180x30 buttons 10 pixels apart, anchored 190 pixels in from the right
            // edge.
            Control last;

            // Add Profile button

            last = pnl.Add(new Button
            {
                Name = "btnAddPlayer",
                Text = "ADD PLAYER",
                Style =
                {
                    Location = new Scalar2(new Scalar(1, -190), 50),
                    Size = new Scalar2(180, 30),
                },
            }.On(EventType.OnLeftClick, c =>
            {
                // The list is rebuilt first so the new profile has a row, then it is selected,
                // which also rebuilds the ship panel.
                CreateNewPlayerPrompt(p =>
                    {
                        this.ResetPlayers();
                        this.Player = p;
                    });
            }));

            // Set Active button

            last = pnl.Add(new Button
            {
                Name = "btnSetActive",
                Text = "SET AS ACTIVE",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnSetActive_OnLeftClick));

            // Change Name button

            last = pnl.Add(new Button
            {
                Name = "btnChangeName",
                Text = "CHANGE NAME",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnChangeName_OnLeftClick));

            // Delete profile button

            last = pnl.Add(new Button
            {
                Name = "btnDeletePlayer",
                Text = "DELETE PLAYER",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnDeletePlayer_OnLeftClick));

            // Key mapping

            last = pnl.Add(new Button
            {
                Name = "btnKeyMapping",
                Text = "CONTROLS",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnKeyMapping_OnLeftClick));
            
            // Custom keys button

            last = pnl.Add(new Button
            {
                Name = "btnCustomKeys",
                Text = "CUSTOM KEYS",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnCustomKeys_OnLeftClick));

            // Player list

            this.lstPlayers = new ListView
            {
                Name = "lstPlayers",
                Style =
                {
                    Location = new Scalar2(10, 50),
                    Size = new Scalar2(new Scalar(1, -30) - last.Style.Width, new Scalar(1, -60)),
                    SelectionMode = SelectionMode.Start,
                },
            }.On(EventType.OnSelectItem, this.lstPlayers_OnSelectItem);

            // Each player row is 80 high, which fits the two 30-high label rows placed at y 5 and
            // y 40 by PlayerItem.
            this.lstPlayers.SetItemHeight(80);

            // Rows follow the store's order; nothing is selected visually here, only the Player
            // property records the selection.
            for (int i = 0; i < Global.PlayersStore.Count; i++)
                this.lstPlayers.AddItem(this.PlayerItem(Global.PlayersStore[i]));

            // The list width is the panel width less 30 and less the button width, so it fills the
            // space left of the button column.
            pnl.Add(this.lstPlayers);

            // Player info

            Scalar2 infoSpacing = new Scalar2(0, 10);

            // Here `last` is the CUSTOM KEYS button, so the info labels continue the same column
            // below the buttons: the first one 10 pixels lower, the following ones directly
            // beneath each other.
            last = pnl.Add(new Label
            {
                Name = "lblPlayerXP",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + infoSpacing,
                    Size = last.Style.Size,
                    TextValue = String.Empty,
                },
            }.On(EventType.OnUpdate, c =>
                {
                    // With no player selected every info label clears to an empty string instead
                    // of showing stale values.
                    string text = String.Empty;
                    if (this.Player != null)
                        text = "XP: " + this.Player.PermRewards.xp;
                    if ((c as Label).Text != text)
                        (c as Label).Text = text;
                }));

            last = pnl.Add(new Label
            {
                Name = "lblPlayerTime",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft,
                    Size = last.Style.Size,
                    TextValue = String.Empty,
                },
            }.On(EventType.OnUpdate, c =>
            {
                string text = String.Empty;
                if (this.Player != null)
                {
                    TimeSpan time = this.Player.TimeInGame;
                    // Subtracting the millisecond component truncates the fraction, so 1:02:03.456
                    // is shown as 1:02:03; the custom "h" specifier is the hours component only,
                    // so whole days do not appear.
                    time -= TimeSpan.FromMilliseconds(time.Milliseconds);
                    text += "TIME: " + time.ToString("h\\:mm\\:ss");
                }
                if ((c as Label).Text != text)
                    (c as Label).Text = text;
            }));

            last = pnl.Add(new Label
            {
                Name = "lblPlayerLevels",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft,
                    Size = last.Style.Size,
                    TextValue = String.Empty,
                },
            }.On(EventType.OnUpdate, c =>
                {
                    string text = String.Empty;
                    if (this.Player != null)
                    {
                        // The count is the number of campaign data nodes stored for the player,
                        // not a count of completed levels checked one by one.
                        int count = this.Player.CampaignData.DataNodes.Count;
                        text += "LEVELS: " + count;
                    }
                    if ((c as Label).Text != text)
                        (c as Label).Text = text;
                }));

            // The initial "AWARDS" text is replaced by an empty string on the first update if no
            // player is selected.
            last = pnl.Add(new Label
            {
                Name = "lblPlayerAwardsTitle",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft,
                    Size = last.Style.Size,
                    TextValue = "AWARDS",
                },
            }.On(EventType.OnUpdate, c =>
                {
                    string text = String.Empty;
                    if (this.Player != null)
                    {
                        text = "AWARDS";
                    }
                    if ((c as Label).Text != text)
                        (c as Label).Text = text;
                }));

            // The awards box is 20 wider than the labels above it and scrolls vertically when the
            // list overflows.
            last = pnl.Add(new Panel
            {
                Name = "lblPlayerAwards",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + infoSpacing,
                    Size = new Scalar2(last.Style.Width + 20, 0.5f),
                    OverflowY = OverflowMode.Auto
                },
            });

            // `last` now becomes the label inside the awards box, not a sibling in the panel.
            last = last.Add(new Label
            {
                Name = "lblPlayerAwardsList",
                Style =
                {
                    Location = new Scalar2(10, 10),
                    Size = new Scalar2(new Scalar(1, -20), new Scalar(1, -20)),
                    TextAlign = HorizontalAlign.Left,
                    TextAlignVert = VerticalAlign.Top,
                    TextWrap = true,
                },
            }.On(EventType.OnUpdate, c =>
            {
                string text = String.Empty;
                if (this.Player != null)
                {
                    // Shortening "MEDAL" to "MED" keeps each award entry narrower in the wrapped
                    // text.
                    text = this.Player.universalScores.FormatForScoresList();
                    text = text.Replace("MEDAL", "MED");
                }
                if ((c as Label).Text != text)
                    (c as Label).Text = text;
            }));

            // Called last so the freshly built buttons reflect the current selection rather than
            // their default state.
            this.UpdatePlayerButtons();
        }

        #endregion

        #region PlayerItem

        /// <summary>
        /// The player is stored under the "player" style key, which both the selection handler and
        /// SelectPlayerInList read back.
        /// </summary>
        protected ListItem PlayerItem(Player player)
        {
            var itm = new ListItem();

            itm.Style["player"] = player;

            // A double-click both makes the profile active and selects it, so it works without
            // pressing SET AS ACTIVE.
            itm.On(EventType.OnDoubleLeftClick, c =>
            {
                Global.ActivePlayer = player; // Set Active
                this.Player = player;
            });

            // Name

            Label lblName = null;
            // The label variable is declared before the assignment so the OnUpdate lambda can
            // refer to it; it is assigned before any update can fire.
            itm.Add(lblName = new Label
            {
                Group = "ControlNameAlt",
                AcceptsInput = false,
                Style =
                {
                    Location = new Scalar2(5, 5),
                    Size = new Scalar2(0.75f, 30),
                },
            }.On(EventType.OnUpdate, c =>
            {
                if (lblName.Text != player.Name)
                    lblName.Text = player.Name;
            }));

            // Indicator

            Label lblActive = null;
            itm.Add(lblActive = new Label
            {
                AcceptsInput = false,
                Style =
                {
                    Size = new Scalar2(0.5f, 30),
                    Location = new Scalar2(new Scalar(0.5f, -5), 5),
                    TextAlign = HorizontalAlign.Right,
                },
            }.On(EventType.OnUpdate, c =>
            {
                // Compared against the global active player on every update, so the marker moves
                // to another row without rebuilding the list.
                string text = (player == Global.ActivePlayer) ? "[ACTIVE]" : String.Empty;
                if (lblActive.Text != text)
                    lblActive.Text = text;
            }));

            // Level

            Label lblLevel = null;
            itm.Add(lblLevel = new Label
            {
                AcceptsInput = false,
                Style =
                {
                    Location = new Scalar2(5, 40),
                    Size = new Scalar2(0.75f, 30),
                },
            }.On(EventType.OnUpdate, c =>
            {
                string text = "Level: " + player.Level;
                if (lblLevel.Text != text)
                    lblLevel.Text = text;
            }));

            // Money

            Label lblMoney = null;
            itm.Add(lblMoney = new Label
            {
                AcceptsInput = false,
                Style =
                {
                    Size = new Scalar2(0.5f, 30),
                    Location = new Scalar2(new Scalar(0.5f, -5), 40),
                    TextAlign = HorizontalAlign.Right,
                },
            }.On(EventType.OnUpdate, c =>
            {
                // Money text uses the hangar's formatter so amounts look the same on both screens.
                string text = Hangar.FormatMoney(player.Money);
                if (lblMoney.Text != text)
                    lblMoney.Text = text;
            }));

            return itm;
        }

        #endregion
        
        #region ListItem Selection

        private void lstPlayers_OnSelectItem(Control a)
        {
            // If the row holds no Player, the `as` cast yields null and the selection is cleared,
            // disabling the player buttons.
            this.Player = a.Style["player"] as Player;
        }

        /// <summary>
        /// Scans the rows in order and selects the first one holding the given player; when none
        /// matches, nothing is selected and nothing is reported.
        /// </summary>
        public void SelectPlayerInList(Player p)
        {
            for (int i = 0; i < this.lstPlayers.Children.Count; i++)
                if (this.lstPlayers.Children[i].Style["player"] == p)
                {
                    this.lstPlayers.Children[i].Select();
                    return;
                }
        }

        #endregion

        #region Reset

        /// <summary>
        /// Clearing and refilling the same panel keeps its position and the pnlPlayers reference;
        /// the reassignment of Player below exists only to rerun the setter's ship rebuild and
        /// button refresh.
        /// </summary>
        public void ResetPlayers()
        {
            // Destroy the player panel and all its children.
            this.pnlPlayers.DestroyChildren();
            // Create it again as if from scratch.
            this.PlayerList(this.pnlPlayers);
            // Update any selections.
            this.Player = Player;
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Each lookup can return null, for instance before a panel is built, so every assignment
        /// is guarded.
        /// </summary>
        public void UpdatePlayerButtons()
        {
            var btnSetActive = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnSetActive]")
                .Get(this);
            // Disabled when no player is selected or when the selected one is already active.
            if (btnSetActive != null)
                btnSetActive.Enabled = this.Player != null &&
                    this.Player != Global.ActivePlayer;

            var btnChangeName = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnChangeName]")
                .Get(this);
            if (btnChangeName != null)
                btnChangeName.Enabled = this.Player != null;

            var btnDeletePlayer = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnDeletePlayer]")
                .Get(this);
            // With one profile that is also active, deletion is disabled; a profile that is not
            // active can always be deleted, since the active one remains.
            if (btnDeletePlayer != null)
                btnDeletePlayer.Enabled = this.Player != null &&
                    (this.Player != Global.ActivePlayer || Global.PlayersStore.Count > 1);

            var btnKeyMapping = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnKeyMapping]")
                .Get(this);
            if (btnKeyMapping != null)
                btnKeyMapping.Enabled = this.Player != null;

            var btnCustomKeys = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnCustomKeys]")
                .Get(this);
            if (btnCustomKeys != null)
                btnCustomKeys.Enabled = this.Player != null;
        }

        private void btnSetActive_OnLeftClick(Control c)
        {
            // Because this player's profile is loaded into the game,
            // this information becomes immediately the active profile
            // for Yargis.
            Global.ActivePlayer = this.Player;
            // Refreshing makes SET AS ACTIVE disable itself now that the selection is the active
            // player.
            this.UpdatePlayerButtons();
        }

        private void btnChangeName_OnLeftClick(Control c)
        {
            // This is reachable only with a player selected, since the button is disabled
            // otherwise, and the name is read without a null check.
            var dialog = DialogWindow.Prompt(this,
                "CHANGE NAME", "ENTER " + Player.Name + "'s NEW NAME:", 300, 200);
            dialog.PromptBox.Text = Player.Name;
            dialog.PromptBox.MaxLength = Player.MaxCharactersForName;
            dialog.PromptBox.SelectAllText();
            dialog.PromptBox.Focus();

            // The only limit on the new name is the prompt's MaxLength; on confirm the list is
            // rebuilt so every row and label shows the new name.
            dialog.Events.OnDialogResponse += cc =>
                {
                    var response = (cc as DialogWindow).ResponseBool;
                    if (response)
                    {
                        // Rename person.
                        this.Player.Name = (cc as DialogWindow).PromptBox.Text;
                        this.ResetPlayers();
                    }
                    return;
                };
        }

        private void btnDeletePlayer_OnLeftClick(Control a)
        {
            // A store of one profile is refused with an alert before any confirmation dialog
            // opens.
            if (Global.Game.PlayersStore.Count < 2)
            {
                // Because the player list cannot be empty, alert the player
                // that you cannot delete the last profile.
                DialogWindow.Alert(this, "CANNOT DELETE PLAYER",
                    "Created at least two Players to delete the first.",
                    250, 150);
                return;
            }
            var dialog = DialogWindow.YesNo(this,
                "CONFIRM DELETE", "DELETE PLAYER: " + this.Player.Name +
                    "?  CONFIRM DELETION?", 300, 200);
            // Remove runs before the active-player check, so when the deleted profile was active,
            // element 0 of the reduced store becomes active; the deleted profile is then replaced
            // as the selection by the active player.
            dialog.Events.OnDialogResponse += cc =>
                {
                    var response = (cc as DialogWindow).ResponseBool;
                    if (response)
                    {
                        // Delete person's profile!
                        Global.Game.PlayersStore.Remove(this.Player);
                        // In the event it was the active profile,
                        // set the first Player as the active Player.
                        if (this.Player == Global.ActivePlayer)
                            Global.ActivePlayer = Global.Game.PlayersStore[0];
                        // Refresh the player list to remove the deleted Player!
                        this.ResetPlayers();
                        // Reselect the first Player on the updated list.
                        this.Player = Global.ActivePlayer;
                    }
                    return;
                };
        }

        private void btnKeyMapping_OnLeftClick(Control a)
        {
            // This guard and the one in the records handler back up the disabled state, because
            // Player can become null after the button states were last computed.
            if (this.Player == null)
                return;
            // The key-mapping dialog is added as a child of this screen rather than replacing it.
            this.Add(KeyMapping.CreateKeyMapDialog(this.Player));
        }

        private void btnCustomKeys_OnLeftClick(Control a)
        {
            if (this.Player == null)
                return;

            // Times are shown with milliseconds, for example 0:04:12.345, unlike the plain h:mm:ss
            // on the time label.
            string format = "h\\:mm\\:ss\\.fff";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The completion line and total record appear only when the last campaign level is
            // done; per-level entries are added either way.
            if (this.Player.CampaignData.IsLastLevelComplete())
            {
                sb.Append(@"Carrier taken down - Congrats!");
                sb.AppendFormat(@"" + "\n" +
                    "USER RECORD:{0}", this.Player.CampaignData.TotalShortestRun().ToString(format));
            }
            // Each entry with a lowest time adds its own two lines, in the dictionary's
            // enumeration order.
            foreach (var kvp in this.Player.CampaignData.LowestTimes)
            {
                sb.AppendFormat("" + "\n" +
                    "Campaign Level {0}\n" + 
                    "Quickest Time: {1}", kvp.Key, kvp.Value.ToString(format));
            }
            // An empty builder means neither the completion text nor any level time was added, so
            // a hint is shown in place of the record list.
            if (sb.Length == 0)
            {
                sb.AppendFormat(@"No user records at this time." +
                    "\n" + @"Please clear a level in campaign mode.");
            }
            DialogWindow.Alert(this, "RECORDS BOOK: " + this.Player.Name,
                sb.ToString(), Scalar._75, Scalar._75);
        }

        #endregion

        #endregion

        #region Ships

        #region Ships List

        /// <summary>
        /// Set up like PlayerList; the selectors in UpdateShipButtons depend on the "lstShips"
        /// panel name.
        /// </summary>
        public void ShipList(Panel pnl)
        {
            pnl.Name = "lstShips";
            pnl.Group = "Label";
            pnl.Text = "YOUR SHIPS";

            Control last;

            // Buy Ship button

            last = pnl.Add(new Button
            {
                Name = "btnBuyShip",
                Text = "BUY NEW SHIP",
                Style =
                {
                    Location = new Scalar2(new Scalar(1, -190), 50),
                    Size = new Scalar2(180, 30),
                },
            }.On(EventType.OnLeftClick, c =>
            {
                // Opens the hangar on its ship category for the selected player and replaces this
                // screen entirely.
                var hangar = new Hangar(this.Player);
                hangar.Category = CategoryEnum.ship;
                Control.GUI.Screen = hangar;
            }));
            
            // Set Current button

            last = pnl.Add(new Button
            {
                Name = "btnSetCurrent",
                Text = "SET AS CURRENT",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, c =>
            {
                // Assigns the selection as current and refreshes the buttons; the list rows pick
                // up the CURRENT marker on their next update.
                this.Player.CurrentShip = this.Ship;
                this.UpdateShipButtons();
            }));

            // Modify button

            last = pnl.Add(new Button
            {
                Name = "btnModifyShip",
                Text = "MODIFY",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnModifyShip_OnLeftClick));

            // Sell button

            last = pnl.Add(new Button
            {
                Name = "btnSellShip",
                Text = "SELL",
                Style =
                {
                    Location = last.Style.Rectangle.BottomLeft + new Scalar2(0, 10),
                    Size = last.Style.Size,
                },
            }.On(EventType.OnLeftClick, this.btnSellShip_onLeftClick));

            // Person's inventory

            this.lstShips = new ListView
            {
                Name = "lstShips",
                Style =
                {
                    Location = new Scalar2(10, 50),
                    Size = new Scalar2(new Scalar(1, -30) - last.Style.Width, new Scalar(1, -60)),
                    SelectionMode = SelectionMode.Start,
                },
            };

            // Ship rows are single-line, 30 high, with text set directly on the row.
            this.lstShips.SetItemHeight(30);
            pnl.Add(this.lstShips);

            // The selection handler is attached after the list is added to the panel, unlike the
            // player list, which attaches it at construction.
            this.lstShips.On(EventType.OnSelectItem, this.lstShips_OnSelectItem);

            // Populate list with this Player's ships.
            if (this.Player != null)
            {
                // Start off by listing the pilot's ships.
                var ships = this.Player.Inventory.GetAllByCategory(CategoryEnum.ship);
                // Only inventory entries in the ship category are listed, in inventory order.
                for (int i = 0; i < ships.Count; i++)
                    this.lstShips.AddItem(this.ShipItem(ships[i]));
            }

            // Ship is not reset here, so the buttons use whatever Ship holds when the panel is
            // rebuilt.
            this.UpdateShipButtons();
        }

        #endregion

        #region ShipItem

        /// <summary>
        /// The ship is stored under the "entity" style key for the selection handler.
        /// </summary>
        protected ListItem ShipItem(Entity ship)
        {
            var itm = new ListItem();

            itm.Style["entity"] = ship;

            itm.On(EventType.OnUpdate, c =>
            {
                // Rebuilt each update from name, rank and the current-ship check, for example
                // "Scout - rank 2 - CURRENT" for the player's current ship.
                string text = ship.Name +
                    " - rank " + ship.Stats.GetRank() +
                    ((this.Player.CurrentShip == ship) ? " - CURRENT" : String.Empty);

                if (itm.Style.TextValue != text)
                    itm.Style.TextValue = text;
            });
            
            // A double-click makes the ship current for the player and also selects it, refreshing
            // the ship buttons.
            itm.On(EventType.OnDoubleLeftClick, c =>
            {
                // Doubleclick sets as active ship.
                this.Player.CurrentShip = ship;
                this.Ship = ship;
            });

            return itm;
        }

        #endregion

        #region Buttons

        public void UpdateShipButtons()
        {
            var btnInfo = ControlSelector.Parse(
                @"Panel[name=lstPlayers] > Button[name=btnShipInfo]")
                .Get(this);
            if (btnInfo != null)
                btnInfo.Enabled = this.Player != null;

            var btnModify = ControlSelector.Parse(
                @"Panel[name=lstShips] > Button[name=btnModifyShip]")
                .Get(this);
            if (btnModify != null)
                btnModify.Enabled = this.Ship != null;

            var btnSetCurrent = ControlSelector.Parse(
                @"Panel[name=lstShips] > Button[name=btnSetCurrent]")
                .Get(this);
            // Enabled with a player and ship selected, unless that ship is already current and is
            // the player's only ship.
            if (btnSetCurrent != null)
                btnSetCurrent.Enabled = this.Player != null &&
                    this.Ship != null && (this.Player.CurrentShip != this.Ship ||
                        this.Player.Ships.Count > 1);

            var btnSell = ControlSelector.Parse(
                @"Panel[name=lstShips] > Button[name=btnSellShip]")
                .Get(this);
            // Selling and modifying need only a selected ship.
            if (btnSell != null)
                btnSell.Enabled = this.Ship != null;
        }

        /// <summary>
        /// Unlike ResetPlayers, this swaps in a brand-new panel with the old one's rectangle and
        /// destroys the old one, so any control reference into the old ship panel becomes stale.
        /// </summary>
        public void ResetShips()
        {
            var oldPanel = this.pnlShips;
            this.pnlShips = new Panel();
            this.pnlShips.Style.Rectangle = oldPanel.Style.Rectangle;
            oldPanel.Destroy();
            this.Add(this.pnlShips);
            this.ShipList(this.pnlShips);
        }

        private void btnModifyShip_OnLeftClick(Control a)
        {
            // Opens the hangar on the selected ship, replacing this screen.
            Control.GUI.Screen = new Hangar(this.Player, (Ship)this.Ship);
        }

        private void btnSellShip_onLeftClick(Control a)
        {
            // If we sell whatever Ship is current, then there is no current Ship.
            // To resolve this, set the current Ship to the first Ship we find.
            if (this.Player.CurrentShip == this.Ship && this.Player.Ships.Count > 1)
                this.Player.CurrentShip = this.Player.Ships.First(e => e != this.Ship);

            // The selection is cleared and the panel rebuilt only when the sale succeeds; on
            // failure the list and selection stay as they were.
            if (this.Player.SellFromInventory(this.Ship))
            {
                this.Ship = null;
                this.ResetShips();
            }
        }

        private void lstShips_OnSelectItem(Control a)
        {
            // A row without an Entity under "entity" clears the selection through the `as` cast.
            this.Ship = a.Style["entity"] as Entity;
        }

        #endregion

        #endregion

        #region Reset

        /// <summary>
        /// Replaces the whole screen with a fresh Profiles instance, so every panel is rebuilt and
        /// no player or ship is selected.
        /// </summary>
        public void Reset()
        {
            Control.GUI.Screen = new Profiles();
        }

        #endregion        
    }
}
