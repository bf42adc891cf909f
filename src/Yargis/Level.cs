/*
 * Holds everything a playable map defines: entity templates and placed entities, Lua hooks for
 * game events, default rules, team and story flags, objectives, physics grid size and camera
 * settings. A level is either built with defaults or copied from another level, optionally with
 * its entity lists. The static loaders read it from JSON and then run OnDeserialize. StartGame and
 * StartRound are meant to run before Update is called each frame. StartRound scales the borders
 * and the session's entities by the rules' scale factor and runs the OnEnter script. EndGame runs
 * the OnLeave script when the active player has won.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Yargis.Components;
using DPSF;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using NLua;
using PlazSharp.Serialization;
using CoreClasses;

namespace Yargis
{
    /// <summary>
    /// Implements IGameSerializable, so after loading, OnDeserialize must run before the entity
    /// lists are used. The static loaders below do this for the caller except Load.
    /// </summary>
    public class Level : IGameSerializable
    {
        /// <summary>
        /// All entity templates in the level.
        /// </summary>
        [Description("All entity templates in the level.")]
        public EntityList Types;

        /// <summary>
        /// All entities in the level.
        /// </summary>
        [Description("All entities in the level.")]
        public EntityList Objects;

        /// <summary>
        /// The value -1 is the default. The copy constructor carries it over, and _isOverworld
        /// reads it.
        /// </summary>
        protected internal int _singlePlayerLevel = -1;
        /// <summary>
        /// True only when _singlePlayerLevel is exactly 0, so the default of -1 is not the
        /// overworld.
        /// </summary>
        protected internal bool _isOverworld { get { return _singlePlayerLevel == 0; } }

        public Level()
        {
            // Every hook gets its own empty runner, so Run and copying never meet a null hook.
            OnEnter = new LuaRunner();
            OnLeave = new LuaRunner();
            OnKill = new LuaRunner();
            OnDeath = new LuaRunner();
            OnUpdate = new LuaRunner();
            OnTimeLimitExpired = new LuaRunner();
            OnPlayerSpawn = new LuaRunner();

            // Default play space. Borders is a value type (it is used as Borders?), so later
            // assignments copy it.
            Borders = new Borders(3000, -3000, 2500, -2500);
            // A new level's preview starts at version 1 and is set to regenerate its image and
            // bump its version automatically.
            Preview = new GamePreview() { AutoGenerateLevelPreview = true, AutoIncrementVersion = true, Version = 1 };
            Rules = GameRules.Default;
            // Null means no team limit, and for TeamWinsOnTimeEnd it means the round does not end
            // automatically when time runs out.
            MaximumNumberOfTeams = null;
            TeamWinsOnTimeEnd = null;
            StoryMode = false;
            SinglePlayer = false;
            Objectives = new ObjectiveList();
            zoomFocusTemplates = new List<string>();
            zoomFocusObjectIDs = new List<Guid>();
            zoomFocusPlayerShips = true;
            zoomOverride = null;
            zoomPreventUserChange = false;
            zoomMax = null;
            zoomMin = 500;
            zoomBufferFactor = 15;
            // The camera starts above the origin at height (Z) 2000, with no maximum height and a
            // minimum of 500.
            zoomStartLocation = new Vector3(0, 0, 2000);
            Objects = new EntityList();
            Types = new EntityList();
            AllowFFTeamKillLogic = false;
            AllowEveryoneKillLogic = false;
            // These go through the property setters, which throw for values of 0 or less; 100
            // passes.
            GridWidth = 100;
            GridHeight = 100;
        }

        /// <summary>
        /// Copies a level including its templates and entities.
        /// </summary>
        public Level(Level o)
            : this(o, true)
        {
        }

        /// <summary>
        /// Builds a separate copy. Hooks, preview, rules, objectives and camera lists are rebuilt
        /// from the source, so editing the copy does not change them in the source.
        /// PreScaledBorders is not copied, so the copy treats its current Borders as unscaled at
        /// its first scaled StartRound.
        /// </summary>
        public Level(Level o, bool copyObjects)
        {
            OnEnter = new LuaRunner(o.OnEnter);
            OnLeave = new LuaRunner(o.OnLeave);
            OnKill = new LuaRunner(o.OnKill);
            OnDeath = new LuaRunner(o.OnDeath);
            OnUpdate = new LuaRunner(o.OnUpdate);
            OnTimeLimitExpired = new LuaRunner(o.OnTimeLimitExpired);
            OnPlayerSpawn = new LuaRunner(o.OnPlayerSpawn);

            Borders = o.Borders;
            Preview = new GamePreview(o.Preview);
            Rules = new GameRules(o.Rules);
            MaximumNumberOfTeams = o.MaximumNumberOfTeams;
            TeamWinsOnTimeEnd = o.TeamWinsOnTimeEnd;
            StoryMode = o.StoryMode;
            SinglePlayer = o.SinglePlayer;
            Objectives = new ObjectiveList(o.Objectives);
            Briefing = o.Briefing;
            // New lists so that adding focus targets to the copy leaves the source's lists
            // untouched.
            zoomFocusTemplates = new List<string>(o.zoomFocusTemplates);
            zoomFocusObjectIDs = new List<Guid>(o.zoomFocusObjectIDs);
            zoomFocusPlayerShips = o.zoomFocusPlayerShips;
            zoomOverride = o.zoomOverride;
            zoomPreventUserChange = o.zoomPreventUserChange;
            zoomMax = o.zoomMax;
            zoomMin = o.zoomMin;
            zoomBufferFactor = o.zoomBufferFactor;
            zoomStartLocation = o.zoomStartLocation;
            // Passing false keeps all settings and scripts but gives the copy empty template and
            // entity lists.
            if (copyObjects)
            {
                Objects = o.Objects.CreateInstancesPreserveID();
                try
                {
                    // The flag is raised only while the templates are copied, and not for Objects
                    // above. The finally block lowers it even if copying throws, so later entity
                    // creation does not see it still set.
                    ParticleTemplate.CreatingTypes = true;
                    Types = o.Types.CreateInstancesPreserveID();
                }
                finally
                {
                    ParticleTemplate.CreatingTypes = false;
                }
            }
            else
            {
                Objects = new EntityList();
                Types = new EntityList();
            }

            AllowFFTeamKillLogic = o.AllowFFTeamKillLogic;
            AllowEveryoneKillLogic = o.AllowEveryoneKillLogic;
            _singlePlayerLevel = o._singlePlayerLevel;
            GridWidth = o.GridWidth;
            GridHeight = o.GridHeight;
        }

        /// <summary>
        /// Borders of the official play space.  Entities may be positioned outside of this space (recommended to not run collisions on them.)
        /// </summary>
        [Description("Borders of the official play space. Entities may be positioned outside of this space (recommended to not run collisions on them.)")]
        public Borders Borders { get; set; }

        /// <summary>
        /// Pre-scaled (by the map settings) borders. Used internally to revert to the original settings loaded from the level.
        /// </summary>
        [Browsable(false), DefaultValue(null)]
        public Borders? PreScaledBorders { get; set; }

        /// <summary>
        /// Fired when a round starts.
        /// </summary>
        [Description("Fired when a round starts."), Category("Logic")]
        public LuaRunner OnEnter { get; set; }

        /// <summary>
        /// Fired when the game ends, and the current active player won.
        /// </summary>
        [Description("Fired when the game ends, and the current active player won."), Category("Logic")]
        public LuaRunner OnLeave { get; set; }

        /// <summary>
        /// Fired when an object kills. this() is set to the entity that killed, target() is the now dead entity.
        /// </summary>
        [Description("Fired when an object kills. this() is set to the entity that killed, target() is the now dead entity."), Category("Logic")]
        public LuaRunner OnKill { get; set; }

        /// <summary>
        /// Fired when an object dies. this() is set to the HP Component of the now dead entity.
        /// </summary>
        [Description("Fired when an object dies. this() is set to the HP Component of the now dead entity."), Category("Logic")]
        public LuaRunner OnDeath { get; set; }

        /// <summary>
        /// Fired every update.
        /// </summary>
        [Description("Fired every update."), Category("Logic")]
        public LuaRunner OnUpdate { get; set; }

        /// <summary>
        /// Fired when the time limit expires.
        /// </summary>
        [Description("Fired when the time limit expires."), Category("Logic")]
        public LuaRunner OnTimeLimitExpired { get; set; }

        /// <summary>
        /// Fired when a player spawns. this() is set to the player, target() is the player's new ship.
        /// </summary>
        [Description("Fired when a player spawns. this() is set to the player, target() is the player's new ship."), Category("Logic")]
        public LuaRunner OnPlayerSpawn { get; set; }

        [DefaultValue(false), Category("Logic"), Description("If true, kills made by the same team will cause the killed action to fire.")]
        public bool AllowFFTeamKillLogic { get; set; }
        [DefaultValue(false), Category("Logic"), Description("If true, kills made by the natural causes cause the killed action to fire.")]
        public bool AllowEveryoneKillLogic { get; set; }

        [Browsable(false)]
        public GamePreview Preview { get; set; }

        [Description("Default rules for running this level. These will be overwritten by user settings and overwritten by internal single player settings.")]
        public GameRules Rules { get; set; }
        [DefaultValue(null)]
        [Description("Maximum team ID. (i.e. 1 for only one team selectable.) Values less than 1 are illegal. Not set for no limit.")]
        public long? MaximumNumberOfTeams { get; set; }
        [Description("Which team will win if the time runs out. -1 to award win to the Nobody team. Blank to not automatically end the round."), DefaultValue(null)]
        public long? TeamWinsOnTimeEnd { get; set; }
        [DefaultValue(false), Category("Story/Single Player"), Description("If true, the game will default to all players being on the same team.")]
        public bool StoryMode { get; set; }
        [Description("If true, the level is part of the single player campaign."), Category("Story/Single Player"), DefaultValue(false)]
        public bool SinglePlayer { get; set; }

        [IDEditorListIgnore, Description("List of positive and negative objectives, to win or lose level. Also may contain non scoring objectives.")]
        public ObjectiveList Objectives { get; set; }

        [EditorMultiLineString, Description("Mission briefing shown to the player at the start of single player levels. (Shown with ShowBriefing() Lua call.)")]
        public string Briefing { get; set; }

        /// <summary>
        /// Grid width for physics.  If modified after a game has started, results are unknown.
        /// </summary>
        [Category("Physics"), DefaultValue(100), Description("Width of each grid space for physics and AI navigation.")]
        public int GridWidth 
        {
            get { return _gridWidth; }
            set
            {
                // For example, setting 0 or -5 throws ArgumentException and keeps the previous
                // width.
                if (value <= 0) throw new ArgumentException("Grid width must be greater than zero.", "value");
                _gridWidth = value;
            }
        }
        /// <summary>
        /// Grid height for physics.  If modified after a game has started, results are unknown.
        /// </summary>
        [Category("Physics"), DefaultValue(100), Description("Height of each grid space for physics and AI navigation.")]
        public int GridHeight
        {
            get { return _gridHeight; }
            set
            {
                if (value <= 0) throw new ArgumentException("Grid height must be greater than zero.", "value");
                _gridHeight = value;
            }
        }

        [Category("Zoom/Camera"), Description("Object types the camera will focus on.")]
        public List<string> zoomFocusTemplates { get; set; }
        /// <summary>
        /// Marked IgnoreDataMember, so data-contract-aware serialization skips these IDs. The copy
        /// constructor still copies them.
        /// </summary>
        [IgnoreDataMember]
        [Category("Zoom/Camera"), Description("Objects the camera will focus on.")]
        public List<Guid> zoomFocusObjectIDs { get; set; }
        [DefaultValue(true), Category("Zoom/Camera"), Description("If true, camera will focus on all player ships.")]
        public bool zoomFocusPlayerShips { get; set; }
        [Category("Zoom/Camera"), Description("Override for camera height (Z) - enabling this will disable the automatic zoomer, allowing the user to change to zoom level manually unless zoomPreventUserChange is enabled.")]
        public int? zoomOverride { get; set; }
        [DefaultValue(false), Category("Zoom/Camera"), Description("Prevent the user from changing the zoom level manually.")]
        public bool zoomPreventUserChange { get; set; }
        [Category("Zoom/Camera"), Description("Maximum height (Z) for the camera.")]
        public int? zoomMax { get; set; }
        [Category("Zoom/Camera"), Description("Minimum height (Z) for the camera.")]
        public int? zoomMin { get; set; }
        [Category("Zoom/Camera"), Description("Unused")]
        public int zoomBufferFactor { get; set; }
        [Category("Zoom/Camera"), Description("Where the camera will start.")]
        public Vector3 zoomStartLocation { get; set; }
        private int _gridWidth;
        private int _gridHeight;

        /// <summary>
        /// Runs the serialize hooks on the preview, then on Objects, then on Types.
        /// </summary>
        public void OnSerialize()
        {
            Preview.OnSerialize();
            Objects.OnSerialize();
            Types.OnSerialize();
        }

        /// <summary>
        /// Restores Types before Objects, the reverse of OnSerialize. Keep this order when adding
        /// steps, because it decides which list is ready first.
        /// </summary>
        public void OnDeserialize()
        {
            Preview.OnDeserialize();
            Types.OnDeserialize();
            Objects.OnDeserialize();
        }

        public void StartGame()
        {
        }

        /// <summary>
        /// OnLeave runs only when there is an active player whose total scores count as a game win
        /// among the session's players. Otherwise nothing happens.
        /// </summary>
        public void EndGame()
        {
            if (Global.ActivePlayer != null && Global.ActivePlayer.currentTotalScores.IsGameWinner(Global.Session.Players))
            {
                // The context is pushed with a null caller and a label for the hook. The finally
                // block pops it even if the script throws, so the context stack stays balanced.
                LuaRunner.PushContextCaller(null, "Level.OnLeave");
                try
                {
                    OnLeave.Run();
                }
                finally
                {
                    LuaRunner.PopContext();
                }
            }
        }

        public void StartRound()
        {
            // Scaling never compounds across rounds. The first scaled round saves the loaded
            // borders, and later rounds restore them before multiplying. With borders 3000 wide
            // and a scale of 2, every round gets 6000, not 6000 then 12000. Math.Abs makes a scale
            // of -2 also give 6000.
            if (Rules.ScaleFactor != 1)
            {
                if (PreScaledBorders == null) PreScaledBorders = Borders;
                else Borders = PreScaledBorders.Value;
                Borders *= Math.Abs(Rules.ScaleFactor);
            }

            // OnEnter is handed to the game's invoker instead of being run here.
            // ManualPostMapLoadStart is called as soon as Invoke returns.
            Global.Game.Invoker.Invoke(() =>
                {
                    LuaRunner.PushContextCaller(null, "Level.OnEnter");
                    try
                    {
                        OnEnter.Run();
                    }
                    finally
                    {
                        LuaRunner.PopContext();
                    }
                });

            ManualPostMapLoadStart();
        }

        public void EndRound()
        {
        }

        /// <summary>
        /// Skipped when the scale is exactly 1. Otherwise each session object's scalable components
        /// are scaled in ascending GetScaleOrdering order. They get the raw scale factor, unlike
        /// the borders, which use its absolute value.
        /// </summary>
        private void ManualPostMapLoadStart()
        {
            GameSession session = Global.Session;
            float scale = Rules.ScaleFactor;
            if (scale != 1)
            {
                for (int j = 0; j < session.Objects.Count; j++)
                {
                    var obj = session.Objects[j];
                    var orderedScalable =
                        from scalable in obj.Components.OfType<IScalableComponent>()
                        orderby scalable.GetScaleOrdering()
                        select scalable;
                    foreach (var scalable in orderedScalable) scalable.ApplyScale(scale);
                }
            }
        }

        public void Update()
        {
            // Runs on every call, with the same push, run and pop pattern as the other hooks.
            LuaRunner.PushContextCaller(null, "Level.OnUpdate");
            try
            {
                OnUpdate.Run();
            }
            finally
            {
                LuaRunner.PopContext();
            }
        }

        /// <summary>
        /// Only parses the JSON and disposes the stream. OnDeserialize is not run, so use
        /// LoadAndDeserialize for a level that is ready to play.
        /// </summary>
        public static Level Load(LoadableLevel toLoad)
        {
            using (Stream stream = toLoad.GetDataStream())
            {
                Level ret = JSON.DeserializeStream<Level>(stream);
                return ret;
            }
        }

        public static Level LoadAndDeserialize(LoadableLevel toLoad)
        {
            Level ret = Load(toLoad);
            ret.OnDeserialize();
            return ret;
        }

        public static Level LoadDeserializeAndUpdate(LoadableLevel toLoad, LevelList list)
        {
            // Stays -1 when the level is not a CachedLoadableFile or the list does not hold that
            // exact instance. In that case no cache entry is updated.
            int index = -1;
            if (toLoad is CachedLoadableFile)
            {
                index = list.Levels.IndexOfByReference(toLoad as CachedLoadableFile);
            }
            Level ret = null;
            using (Stream stream = toLoad.GetDataStream())
            {
                ret = JSON.DeserializeStream<Level>(stream);
                // Rewinds the stream after parsing so the cache update reads the data from the
                // start. This needs a seekable stream.
                stream.Seek(0, SeekOrigin.Begin);
                if (index != -1) list.UpdateCacheEntry(index, stream, ret);
            }
            // Runs after the stream is disposed, once the cache has already received the parsed
            // level.
            ret.OnDeserialize();
            return ret;
        }
    }
}
