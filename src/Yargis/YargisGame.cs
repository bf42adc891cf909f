/*
 * Runs the whole game loop: the constructor configures the window (or hides it and presents into
 * an external control), and LoadContent performs a long one-time setup, with later calls
 * rebuilding only the device-bound parts. The one-time setup covers mods, fonts, Lua, models, data
 * stores, networking, GUI, sound and optional auto-connect. Update drives queued work, networking,
 * the session, the GUI and input in a fixed order, raises focus events when activity changes, and
 * may suppress the next Draw to cap the frame rate. The cap uses frameTimer, which Draw stops on
 * entry and restarts on exit. Draw renders world and GUI either straight to the back buffer or
 * through two post-processing chains that are then composed, with a text debug overlay drawn
 * inside the GUI pass. State is shared through the static Instance and the Global fields, and Mods
 * must be filled before LoadLua, Update or DrawGUI touch it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NLua;
using Yargis.GUI;
using Yargis.GUI.Screens;
using System.IO;
using Yargis.Components;
using Ship = Yargis.Ship;
using Yargis.Network;
using System.Reflection;
using XEL;
using XEL.IO;
using XEL.GUI;
using XEL.GUI.Controls;
using XEL.Input;
using System.Diagnostics;
using Yargis.AI;
using System.Runtime;
using System.Windows.Forms;
using CoreClasses;
using Yargis.LoadSave;
using System.Net;
using DPSF.ParticleSystems;
using DPSF;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Control = XEL.GUI.Control;

namespace Yargis
{
	/// <summary>
	/// The single game object; device-dependent setup cannot happen in the constructor because the
	/// XNA graphics device does not exist yet, so it lives in LoadContent and is repeated there on
	/// reloads.
	/// </summary>
	public class YargisGame : XELGame
	{
        /// <summary>
        /// Base window title; Update prefixes it with a server, multiplayer, level-file or
        /// single-player label when UISetWindowTitle is on.
        /// </summary>
        public static readonly string DEFAULT_TITLE = "Yargis Tenno: Protocol 2087";

		/// <summary>
		/// Updated once per Update and once per Draw; its DrawsPerSecond value feeds the synthetic
		/// frame time that Draw passes to base.Draw in FPS modes 0 and 3.
		/// </summary>
		public FrameCounter FrameCounter { get; protected set; }
		/// <summary> The specific platform the game reports running on; None when no specific one. </summary>
		public GamePlatform CurrentPlatform { get; protected set; }
        /// <summary>
        /// Toggled through DebugFlags.CheckInput in CheckGlobalInput; its flags skip session
        /// updates, UI updates or UI drawing and switch on the many sections of DrawDebugOverlay.
        /// </summary>
        public DebugSwitcher DebugFlags = new DebugSwitcher();
        public SkyBox Skybox = new SkyBox();
        /// <summary>
        /// Advanced once per Update, right after Deferrer, Invoker and Updater.
        /// </summary>
        public TimedTaskManager TimedActions = new TimedTaskManager();
        
        /// <summary>
        /// Raised from Update only on a transition, when IsActive_Real becomes true while wasActive
        /// still holds false.
        /// </summary>
        public event Action OnFocus;
        /// <summary>
        /// Rebuilt by LoadGraphicsChain and disposed in UnloadContent; Draw uses it and guiChain
        /// only when any SMAA or post-process setting is above zero.
        /// </summary>
        internal PostProcessingChain worldChain;
        internal PostProcessingChain guiChain;
        /// <summary>
        /// Started at construction; Draw stops it on entry and restarts it on exit, so while Update
        /// runs it holds the time since the previous Draw finished, which the frame-rate cap
        /// compares against.
        /// </summary>
        private Stopwatch frameTimer = Stopwatch.StartNew();
        /// <summary>
        /// Command-line options; read during construction and LoadContent, and auto-connect clears
        /// its Connect value once a client is started.
        /// </summary>
        private YargisArguments arguments;
        public GUIManager GUI;
        /// <summary>
        /// IsActive_Real as seen on the previous Update; seeded at the end of the first load so the
        /// first frame does not raise a focus event just because the field started out false.
        /// </summary>
        private bool wasActive;
        public PlayerList PlayersStore;
        public EntityList ObjectTypesStore;
		/// <summary>
		/// Null whenever no game is running; Update, the draw methods, the overlay and
		/// PauseOnFocusLost check it before use.
		/// </summary>
		public GameSession Session; // there can be only one game session
        public GameSettings Settings;
        public SinglePlayerLevelList SinglePlayerLevelList;
        public LevelCache MultiplayerLevelList;
        /// <summary>
        /// Filled at the first load before LoadLua runs; LoadLua, Update and DrawGUI loop over it
        /// by index, so it has to be set before any of them.
        /// </summary>
        public List<IYargisMod> Mods;

        /// <summary>
        /// Left null when loading music throws or when the audio engine itself failed; the music
        /// section of the debug overlay reports that case.
        /// </summary>
        public Music Music;
        /// <summary>
        /// AudioEngine, WaveBank and SoundBank are created together in LoadSound, and whichever of
        /// them exist are disposed and nulled if any step of that setup throws.
        /// </summary>
        public AudioEngine AudioEngine;
        public WaveBank WaveBank;
        public SoundBank SoundBank;

        /// <summary>
        /// The constructor subscribes cursor freeing and the first load adds PauseOnFocusLost;
        /// raised from Update when IsActive_Real turns false.
        /// </summary>
        public event Action OnUnfocus;
        /// <summary>
        /// IntPtr.Zero means the game draws into its own window; any other value is the handle of a
        /// Windows Forms control that the device presents into instead.
        /// </summary>
        private IntPtr drawSurfaceHandle = IntPtr.Zero;
        /// <summary>
        /// Open only while the PerformanceLog debug flag is on; LogPerformance creates it on demand
        /// and flushes, disposes and nulls it when the flag goes off.
        /// </summary>
        private TextWriter performanceLog;
        /// <summary>
        /// False until the first LoadContent finishes; any later LoadContent call takes the reload
        /// path, which skips stores, GUI, sound, splash and auto-connect.
        /// </summary>
        private bool reinitialized;
        private Deferrer deferrer;
        private Invoker invoker;
        private Updater updater;
        private CenterText centerText;

        /// <summary>
        /// Uses default arguments and no external surface, so the game draws into its own window.
        /// </summary>
        public YargisGame() : this(new YargisArguments(), null)
        {
        }

        public YargisGame(YargisArguments _args) : this(_args, null)
        {
        }

        /// <summary>
        /// A null drawSurface gives a normal window; a handle makes the device present into that
        /// control while the game's own form stays invisible.
        /// </summary>
        public YargisGame(YargisArguments _args, IntPtr? drawSurface)
        {
            // Each time device settings are prepared, the presentation target and back-buffer size
            // are taken from the host control, so a device reset after the control is resized
            // picks up its current width and height.
            if (drawSurface.HasValue)
            {
                this.drawSurfaceHandle = drawSurface.Value;
                this.GDM.PreparingDeviceSettings += (o, e) =>
                {
                    e.GraphicsDeviceInformation.PresentationParameters.DeviceWindowHandle = this.drawSurfaceHandle;
                    System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(this.drawSurfaceHandle);
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = control.Width;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = control.Height;
                };

                // Whenever the game's own form becomes visible it is hidden again; together with
                // zero opacity, no taskbar entry and a tool-window border, it stays out of sight
                // while output goes to the host control.
                var form = System.Windows.Forms.Control.FromHandle(this.Window.Handle) as Form;
                form.VisibleChanged += (o, e) =>
                {
                    var f = System.Windows.Forms.Control.FromHandle(this.Window.Handle) as Form;
                    if (f.Visible)
                    {
                        f.Visible = false;
                        f.Opacity = 100;
                    }
                };

                // Full screen is turned off because presentation goes into another window's child
                // control.
                this.GDM.IsFullScreen = false;
                form.Opacity = 0;

                form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                form.ShowInTaskbar = false;
            }

            // Runs before GameSettings and the save data objects below and in LoadContent are
            // created.
            SerializationSupport.Register();
            
            // Created in the constructor so they exist before Update first runs them and before
            // anything can queue work on them.
            this.Deferrer = new Deferrer();
            this.Invoker = new Invoker();
            this.Updater = new Updater();
            this.CenterText = new CenterText();

            // A fresh settings object is stamped with the running version here; TagXmlData stamps
            // it again before saving.
            Settings = new GameSettings();
            Settings.SetVersionNumber();

            arguments = _args;
            
            this.FrameCounter = new FrameCounter();
            
            // Instance points at the most recently constructed game.
            Instance = this;
            
            IsMouseVisible = true;
            Window.AllowUserResizing = true;
            // A resize marks the whole current screen tree for re-attachment; the null checks
            // cover resizes that arrive before LoadContent has created the GUI.
            Window.ClientSizeChanged += (a, b) => { if (this.GUI != null && this.GUI.Screen != null) this.GUI.Screen.FlagNeedsAttachmentOnAllBelow(); };
            
            GDM.PreferMultiSampling = true;

            // With a variable time step, Update and Draw alternate with the real elapsed time;
            // frame pacing then comes from the GraphicsMaxFrameRate check at the end of Update.
            IsFixedTimeStep = false;

            // HiDef is requested only when the Reach argument is absent and the default adapter
            // reports support; any exception from the query is swallowed and leaves the default
            // profile in place.
            if (!arguments.Reach)
            {
                try
                {
                    if (GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef))
                    {
                        this.GDM.GraphicsProfile = GraphicsProfile.HiDef;
                    }
                }
                catch { }
            }

            // First application of the load overrides; LoadContent applies them again after stored
            // settings are loaded, as explained there.
            arguments.ApplyLoadOverrides();

            // Releases cursor confinement on focus loss, pairing with the ConfineCursor call in
            // Update.
            this.OnUnfocus += WindowsFeatures.FreeCursor;

            // The garbage collection mode is changed only when the argument was supplied;
            // otherwise Memory keeps its own default.
            if (arguments.GCSwitchMode != null)
            {
                Memory.GCSwitchMode = arguments.GCSwitchMode.Value;
            }
		}

        public static YargisGame Instance { get; private set; }

        public Deferrer Deferrer
        {
            get { return this.deferrer; }
            protected set { this.deferrer = value; }
        }
        
        public Invoker Invoker
        {
            get { return this.invoker; }
            protected set { this.invoker = value; }
        }

        public Updater Updater
        {
            get { return this.updater; }
            protected set { this.updater = value; }
        }
        
        public CenterText CenterText
        {
            get { return this.centerText; }
            protected set { this.centerText = value; }
        }
        
        public event Action LoadContentDone;

        /// <summary>
        /// Activity check used for focus events, cursor confinement and the state seeded at load.
        /// </summary>
        public override bool IsActive_Real
        {
            get
            {
                // In its own window the game counts as active only while base.IsActive holds and
                // its window is also the OS active window; when drawing into a host control the
                // window comparison is skipped and base.IsActive is used alone.
                if (this.drawSurfaceHandle == IntPtr.Zero)
                {
                    IntPtr activeWindow = WindowHelper.GetActiveWindow();

                    return (base.IsActive) && (activeWindow == Window.Handle);
                }
                else
                {
                    return base.IsActive;
                }
            }
        }
        
		/// <summary>
		/// Both the first load and later reloads come through here; the reinitialized flag decides
		/// which steps repeat, and the splash status text is updated before each stage.
		/// </summary>
		protected override void LoadContent()
		{
            this.SetWindowsLoadStatus("Loading...");
            
            // On a reload, fresh graphics and asset managers are built around the existing input
            // object instead of calling base.LoadContent again.
            if (this.reinitialized)
            {
                Xel.Initialize(this, new GraphicsManager(this, this.GDM), Xel.Input,
                    new AssetManager(this.Content));
            }
            else
            {
                base.LoadContent();
            }

            if (!this.reinitialized)
            {
                // Unless NoVramCheck is set, a failing memory-status query closes the splash so
                // the warning is visible; OK reopens the splash and carries on, any other answer
                // exits the process.
                if (!arguments.NoVramCheck)
                {
                    MemoryStatusEx stats;
                    if (!WindowFunctions.GetExtendedMemoryStatus(
                        this.GraphicsDevice.Adapter.MonitorHandle, out stats))
                    {
                        CoreClasses.Activation.CloseSplash();
                        // The reported figure is bytes divided by 1024 × 1024, so 2,147,483,648
                        // available bytes appear as 2048.
                        DialogResult result = MessageBox.Show(String.Format(
                            "Yargis Tenno does not detect sufficient video memory! (have {0}, want gtr. than 1900 MB). Click Cancel to exit or OK to continue without checking video memory.", 
                            stats.GetAvailableVideoMemory() / (1024u * 1024u)), "Video memory check", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                        if (result != DialogResult.OK)
                        {
                            Environment.Exit(0);
                        }
                        else
                        {
                            CoreClasses.Activation.ShowSplash();
                        }
                    }

                    // The same threshold is used for the GDI and VRAM low-memory limits; the VRAM
                    // limit is also the baseline for the inferred VRAM line in the overlay.
                    if (stats != null)
                    {
                        WindowFunctions.SetGDILowMemory(stats.GetMemoryThreshold());
                        WindowFunctions.SetVRAMLowMemory(stats.GetMemoryThreshold());
                    }
                }

                // Makes the content root an absolute path under the current directory, which
                // LoadLua and LoadSound later combine with relative file names.
                if (Settings.setContentRootDir)
                {
                    Xel.Assets.Content.RootDirectory = new DirectoryInfo("Content").FullName;
                }

                this.SetWindowsLoadStatus("Loading mods...");
                // Loaded before LoadLua, which calls each mod's LoadLua, and before
                // FinishLoadingMods near the end of the first load.
                this.Mods = ModLoader.LoadMods();

                this.SetWindowsLoadStatus("Loading fonts...");
                // The default font is loaded by itself; every font under the fonts folder is then
                // loaded with its relative path kept, so lookups such as the one below use path,
                // size and style.
                Global.DefaultFont = Xel.Assets.Load<SpriteFont>("fonts/Default");
                Xel.Assets.Fonts = new FontManager(
                    MiscUtils.LoadFileTreePreservePath<SpriteFont>(
                        Xel.Assets.Content, Global.Game, "fonts"));

                foreach (var sf in Xel.Assets.Fonts)
                {
                    // An XNA SpriteFont throws when asked to draw a character it lacks unless
                    // DefaultCharacter is set; with '?' such characters are drawn as question
                    // marks instead.
                    sf.Value.DefaultCharacter = '?';
                }

                PerformanceMonitors.Font = Xel.Assets.Fonts["fonts/Arial", 14, XEL.FontStyle.Regular];
                this.Window.Title = YargisGame.DEFAULT_TITLE;
            }

            // Lua, models, sprites and particles are rebuilt on the first load and on every reload
            // alike.
            this.SetWindowsLoadStatus("Loading Lua engine...");
            this.LoadLua();

            this.SetWindowsLoadStatus("Setting up models...");
            ModelComponent.LoadAllModels();

            this.SetWindowsLoadStatus("Setting up 2D sprites...");
            SpriteComponent.LoadAllSprites();

            this.SetWindowsLoadStatus("Setting up particle management...");
            // A new particle manager replaces any previous one; the screen-device handler
            // registered later calls ReinitializeAll with the same argument.
            Global.Particles = new YargisPSM();
            Global.Particles.InitializeAll(1f);

            this.SetWindowsLoadStatus("Loading...");

            if (!this.reinitialized)
            {
                // Everything from here to the end of this block runs only on the first load.
                ObjectTypesStore = new EntityManager(Types.BuildTypes());
                this.SetWindowsLoadStatus("Setting up local acounts...");
                PlayersStore = new PlayerList();
                this.SinglePlayerLevelList = new SinglePlayerLevelList();
                this.MultiplayerLevelList = new LevelCache();

                // With storage enabled, player data is loaded; a missing or incompatible storage
                // file closes the splash, shows a message and exits the process, while other
                // exceptions propagate.
                if (Settings.loadStorage)
                {
                    try
                    {
                        new Loader().LoadPlayerData(true, false, false, false);
                    }
                    catch (MissingFileException ex)
                    {
                        CoreClasses.Activation.CloseSplash();
                        MessageBox.Show("Storage file missing: " + ex.Message, "Yargis Tenno", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(0);
                    }
                    catch (IncompatibleSaveFileException ex)
                    {
                        CoreClasses.Activation.CloseSplash();
                        MessageBox.Show("Storage file corrupted or incompatible: " + ex.Message + ". Backup created.", "Storage issues", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(0);
                    }
                }
                // On a first run a default player is created, made active and stored; the highest
                // resolution is picked only when storage is in use.
                if (Settings.DetermineFirstRun())
                {
                    Global.ActivePlayer = PlayerSetup.CreateDefaultPlayer(null);
                    PlayersStore.Add(Global.ActivePlayer);

                    if (Settings.loadStorage)
                    {
                        Settings.SetHighestResolution(GDM.GraphicsDevice); // go for highest res by default
                    }
                }
                // Graphics arguments are applied here, after stored settings and first-run
                // defaults. That way command-line values override both. The load overrides are
                // applied again for the same reason: loaded settings start with saving on.
                arguments.ApplyLoadOverrides();
                arguments.ApplyGraphicsOverrides();

                // Both level lists are refreshed only when storage is enabled.
                if (Settings.loadStorage)
                {
                    SinglePlayerLevelList.Update();
                    MultiplayerLevelList.Update();
                }

                // Network logs are attached only when LogNetwork is set, writing server and client
                // traffic to separate files.
                Global.Network = new NetworkManager();
                if (arguments.LogNetwork)
                {
                    Global.Network.ServerLog = new DebugLog("netlog_server.txt", false);
                    Global.Network.ClientLog = new DebugLog("netlog_client.txt", false);
                }

                // BEGIN GUI
                this.SetWindowsLoadStatus("Setting up GUI...");
                // The GUI manager is created before LoadGraphicsChain, and Xel.GUI shares the same
                // instance with the framework.
                this.GUI = new GUIManager();
                this.GUI.ShowPerformance = false;
                Xel.GUI = this.GUI;
                GUIHelp.init(this.GUI);
                this.LoadGraphicsChain();

                if (Settings.loadStorage)
                {
                    // Stored graphics settings are applied only when storage is enabled; the XEL
                    // and PlazSharp settings are applied in every case.
                    Settings.ApplyGraphicsSettings(true);
                }
                Settings.ApplyXELSettings();
                Settings.ApplyPlazSharpSettings();
            }
            else
            {
                // A reload keeps the existing GUI and stores and only rebuilds the post-processing
                // chains for the new device.
                this.LoadGraphicsChain();
            }

            // The game draws its own cursor unless the Android UI mode is on, where
            // UIAndroidShowCursor decides; the OS cursor stays hidden until UnloadContent shows it
            // again.
            Xel.Graphics.Cursor = Yargis.GUI.Cursors.NormalCursor;
            Xel.Graphics.ShowGameMouse = !Settings.UIAndroid || Settings.UIAndroidShowCursor;
            Xel.Graphics.ShowComputerMouse = false;

            // STATE
            if (!this.reinitialized)
            {
                // Either the full splash sequence runs or only its end is shown, depending on
                // UIShowSplashScreen.
                if (Settings.UIShowSplashScreen)
                {
                    this.GUI.Screen = SplashScreen.CreateSplashScreenSequence();
                }
                else
                {
                    this.GUI.Screen = SplashScreen.EndSplashScreenSequence();
                }

                // Seeds focus tracking and hooks pausing; this block runs only on the first load,
                // so the handlers are not added twice.
                this.wasActive = this.IsActive_Real;
                this.OnUnfocus += this.PauseOnFocusLost;
                // Moving the window to another screen device reinitializes every particle system,
                // if a particle manager exists.
                this.Window.ScreenDeviceNameChanged += delegate { if (Global.Particles != null) Global.Particles.ReinitializeAll(1f); };

                this.SetWindowsLoadStatus("Loading sounds...");
                this.LoadSound();

                if (Mods.Count > 0)
                {
                    this.SetWindowsLoadStatus("Loading mods...");
                    ModLoader.FinishLoadingMods(Mods);
                }

                // The main menu is installed first, so the loading screen replaces it on success
                // and the alert has a screen to attach to on failure.
                if (arguments.ShouldAutoConnect())
                {
                    this.GUI.Screen = new Yargis.GUI.Screens.MainMenu();

                    // connect to a specific server!
                    bool success = true;
                    // A literal IP is used as given; otherwise the name is resolved, the first
                    // address is taken and written back into arguments.Connect, so the status text
                    // and client see the numeric form. No addresses or any exception during
                    // resolution leads to the alert below.
                    IPAddress address;
                    try
                    {
                        // ensure IP or domain name                    
                        if (!IPAddress.TryParse(arguments.Connect, out address))
                        {
                            var addresses = Dns.GetHostAddresses(arguments.Connect);
                            if (addresses.Length > 0)
                            {
                                address = addresses[0];
                                arguments.Connect = address.ToString();
                            }
                            else
                            {
                                success = false;
                            }
                        }
                    }
                    catch
                    {
                        success = false;
                    }

                    if (success)
                    {
                        // The port comes from the auto-connect argument when given, otherwise from
                        // the configured TCP port.
                        int port = 
                            arguments.AutoPort != null ? 
                            arguments.AutoPort.Value : Settings.NetTCPPort;

                        string joinMessage =
                            String.Format("Joining Server {0} (port {1})...", arguments.Connect, port);
                        this.SetWindowsLoadStatus(joinMessage);
                        this.GUI.Screen = new Yargis.GUI.Screens.LoadingScreen(true, joinMessage);
                        Global.Network.Client = new YargisClient();
                        Global.Network.Client.StartClient(arguments.Connect, port,
                            Global.ActivePlayer.Name, arguments.AutoPass);
                        // Cleared once the client has been started with it.
                        arguments.Connect = null;
                    }
                    else
                    {
                        DialogWindow.Alert(this.GUI.Screen,
                            "Auto Connect",
                            "You gave an incorrect server name.", 500, 200);
                    }
                }

                // Raised only on the first load, after the GUI, sound, mods and any auto-connect
                // are set up.
                if (LoadContentDone != null)
                {
                    LoadContentDone();
                }
            }

            // From now on any LoadContent call is treated as a reload.
            this.reinitialized = true;

            Console.WriteLine("Done loading game");
		}

        /// <summary>
        /// Tags the data about to be saved with the running game's version, so the saved settings
        /// carry the version the loader compares against.
        /// </summary>
        public void TagXmlData()
        {
            Settings.SetVersionNumber();
        }

        /// <summary>
        /// Does nothing unless the splash form is a YargisSplashForm, so it can be called after the
        /// splash is gone.
        /// </summary>
        public void SetWindowsLoadStatus(string message)
        {
            YargisSplashForm form = CoreClasses.Global.frmSplash as YargisSplashForm;
            if (form != null)
            {
                form.SetLoadStatus(message);
            }
        }

        /// <summary>
        /// Both chains are sized from the settings resolution rather than the back buffer; the
        /// world chain uses the world SMAA and post-process settings, the GUI chain the GUI ones,
        /// and both share the SMAA preset and the HiDef flag.
        /// </summary>
        protected void LoadGraphicsChain()
        {
            worldChain = new PostProcessingChain();
            worldChain.LoadContent(Settings.GraphicsWidth, Settings.GraphicsHeight, GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef, 
                Settings.GraphicsSMAA, Settings.GraphicsSMAAPreset, Settings.GraphicsPostProcess);
            guiChain = new PostProcessingChain();
            guiChain.LoadContent(Settings.GraphicsWidth, Settings.GraphicsHeight, GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef, 
                Settings.GraphicsSMAAGUIMode, Settings.GraphicsSMAAPreset, Settings.GraphicsPostProcessGUI);
        }
        
        /// <summary>
        /// Creates a fresh Lua state on every load, stores it in Global.Lua, registers the game's
        /// Lua bindings, imports CLR namespaces, and then lets each mod add its own bindings before
        /// unwanted functions are removed.
        /// </summary>
        protected void LoadLua()
        {
            var lua = new Lua();
            Global.Lua = lua;

            LuaHelp.Register(lua);
            LuaGamePlay.Register(lua);
            LuaGUI.Register(lua);
            LuaRunner.Register(lua);

            // Assembly names are taken from the loaded types at run time, so the imports match
            // whatever versions of the framework, XNA and game assemblies are actually loaded.
            lua.LoadCLRPackage();
            lua.DoString(@"
                import ('System') 
				import ('System.Drawing')                
				import ('System.Windows.Forms')
                luanet.load_assembly('" + typeof(TimeSpan).Assembly.FullName + @"')
                luanet.load_assembly('" + typeof(Quaternion).Assembly.FullName + @"')
                luanet.load_assembly('" + typeof(GameWindow).Assembly.FullName + @"')
                luanet.load_assembly('" + typeof(Xel).Assembly.FullName + @"')
                import ('" + typeof(Xel).Assembly.FullName + @"', 'XEL')
                luanet.load_assembly('" + Assembly.GetExecutingAssembly().FullName + @"')
                import ('" + Assembly.GetExecutingAssembly().FullName + @"', 'Yargis')
                import ('" + Assembly.GetExecutingAssembly().FullName + @"', 'Yargis.Components')
                import ('" + Assembly.GetExecutingAssembly().FullName + @"', 'Yargis.GUI')
                import ('" + Assembly.GetExecutingAssembly().FullName + @"', 'Yargis.Network')
                import ('" + Assembly.GetExecutingAssembly().FullName + @"', 'Yargis.AI')
            ", "LoadLua");

            // Mods add their bindings after the game's own imports and before the removal step, so
            // that step also sees whatever the mods registered.
            for (int i = 0; i < this.Mods.Count; i++)
            {
                this.Mods[i].LoadLua(lua);
            }

            // remove unwanted functions from Lua
            LuaHelp.RemoveDangerousLuaMethods(lua, Path.Combine(Xel.Assets.Content.RootDirectory, "RunScreenSetup.lua"));
        }

        /// <summary>
        /// Audio starts from a cleared state; sound effects and music fail independently, so a
        /// music failure leaves working sound effects while an engine or bank failure leaves no
        /// audio objects at all.
        /// </summary>
        protected void LoadSound()
        {
            this.AudioEngine = null;
            this.Music = null;

            // Small scales shrink distance attenuation and Doppler shift for the large distances
            // used in the world.
            SoundEffect.DistanceScale = 0.001f;
            SoundEffect.DopplerScale = 0.0001f;
            try
            {
                // The engine settings, wave bank and sound bank are read from fixed file names
                // under Content\Audio.
                this.AudioEngine = new AudioEngine(Xel.Assets.Content.RootDirectory + @"\Audio\Yargis_Games_Audio.xgs");
                this.WaveBank = new WaveBank(this.AudioEngine, Xel.Assets.Content.RootDirectory + @"\Audio\Wave Bank.xwb");
                this.SoundBank = new SoundBank(this.AudioEngine, Xel.Assets.Content.RootDirectory + @"\Audio\Sound Bank.xsb");

                try
                {
                    this.Music = new Music();
                    this.Music.LoadMusic(this);
                    this.Music.Volume = Settings.SoundMusicVolume;
                    // The menu song is tried first; if it cannot be played, whatever PlaySong
                    // chooses without a name is started instead.
                    if (!this.Music.PlaySong("Menu"))
                    {
                        this.Music.PlaySong();
                    }
                }
                catch (Exception)
                {
                    this.Music = null;
                }
            }
            catch (Exception)
            {
                // Disposal runs in reverse order of creation, and only for the objects that were
                // created before the exception.
                if (this.SoundBank != null)
                {
                    this.SoundBank.Dispose();
                    this.SoundBank = null;
                }
                if (this.WaveBank != null)
                {
                    this.WaveBank.Dispose();
                    this.WaveBank = null;
                }
                if (this.AudioEngine != null)
                {
                    this.AudioEngine.Dispose();
                    this.AudioEngine = null;
                }
            }

            // Volumes are applied even when all audio objects are null.
            Sound.ApplySoundVolumes();
        }
		
		/// <summary>
		/// Shows the OS cursor again and disposes both chains, each only if it was built.
		/// </summary>
		protected override void UnloadContent()
        {
            base.UnloadContent();

            Xel.Graphics.ShowComputerMouse = true;
            if (this.worldChain != null)
            {
                this.worldChain.Dispose();
            }
            if (this.guiChain != null)
            {
                this.guiChain.Dispose();
            }
		}

		/// <summary>
		/// Runs once per frame with a variable time step; the order below matters, since input,
		/// session and GUI see the results of base.Update, queued work and networking from the same
		/// frame.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
            Memory.BeforeUpdate();

            Global.Perf.Update();
            // ProcessTotal spans almost the whole Update and is stopped just before the
            // performance log row is written.
            Global.Perf.monitors["ProcessTotal"].Start();

            // control the mouse from virtual controls when in combat, and no session update or paused
            XEL.Input.InputManager.ControllerControlsMouse = 
                !(this.GUI.Screen is CombatScreen) ||
                this.Session == null || !this.Session.IsActive || this.Session.Paused;

            // /////////////////// main components here //////////////
            base.Update(gameTime);

            // ////////////////// custom game facilities //////////////////
            this.Deferrer.Update();
            // Invoker and Updater run right after Deferrer and before TimedActions, all after
            // base.Update.
            this.Invoker.Update();
            this.Updater.Update();
            TimedActions.Update();

            // ////////////////// queue logic //////////////////
            Global.Network.Update();
            // Global keys such as Alt+Enter, mute and debug toggles are read before the session
            // updates, so a toggled debug flag takes effect in this same frame.
            this.CheckGlobalInput();

            // Session updates are skipped while NoSessionUpdates is set; a GameplayException
            // aborts only the session update and the rest of the frame still runs, while any other
            // exception propagates.
            if (Session != null && !Global.Game.DebugFlags[DebugFlag.NoSessionUpdates])
            {
                try
                {
                    Session.Update();
                }
                catch (GameplayException) { }
            }

	        // The GUI is updated with DeltaTime unless NoUIUpdates is set; UI input is checked
	        // after it in either case.
	        if (!DebugFlags[DebugFlag.NoUIUpdates])
            {
                GUI.Update(DeltaTime);
            }
            UIInput.CheckInput();
            
            this.CheckCheatConsoleInput();
            // UIClipCursor 1 confines the cursor only in full screen, 2 confines it always, and
            // any other value leaves it free; the window bounds and current activity are passed
            // each frame.
            if ((Settings.UIClipCursor == 1 && this.GDM.IsFullScreen)
                || Settings.UIClipCursor == 2)
            {
                Rectangle client_bounds = this.Window.ClientBounds;
                WindowsFeatures.ConfineCursor(IsActive_Real, client_bounds.X, client_bounds.Y, client_bounds.Width, client_bounds.Height);
            }

            // ///////////////// focus/unfocus event dispatch ///////////////
            if (this.IsActive_Real != this.wasActive)
            {
                // Focus events fire only when activity differs from the previous frame, so a
                // window that stays unfocused raises OnUnfocus once rather than every frame.
                if (this.IsActive_Real)
                {
                    if (this.OnFocus != null)
                    {
                        this.OnFocus();
                    }
                }
                else
                {
                    if (this.OnUnfocus != null)
                    {
                        this.OnUnfocus();
                    }
                }
                
                // Stored after dispatch so the next frame compares against the state just handled.
                this.wasActive = this.IsActive_Real;
            }

            // Mods update after the core game each frame, in list order.
            for (var i = 0; i < this.Mods.Count; i++)
            {
                this.Mods[i].Update();
            }

            // ///////////////////// utility //////////////////
            if (Settings.PerformanceInferVRAM)
            {
                // Refreshes the available VRAM figure that the inferred VRAM overlay line
                // subtracts from the low-memory threshold.
                WindowFunctions.UpdateVRAMAvailMemory(this.GraphicsDevice.Adapter.MonitorHandle);
            }

            // update window title
            if (Settings.UISetWindowTitle)
            {
                // The first matching label wins: hosting a server, then a connected client, then
                // an active session with a level file name, then an active single-player level
                // number, otherwise the plain title.
                if (Global.Network != null && Global.Network.IsServer)
                {
                    Window.Title = "Server - " + DEFAULT_TITLE;
                }
                else if (Global.Network != null && Global.Network.Client != null && Global.Network.Client.tcpClient.Connected)
                {
                    Window.Title = "Multiplayer - " + DEFAULT_TITLE;
                }
                else if (Session != null && Session.Level != null && Session.LoadedLevel != null && Session.IsActive 
                    && !String.IsNullOrWhiteSpace(Session.LoadedLevel.FileName))
                {
                    Window.Title = new FileInfo(Session.LoadedLevel.FileName).Name + " - " + DEFAULT_TITLE;
                }
                else if (Session != null && Session.Level != null && Session.IsActive && Session.Level._singlePlayerLevel != -1)
                {
                    Window.Title = "Single Player " + Session.Level._singlePlayerLevel + " - " + DEFAULT_TITLE;
                }
                else
                {
                    Window.Title = DEFAULT_TITLE;
                }
            }

            // ///////// enforce specific framerates even in windowed mode ///////////////
            if (Settings.GraphicsMaxFrameRate != null)
            {
                // With a cap of 60 the frame delay is about 16.67 ms; if only 10 ms have passed
                // since the last Draw ended, the next Draw is suppressed and the loop runs Update
                // again.
                var frameDelay = TimeSpan.FromSeconds(1.0 / Settings.GraphicsMaxFrameRate.Value);
                var updateTime = this.frameTimer.Elapsed;
                
                if (updateTime < frameDelay)
                {
                    Global.Perf.monitors["ProcessView"].Start();
                    Global.Perf.monitors["ProcessView"].Stop();
                    // The empty start/stop of ProcessView happens only on frames whose draw is
                    // suppressed.
                    this.SuppressDraw();
                }
            }

            // Counted after the possible suppression, so the counter sees every Update whether or
            // not a Draw follows.
            this.FrameCounter.Update();
            
            Global.Perf.monitors["ProcessTotal"].Stop();
            
            // before ending, record last frame's performance log
            this.LogPerformance();
        }

        /// <summary>
        /// Called at the end of every Update; writes one CSV row per frame while the PerformanceLog
        /// flag is set and closes the file when it is cleared, so turning the flag back on starts a
        /// new file.
        /// </summary>
        protected void LogPerformance()
        {
            if (DebugFlags[DebugFlag.PerformanceLog])
            {
                // The folder on the desktop is created on demand; the file name uses milliseconds
                // since midnight, so a log started at 13:00 gets a name with 46800000 plus any
                // fraction.
                if (this.performanceLog == null)
                {
                    Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                        "Yargis Tenno 2087 - Performance Logs"));
                    this.performanceLog = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                        "Yargis Tenno 2087 - Performance Logs", "perflog_yt2087_"
                        + DateTime.Now.TimeOfDay.TotalMilliseconds + ".csv"));
                    // The header lists date/time, the performance columns, the GUI performance
                    // columns and two trailing columns, in the same order the rows below are
                    // written.
                    this.performanceLog.Write("Date/Time,");
                    Global.Perf.WriteHeaderToPerformanceLog(this.performanceLog);
                    Global.GUI.Performance.WriteHeaderToPerformanceLog(this.performanceLog);
                    this.performanceLog.WriteLine("CurrentScreen,MouseOverControl");
                }

                // Each row starts with the timestamp, then the two monitor groups, then the level
                // label and the screen selector.
                this.performanceLog.Write("{0},", DateTime.Now.ToString(DebugLog.TIME_FORMAT));
                
                Global.Perf.WriteToPerformanceLog(this.performanceLog);
                Global.GUI.Performance.WriteToPerformanceLog(this.performanceLog);
                
                string scrstr = String.Empty;
                string mousestr = string.Empty;
                // The level column uses the same rules as the window title: a loaded file name
                // first, then a single-player level number, otherwise empty.
                if (Session != null && Session.Level != null && Session.LoadedLevel != null && Session.IsActive 
                    && !String.IsNullOrWhiteSpace(Session.LoadedLevel.FileName))
                {
                    scrstr = new FileInfo(Session.LoadedLevel.FileName).Name;
                }
                else if (Session != null && Session.Level != null && Session.IsActive && Session.Level._singlePlayerLevel != -1)
                {
                    scrstr = "Single Player " + Session.Level._singlePlayerLevel;
                }

                // The selector's Flags are cleared before conversion so the column holds only the
                // selector path.
                if (this.GUI != null && this.GUI.Screen != null)
                {
                    var path = this.GUI.Screen.GetFullSelector();
                    path.Flags = null;
                    mousestr = path.ToString();
                }
                
                this.performanceLog.WriteLine(",{0},{1}", scrstr, mousestr);
            }
            else if (this.performanceLog != null)
            {
                this.performanceLog.Flush();
                this.performanceLog.Dispose();
                this.performanceLog = null;
            }
        }

        /// <summary>
        /// Returns false when any object appears twice in Session.Objects, compared with ==; for
        /// [A, B, A] the pair (0, 2) matches. Without a session it returns true. Every ordered pair
        /// is checked, so cost grows with the square of the object count.
        /// </summary>
        public bool VerifyGameState()
        {
            if (Session != null)
            {
                for (int i = 0; i < this.Session.Objects.Count; i++)
                {
                    for (int j = 0; j < this.Session.Objects.Count; j++)
                    {
                        if (i != j)
                        {
                            var c1 = this.Session.Objects[i];
                            var c2 = this.Session.Objects[j];
                            if (c1 == c2)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs every Update before the session; key assignments, debug toggles and the mute key
        /// are handled before Alt+Enter.
        /// </summary>
        protected void CheckGlobalInput()
        {
            var input = Xel.Input;
            var kb = input.Keyboard;
            
            InputGamePlay.UpdateKeyAssignment();
            DebugFlags.CheckInput();
            Sound.CheckMuteKey();

            // Reacts only on the frame Enter goes down, comparing current and previous keyboard
            // states, so holding Alt+Enter toggles full screen once.
            if (kb.Current.IsDown(Keys.Enter) && kb.Previous.IsUp(Keys.Enter))
            {
                if (kb.Current.IsDown(Keys.LeftAlt) || kb.Current.IsDown(Keys.RightAlt))
                {
                    if (Settings.InputAltEnterFullScreen)
                    {
                        Settings.GraphicsFullScreen = !Settings.GraphicsFullScreen;
                        Settings.ApplyGraphicsSettings(true);
                    }
                }
            }
        }

        /// <summary>
        /// The console opens on the frame the tilde key goes down while the Apps key is held, and
        /// only when the cheatAnywhere setting is on.
        /// </summary>
        protected void CheckCheatConsoleInput()
        {
            var input = Xel.Input;
            var kb = input.Keyboard;
            
            if (kb.Current.IsDown(Keys.OemTilde) && kb.Previous.IsUp(Keys.OemTilde) &&
                kb.Current.IsDown(Keys.Apps) &&
                Settings.cheatAnywhere)
            {
                CheatConsole.CreateWindow(GUI.Screen);
            }
        }

        /// <summary>
        /// Draws nothing when no session exists, leaving the cleared background or an empty world
        /// chain target.
        /// </summary>
        private void DrawWorld()
        {
            if (this.Session != null)
            {
                this.Session.Draw();
            }
        }

        /// <summary>
        /// Also the GUI pass of post-processing, so the GUI, center text, mods and debug overlay
        /// all go through guiChain when it is used.
        /// </summary>
        private void DrawGUI()
        {
            PerformanceMonitors.Resolution = Settings.PerformanceResolution;
            GUI.ShowPerformance = Settings.PerformanceGUIShown;

            if (!DebugFlags[DebugFlag.DisableUIDraw])
            {
                GUI.Draw();
            }

            CenterText.Draw();

            for (var i = 0; i < this.Mods.Count; i++)
            {
                this.Mods[i].Draw();
            }

            this.DrawDebugOverlay();
        }
        
        /// <summary>
        /// Renders the frame, then hands base.Draw a game time that may be replaced depending on
        /// the FPS mode.
        /// </summary>
        protected override void Draw(GameTime gameTime)
		{
            GraphicsDevice gm = GraphicsDevice;

            // ////////////// actual drawing //////////////
            this.frameTimer.Stop();
            // The draw monitor is reset and started here and stopped after base.Draw, so it covers
            // painting, post-processing and the components' draw.
            Global.Perf.DrawMonitor.RealReset();
            Global.Perf.DrawMonitor.RealStart();
            // Resets the polygon, primitive, sprite and culling counters that the
            // DisplayDrawCounts overlay reports for this frame.
            DrawCounts.Init();

            if (!DebugFlags[DebugFlag.DisableUIDraw])
            {
                // GUI painting happens before the back buffer is cleared and is skipped together
                // with GUI drawing when DisableUIDraw is set.
                GUI.Paint();
            }
            gm.Clear(Color.Black);
            
            if (Settings.GraphicsSMAA > 0 || Settings.GraphicsPostProcess > 0
                || Settings.GraphicsSMAAGUIMode > 0 || Settings.GraphicsPostProcessGUI > 0)
            {
                // Draw from Render targets - with SMAA and custom shaders
                this.worldChain.DrawStart(this.DrawWorld);
                // The world chain receives DrawWorld and the GUI chain DrawGUI; both are filled
                // before either is processed.
                this.guiChain.DrawStart(this.DrawGUI);

                Global.Perf.monitors["PostProcessing"].Start();
                // The two chains are processed one after the other and the time is recorded under
                // PostProcessing.
                this.worldChain.Process();
                this.guiChain.Process();
                Global.Perf.monitors["PostProcessing"].Stop();

                // Switches back to the back buffer and clears it before composing the chain
                // outputs.
                gm.SetRenderTarget(null);
                gm.Clear(Color.Black);
                Xel.Graphics.Begin2D();
                // World output is drawn first and GUI output second, so the GUI lies on top.
                this.worldChain.DrawToScreen();
                this.guiChain.DrawToScreen();
                Xel.Graphics.End2D();
            }
            else
            {
                // Draw to screen
                this.DrawWorld();
                // Without any SMAA or post-processing, world and GUI are drawn directly, in the
                // same order as the composed path.
                this.DrawGUI();
            }

            // /////////////////////////////// Framerate handling ///////////////////////////
            this.FrameCounter.UpdateDraw();

            GameTime gameTimeForDrawing = gameTime;
            // Mode 2 passes the measured time between the previous Draw ending and this one
            // starting; modes 0 and 3 pass a nominal time per frame; any other mode passes the
            // original game time.
            if (Settings.PerformanceFPSMode == 2)
            {
                gameTimeForDrawing = new GameTime(gameTime.TotalGameTime, this.frameTimer.Elapsed);
            }
            else if (Settings.PerformanceFPSMode == 0 
                || Settings.PerformanceFPSMode == 3)
            {
                // fool the game to think we run at optimal frame rate and sync intentionally
                if (this.FrameCounter.DrawsPerSecond != 0)
                {
                    // At 60 draws per second this is 10,000,000 / 60 = 166,666 ticks, about 16.67
                    // ms; the zero check avoids dividing by zero before the counter has a rate.
                    gameTimeForDrawing = new GameTime(gameTime.TotalGameTime, 
                        new TimeSpan(TimeSpan.TicksPerSecond / this.FrameCounter.DrawsPerSecond));
                }
            }

            // Components draw after the world and GUI, with the possibly replaced game time.
            base.Draw(gameTimeForDrawing);

            Global.Perf.DrawMonitor.RealStop();
            // Restarting here makes the next Update's frame-cap check measure from the end of this
            // Draw.
            this.frameTimer.Restart();
            Memory.AfterDraw();
        }

        private void DrawDebugOverlay()
        {
            // Lines start at (5, 5) unless the FPS line is absent.
            Vector2 drawHeight = new Vector2(5, 5);

            Global.Perf.SetMode((PerformanceMode)Settings.PerformanceMonitorMode);
            Global.GUI.Performance.SetMode((PerformanceMode)Settings.PerformanceMonitorMode);

            Xel.Graphics.SpriteBatch.Begin();

            // The FPS line shows when exactly one of the PerformanceShown setting and the
            // DisplayFPS flag is on, so the flag inverts the setting.
            if (Settings.PerformanceShown ^ DebugFlags[DebugFlag.DisplayFPS])
            {
                float FPS = this.DrawsPerSecondFloat;

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, typeof(Game).Assembly.GetName().Name + " - "
                    + (float.IsInfinity(FPS) ? "unlimited" : Math.Round(FPS, Settings.PerformanceResolution).ToString()),
                    drawHeight, Color.White);
            }
            else
            {
                // Moving up 15 pixels lets the next line, which adds 15 first, land at y = 5 in
                // the slot the FPS line would have used.
                drawHeight -= 15f * Vector2.UnitY;
            }

            if (DebugFlags[DebugFlag.PerformanceLog])
            {
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Recording performance log...", drawHeight += 15f * Vector2.UnitY, Color.White);
            }

            // Each line holds index, name and ID, plus HP and location when those components
            // exist; child objects follow on their own lines, indented by two spaces.
            if (DebugFlags[DebugFlag.DisplayObjectList] && this.Session != null)
            {
                for (int i = 0; i < this.Session.Objects.Count; i++)
                {
                    var mainStr = i + " - " + this.Session.Objects[i].Name + " " + this.Session.Objects[i].ID + " ";
                    var hp = this.Session.Objects[i].GetComp<HPComponent>();
                    if (hp != null)
                    {
                        mainStr += " hp: " + hp.Value + " ";
                    }
                    var world = this.Session.Objects[i].GetComp<WorldComponent>();
                    if (world != null)
                    {
                        mainStr += world.Location + " ";
                    }

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, mainStr, drawHeight += 15f * Vector2.UnitY, Color.White);

                    for (int j = 0; j < this.Session.Objects[i].Objects.Count; j++)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "  " + this.Session.Objects[i].Objects[j].Name + " " + this.Session.Objects[i].Objects[j].ID,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }
                }
            }
            if (DebugFlags[DebugFlag.DisplayNetworkDiagnostics])
            {
                // Needs a client; the server lines are added only when this instance also hosts.
                var net = Global.Network;
                if (net != null && net.Client != null)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        String.Format("ping: {0} and std. deviation {1}; last delta {2};"
                            , net.Client.PingAverageTime.TotalMilliseconds,
                        Math.Round(net.Client.PingCurrentDeviation, Settings.PerformanceResolution), 
                        Math.Round(net.TimeBetween().TotalMilliseconds, Settings.PerformanceResolution)), 
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "time: " + net.ServerTime,
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        String.Format("Rx: {0}, Tx {1} [{2} / sec]", 
                            net.Client.lastReceivedByteCount, 
                            net.Client.lastSentByteCount, 
                            net.Client.UdpMessagesReceived),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    // The first value is 1000 divided by the delay, so a delay of 50 prints 20;
                    // the second is the delay times the smoothing coefficient.
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        string.Format("send delay {0} ms / {1}%", 1000f / Global.Network.ShipSyncDelayMs, Global.Network.ShipSyncDelayMs * Global.Network.SmoothCoeff),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    if (net.Server != null)
                    {
                        // Each count pair is TCP then UDP, first the active clients, then the
                        // totals.
                        var tcpC = net.Server.TCPServ.GetActiveClientCount();
                        var udpC = net.Server.UDPServ.GetActiveClientCount();

                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                            "Server load "
                            + tcpC + "/" + udpC + " - " + net.Server.TCPServ.GetClientCount() + "/" + net.Server.UDPServ.GetClientCount()
                            + " clients",
                            drawHeight += 15f * Vector2.UnitY, Color.White);

                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                            "dropped packets (s|us): " + net.Server.DroppedPackets + " | " + net.Server.DroppedSerialPackets
                            + " / last UDP Age: " + net.Server.AvgUDPAgeMs + " ms",
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }
                    // The counter is zeroed after each display, so the shown figure counts UDP
                    // messages received since the previous overlay draw.
                    net.Client.UdpMessagesReceived = 0;
                }
            }
            // Shows the camera, the active player's ship stats when a ship exists, then round,
            // game time and time since the last input.
            if (DebugFlags[DebugFlag.DisplaySessionDiagnostics] && Session != null)
            {
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "camera: " +
                    Session.CurrentCameraLocation,
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                var ship = (Ship)Global.ActivePlayer.CurrentShipInSession;
                if (ship != null && ship.Object != null)
                {
                    if (ship.HP != null)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "HP: " +
                            ship.HP.Current + "/" + ship.HP.Max,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }

                    if (ship.Power != null)
                    {
                        // Power is cast to int, so 12.9 is shown as 12.
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Power: " +
                            (int)ship.Power.Current + "/" + ship.Power.Max,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Location: " +
                        ship.World.Location,
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    if (ship.Speed != null)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Speed: " +
                            (int)ship.Speed.Current,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }

                    if (ship.Slots != null)
                    {
                        // Action slots are joined with a trailing semicolon each, such as "a;b;".
                        string extraAbilities = string.Empty;
                        for (int i = 0; i < ship.Slots.Action.Count; i++)
                        {
                            extraAbilities += ship.Slots.Action[i].ToString() + ";";
                        }

                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Additional Abilities: " +
                            extraAbilities,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }

                    if (ship.Owner != null)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Score: " + ship.Owner.currentTotalScores,
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }
                    else
                    {
                        // An empty line keeps later lines in the same positions whether or not the
                        // ship has an owner.
                        drawHeight += 15f * Vector2.UnitY;
                    }
                }

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "round: " + Session.Round +
                    (Session.RoundEnded ? " (ended)" : string.Empty),
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "time: " + Session.TimeInGame,
                    drawHeight += 15f * Vector2.UnitY, Color.White);


                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "inactivity " + (DateTime.UtcNow - Xel.Input.LastInputUtc),
                    drawHeight += 15f * Vector2.UnitY, Color.White);
            }

            // Lists the total and relevant grid spaces, the out-of-bounds occupants, then every
            // space that holds one of the player ship's components along with all of that space's
            // occupants.
            if (DebugFlags[DebugFlag.DrawCollisionDetailsText] && Session != null && Session.Physics != null && Session.Physics.Grid != null)
            {
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("total {0}, relevant {1}", 
                    Session.Physics.Grid.Spaces.Length, Session.Physics.Grid.RelevantSpaces.Count), 
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "inside map " +
                    Session.Physics.Grid.OutOfBounds.Occupants.Count,
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                foreach (var col in Session.Physics.Grid.OutOfBounds.Occupants)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "    " + col.ToString() + " and " 
                        + col.Owner + " [" + col.Owner.CollisionClass + " " + 
                        (col.Owner.CollisionImmovable ? "Immovable" : string.Empty),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }

                var ship = (Ship)Global.ActivePlayer.CurrentShipInSession;
                if(ship != null && ship.Object != null)
                {
                    // A space holding several of the ship's components is listed once per such
                    // component.
                    foreach(var ga in Session.Physics.Grid.Spaces)
                    {
                        foreach(var col in ga.Occupants)
                        {
                            if(ship.Components.Contains(col))
                            {
                                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "  with player " + ga + " " 
                                    + ga.Occupants.Count, 
                                    drawHeight += 15f * Vector2.UnitY, Color.White);

                                foreach(var col2 in ga.Occupants)
                                {
                                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "    " + col2.ToString() + " and "
                                        + col2.Owner + " [" + col2.Owner.CollisionClass + " " + 
                                        (col2.Owner.CollisionImmovable ? "Immovable" : string.Empty),
                                        drawHeight += 15f * Vector2.UnitY, Color.White);
                                }
                            }
                        }
                    }
                }
            }
            // Draws grid cells coloured by their occupant count; with culling enabled, only cells
            // whose box intersects the camera frustum are drawn.
            if (DebugFlags[DebugFlag.DrawCollisionGrid] && this.Session != null && this.Session.Physics != null)
            {
                foreach (var gridArea in this.Session.Physics.Grid.Spaces)
                {
                    if (!Settings.GraphicsPerformCulling || this.Session.Camera.Frustum.Intersects(gridArea.Box))
                    {
                        // The 3D mode draws three rectangles per cell: the box flattened to two
                        // dimensions, then the box from min to max and from max to min.
                        if (DebugFlags[DebugFlag.Draw3DCollisionGrid])
                        {
                            Draw3D.DrawRectangle3D(Session.Camera, GraphicsDevice,
                                TeamColorHelp.ColorForNumber(gridArea.Occupants.Count),
                                gridArea.Box.Min.ToVector2().ToVector3(), gridArea.Box.Max.ToVector2().ToVector3());

                            Draw3D.DrawRectangle3D(Session.Camera, GraphicsDevice,
                                TeamColorHelp.ColorForNumber(gridArea.Occupants.Count),
                                gridArea.Box.Min, gridArea.Box.Max);

                            Draw3D.DrawRectangle3D(Session.Camera, GraphicsDevice,
                                TeamColorHelp.ColorForNumber(gridArea.Occupants.Count),
                                gridArea.Box.Max, gridArea.Box.Min);
                        }
                        else if (gridArea.Right == gridArea.Map.OutOfBounds || gridArea.Down == gridArea.Map.OutOfBounds)
                        {
                            // draw just once cause we are on the out bounds grid
                            Draw3D.DrawRectangle3D(Session.Camera, GraphicsDevice,
                                TeamColorHelp.ColorForNumber(gridArea.Occupants.Count),
                                gridArea.Box.Min.ToVector2().ToVector3(), gridArea.Box.Max.ToVector2().ToVector3());
                        }
                        else
                        {
                            // Interior cells draw only half their outline; cells bordering the
                            // out-of-bounds area on the right or below draw the full flattened
                            // rectangle.
                            Draw3D.DrawRectangle3DHalf(Session.Camera, GraphicsDevice,
                                TeamColorHelp.ColorForNumber(gridArea.Occupants.Count),
                                gridArea.Box.Min.ToVector2().ToVector3(), gridArea.Box.Max.ToVector2().ToVector3());
                        }
                    }
                }
            }

            
            if (DebugFlags[DebugFlag.ParticleEmittersList])
            {
                if (Global.Particles != null)
                {
                    // The delegate is declared null first so its body can call itself for child
                    // systems; each level of nesting adds one dash.
                    Action<IDPSFParticleSystem, int> drawEmitters = null;
                    drawEmitters = delegate(IDPSFParticleSystem ps, int level)
                    {
                        var marks = new string('-', level);
                        foreach (var emitter in ps.Emitters.Emitters)
                        {
                            Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                                string.Format("{0}: {1}; {2}; pps {3}; {4}{5}", ps.ClassName, emitter.Enabled, 
                                emitter.PositionData.Position, emitter.ParticlesPerSecond, marks, emitter.ID),
                                        drawHeight += 15f * Vector2.UnitY, Color.White);
                        }

                        // The fill level is active particles as a percentage of the maximum,
                        // rounded to two places, so 250 of 1000 prints 25.
                        if(ps.NumberOfActiveParticles > 0)
                        {
                            Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                                string.Format("{0}: size = {1} {2}% {3}",
                                    ps.ClassName, ps.NumberOfActiveParticles,
                                        Math.Round((100f * ps.NumberOfActiveParticles / ps.MaxNumberOfParticlesAllowed),2), marks),
                                        drawHeight += 15f * Vector2.UnitY, Color.White);
                        }

                        var par = ps as IParentPS;
                        if(par != null)
                        {
                            foreach(var child in par.ChildSystems)
                            {
                                drawEmitters(child, level + 1);
                            }
                        }
                    };

                    foreach (var ps in Global.Particles.ParticleSystems)
                    {
                        drawEmitters(ps, 0);
                    }
                }
                else
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Particle manager not initialized yet (normal for lua scripts)"),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }
            }
            if (DebugFlags[DebugFlag.ParticleOptionsList])
            {
                if (Global.Particles != null)
                {
                    Action<IDPSFParticleSystem, int> drawEmitters = null;

                    drawEmitters = delegate(IDPSFParticleSystem ps, int level)
                    {
                        var marks = new string('-', level);
                        // Only systems exposing multiple emitter options list them, one line per
                        // option key, recursing into child systems like the emitter list.
                        var multi = ps as IMultipleEmitterPS;
                        if (multi != null)
                        {
                            foreach (var option in multi.Options)
                            {
                                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                                    string.Format("{0}{1} options {2}", marks, ps.ClassName, option.Key),
                                            drawHeight += 15f * Vector2.UnitY, Color.White);
                            }
                        }

                        var par = ps as IParentPS;
                        if (par != null)
                        {
                            foreach(var child in par.ChildSystems)
                            {
                                drawEmitters(child, level + 1);
                            }
                        }
                    };

                    foreach (var ps in Global.Particles.ParticleSystems)
                    {
                        drawEmitters(ps, 0);
                    }
                }
                else
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Particle manager not initialized yet (normal for lua scripts)"),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }
            }

            if (DebugFlags[DebugFlag.ShowUIList])
            {
                // Walks the control tree depth-first from the current screen, one dash per level
                // before each child's type and name.
                Action<Control, int> drawControlTree = null;
                drawControlTree = delegate(Control c, int level)
                {
                    foreach (var child in c.Children)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, 
                            new string('-', level) + ">" + child.GetType() + " " + child.Name,
                            drawHeight += 15f * Vector2.UnitY, Color.White);

                        drawControlTree(child, level + 1);
                    }
                };
                
                // The header gives the screen type, name and the count of all controls on it.
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                    GUI.Screen.GetType() + " " + GUI.Screen.Name + " - " + GUI.Screen.GetAllControls().Count + " controls",
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                drawControlTree(GUI.Screen, 0);
            }

            // These counters were reset by DrawCounts.Init at the start of Draw, so they cover the
            // drawing done earlier this frame.
            if (DebugFlags[DebugFlag.DisplayDrawCounts])
            {
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Polygons: " + DrawCounts.PolygonCount,
                    drawHeight += 15f * Vector2.UnitY, Color.White);
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Primitives: " + DrawCounts.PrimitiveCount,
                    drawHeight += 15f * Vector2.UnitY, Color.White);
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Sprites: " + DrawCounts.SpriteCount,
                    drawHeight += 15f * Vector2.UnitY, Color.White);
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Culling: " + DrawCounts.CullCount 
                    + (Settings.GraphicsPerformCulling ? string.Empty : " DISABLED"),
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                if (Settings.PerformanceInferVRAM)
                {
                    // Inferred use is the low-memory threshold minus the available VRAM, in MB; a
                    // 2 GiB threshold with 1.5 GiB available shows 512.
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "VRAM: inferred " +
                        ((WindowFunctions.GetVRAMLowMemory() - WindowFunctions.GetVRAMAvailMemory()) / 1024 / 1024) + " MB",
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Invoker size: " + this.Invoker.Count,
                    drawHeight += 15f * Vector2.UnitY, Color.White);
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Deferrer size: " + this.Deferrer.Count,
                    drawHeight += 15f * Vector2.UnitY, Color.White);
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Updater size: " + this.Updater.Count,
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                if (this.Session != null)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, "Orphans: " + this.Session.OrphanedComponents.Count,
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }
            }

            // Shows managed memory in KB without forcing a collection, the latency and switch
            // modes, and collection counts for every generation from 0 up to GC.MaxGeneration
            // inclusive.
            if (DebugFlags[DebugFlag.DisplayMemory])
            {
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Total memory: {0} KB",
                    GC.GetTotalMemory(false) / 1024),
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("GCSettings.LatencyMode: {0}, GCSwitchMode: {1}",
                    GCSettings.LatencyMode, Memory.GCSwitchMode),
                    drawHeight += 15f * Vector2.UnitY, Color.White);

                for (int i = 0; i <= GC.MaxGeneration; i++)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Generation {0}: {1}",
                        i, GC.CollectionCount(i)),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }
                Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Exceptions: {0} / +{1} last frame",
                    ExceptionHandler.ExceptionCount, ExceptionHandler.DeltaExceptionCount),
                    drawHeight += 15f * Vector2.UnitY, Color.White);
            }

            // Reports whether music is loaded, the MediaPlayer state and the next, current and
            // priority songs, then every orphaned audio component in the session.
            if (DebugFlags[DebugFlag.DisplayMusic])
            {
                if (this.Music == null)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Music class not loaded or music not played"),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }

                if (this.Music != null)
                {
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Game has control over MediaPlayer: {0} [Quality {1}]",
                        MediaPlayer.GameHasControl, MediaPlayer.State),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Media Player: Queued {0}",
                        (this.Music.NextSong != null? this.Music.NextSong.Name : "None")),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    // The custom time format prints 3 minutes 5 seconds as "3m 5s".
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Media Player: Current {0} [{1} and {2} left]",
                        (this.Music.CurrentSong != null? this.Music.CurrentSong.Name : "None"), 
                        this.Music.PlayedSoFar.ToString("m'm 's's'"),
                        this.Music.TimeLeftOnSong.ToString("m'm 's's'")),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Media Player: Priority {0}",
                        (this.Music.PrevSong != null? this.Music.PrevSong.Name : "None")),
                        drawHeight += 15f * Vector2.UnitY, Color.White);
                }

                if (this.Session != null)
                {
                    foreach (var oc in this.Session.OrphanedComponents)
                    {
                        var ac = oc as AudioComponent;
                        if (ac != null)
                        {
                            Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont, string.Format("Sound FX: '{0}' [GC  {1} | MG {2}]",
                                ac.SoundEffectName,
                                Math.Round(ac.appliedVolumeFadeoutFactor, 2),
                                Math.Round(ac.GetInstanceVolumeVariable(), 2)),
                                drawHeight += 15f * Vector2.UnitY, Color.White);
                        }
                    }
                }
            }

            // Debug drawing of AI walking
            if (DebugFlags[DebugFlag.DrawAIWalk] && Global.ActivePlayer != null && Global.ActivePlayer.CurrentShipInSession != null)
            {
                // Needs both the AI and the world component on the active player's ship; without
                // an AI component and with AddAIToPlayer set, one is attached instead.
                var ai = Global.ActivePlayer.CurrentShipInSession.GetComp<EnhancedAIComponent>();
                var world = Global.ActivePlayer.CurrentShipInSession.GetComp<WorldComponent>();
                if (ai != null && world != null)
                {
                    // draw debug path
                    AIHelp.DrawDebugAI(ai);

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        string.Format("rotCtrl: {0} isBlocked: {1}",
                            (ai.Weapon.ControllingRotation? "True" : "False"), ai.Weapon.LastIsBlocked),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    // A target that is an AITargetComponent is shown by its owner's name; any
                    // other target uses its string form, and no target shows "None".
                    string targetText = "None";
                    if (ai.Target != null)
                    {
                        targetText = ai.Target.ToString();
                    }
                    if (ai.Target is AITargetComponent)
                    {
                        targetText = ((AITargetComponent)ai.Target).Owner.Name + " - alive";
                    }

                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        string.Format("target: {0}; mode: {1}", targetText, ai.Goal),
                        drawHeight += 15f * Vector2.UnitY, Color.White);

                    // Time in mode is the session's game time minus the AI's stored timeout time.
                    Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                        string.Format("time in mode: {0}",
                        (ai.TimeoutTimeInGame != null? (Global.Session.TimeInGame - ai.TimeoutTimeInGame).ToString() : "None")),
                        drawHeight += 15f * Vector2.UnitY, Color.White);


                    if (ai.Steering != null && ai.Steering.CurrentPath != null)
                    {
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                            string.Format("path total dist: {0} next node dist: {1}",
                            ai.Steering.CurrentPath.TotalDistanceAlongPath(),
                            (ai.Steering.NextNode != null? Math.Round(Vector3.Distance(world.Location,
                                ai.Steering.NextNode.Area.Location)).ToString() : "None")),
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }

                    if (ai.EntitySearch != null && Session != null && Session.Physics != null)
                    {
                        // Coverage is visited grid spaces over all spaces as a percentage, so 50
                        // of 400 prints 12.5.
                        Xel.Graphics.SpriteBatch.DrawString(Global.DefaultFont,
                            string.Format("coveredArea: {0} %", Math.Round((100f * ai.EntitySearch.VisitedSet.Count /
                                Session.Physics.Grid.Spaces.Length), 2)),
                            drawHeight += 15f * Vector2.UnitY, Color.White);
                    }
                }
                else if (DebugFlags.Get(DebugFlag.AddAIToPlayer))
                {
                    // The component is added from inside drawing; the next overlay draw finds it
                    // and shows the AI section.
                    var compMan = Global.ActivePlayer.CurrentShipInSession.Components;
                    var newAI = new EnhancedAIComponent();
                    newAI.Owner = Global.ActivePlayer.CurrentShipInSession;
                    compMan.Add(newAI);
                }
            }

            // Closes the text batch; the performance graphs are drawn afterwards, outside it, when
            // PerformanceShown is on.
            Xel.Graphics.SpriteBatch.End();

            if (Settings.PerformanceShown)
            {
                Global.Perf.Draw();
            }
        }

        /// <summary>
        /// Subscribed to OnUnfocus on the first load; pauses and opens the menu only in combat,
        /// only when the setting asks for it, and only if the session is not already paused.
        /// </summary>
        private void PauseOnFocusLost()
        {
            if (Settings.CombatPauseOnFocusLost && this.Session != null && !this.Session.Paused 
                && this.GUI.Screen is CombatScreen)
            {
                (this.GUI.Screen as CombatScreen).PauseAndShowMenu();
            }
        }
	}
}
