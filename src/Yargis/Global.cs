/*
 * Holds game-wide state in one static place. Most properties read through to YargisGame.Instance
 * on every call, while particles, the default font, the active player, Lua, the network manager
 * and NoGraphics are kept in static fields here. Session-scoped shortcuts such as Level, Objects
 * and Camera return null whenever no GameSession is set, so callers must check for null outside a
 * session.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using XEL;
using Yargis.Network;
using System.Resources;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics.CodeAnalysis;

namespace Yargis
{
    public static class Global
    {

        /// <summary>
        /// Created when the type is first initialised, separately from any game instance.
        /// </summary>
        public static YargisPerformanceDebugger Perf = new YargisPerformanceDebugger();
        /// <summary>
        /// Nothing is cached: every read goes back to YargisGame.Instance, so these accessors need
        /// that instance to exist.
        /// </summary>
        public static YargisGame Game { get { return YargisGame.Instance; } }
        public static GameSettings Settings { get { return Game.Settings; } }
        public static Yargis.TimedTaskManager Timer { get { return Game.TimedActions; } }
        public static XEL.GUI.GUIManager GUI { get { return Game.GUI; } }
        private static DPSF.ParticleSystems.YargisPSM _particles;
        public static DPSF.ParticleSystems.YargisPSM Particles
        {
            get
            {
                return _particles;
            }
            set
            {
                _particles = value;
                // The setter also pushes the value into the engine's Xel.Particles, so both
                // references stay the same object.
                XEL.Xel.Particles = value;
            }
        }
        private static SpriteFont _font; //Default font
        public static SpriteFont DefaultFont { get { return _font; } set { _font = value; } }
        private static Player _activePlayer;
        public static Player ActivePlayer { get { return _activePlayer; } set { _activePlayer = value; } }
        public static EntityList TypesStore { get { return Game.ObjectTypesStore; } }
        public static PlayerList PlayersStore { get { return Game.PlayersStore; } }
        /// <summary>
        /// Level, Objects, Types, Camera and SessionInvoker all return null rather than throwing
        /// when no session exists.
        /// </summary>
        public static Level Level { get { if (Session == null) return null; else return Session.Level; } }
        public static EntityList Objects { get { if (Session == null) return null; else return Session.Objects; } }
        public static EntityList Types { get { if (Session == null) return null; else return Session.Types; } }
        public static Camera Camera { get { if (Session == null) return null; else return Session.Camera; } }
        public static Invoker SessionInvoker { get { if (Session == null) return null; else return Session.Invoker; } }
        /// <summary>
        /// Reads and writes go straight to YargisGame.Instance.Session, so assigning here replaces
        /// the game's current session.
        /// </summary>
        public static GameSession Session
        {
            get
            {
                return YargisGame.Instance.Session;
            }
            set
            {
                YargisGame.Instance.Session = value;
            }
        }
        private static Lua _lua;
        public static Lua Lua { get { return _lua; } set { _lua = value; } }
        /// <summary>
        /// Uses the network manager's ServerTime while one is assigned, and falls back to local
        /// UtcNow otherwise.
        /// </summary>
        public static DateTime Now { get { if (Network == null) { return DateTime.UtcNow; } else return Network.ServerTime; } }
        private static NetworkManager _netManager;
        public static NetworkManager Network { get { return _netManager; } set { _netManager = value; } }
        private static bool noGraphics = false;
        /// <summary>
        /// Only stored here; whatever reads the flag decides what it changes.
        /// </summary>
        public static bool NoGraphics { get => noGraphics; set { noGraphics = value; } }
        /// <summary>
        /// The name the add-player prompt starts with; left empty, PlayerSetup picks the user's own name.
        /// </summary>
        public static string Option_DefaultPlayerName = string.Empty;
    }
}
