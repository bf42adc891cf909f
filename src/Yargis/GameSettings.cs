/*
 * Holds the game's options as properties over private backing fields, sets their defaults in the
 * parameterless constructor, and copies them member by member in CopyFrom. Apply methods push
 * groups of values into the engine: ApplyXELSettings handles mouse, surface format and particle
 * quality, ApplyPlazSharpSettings handles the compression threshold, and ApplyGraphicsSettings
 * handles resolution, back buffer, multisampling and the two post-processing chains. The
 * resolution helpers filter and sort the adapter's display modes against a texture-size limit read
 * from the current XEL graphics device's profile. SetHighestResolution picks the largest of those
 * modes plus a profile-based quality preset. DetermineFirstRun must run before IsFirstRun can
 * report true, and SetVersionNumber fills GameVersion.
 */
using br=Yargis.ByteReplace;
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Yargis.GUI.Screens;
using Microsoft.Xna.Framework.Graphics;
using PlazSharp;
using System.Reflection;

#endregion

namespace Yargis
{
    /// <summary>
    /// Most properties only read and write their backing field and accept any value without checks.
    /// Graphics3Screen, NetworkProtocolVersion, GraphicsMaxFrameRateDefault and HasGamePad compute
    /// their value on each read instead. The public fields further down hold runtime flags rather
    /// than options.
    /// </summary>
    public class GameSettings
    {
        #region A: Internally Settable Properties

        /// <summary>
        /// Stays null until SetVersionNumber or the GameVersion setter assigns it; neither
        /// constructor sets it, and CopyFrom leaves it alone.
        /// </summary>
        private string _gameVersion = null;
        
        /// <summary>
        /// Cached result of DetermineFirstRun; IsFirstRun reports false until that method has run,
        /// whatever the player store holds.
        /// </summary>
        private bool _isFirstRun = false;

        private bool _cheatAnywhere;
        private bool _cheatKeys;
        private float _aiMassCutoff;
        private float _aiRemoteMass;
        private int _aiAlgorithmIterations;
        private int _performanceResolution;
        private int _performanceMonitorMode;
        private int _performanceFPSMode;
        private bool _performanceShown;
        private bool _performanceGUIShown;
        private bool _performanceInferVRAM;
        private float _soundMusicVolume;
        private float _soundGameVolume;
        private float _soundInterfaceVolume;
        private float _soundMessagesVolume;
        private bool _uiAndroid;
        private bool _uiAndroidShowCursor;
        /// <summary>
        /// Nullable, though the parameterless constructor starts it at
        /// TouchControlLocation.Default, so null only arrives through the setter or the copying
        /// constructor's source.
        /// </summary>
        private TouchControlLocation? _uiTouchLocation;
        private bool _uiTouchMulti;
        private bool _uiUseConfirmDialogs;
        private bool _uiPromptOnQuit;
        private bool _uiUseLevelLoadColors;
        private bool _uiShowSplashScreen;
        private bool _uiOpenCHMDirectly;
        private bool _uiSetWindowTitle;
        private bool _uiShowAdvancedNetworkButtons;
        private bool _uiShowGameSaved;
        private int _uiClipCursor;
        private float _inputMouseSensitivity;
        private bool _inputApplyMouseSensitivity;
        private bool _inputCtrlMMute;
        private bool _inputAltEnterFullScreen;
        private bool _inputFilterTiltThumbstick;
        private Keys _inputCancelKey;
        private Buttons _inputCancelButton;
        private Keys _inputAcceptKey;
        private Keys _inputAcceptKey2;
        private Buttons _inputAcceptButton;
        private bool _physicsAlwaysRegister;
        private bool _physicsUseClasses;
        private int _physicsMaxPasses;
        private bool _combatHUD;
        private bool _combatPauseOnFocusLost;
        private bool _combatShowNegativeTimes;
        private bool _combatMouseDisableSleep;
        private bool _combatAutoHideMouse;
        private bool _combatHideMouseOnTurn;
        private double _combatFlashObjectivesTimeMs;
        private float _combatScoreOverlayAlpha;
        private bool _combatFriendlyIndicator;
        private bool _netCacheLevels;
        private bool _netCheckFirewall;
        private bool _netMidgameJoins;
        private int _netRememberDisconnectedPlayersMode;
        /// <summary>
        /// Starts null in the parameterless constructor, and CopyFrom does not transfer it.
        /// </summary>
        private int? _netMaxPlayers;
        private string _netMOTD;
        private bool _netExpirePacketsServer;
        private bool _netExpirePacketsClient;
        private float _netZoomOverride;
        private bool _netZoomFocusLocal;
        private int _netChatMaxHistory;
        private TimeSpan _netChatFadeInTime;
        private TimeSpan _netChatStayTime;
        private TimeSpan _netChatFadeOutTime;
        private int _netTCPPort;
        private int _netUDPPort;
        /// <summary>
        /// Nullable discovery port; the constructor starts it at 1246, one above the default UDP
        /// port.
        /// </summary>
        private int? _netDiscoveryPort;
        private string _netMetaserver;
        private float _netServerSyncRate;
        private float _netServerPingTimeMs;
        private float _netServerIdlePingMs;
        private float _netServerIdleDisconnectMs;
        private float _netSmoothCoeff;
        private float _netSmoothClientObjsCoeff;
        private int _netCompressThreshold;
        private float _netExpirePacketsTimeMs;
        private float _netUDPConnectTimeMs;
        private int _netUDPConnectTries;
        private bool _netDamageOverUDP;
        private float _netPingTimeMs;
        private int _netPingInitCount;
        private float _netPingInitTimeMs;
        private float _netPingTimeoutMs;
        private bool _netPingStopwatch;
        private int _graphicsPreset;
        /// <summary>
        /// Null means no override: Graphics3Screen then decides from the screen width and the
        /// device's maximum texture size.
        /// </summary>
        private bool? _graphics3ScreenOverride;
        private bool _graphicsShowAllResolutions;
        private bool _graphicsVSync;
        /// <summary>
        /// Starts from GraphicsMaxFrameRateDefault, so it is null on machines without a
        /// high-resolution stopwatch and 100 otherwise.
        /// </summary>
        private double? _graphicsMaxFrameRate;
        private int _graphicsWidth;
        private int _graphicsHeight;
        private SurfaceFormat _graphicsFormat;
        private SurfaceFormat _graphicsXelFormat;
        private bool _graphicsFullScreen;
        private bool _graphicsPerformCulling;
        /// <summary>
        /// Null is read by ApplyXELSettings as a particle performance of 1.
        /// </summary>
        private float? _graphicsParticles;
        /// <summary>
        /// Besides the setter, ApplyGraphicsSettings can switch this on when the screen is wider
        /// than the maximum texture size and SMAA was enabled.
        /// </summary>
        private bool _graphicsMultiSampling;
        private int _graphicsMultiSamplingCount;
        private int _graphicsSMAA;
        private int _graphicsSMAAGUIMode;
        private SMAA.Preset _graphicsSMAAPreset;
        private int _graphicsPostProcess;
        private int _graphicsPostProcessGUI;
        private PresentInterval _graphicsPresentInterval;
        private float _graphicsNear;
        private float _graphicsFar;
        private bool _graphicsZFighterEnable;
        private float _graphicsZFighterOffset;
        private float _graphicsZFighterMax;
        private bool _useTeamBackgroundColors;
        private int _newsLastShown;
        
        #endregion

        #region C: CTors & SetDefaults

        /// <summary>
        /// Assigns every default through the public setters. UseTeamBackgroundColors and
        /// GameVersion are not set here, so they start as false and null.
        /// </summary>
        public GameSettings()
        {
            // Set default values
            cheatAnywhere = false;
            cheatKeys = false;
            AIMassCutoff = 1e10f;
            AIRemoteMass = 7050f;
            AIAlgorithmIterations = 10;
            PerformanceResolution = 0;
            PerformanceFPSMode = 0;
            PerformanceMonitorMode = 3;
            PerformanceShown = false;
            PerformanceGUIShown = false;
            PerformanceInferVRAM = false;
            SoundMusicVolume = 0.25f;
            SoundGameVolume = 0.75f;
            SoundInterfaceVolume = 0.5f;
            SoundMessagesVolume = 0.75f;
            UIAndroid = false;
            UIAndroidShowCursor = false;
            UITouchLocation = TouchControlLocation.Default;
            UITouchMulti = true;
            UIUseConfirmDialogs = true;
            UIPromptOnQuit = true;
            UIUseLevelLoadColors = false;
            UIShowSplashScreen = true;
            UIOpenCHMDirectly = true;
            UISetWindowTitle = false;
            UIShowAdvancedNetworkButtons = false;
            UIShowGameSaved = false;
            UIClipCursor = 1;
            // Mouse sensitivity and whether to apply it reach the engine only when
            // ApplyXELSettings runs.
            InputMouseSensitivity = 0.5f;
            InputApplyMouseSensitivity = true;
            InputCtrlMMute = true;
            InputAltEnterFullScreen = true;
            InputFilterTiltThumbstick = true;
            // Keyboard and gamepad bindings for cancel and accept; accept has two keys, Enter and
            // Space, and one button.
            InputCancelKey = Keys.Escape;
            InputCancelButton = Buttons.Back;
            InputAcceptKey = Keys.Enter;
            InputAcceptKey2 = Keys.Space;
            InputAcceptButton = Buttons.Start;
            PhysicsAlwaysRegister = false;
            PhysicsUseClasses = true;
            PhysicsMaxPasses = 100;
            CombatHUD = true;
            CombatPauseOnFocusLost = true;
            CombatShowNegativeTimes = false;
            CombatMouseDisableSleep = false;
            CombatAutoHideMouse = true;
            CombatHideMouseOnTurn = true;
            CombatFlashObjectivesTimeMs = 1200d;
            CombatScoreOverlayAlpha = 0.33f;
            CombatFriendlyIndicator = true;
            NetCacheLevels = true;
            NetCheckFirewall = true;
            NetMidgameJoins = true;
            NetRememberDisconnectedPlayersMode = 1;
            NetMaxPlayers = null;
            // The default message of the day is produced by br.vc from a fixed argument rather
            // than written as a literal.
            NetMOTD = br.vc(1083384545);
            NetExpirePacketsServer = true;
            NetExpirePacketsClient = true;
            NetZoomOverride = 3500f;
            NetZoomFocusLocal = true;
            NetChatMaxHistory = 50;
            // Chat timings are given in milliseconds and stored as TimeSpan: 0.1 s, 7.5 s and 12.5
            // s.
            NetChatFadeInTime = TimeSpan.FromMilliseconds(100d);
            NetChatStayTime = TimeSpan.FromMilliseconds(7500d);
            NetChatFadeOutTime = TimeSpan.FromMilliseconds(12500d);
            // TCP, UDP and discovery ports default to three consecutive numbers, 1244 to 1246.
            NetTCPPort = 1244;
            NetUDPPort = 1245;
            NetDiscoveryPort = 1246;
            // The metaserver (server list and shared bans) on this machine: stubs/Metaserver.
            NetMetaserver = "http://127.0.0.1:8081";
            NetServerSyncRate = 10f;
            // Server ping interval of 8 s; the idle ping at 11 s and idle disconnect at 22 s keep
            // the disconnect at twice the idle-ping time.
            NetServerPingTimeMs = 8000f;
            NetServerIdlePingMs = 11000f;
            NetServerIdleDisconnectMs = 22000f;
            NetSmoothCoeff = 0.45f;
            NetSmoothClientObjsCoeff = 0.33f;
            // ApplyPlazSharpSettings copies this threshold of 512 into both the default UDP client
            // and the default UDP server settings.
            NetCompressThreshold = 512;
            NetExpirePacketsTimeMs = 500f;
            // With 500 ms per try and 25 tries, these defaults multiply to 12,500 ms for the UDP
            // connect phase.
            NetUDPConnectTimeMs = 500f;
            NetUDPConnectTries = 25;
            NetDamageOverUDP = true;
            NetPingTimeMs = 8000f;
            // Six initial pings 1.5 s apart come before the regular 8 s interval; the 32 s timeout
            // equals four regular intervals.
            NetPingInitCount = 6;
            NetPingInitTimeMs = 1500f;
            NetPingTimeoutMs = 32000f;
            NetPingStopwatch = true;
            // Preset 0 here; SetHighestResolution later overwrites it with 3 or 1 depending on the
            // device profile.
            GraphicsPreset = 0;
            Graphics3ScreenOverride = null;
            GraphicsShowAllResolutions = false;
            GraphicsVSync = false;
            GraphicsMaxFrameRate = GraphicsMaxFrameRateDefault;
            // 1024×768 clears the 1000×700 minimum that GetDisplayResolutions applies, so this
            // default is not excluded by the size filter.
            GraphicsWidth = 1024;
            GraphicsHeight = 768;
            // Color is also the only format GetDisplayResolutions keeps when not showing all
            // resolutions.
            GraphicsFormat = SurfaceFormat.Color;
            GraphicsXelFormat = SurfaceFormat.Color;
            GraphicsFullScreen = true;
            GraphicsPerformCulling = true;
            GraphicsParticles = null;
            GraphicsMultiSampling = false;
            // ApplyGraphicsSettings writes this count to the presentation parameters whether or
            // not multisampling is on.
            GraphicsMultiSamplingCount = 16;
            // Post-processing 1, GUI post-processing 2 and SMAA 1 match the HiDef branch of
            // SetHighestResolution. ApplyGraphicsSettings zeroes them when the width exceeds the
            // maximum texture size.
            GraphicsPostProcess = 1;
            GraphicsPostProcessGUI = 2;
            GraphicsSMAA = 1;
            GraphicsSMAAGUIMode = 0;
            GraphicsSMAAPreset = SMAA.Preset.HIGH;
            GraphicsPresentInterval = PresentInterval.One;
            GraphicsNear = 10f;
            GraphicsFar = 100000f;
            GraphicsZFighterEnable = true;
            GraphicsZFighterOffset = 0.1f;
            GraphicsZFighterMax = 5f;
            NewsLastShown = 0;
        }

        /// <summary>
        /// Runs only CopyFrom, not the defaults above, so members CopyFrom skips keep their type
        /// defaults instead of the constructor values. GameVersion, NetMOTD, NetMetaserver and
        /// NetMaxPlayers are null. NetChatMaxHistory, PhysicsMaxPasses, PerformanceResolution,
        /// NewsLastShown and CombatFlashObjectivesTimeMs are zero. NetCacheLevels and
        /// InputFilterTiltThumbstick are false, and GraphicsXelFormat holds the enum's zero value.
        /// </summary>
        public GameSettings(GameSettings toCopy)
        {
            // Copy values
            this.CopyFrom(toCopy);
        }

        #endregion

        #region F: Fields

        /// <summary>
        /// Runtime flag rather than an option: [IgnoreDataMember] leaves it out of data-contract
        /// serialization, and CopyFrom does not copy it.
        /// </summary>
        [IgnoreDataMember]
        public bool setContentRootDir;

        // Memory Lifetime Related
        [IgnoreDataMember]
        public bool loadStorage = true;

        /// <summary>
        /// Like loadStorage and saveStorage, this starts true under both constructors, because
        /// field initializers run before either constructor body.
        /// </summary>
        [IgnoreDataMember]
        public bool showFirstRunBox = true;

        [IgnoreDataMember]
        public bool saveStorage = true;

        #endregion

        #region G: Getters

        /// <summary>
        /// Filled from the executing assembly by SetVersionNumber; otherwise it holds whatever the
        /// setter last received.
        /// </summary>
        public string GameVersion
        {
            get { return _gameVersion; }
            set { _gameVersion = value; }
        }

        /// <summary>
        /// Get-only with no backing field: each read calls br.vc with a fixed argument, so every
        /// instance returns the same value and CopyFrom has nothing to transfer.
        /// </summary>
        public string NetworkProtocolVersion
        {
            get { return br.vc(1083384506); }
        }

        public bool cheatAnywhere
        {
            get { return _cheatAnywhere; }
            set { _cheatAnywhere = value; }
        }


        public bool cheatKeys
        {
            get { return _cheatKeys; }
            set { _cheatKeys = value; }
        }


        // In order of how they appear on the options menu
        // AI
        public float AIMassCutoff
        {
            get { return _aiMassCutoff; }
            set { _aiMassCutoff = value; }
        }


        public float AIRemoteMass
        {
            get { return _aiRemoteMass; }
            set { _aiRemoteMass = value; }
        }


        public int AIAlgorithmIterations
        {
            get { return _aiAlgorithmIterations; }
            set { _aiAlgorithmIterations = value; }
        }
        
        // Debug
        public int PerformanceResolution
        {
            // The only Performance value left out of CopyFrom; the other five Performance settings
            // are copied.
            get { return _performanceResolution; }
            set { _performanceResolution = value; }
        }


        public int PerformanceMonitorMode
        {
            get { return _performanceMonitorMode; }
            set { _performanceMonitorMode = value; }
        }

        public int PerformanceFPSMode
        {
            get { return _performanceFPSMode; }
            set { _performanceFPSMode = value; }
        }


        public bool PerformanceShown
        {
            get { return _performanceShown; }
            set { _performanceShown = value; }
        }


        public bool PerformanceGUIShown
        {
            get { return _performanceGUIShown; }
            set { _performanceGUIShown = value; }
        }

        public bool PerformanceInferVRAM
        {
            get { return _performanceInferVRAM; }
            set { _performanceInferVRAM = value; }
        }

        // Sound & Music
        public float SoundMusicVolume
        {
            // The four volume setters store values as given with no clamping. Defaults are 0.25
            // for music, 0.75 for game, 0.5 for interface and 0.75 for messages.
            get { return _soundMusicVolume; }
            set { _soundMusicVolume = value; }
        }


        public float SoundGameVolume
        {
            get { return _soundGameVolume; }
            set { _soundGameVolume = value; }
        }


        public float SoundInterfaceVolume
        {
            get { return _soundInterfaceVolume; }
            set { _soundInterfaceVolume = value; }
        }


        public float SoundMessagesVolume
        {
            get { return _soundMessagesVolume; }
            set { _soundMessagesVolume = value; }
        }

        // UI
        public bool UIAndroid
        {
            get { return _uiAndroid; }
            set { _uiAndroid = value; }
        }


        public bool UIAndroidShowCursor
        {
            get { return _uiAndroidShowCursor; }
            set { _uiAndroidShowCursor = value; }
        }


        public TouchControlLocation? UITouchLocation
        {
            get { return _uiTouchLocation; }
            set { _uiTouchLocation = value; }
        }

        public bool UITouchMulti
        {
            get { return _uiTouchMulti; }
            set { _uiTouchMulti = value; }
        }


        public bool UIUseConfirmDialogs
        {
            get { return _uiUseConfirmDialogs; }
            set { _uiUseConfirmDialogs = value; }
        }


        public bool UIPromptOnQuit
        {
            get { return _uiPromptOnQuit; }
            set { _uiPromptOnQuit = value; }
        }


        public bool UIUseLevelLoadColors
        {
            get { return _uiUseLevelLoadColors; }
            set { _uiUseLevelLoadColors = value; }
        }


        public bool UIShowSplashScreen
        {
            get { return _uiShowSplashScreen; }
            set { _uiShowSplashScreen = value; }
        }


        public bool UIOpenCHMDirectly
        {
            get { return _uiOpenCHMDirectly; }
            set { _uiOpenCHMDirectly = value; }
        }


        public bool UISetWindowTitle
        {
            get { return _uiSetWindowTitle; }
            set { _uiSetWindowTitle = value; }
        }

        public bool UIShowAdvancedNetworkButtons
        {
            get { return _uiShowAdvancedNetworkButtons; }
            set { _uiShowAdvancedNetworkButtons = value; }
        }


        public bool UIShowGameSaved
        {
            get { return _uiShowGameSaved; }
            set { _uiShowGameSaved = value; }
        }


        public int UIClipCursor
        {
            get { return _uiClipCursor; }
            set { _uiClipCursor = value; }
        }

        // Input
        public float InputMouseSensitivity
        {
            // Read by ApplyXELSettings, which hands it to MouseManager.Sensitivity along with
            // InputApplyMouseSensitivity.
            get { return _inputMouseSensitivity; }
            set { _inputMouseSensitivity = value; }
        }


        public bool InputApplyMouseSensitivity
        {
            get { return _inputApplyMouseSensitivity; }
            set { _inputApplyMouseSensitivity = value; }
        }


        public bool InputCtrlMMute
        {
            get { return _inputCtrlMMute; }
            set { _inputCtrlMMute = value; }
        }


        public bool InputAltEnterFullScreen
        {
            get { return _inputAltEnterFullScreen; }
            set { _inputAltEnterFullScreen = value; }
        }


        public bool InputFilterTiltThumbstick
        {
            // Not transferred by CopyFrom, unlike the other Input settings.
            get { return _inputFilterTiltThumbstick; }
            set { _inputFilterTiltThumbstick = value; }
        }

        // Keyboard
        public Keys InputCancelKey
        {
            get { return _inputCancelKey; }
            set { _inputCancelKey = value; }
        }


        // GamePad
        public Buttons InputCancelButton
        {
            get { return _inputCancelButton; }
            set { _inputCancelButton = value; }
        }


        public Keys InputAcceptKey
        {
            get { return _inputAcceptKey; }
            set { _inputAcceptKey = value; }
        }


        public Keys InputAcceptKey2
        {
            get { return _inputAcceptKey2; }
            set { _inputAcceptKey2 = value; }
        }


        public Buttons InputAcceptButton
        {
            get { return _inputAcceptButton; }
            set { _inputAcceptButton = value; }
        }


        public bool PhysicsAlwaysRegister
        {
            get { return _physicsAlwaysRegister; }
            set { _physicsAlwaysRegister = value; }
        }


        public bool PhysicsUseClasses
        {
            get { return _physicsUseClasses; }
            set { _physicsUseClasses = value; }
        }


        public int PhysicsMaxPasses
        {
            // The one Physics setting CopyFrom leaves out; it defaults to 100.
            get { return _physicsMaxPasses; }
            set { _physicsMaxPasses = value; }
        }


        public bool CombatHUD
        {
            get { return _combatHUD; }
            set { _combatHUD = value; }
        }


        public bool CombatPauseOnFocusLost
        {
            get { return _combatPauseOnFocusLost; }
            set { _combatPauseOnFocusLost = value; }
        }


        public bool CombatShowNegativeTimes
        {
            get { return _combatShowNegativeTimes; }
            set { _combatShowNegativeTimes = value; }
        }


        public bool CombatMouseDisableSleep
        {
            get { return _combatMouseDisableSleep; }
            set { _combatMouseDisableSleep = value; }
        }


        public bool CombatAutoHideMouse
        {
            get { return _combatAutoHideMouse; }
            set { _combatAutoHideMouse = value; }
        }

        public bool CombatHideMouseOnTurn
        {
            get { return _combatHideMouseOnTurn; }
            set { _combatHideMouseOnTurn = value; }
        }


        public double CombatFlashObjectivesTimeMs
        {
            // The one Combat setting CopyFrom skips; it defaults to 1200 ms.
            get { return _combatFlashObjectivesTimeMs; }
            set { _combatFlashObjectivesTimeMs = value; }
        }


        public float CombatScoreOverlayAlpha
        {
            get { return _combatScoreOverlayAlpha; }
            set { _combatScoreOverlayAlpha = value; }
        }


        public bool CombatFriendlyIndicator
        {
            get { return _combatFriendlyIndicator; }
            set { _combatFriendlyIndicator = value; }
        }

        // Networking
        public bool NetCacheLevels
        {
            // Not transferred by CopyFrom, unlike the other networking flags beside it.
            get { return _netCacheLevels; }
            set { _netCacheLevels = value; }
        }


        public bool NetCheckFirewall
        {
            get { return _netCheckFirewall; }
            set { _netCheckFirewall = value; }
        }


        public bool NetMidgameJoins
        {
            get { return _netMidgameJoins; }
            set { _netMidgameJoins = value; }
        }


        public int NetRememberDisconnectedPlayersMode
        {
            get { return _netRememberDisconnectedPlayersMode; }
            set { _netRememberDisconnectedPlayersMode = value; }
        }

        public int? NetMaxPlayers
        {
            get { return _netMaxPlayers; }
            set { _netMaxPlayers = value; }
        }


        public string NetMOTD
        {
            // Its default comes from br.vc in the constructor; CopyFrom does not transfer it.
            get { return _netMOTD; }
            set { _netMOTD = value; }
        }


        public bool NetExpirePacketsServer {
            get { return _netExpirePacketsServer; }
            set { _netExpirePacketsServer = value; }
        }

        public bool NetExpirePacketsClient
        {
            get { return _netExpirePacketsClient; }
            set { _netExpirePacketsClient = value; }
        }

        public float NetZoomOverride
        {
            get { return _netZoomOverride; }
            set { _netZoomOverride = value; }
        }


        public bool NetZoomFocusLocal
        {
            get { return _netZoomFocusLocal; }
            set { _netZoomFocusLocal = value; }
        }


        public int NetChatMaxHistory
        {
            // Defaults to 50 and is not transferred by CopyFrom.
            get { return _netChatMaxHistory; }
            set { _netChatMaxHistory = value; }
        }


        public TimeSpan NetChatFadeInTime
        {
            get { return _netChatFadeInTime; }
            set { _netChatFadeInTime = value; }
        }


        public TimeSpan NetChatStayTime
        {
            get { return _netChatStayTime; }
            set { _netChatStayTime = value; }
        }


        public TimeSpan NetChatFadeOutTime
        {
            get { return _netChatFadeOutTime; }
            set { _netChatFadeOutTime = value; }
        }


        public int NetTCPPort
        {
            get { return _netTCPPort; }
            set { _netTCPPort = value; }
        }


        public int NetUDPPort
        {
            get { return _netUDPPort; }
            set { _netUDPPort = value; }
        }


        public int? NetDiscoveryPort
        {
            get { return _netDiscoveryPort; }
            set { _netDiscoveryPort = value; }
        }

        /// <summary>Base address of the metaserver; NetworkManager takes it as METASERVER_BASE.</summary>
        public string NetMetaserver
        {
            // Not transferred by CopyFrom, so a copy keeps the address it held before the copy, or
            // null after the copying constructor.
            get { return _netMetaserver; }
            set { _netMetaserver = value; }
        }


        public float NetServerSyncRate
        {
            get { return _netServerSyncRate; }
            set { _netServerSyncRate = value; }
        }


        public float NetServerPingTimeMs
        {
            get { return _netServerPingTimeMs; }
            set { _netServerPingTimeMs = value; }
        }


        public float NetServerIdlePingMs
        {
            get { return _netServerIdlePingMs; }
            set { _netServerIdlePingMs = value; }
        }


        public float NetServerIdleDisconnectMs
        {
            get { return _netServerIdleDisconnectMs; }
            set { _netServerIdleDisconnectMs = value; }
        }


        public float NetSmoothCoeff
        {
            get { return _netSmoothCoeff; }
            set { _netSmoothCoeff = value; }
        }


        public float NetSmoothClientObjsCoeff
        {
            get { return _netSmoothClientObjsCoeff; }
            set { _netSmoothClientObjsCoeff = value; }
        }


        public int NetCompressThreshold
        {
            get { return _netCompressThreshold; }
            set { _netCompressThreshold = value; }
        }

        
        /// <summary>
        /// Permitted distance between the times on sequential packets. Increasing this number increases the chances that a queued packet will be sent over sooner.
        /// If set too high, this could cause the server to connect with a passed packets. (Note: changing this could break the game.)
        /// </summary>
        public float NetExpirePacketsTimeMs
        {
            get { return _netExpirePacketsTimeMs; }
            set { _netExpirePacketsTimeMs = value; }
        }


        /// <summary>
        /// When initializing UDP server connection, how long to wait before waiting for more requests from the client.
        /// This equals the time on a new connection when the connection could be lost.
        /// </summary>
        public float NetUDPConnectTimeMs
        {
            get { return _netUDPConnectTimeMs; }
            set { _netUDPConnectTimeMs = value; }
        }


        /// <summary>
        /// When initializing UDP server connection, the number of requests from the client before the connection is valid. 
        /// This effectively sets the duration of the connection and the time for the client to establish a UDP connection.
        /// </summary>
        public int NetUDPConnectTries
        {
            get { return _netUDPConnectTries; }
            set { _netUDPConnectTries = value; }
        }

        /// <summary>
        /// Whether damage should be sent over UDP on the standard server (YargisServer).
        /// </summary>
        public bool NetDamageOverUDP
        {
            get { return _netDamageOverUDP; }
            set { _netDamageOverUDP = value; }
        }

        /// <summary>
        /// How many miliseconds to wait between each new ping. Also controls server sensitivity to pings (so don't make it too small).
        /// </summary>
        public float NetPingTimeMs
        {
            get { return _netPingTimeMs; }
            set { _netPingTimeMs = value; }
        }

        /// <summary>
        /// How many pings to send before settling down to the normal pings sent every NetPingTimeMs mSec.
        /// </summary>
        public int NetPingInitCount
        {
            get { return _netPingInitCount; }
            set { _netPingInitCount = value; }
        }

        /// <summary>
        /// How many miliseconds to wait between each new ping before settling down to the normal pings about every NetPingTimeMs mSec.
        /// The pings will vary slightly with this number, but the average will not (as much).
        /// </summary>
        public float NetPingInitTimeMs
        {
            get { return _netPingInitTimeMs; }
            set { _netPingInitTimeMs = value; }
        }

        /// <summary>
        /// How many miliseconds to wait for a response for a ping before declaring it lost/timed-out.
        /// </summary>
        public float NetPingTimeoutMs
        {
            get { return _netPingTimeoutMs; }
            set { _netPingTimeoutMs = value; }
        }

        /// <summary>
        /// Whether to use the stopwatch used by XEL on game time instead of the pinging algorithm found in YargisServer.
        /// </summary>
        public bool NetPingStopwatch
        {
            get { return _netPingStopwatch; }
            set { _netPingStopwatch = value; }
        }

        // Graphics
        public int GraphicsPreset
        {
            // SetHighestResolution overwrites this with 3 on HiDef devices and 1 on any other
            // profile.
            get { return _graphicsPreset; }
            set { _graphicsPreset = value; }
        }


        /// <summary>
        /// Set as nullable to allow for defaults. Use the bool-getter Graphics3Screen to correctly get the value of whether or not use a 3-monitor setup.
        /// </summary>
        public bool? Graphics3ScreenOverride
        {
            get { return _graphics3ScreenOverride; }
            set { _graphics3ScreenOverride = value; }
        }


        /// <summary>
        /// Returns whether or not 3-Screen rendering is to be used. Without an override, 3-Screen rendering is only used if the screen width is larger than the maximum texture size.
        /// </summary>
        public bool Graphics3Screen
        {
            get
            {
                // Reads the override once into a local; a non-null value wins outright.
                bool? over = Graphics3ScreenOverride;
                if (over != null)
                {
                    return Graphics3ScreenOverride.Value;
                }
                else
                {
                    // Without an override the width decides. On a HiDef device the limit is 4096,
                    // so 5760 gives true and 1920 false; on other profiles the limit is 2048. With
                    // no device the limit is 0, and any positive width returns true.
                    return (GraphicsWidth > GetMaxTextureSize());
                }
            }
        }


        public bool GraphicsShowAllResolutions
        {
            // When true, GetDisplayResolutions returns every adapter mode unfiltered.
            get { return _graphicsShowAllResolutions; }
            set { _graphicsShowAllResolutions = value; }
        }


        public bool GraphicsVSync
        {
            get { return _graphicsVSync; }
            set { _graphicsVSync = value; }
        }


        public static double? GraphicsMaxFrameRateDefault
        {
            get
            {
                // Static, so it is usable before any instance exists; the constructor reads it for
                // the initial frame cap.
                if (!System.Diagnostics.Stopwatch.IsHighResolution) return null;
                return 100;
            }
        }


        /// <summary>
        /// Null is a valid stored value here, as the stopwatch-dependent default shows.
        /// </summary>
        public double? GraphicsMaxFrameRate
        {
            get { return _graphicsMaxFrameRate; }
            set { _graphicsMaxFrameRate = value; }
        }


        public int GraphicsWidth
        {
            // Compared against GetMaxTextureSize by Graphics3Screen and ApplyGraphicsSettings.
            // Widths above the limit turn on three-screen mode and disable SMAA and
            // post-processing.
            get { return _graphicsWidth; }
            set { _graphicsWidth = value; }
        }


        public int GraphicsHeight
        {
            get { return _graphicsHeight; }
            set { _graphicsHeight = value; }
        }


        public SurfaceFormat GraphicsFormat
        {
            get { return _graphicsFormat; }
            set { _graphicsFormat = value; }
        }


        public SurfaceFormat GraphicsXelFormat
        {
            // Pushed to XEL.GraphicsManager.PreferredSurfaceFormat by ApplyXELSettings, separately
            // from GraphicsFormat, which goes to the back buffer; CopyFrom does not copy it.
            get { return _graphicsXelFormat; }
            set { _graphicsXelFormat = value; }
        }


        public bool GraphicsFullScreen
        {
            get { return _graphicsFullScreen; }
            set { _graphicsFullScreen = value; }
        }


        public bool GraphicsPerformCulling
        {
            get { return _graphicsPerformCulling; }
            set { _graphicsPerformCulling = value; }
        }


        public float? GraphicsParticles
        {
            get { return _graphicsParticles; }
            set { _graphicsParticles = value; }
        }


        public bool GraphicsMultiSampling
        {
            get { return _graphicsMultiSampling; }
            set { _graphicsMultiSampling = value; }
        }


        public int GraphicsMultiSamplingCount
        {
            get { return _graphicsMultiSamplingCount; }
            set { _graphicsMultiSamplingCount = value; }
        }


        public int GraphicsSMAA
        {
            get { return _graphicsSMAA; }
            set { _graphicsSMAA = value; }
        }


        public int GraphicsSMAAGUIMode
        {
            get { return _graphicsSMAAGUIMode; }
            set { _graphicsSMAAGUIMode = value; }
        }


        /// <summary>
        /// Shared by both chains in ApplyGraphicsSettings, so world and GUI always get the same
        /// SMAA preset.
        /// </summary>
        public SMAA.Preset GraphicsSMAAPreset
        {
            get { return _graphicsSMAAPreset; }
            set { _graphicsSMAAPreset = value; }
        }


        public int GraphicsPostProcess
        {
            get { return _graphicsPostProcess; }
            set { _graphicsPostProcess = value; }
        }


        public int GraphicsPostProcessGUI
        {
            get { return _graphicsPostProcessGUI; }
            set { _graphicsPostProcessGUI = value; }
        }


        public PresentInterval GraphicsPresentInterval
        {
            // Written straight to the device's PresentationParameters in ApplyGraphicsSettings,
            // before any mode change is applied.
            get { return _graphicsPresentInterval; }
            set { _graphicsPresentInterval = value; }
        }


        public float GraphicsNear
        {
            get { return _graphicsNear; }
            set { _graphicsNear = value; }
        }


        public float GraphicsFar
        {
            get { return _graphicsFar; }
            set { _graphicsFar = value; }
        }

        public bool GraphicsZFighterEnable
        {
            get { return _graphicsZFighterEnable; }
            set { _graphicsZFighterEnable = value; }
        }


        public float GraphicsZFighterOffset
        {
            get { return _graphicsZFighterOffset; }
            set { _graphicsZFighterOffset = value; }
        }


        public float GraphicsZFighterMax
        {
            get { return _graphicsZFighterMax; }
            set { _graphicsZFighterMax = value; }
        }


        public bool UseTeamBackgroundColors
        {
            // Not set by the parameterless constructor, so it starts false; CopyFrom does copy it,
            // inside the Graphics group.
            get { return _useTeamBackgroundColors; }
            set { _useTeamBackgroundColors = value; }
        }

        public int NewsLastShown
        {
            // Not transferred by CopyFrom, so a copy keeps its earlier value.
            get { return _newsLastShown; }
            set { _newsLastShown = value; }
        }

        /// <summary>
        /// Whether at least 1 GamePad is connected.
        /// </summary>
        public static bool HasGamePad
        {
            get
            {
                // Checks gamepad slots One to Four in order and stops at the first connected one;
                // it returns false only when all four report disconnected.
                GamePadState gamePad1State = GamePad.GetState(PlayerIndex.One);
                if (gamePad1State.IsConnected) return true;
                GamePadState gamePad2State = GamePad.GetState(PlayerIndex.Two);
                if (gamePad2State.IsConnected) return true;
                GamePadState gamePad3State = GamePad.GetState(PlayerIndex.Three);
                if (gamePad3State.IsConnected) return true;
                GamePadState gamePad4State = GamePad.GetState(PlayerIndex.Four);
                if (gamePad4State.IsConnected) return true;
                return false;
            }
        }


        #endregion

        #region I: Instance Methods

        #region A: Checks

        /// <summary>
        /// Enables one to see the value of the private bool, set in DetermineFirstRun().
        /// </summary>
        public bool IsFirstRun()
        {
            // Has no side effects; call DetermineFirstRun first, or this stays false.
            return _isFirstRun;
        }


        /// <summary>
        /// Sets this.GameVersion to the version of the game
        /// </summary>
        public void SetVersionNumber()
        {
            // Uses the assembly containing GameSettings; Version.ToString gives all four parts,
            // such as 1.2.0.0.
            this.GameVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }


        /// <summary>
        /// Determines if this is the first time the game has been run. Can be used for introductory tutorials, programs, or settings.
        /// </summary>
        /// <returns>The bool saved in the class.</returns>
        public bool DetermineFirstRun()
        {
            // True only when the global player store is empty. The result is cached for IsFirstRun
            // and is not recomputed when players are added later.
            _isFirstRun = (Global.PlayersStore.Count == 0);
            return _isFirstRun;
        }

        /// <summary>
        /// For things like determining how many 3-screens to draw, whether they must be multi-textured, etc.
        /// </summary>
        public static int GetMaxTextureSize()
        {
            // Without a device the limit is 0, which makes Graphics3Screen true for any positive
            // width and leaves GetDisplayResolutions' filtered list empty.
            if (XEL.Xel.Graphics.Device == null) return 0;
            // HiDef maps to 4096 and every other profile to 2048. The profile comes from the
            // global XEL device, not from the device passed to the resolution methods.
            switch (XEL.Xel.Graphics.Device.GraphicsProfile)
            {
                case GraphicsProfile.HiDef:
                    return 4096;
                default:
                    return 2048;
            }
        }




        #endregion
        #region G: Getters

        /// <summary>
        /// Gets the possible display resolutions. Unless all resolutions are to be shown, it removes all resolutions with a width of less than 1000
        /// or a height of less than 700, resolutions with pixel formats other than 4-byte (8-bits per pixel for each color channel and the alpha channel),
        /// and resolutions larger than three maximum-size textures wide or one high.
        /// </summary>
        public List<DisplayMode> GetDisplayResolutions(GraphicsDevice device)
        {
            // The filters run in order: a 1000×700 minimum, Color format only, then at most three
            // texture widths by one texture height. On HiDef that caps modes at 12288×4096,
            // otherwise at 6144×2048. The limit is re-read from the global device for every mode,
            // while the modes come from the device argument.
            if (GraphicsShowAllResolutions) return device.Adapter.SupportedDisplayModes.ToList();
            else return device.Adapter.SupportedDisplayModes
                .Where(a => a.Width >= 1000 && a.Height >= 700)
                .Where(a => a.Format == SurfaceFormat.Color)
                .Where(a => a.Width <= GetMaxTextureSize() * 3 && a.Height <= GetMaxTextureSize())
                .ToList();
        }


        /// <summary>
        /// Gets the highest resolution, if it finds one.
        /// </summary>
        public DisplayMode GetHighestResolution(GraphicsDevice device)
        {
            // Works on a fresh list from GetDisplayResolutions, so sorting does not reorder the
            // adapter's collection.
            var modes = GetDisplayResolutions(device);
            // Sorts format descending, then width ascending, then height ascending, so the last
            // entry has the lowest format value and, within it, the greatest width and then
            // height. For 1280×1024, 1920×1080 and 1920×1200 in Color, the last is 1920×1200.
            modes.Sort((a, b) =>
                {
                    if (a.Format != b.Format) return a.Format.CompareTo(b.Format) * -1;
                    if (a.Width != b.Width) return a.Width.CompareTo(b.Width);
                    if (a.Height != b.Height) return a.Height.CompareTo(b.Height);
                    return 0;
                });
            // Null when no mode survives filtering, which SetHighestResolution checks for.
            if (modes.Count > 0) return modes[modes.Count - 1];
            return null;
        }


        /// <summary>
        /// Only changes stored settings; nothing reaches the engine until ApplyGraphicsSettings
        /// runs.
        /// </summary>
        public void SetHighestResolution(GraphicsDevice device)
        {
            var res = GetHighestResolution(device);
            // With no usable mode the previous size and format stay, but the quality preset below
            // is still applied.
            if (res != null)
            {
                GraphicsWidth = res.Width;
                GraphicsHeight = res.Height;
                GraphicsFormat = res.Format;
            } 
            // HiDef gets preset 3 with SMAA and post-processing on (1, 1, GUI 2); any other
            // profile gets preset 1 with all three off.
            switch (device.GraphicsProfile)
            {
                case GraphicsProfile.HiDef:
                    GraphicsPreset = 3;
                    GraphicsSMAA = 1;
                    GraphicsPostProcess = 1;
                    GraphicsPostProcessGUI = 2;
                    break;
                default:
                    GraphicsPreset = 1;
                    GraphicsSMAA = 0;
                    GraphicsPostProcess = 0;
                    GraphicsPostProcessGUI = 0;
                    break;
            }
        }

        #endregion
        #region Z: Misc

        /// <summary>
        /// Pushes mouse and surface-format options into XEL statics. Particle performance is set
        /// only when Global.Particles exists, so a call made before particles are created skips
        /// that part.
        /// </summary>
        public void ApplyXELSettings()
        {
            XEL.Input.MouseManager.ApplySensitivity = InputApplyMouseSensitivity;
            XEL.Input.MouseManager.Sensitivity = InputMouseSensitivity;
            XEL.GraphicsManager.PreferredSurfaceFormat = GraphicsXelFormat;
            if (Global.Particles != null)
            {
                // A stored value such as 0.5 is passed through unchanged; null falls back to 1.
                if (GraphicsParticles != null)
                {
                    Global.Particles.SetPerformance(GraphicsParticles.Value);
                }
                else
                {
                    Global.Particles.SetPerformance(1f);
                }
            }
        }


        /// <summary>
        /// Writes one threshold into both the default UDP client settings and the default UDP
        /// server settings.
        /// </summary>
        public void ApplyPlazSharpSettings()
        {
            Yargis.Network.DefaultNetworkSettings.DefaultUDPClientSettings.UDPClient_CompressThreshold = NetCompressThreshold;
            Yargis.Network.DefaultNetworkSettings.DefaultUDPServerSettings.UDPServer_CompressThreshold = NetCompressThreshold;
        }

        /// <summary>
        /// Clamps options the current device cannot support, then pushes size, format, fullscreen,
        /// vsync and multisampling to XEL. It applies a mode change when forceModeChange is true or
        /// multisampling changed, then resizes the world and GUI post-processing chains.
        /// </summary>
        public void ApplyGraphicsSettings(bool forceModeChange)
        {
            // Exceptions anywhere in the sequence are caught here and the method returns; values
            // already pushed before the exception remain in effect.
            try
            {
                // When the width exceeds one texture, for example 5760 on HiDef with its 4096
                // limit, SMAA and post-processing are switched off for both world and GUI. The
                // stored settings themselves change, not only what is applied.
                if (GraphicsWidth > GetMaxTextureSize())
                {
                    // The |= can only turn multisampling on: SMAA 1 makes it true, and a value
                    // already true stays true.
                    GraphicsMultiSampling |= (GraphicsSMAA > 0);
                    GraphicsSMAA = 0;
                    GraphicsSMAAGUIMode = 0;
                    GraphicsPostProcess = 0;
                    GraphicsPostProcessGUI = 0;
                }
                // Stored as floats on XEL; they are read back as ints for the viewport after a
                // mode change.
                XEL.Xel.Graphics.ScreenWidth = (float)GraphicsWidth;
                XEL.Xel.Graphics.ScreenHeight = (float)GraphicsHeight;
                // The back-buffer format uses GraphicsFormat, which SetHighestResolution copies
                // from the chosen display mode.
                XEL.Xel.Graphics.DeviceManager.PreferredBackBufferFormat = GraphicsFormat;
                XEL.Xel.Graphics.FullScreen = GraphicsFullScreen;
                XEL.Xel.Graphics.VSync = GraphicsVSync;
                // These two go straight into the device's current PresentationParameters, ahead of
                // ApplySettings.
                XEL.Xel.Graphics.Device.PresentationParameters.PresentationInterval = GraphicsPresentInterval;
                XEL.Xel.Graphics.Device.PresentationParameters.MultiSampleCount = GraphicsMultiSamplingCount;
                // A multisampling change forces a mode change whatever the caller passed; the
                // comparison must run before the new value is assigned below.
                if (GraphicsMultiSampling != XEL.Xel.Graphics.MultiSampling)
                    forceModeChange = true;
                XEL.Xel.Graphics.MultiSampling = GraphicsMultiSampling;
                // A separate try, so that a failed mode change still lets the post-processing
                // chains below receive the new size.
                try
                {
                    if (forceModeChange) 
                    {
                        XEL.Xel.Graphics.ApplySettings();
                        // After applying, the viewport is reset to cover the whole new screen from
                        // the origin.
                        XEL.Xel.Graphics.Device.Viewport = new Viewport(0, 0, (int)XEL.Xel.Graphics.ScreenWidth, (int)XEL.Xel.Graphics.ScreenHeight);
                    }
                }
                catch { }

                // Each chain is updated only if it exists. The world chain gets GraphicsSMAA and
                // GraphicsPostProcess, and the GUI chain gets GraphicsSMAAGUIMode and
                // GraphicsPostProcessGUI.
                if (Global.Game.worldChain != null)
                    Global.Game.worldChain.ApplyNewSettings(GraphicsWidth, GraphicsHeight, GraphicsSMAA, GraphicsSMAAPreset, GraphicsPostProcess);
                if (Global.Game.guiChain != null)
                    Global.Game.guiChain.ApplyNewSettings(GraphicsWidth, GraphicsHeight, GraphicsSMAAGUIMode, GraphicsSMAAPreset, GraphicsPostProcessGUI);
            }
            catch { }
        }

        /// <summary>
        /// Copies from the specified settings into here.
        /// </summary>
        public void CopyFrom(GameSettings toCopy)
        {
            #region Copying

            // Debug
            PerformanceFPSMode = toCopy.PerformanceFPSMode;
            // Assigns through the setters from toCopy, so a null argument throws on the first
            // read. Members not listed keep this instance's current values, including GameVersion,
            // NetCacheLevels, NetMaxPlayers, NetMOTD, NetChatMaxHistory, NetMetaserver,
            // GraphicsXelFormat, InputFilterTiltThumbstick, CombatFlashObjectivesTimeMs,
            // PhysicsMaxPasses, PerformanceResolution, NewsLastShown and the public fields.
            PerformanceMonitorMode = toCopy.PerformanceMonitorMode;
            PerformanceShown = toCopy.PerformanceShown;
            PerformanceGUIShown = toCopy.PerformanceGUIShown;
            PerformanceInferVRAM = toCopy.PerformanceInferVRAM;
            cheatAnywhere = toCopy.cheatAnywhere;
            cheatKeys = toCopy.cheatKeys;

            // AI Settings
            AIRemoteMass = toCopy.AIRemoteMass;
            AIMassCutoff = toCopy.AIMassCutoff;
            AIAlgorithmIterations = toCopy.AIAlgorithmIterations;

            // Sound
            SoundMusicVolume = toCopy.SoundMusicVolume;
            SoundGameVolume = toCopy.SoundGameVolume;
            SoundInterfaceVolume = toCopy.SoundInterfaceVolume;
            SoundMessagesVolume = toCopy.SoundMessagesVolume;

            // Network settings
            NetCheckFirewall = toCopy.NetCheckFirewall;
            NetMidgameJoins = toCopy.NetMidgameJoins;
            NetRememberDisconnectedPlayersMode = toCopy.NetRememberDisconnectedPlayersMode;
            NetExpirePacketsClient = toCopy.NetExpirePacketsClient;
            NetExpirePacketsServer = toCopy.NetExpirePacketsServer;
            NetZoomOverride = toCopy.NetZoomOverride;
            NetZoomFocusLocal = toCopy.NetZoomFocusLocal;
            NetChatFadeInTime = toCopy.NetChatFadeInTime;
            NetChatStayTime = toCopy.NetChatStayTime;
            NetChatFadeOutTime = toCopy.NetChatFadeOutTime;
            NetTCPPort = toCopy.NetTCPPort;
            NetUDPPort = toCopy.NetUDPPort;
            NetDiscoveryPort = toCopy.NetDiscoveryPort;
            NetServerSyncRate = toCopy.NetServerSyncRate;
            NetServerPingTimeMs = toCopy.NetServerPingTimeMs;
            NetServerIdlePingMs = toCopy.NetServerIdlePingMs;
            NetServerIdleDisconnectMs = toCopy.NetServerIdleDisconnectMs;
            NetCompressThreshold = toCopy.NetCompressThreshold;
            NetExpirePacketsTimeMs = toCopy.NetExpirePacketsTimeMs;
            NetUDPConnectTimeMs = toCopy.NetUDPConnectTimeMs;
            NetUDPConnectTries = toCopy.NetUDPConnectTries;
            NetSmoothCoeff = toCopy.NetSmoothCoeff;
            NetSmoothClientObjsCoeff = toCopy.NetSmoothClientObjsCoeff;
            NetDamageOverUDP = toCopy.NetDamageOverUDP;
            NetPingTimeMs = toCopy.NetPingTimeMs;
            NetPingInitCount = toCopy.NetPingInitCount;
            NetPingInitTimeMs = toCopy.NetPingInitTimeMs;
            NetPingTimeoutMs = toCopy.NetPingTimeoutMs;
            NetPingStopwatch = toCopy.NetPingStopwatch;

            // UI Settings
            UIAndroid = toCopy.UIAndroid;
            UIAndroidShowCursor = toCopy.UIAndroidShowCursor;
            UITouchLocation = toCopy.UITouchLocation;
            UITouchMulti = toCopy.UITouchMulti;
            UIUseConfirmDialogs = toCopy.UIUseConfirmDialogs;
            UIPromptOnQuit = toCopy.UIPromptOnQuit;
            UIOpenCHMDirectly = toCopy.UIOpenCHMDirectly;
            UIShowSplashScreen = toCopy.UIShowSplashScreen;
            UIUseLevelLoadColors = toCopy.UIUseLevelLoadColors;
            UISetWindowTitle = toCopy.UISetWindowTitle;
            UIShowAdvancedNetworkButtons = toCopy.UIShowAdvancedNetworkButtons;
            UIShowGameSaved = toCopy.UIShowGameSaved;
            UIClipCursor = toCopy.UIClipCursor;

            // Graphics Settings
            GraphicsPreset = toCopy.GraphicsPreset;
            GraphicsParticles = toCopy.GraphicsParticles;
            GraphicsVSync = toCopy.GraphicsVSync;
            GraphicsMaxFrameRate = toCopy.GraphicsMaxFrameRate;
            Graphics3ScreenOverride = toCopy.Graphics3ScreenOverride;
            GraphicsShowAllResolutions = toCopy.GraphicsShowAllResolutions;
            // Width, height and format are copied together, but nothing is resized until
            // ApplyGraphicsSettings is called on the result.
            GraphicsWidth = toCopy.GraphicsWidth;
            GraphicsHeight = toCopy.GraphicsHeight;
            GraphicsFormat = toCopy.GraphicsFormat;
            GraphicsFullScreen = toCopy.GraphicsFullScreen;
            GraphicsPerformCulling = toCopy.GraphicsPerformCulling;
            GraphicsMultiSampling = toCopy.GraphicsMultiSampling;
            GraphicsMultiSamplingCount = toCopy.GraphicsMultiSamplingCount;
            GraphicsSMAA = toCopy.GraphicsSMAA;
            GraphicsSMAAGUIMode = toCopy.GraphicsSMAAGUIMode;
            GraphicsSMAAPreset = toCopy.GraphicsSMAAPreset;
            GraphicsPostProcess = toCopy.GraphicsPostProcess;
            GraphicsPostProcessGUI = toCopy.GraphicsPostProcessGUI;
            GraphicsPresentInterval = toCopy.GraphicsPresentInterval;
            GraphicsNear = toCopy.GraphicsNear;
            GraphicsFar = toCopy.GraphicsFar;
            GraphicsZFighterEnable = toCopy.GraphicsZFighterEnable;
            GraphicsZFighterOffset = toCopy.GraphicsZFighterOffset;
            GraphicsZFighterMax = toCopy.GraphicsZFighterMax;
            UseTeamBackgroundColors = toCopy.UseTeamBackgroundColors;

            // Input Settings
            InputMouseSensitivity = toCopy.InputMouseSensitivity;
            InputApplyMouseSensitivity = toCopy.InputApplyMouseSensitivity;
            InputCancelKey = toCopy.InputCancelKey;
            InputCancelButton = toCopy.InputCancelButton;
            InputAcceptKey = toCopy.InputAcceptKey;
            InputAcceptKey2 = toCopy.InputAcceptKey2;
            InputAcceptButton = toCopy.InputAcceptButton;
            InputCtrlMMute = toCopy.InputCtrlMMute;
            InputAltEnterFullScreen = toCopy.InputAltEnterFullScreen;

            // Combat Settings
            CombatHUD = toCopy.CombatHUD;
            CombatPauseOnFocusLost = toCopy.CombatPauseOnFocusLost;
            CombatShowNegativeTimes = toCopy.CombatShowNegativeTimes;
            CombatMouseDisableSleep = toCopy.CombatMouseDisableSleep;
            CombatAutoHideMouse = toCopy.CombatAutoHideMouse;
            CombatHideMouseOnTurn = toCopy.CombatHideMouseOnTurn;
            CombatScoreOverlayAlpha = toCopy.CombatScoreOverlayAlpha;
            CombatFriendlyIndicator = toCopy.CombatFriendlyIndicator;

            // Physics Settings
            PhysicsAlwaysRegister = toCopy.PhysicsAlwaysRegister;
            PhysicsUseClasses = toCopy.PhysicsUseClasses;

            #endregion
        }

        #endregion
        #endregion
    }
}
