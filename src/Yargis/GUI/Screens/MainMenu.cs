/*
 * Builds and runs the game's title menu screen. The constructor drops any network connection,
 * starts a new title-screen world session behind the menu, and lays out the menu buttons. Those
 * buttons sit in a panel that slides in after a delay, unless the splash has already been seen or
 * the player clicks. Each frame, Update saves player data once after construction when asked, then
 * checks the shared UpdateVar state to show connection, update and announcement dialogs; updater
 * progress is passed back to the game thread through the game invoker. Menu buttons replace the
 * active GUI screen, and destroying this screen ends the title world.
 */
using CoreClasses;

using PlazSharp.Serialization;

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

using XEL;
using XEL.GUI;
using XEL.GUI.Controls;


namespace Yargis.GUI.Screens
{
    public class MainMenu : BaseScreen
    {
        /// <summary>
        /// Static, so it outlives each menu. It starts false, so the first MainMenu in the process
        /// plays the full title intro. The constructor then sets it true, so every later menu skips
        /// straight to the end of the intro.
        /// </summary>
        private static bool showSplash = false;
        /// <summary>
        /// Set in the constructor and cleared on the first Update, so the save in Update runs at
        /// most once per menu instance.
        /// </summary>
        private bool closedCurrScreen = false;
        private bool needsSave = false;

        /// <summary>
        /// Title-screen world running behind the menu. The dev "Reload Title" button replaces it.
        /// </summary>
        public TitleScreenSession World;

        /// <summary>
        /// Delay that triggers SlideInButtons. It is created in Create, and ShowSplashScreenHandler
        /// cancels it, so Create must run before that handler is called.
        /// </summary>
        private TimedEvent titleButtonSlideInTimer;
        private Scalar2 titleButtonPanelStart;
        private Scalar2 titleButtonPanelEnd;

        /// <summary>
        /// Slide progress from 0 up to at least 1, advanced by ButtonsSlideIn. It is never reset,
        /// so a second slide on the same instance jumps straight to the end position.
        /// </summary>
        private float titleButtonPanelSlideTimer = 0;
        /// <summary>
        /// Ensures the connection-error alert in UpdatePopUp is added only once per menu instance,
        /// even if the player closes it.
        /// </summary>
        private bool noConnectionPopup = false;

        /// <summary>
        /// The parameterless form always requests a player-data save on the first Update.
        /// </summary>
        public MainMenu() : this(true) { }

        Scalar btnGap = 15;
        Scalar subSpacing = Scalar.Pct(0.03f);
        Scalar2 btnSize = new Scalar2(250, 45);
        /// <summary>
        /// CreateMenuButtons changes this field and titleVertiStart with compound assignment, so
        /// each button is placed relative to the one before it.
        /// </summary>
        Scalar titleHoriStart = new Scalar(0.95f, -500);
        /// <summary>
        /// The offsets cancel to -170, so this equals new Scalar(0.96f, -170).
        /// </summary>
        Scalar titleVertiStart = new Scalar(0.96f, -500 + 500 - 170);
        /// <summary>
        /// Order matters: the world must exist before Create, and Create must run before
        /// ShowSplashScreenHandler, which cancels the timer Create makes.
        /// </summary>
        public MainMenu(bool _needsSave) : base(string.Empty, "Content/UI/Backgrounds/title_background")
        {
            Global.Game.CenterText.Clear();

            closedCurrScreen = true;
            needsSave = _needsSave;

            // Returning to the title menu always ends any open network connection.
            if (Global.Network != null)
            {
                Global.Network.Disconnect();
            }

            LevelGenerator.LevelGeneratorRandomize();

            World = TitleScreenWorld.SwitchToTitleScreen(showSplash, false);
            World.StartSession();

            Create();


            // An update that was downloaded earlier but not yet run is offered again every time
            // the menu is built.
            if (UpdateVar.UpdateRequiredState == UpdateState.RequiredAndFinished)
            {
                ShowUpdateRequired(this);
            }

            // On later visits the intro is skipped at once. On the first visit the flag is only
            // set, so the intro plays and a click skips it.
            if (showSplash == true)
            {
                ShowSplashScreenHandler(this);
            }
            else
            {
                showSplash = true;
            }
            // The game mouse is shown unless the Android UI is on, in which case the separate
            // cursor setting decides.
            Xel.Graphics.ShowGameMouse = Global.Settings.UIAndroid == false || Global.Settings.UIAndroidShowCursor;

            System.GC.Collect();
        }

        public override void Update(float timeInSec)
        {
            // One-shot save on the first frame, gated by the caller's request and the saveStorage
            // setting.
            if (closedCurrScreen == true && needsSave == true && Global.Settings.saveStorage == true)
            {
                new Yargis.LoadSave.Saver().SavePlayerData(true, false);
            }
            closedCurrScreen = false;

            // Runs every frame. The state checks inside keep each dialog from being shown more
            // than once.
            UpdatePopUp();


            base.Update(timeInSec);
        }

        /// <summary>
        /// Builds a window of developer buttons, created when cheat keys are on. The window is
        /// returned to the caller, which adds it to the screen. Each button is placed one button
        /// height plus btnSep below the one before: 2, then 42, 82 and so on, because y is advanced
        /// inside each Location initializer.
        /// </summary>
        public static Window DevWindow()
        {
            Button btn;

            Scalar y = 2;
            Scalar2 size = new Scalar2(new Scalar(1, 0), 30);
            Scalar x = 0;
            Scalar btnSep = 10;

            // Title
            Window wnd = new Window();
            wnd.Name = "devWindow";
            wnd.Title = "Dev Options";

            wnd.Style.Width = 320;
            wnd.Style.Height = 500;
            wnd.Style.Location = 50;

            // AI starter
            btn = new Button();
            btn.Name = "btnDevStartGame";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y),
                Size = size,
                TextValue = "Dev start game"
            };
            wnd.Add(btn);
            // Builds a two-player game from a JSON level file, with the active player and one AI
            // player. Any existing session is disposed first. The end handler is attached before
            // StartSession so the results screen is reached when the match ends.
            btn.Events.OnLeftClick += delegate (Control c)
            {
                string serializedLevel = System.IO.File.ReadAllText("Content/TXT/testLevel.txt");

                if (Global.Session != null)
                    Global.Session.Dispose();

                GameSession session = new GameSession();

                // Player 1
                session.Players.Add(Global.ActivePlayer);


                // Player 2
                session.Players.AddAIPlayer();

                session.Level = JSON.Deserialize<Level>(serializedLevel);

                // Runs after deserializing so the level can rebuild whatever state the JSON does
                // not hold, before the session starts.
                session.Level.OnDeserialize();

                Global.Session = session;
                Global.Session.OnSessionEnd += ResultsScreen.OnSessionEnd;

                Global.Session.StartSession();

                Control.GUI.Screen = new CombatScreen();
            };

            // Clear starter
            btn = new Button();
            btn.Name = "clearDevStartGame";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Clear Dev start game",
            };
            wnd.Add(btn);
            // Disposes the current session, if any, and clears the global reference so no stale
            // session remains.
            btn.Events.OnLeftClick += delegate (Control c)
            {
                if (Global.Session != null)
                    Global.Session.Dispose();

                Global.Session = null;
            };

            // Title Screen Splash Sequence
            btn = new Button();
            btn.Name = "titleSplash";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Splash Sequence"
            };
            wnd.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = SplashScreen.CreateSplashScreenSequence();
            };

            // Test level
            btn = new Button();
            btn.Name = "btnTest";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Test"
            };
            wnd.Add(btn);
            // Same flow as the dev start button, but the session comes from Test.BuildTest using
            // the current object types store.
            btn.Events.OnLeftClick += delegate
            {
                if (Global.Session != null)
                    Global.Session.Dispose();

                Global.Session = Test.BuildTest(Global.Game.ObjectTypesStore);

                Global.Session.OnSessionEnd += ResultsScreen.OnSessionEnd;
                Global.Session.StartSession();

                Control.GUI.Screen = new CombatScreen();
            };

            // Debug flags window
            btn = new Button();
            btn.Name = "btnDebugFlags";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Debug Flags"
            };
            wnd.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                Control.GUI.Screen.Add(CheatConsole.DebugFlagsWindow());
            };

            // Toggle repaint
            btn = new Button();
            btn.Name = "btnToggleRepaint";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Toggle Repaint"
            };
            wnd.Add(btn);
            btn.Events.OnLeftClick += delegate (Control c)
            {
                XEL.GUI.Debug.Draw.RePaint = !XEL.GUI.Debug.Draw.RePaint;
            };

            // Reload Title Screen
            btn = new Button();
            btn.Name = "btnReload";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Reload Title"
            };
            wnd.Add(btn);
            // Only acts when the current screen is a MainMenu. The title world is rebuilt with
            // true as the second argument, unlike the false the constructor passes.
            btn.Events.OnLeftClick += delegate (Control c)
            {
                MainMenu menu = Control.GUI.Screen as MainMenu;
                if (menu != null)
                {
                    menu.World = TitleScreenWorld.SwitchToTitleScreen(MainMenu.showSplash, true);
                    menu.World.StartSession();
                }
            };

            // Cheat console window
            btn = new Button();
            btn.Name = "btnDevCheatConsole";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Campaign Console"
            };
            wnd.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                Control.GUI.Screen.Add(CheatConsole.CampaignWindow());
            };

            // Reset playing campaign
            btn = new Button();
            btn.Name = "btnResetPlayerData";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Reset Player"
            };
            wnd.Add(btn);
            // Replaces the type store and player list with new ones, then creates a default player
            // and makes it both active and the only stored player.
            btn.Events.OnLeftClick += delegate (Control c)
            {
                Global.Game.ObjectTypesStore = new EntityManager(Types.BuildTypes());
                Global.Game.PlayersStore = new PlayerList();

                Global.ActivePlayer = PlayerSetup.CreateDefaultPlayer(null);
                Global.Game.PlayersStore.Add(Global.ActivePlayer);
            };

            // Test dialog
            btn = new Button();
            btn.Name = "btnTestDialog";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Test Dialog"
            };
            wnd.Add(btn);
            // On Yes, starts a named background thread that throws at once, so the thread's
            // exception handling can be seen.
            btn.Events.OnLeftClick += delegate (Control sender)
            {
                DialogWindow window = DialogWindow.YesNo(GUI.Screen, "Read license?", "Do you want to read this software license?", Scalar._25, Scalar._25);

                window.Events.OnDialogResponse += delegate
                {
                    if (window.ResponseBool == true)
                    {
                        Threads.StartThread("Response Thread", () => { throw new Exception("Test dialog exception"); });
                    }
                };
            };

            // Music Window
            btn = new Button();
            btn.Name = "btnMusic";
            btn.Style = new Style
            {
                Location = new Scalar2(x, y += size.Y + btnSep),
                Size = size,
                TextValue = "Music"
            };
            wnd.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                CheatConsole.ShowMusicWindow();
            };

            return wnd;
        }

        /// <summary>
        /// Creates the main menu buttons. On desktop they go in a clipped side panel, with a
        /// collapse button in the top corner. With the Android UI they go straight onto the screen
        /// and are then rearranged into a grid.
        /// </summary>
        public void CreateMenuButtons()
        {
            Button btn;
            Control sidebar;

            if (!Global.Settings.UIAndroid)
            {
                btn = new Button();
                btn.Name = "btnExpandBar";
                // Every control in CANCEL_BUTTON_GROUP is also caught by the Android grid loop at
                // the end of this method.
                btn.Group = CANCEL_BUTTON_GROUP;
                btn.Style = new Style()
                {
                    Location = new Scalar2(new Scalar(1, -40), 10),
                    Size = new Scalar2(30, 30),
                    TextValue = "<"
                };
                Add(btn);
                // The toggle hides or shows every child of the screen except this button, not just
                // the panel.
                btn.Events.OnLeftClick += HideShowSideBarButtons;

                sidebar = new Panel();
                sidebar.Name = "btnBar";
                sidebar.Style.Overflow = OverflowMode.Hidden ;
                // The panel is sized for ten buttons: height 45 * 10 + 15 * 10 = 600 from the
                // btnSize and btnGap fields.
                sidebar.Style.Width = this.btnSize.X + subSpacing * 10;
                sidebar.Style.Height = this.btnSize.Y * 10 + btnGap * 10;
                // X takes titleVertiStart and Y takes titleHoriStart, the same pairing used for
                // each button below.
                sidebar.Style.X = titleVertiStart;
                sidebar.Style.Y = titleHoriStart;

                Add(sidebar);
            }
            else
            {
                // With the Android UI the screen itself holds the buttons, so the final grid loop
                // walks the screen's own children.
                sidebar = this;
            }

            // This local shadows the field: each button gets Scalar._100 width and the field's
            // height of 45.
            var btnSize = new Scalar2(Scalar._100, this.btnSize.Y);

            // Campaign
            btn = new Button();
            btn.Name = "btnCampaign";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Continue Campaign"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                SinglePlayer.GoToLevelSelect();
            };

            // Single player game
            btn = new Button();
            btn.Name = "btnSinglePlayerGame";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Single-player"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = new GameSetupScreen();
            };

            // NetPlay test
            btn = new Button();
            btn.Name = "btnNetPlay";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Connections"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = new ConnectionsScreen();
            };

            // Profiles
            btn = new Button();
            btn.Name = "btnProfiles";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Profiles"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = new Profiles();
            };

            // Hangar
            btn = new Button();
            btn.Name = "btnHangar";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Garage"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate (Control sender)
            {
                GUI.Screen = new Hangar();
            };

            // Settings
            btn = new Button();
            btn.Name = "btnSettings";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Settings"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = new Settings(false);
            };

            // Feedback
            btn = new Button();
            btn.Name = "btnFeedback";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Feedback"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate
            {
                GUI.Screen = new FeedbackScreen();
            };

            // Yargis Community Page
            if (!Global.Settings.UIAndroid)
            {
                btn = new Button();
                btn.Name = "btnOnlineYRU";
                btn.Group = CANCEL_BUTTON_GROUP;
                btn.Style = new Style()
                {
                    Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                    Size = btnSize,
                    TextValue = "Community"
                };
                sidebar.Add(btn);
                btn.Events.OnLeftClick += delegate (Control sender)
                {
                    if (Children.FirstOrDefault(child => child.Name == "feedbackWindow") == null)
                    {
                        Add(FeedbackUI.CreateFeedbackWindow());
                    }
                };
            }

            // Exit button
            btn = new Button();
            btn.Name = "btnQuit";
            btn.Group = CANCEL_BUTTON_GROUP;
            btn.Style = new Style()
            {
                Location = new Scalar2(titleVertiStart -= subSpacing, titleHoriStart += this.btnSize.Y + btnGap),
                Size = btnSize,
                TextValue = "Exit"
            };
            sidebar.Add(btn);
            btn.Events.OnLeftClick += delegate (Control sender)
            {
                // If the quit prompt setting is on, the game exits only after a Yes in the dialog.
                // Otherwise it exits at once.
                if (Global.Settings.UIPromptOnQuit == true)
                {
                    DialogWindow dia = DialogWindow.YesNo(this, "Close Program", "Do you really want to close Yargis?", 500, 200);

                    dia.Events.OnDialogResponse += delegate (Control _)
                    {
                        if (dia.ResponseBool == true)
                        {
                            Global.Game.Exit();
                        }
                    };
                }
                else
                {
                    Global.Game.Exit();
                }
            };

            // Replaces the positions set above with a grid of four rows per column, filled top to
            // bottom. For example, the fifth grouped child gets x = 1 and y = 0, so its Location
            // is Scalar(0.5, 20), Scalar(0, 10). The eight Android menu buttons fill two columns.
            if (Global.Settings.UIAndroid)
            {
                int x = 0;
                int y = 0;
                foreach (var item in sidebar.Children)
                {
                    if (item.Group != CANCEL_BUTTON_GROUP)
                    {
                        continue;
                    }

                    item.Style.Location = new Scalar2(new Scalar(x * 0.5f, (x + 1) * 10), new Scalar(y * 0.2f, (y + 1) * 10));
                    item.Style.Size = new Scalar2(new Scalar(0.5f, -20), new Scalar(0.2f, 0));

                    y += 1;
                    if (y == 4)
                    {
                        y = 0;
                        x++;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the visibility of every child of the screen except the toggle button, including
        /// the side panel, the help button and the dev button. The arrow label is then flipped to
        /// match the new state.
        /// </summary>
        void HideShowSideBarButtons(Control sender)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].Name != "btnExpandBar")
                {
                    Children[i].Visible = !Children[i].Visible;
                }
            }

            if (sender.Style.TextValue == "<")
            {
                sender.Style.TextValue = ">";
                return;
            }

            sender.Style.TextValue = "<";
        }

        /// <summary>
        /// OnUpdate handler for the side panel. Progress grows by 0.7 per second of DeltaTime, so
        /// the slide lasts about 1.43 seconds. Progress is capped at 1 for the smooth step, and the
        /// handler removes itself once it reaches 1.
        /// </summary>
        void ButtonsSlideIn(Control a)
        {
            titleButtonPanelSlideTimer += Xel.DeltaTime * 0.7f;
            a.Style.Location = Scalar2.SmoothStep(titleButtonPanelStart, titleButtonPanelEnd, Math.Min(titleButtonPanelSlideTimer, 1));

            // The panel's children are flagged so they pick up the new location in the same frame.
            a.FlagChangesOnAllBelow();

            if (titleButtonPanelSlideTimer >= 1)
                a.Events.Remove("OnUpdate", ButtonsSlideIn);
        }

        /// <summary>
        /// Puts the panel straight at its final position. Does nothing if the panel is absent, as
        /// it is with the Android UI.
        /// </summary>
        public void SkipToEndOfButtonAnimation()
        {
            Control sidebar = ControlSelector.Parse("btnBar").Get(this);

            if (sidebar != null)
            {
                sidebar.Style.Location = titleButtonPanelEnd;
                sidebar.FlagChangesOnAllBelow();
            }
        }

        public void MoveButtonPanelToStartOfAnimation()
        {
            Control sidebar = ControlSelector.Parse("btnBar").Get(this);

            if (sidebar != null)
            {
                sidebar.Style.Location = titleButtonPanelStart;
                sidebar.FlagChangesOnAllBelow();
            }
        }

        /// <summary>
        /// Moves the panel back to the screen size offset, records that as the start, and attaches
        /// ButtonsSlideIn to animate it to titleButtonPanelEnd.
        /// </summary>
        public void SlideInButtons()
        {
            Control sidebar = ControlSelector.Parse("btnBar").Get(this);

            if (sidebar != null)
            {
                titleButtonPanelStart = sidebar.Style.Location = Style.Size;
                sidebar.FlagChangesOnAllBelow();
                sidebar.Events.OnUpdate += ButtonsSlideIn;
            }
        }

        /// <summary>
        /// Skips the intro: it clears the screen's group, cancels the pending slide-in, puts the
        /// panel at its end position and skips the title world to its end. It then detaches itself,
        /// so only the first click has this effect.
        /// </summary>
        void ShowSplashScreenHandler(Control a)
        {
            Group = string.Empty;
            titleButtonSlideInTimer.Cancel();

            SkipToEndOfButtonAnimation();

            if (World != null)
            {
                World.SkipToEnd();
            }

            Events.Remove("OnLeftClick", ShowSplashScreenHandler);
        }

        /// <summary>
        /// Sets up the screen: a click-to-skip handler, the slide start and end positions, the help
        /// button, the menu buttons, a delayed slide-in and an optional dev button. Start and end
        /// positions must be set before CreateMenuButtons and MoveButtonPanelToStartOfAnimation use
        /// them.
        /// </summary>
        public void Create()
        {
            Button btn;

            Group = Button.CANCEL_BUTTON_GROUP;
            // The first left click anywhere on the screen skips the intro through
            // ShowSplashScreenHandler.
            Events.OnLeftClick += ShowSplashScreenHandler;

            titleButtonPanelStart = Style.Size;
            // The end position is built from 75% and 25% with fixed offsets, then converted
            // against the screen size by ToOffset.
            titleButtonPanelEnd = new Scalar2(Scalar._75 - 90, Scalar._25 - 100).ToOffset(Style.Size);

            // Screens shorter than 768 move the panel's end position up by a further 130.
            if (Style.Height < 768)
                titleButtonPanelEnd.Y -= 130;

            btn = AddHelpButton();
            if (btn != null)
            {
                btn.Group = CANCEL_BUTTON_GROUP;
                // Places the help button 10 in from the screen's far corner, using its cascaded
                // size.
                btn.Style.Location = new Scalar2(Scalar.Pct(1) - 10) - btn.CascadedStyle.Size;
            }

            CreateMenuButtons();

            // The panel starts at the screen size offset and waits there until the delayed
            // SlideInButtons runs.
            MoveButtonPanelToStartOfAnimation();

            // The delay is cancelled by ShowSplashScreenHandler if the player skips first.
            titleButtonSlideInTimer = Global.Timer.Delay((a) =>
            {
                SlideInButtons();
            }, 12);

            // The dev button is created only when cheat keys are on. Each click adds a new
            // DevWindow.
            if (Global.Settings.cheatKeys)
            {
                Add(btn = new Button()
                {
                    Name = "btnDev",
                    Style = new Style()
                    {
                        TextValue = "Dev",
                        Size = new Scalar2(90, 30),
                        Location = new Scalar2(10, new Scalar(1, -60))
                    },
                }
                   );

                btn.Events.OnLeftClick += delegate
                {
                    Add(DevWindow());
                };
            }
        }

        /// <summary>
        /// Called every frame from Update. It reacts to the shared UpdateVar state and to
        /// announcement news from the updater.
        /// </summary>
        void UpdatePopUp()
        {
            string api = "API key";

            // While an update is running, a single alert named btnPopUpPanel is added. The
            // progress callback below finds this same window by name and rewrites its labelInfo
            // text.
            if (UpdateVar.UpdateRequiredState == UpdateState.Running)
            {
                Control popUpPanel = ControlSelector.Parse("btnPopUpPanel").Get(this);
                if (popUpPanel == null)
                {
                    if (noConnectionPopup == false)
                    {
                        DialogWindow window = DialogWindow.Alert(null, "Connection Error", "No connection found, please try again later. If you manually removed your " + api, 400, 200);
                        window.Name = "btnPopUpPanel";
                        window.Style.Location = new Scalar2(new Scalar(1, -410), new Scalar(0, 10));
                        Add(window);
                        noConnectionPopup = true;
                    }
                }
            }

            if (UpdateVar.UpdateRequiredState == UpdateState.Required)
            {
                // The state changes to Prompted before the dialog opens, so later frames do not
                // open it again.
                UpdateVar.UpdateRequiredState = UpdateState.Prompted;

                DialogWindow window = DialogWindow.YesNo(this, "Launch Updater", "An update is available for Yargis, do you wish to run the update?", 450, 200);

                window.Events.OnDialogResponse += new ControlEventHandler(delegate (Control _sender)
                {
                    if (window.ResponseBool == true)
                    {
                        UpdateVar.UpdateRequiredState = UpdateState.Running;

                        // The progress callback may run on another thread. It copies its arguments
                        // and passes the label update to the game thread through Invoker, looking
                        // the panel up on whatever screen is active at the time.
                        Program.updater.PerformUpdate("Downloading update", (string description, double progress) =>
                        {
                            string _description = description;
                            double _progress = progress;

                            Global.Game.Invoker.Invoke(delegate
                            {
                                Control popUpPanel = ControlSelector.Parse("btnPopUpPanel").Get(Global.GUI.Screen);
                                if (popUpPanel != null)
                                {
                                    Label label = ControlSelector.Parse("labelInfo").Get(popUpPanel) as Label;
                                    if (label != null)
                                    {
                                        // A progress of 0 shows "(Unknown)". Any other value shows
                                        // the updater's remaining-time estimate.
                                        string percent = "Progress: " + (_progress != 0 ? String.Format("({0}s remaining)", Program.updater.GetTimeRemaining(_progress)) : "(Unknown)");

                                        label.Text = _description + ", " + percent + ", don't close Yargis, " + api;
                                    }
                                }
                            });
                        }, OnDownloadCompleted);
                    }
                });
            }

            // The news version is recorded before the dialog is built, so each announcement
            // version is shown at most once. Text with only whitespace is recorded but not shown.
            if (Program.updater != null && Program.updater.updateInfo.newsVersion > Global.Settings.NewsLastShown)
            {
                Global.Settings.NewsLastShown = Program.updater.updateInfo.newsVersion;
                string content = Program.updater.updateInfo.news ?? string.Empty;
                // The news text marks line breaks with "[line]", which becomes a newline here.
                content = content.Replace("[line]", "\n");

                if (!string.IsNullOrWhiteSpace(content))
                {
                    var window = DialogWindow.Alert(this, "Announcements", content, Scalar.Pct(0.33f), Scalar.Pct(0.33f));
                    window.Style.Location = new Scalar2(30, new Scalar(0.66f, -30f));
                }
            }
        }

        /// <summary>
        /// Completion handler passed to PerformUpdate. It marks the update as finished, then shows
        /// the prompt on the game thread. The state is checked again before showing, in case it
        /// changed before the invoke ran.
        /// </summary>
        void OnDownloadCompleted()
        {
            UpdateVar.UpdateRequiredState = UpdateState.RequiredAndFinished;

            Global.Game.Invoker.Invoke(delegate
            {
                if (UpdateVar.UpdateRequiredState == UpdateState.RequiredAndFinished)
                {
                    // The dialog goes on the currently active screen, which may no longer be this
                    // menu.
                    ShowUpdateRequired(Global.GUI.Screen);
                }
            });
        }

        /// <summary>
        /// Asks the player to run the downloaded update, which is started on Yes. The constructor
        /// and OnDownloadCompleted both call it.
        /// </summary>
        DialogWindow ShowUpdateRequired(Control parent)
        {
            DialogWindow window = DialogWindow.YesNo(parent, "Update Required", "Yargis needs to be updated to join this server", 450, 200);

            window.Events.OnDialogResponse += new ControlEventHandler(delegate (Control sender)
            {
                if (window.ResponseBool == true)
                {
                    Program.updater.RunDownloadedUpdate();
                }
            });

            return window;
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void Destroy()
        {
            base.Destroy();
            // The title world is torn down only if it is still the active session, so a session
            // started from the menu is left alone.
            if (TitleScreenSession.IsTitleScreen == true)
                GameSession.SwitchToNew(); // Destroy title screen game
        }
    }
}
