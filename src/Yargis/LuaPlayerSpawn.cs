using System;
using System.Collections.Generic;
using NLua;
using Yargis.Components;
using Yargis.Network;
using IOPath = System.IO.Path;
using XEL;
using Microsoft.Xna.Framework;

namespace Yargis
{
    public static class LuaPlayerSpawn
    {
        public static void Register(Lua Lua)
        {
            Lua.RegisterFunction("ForSpawnablePlayers", typeof(LuaPlayerSpawn).GetMethod("ForSpawnablePlayers"));
            Lua.RegisterFunction("SpawnWithinZone", typeof(LuaPlayerSpawn).GetMethod("SpawnWithinZone"));
            Lua.RegisterFunction("SpawnWithinZoneWithScaling", typeof(LuaPlayerSpawn).GetMethod("SpawnWithinZoneWithScaling"));
            Lua.RegisterFunction("SpawnTeam", typeof(LuaPlayerSpawn).GetMethod("SpawnTeam"));
            Lua.RegisterFunction("SpawnPlayer", typeof(LuaPlayerSpawn).GetMethod("SpawnPlayer"));
            Lua.RegisterFunction("SpawnPlayerWithScaling", typeof(LuaPlayerSpawn).GetMethod("SpawnPlayerWithScaling"));
        }

        /// <summary>
        /// Runs the callback once for each player who currently needs a ship, with that player as
        /// the context "this". It does nothing before the first round or after the round has ended.
        /// </summary>
        public static void ForSpawnablePlayers(string callback)
        {
            if(Global.Session.Round == 0 || Global.Session.RoundEnded)
                return;
            
            LuaRunner runner = callback;

            for(int i = 0; i < Global.Session.Players.Count; i++)
            {
                Player player = Global.Session.Players[i];

                if(!SpawnCandidate(player))
                    continue;

                LuaRunner.PushContext(player, null, "LuaPlayerSpawn.ForSpawnablePlayers");
                try
                {
                    runner.Run();
                }
                finally
                {
                    LuaRunner.PopContext();
                }
            }
        }

        /// <summary>
        /// Uses scaling by default, so the zone corners are multiplied by the session scale factor
        /// later.
        /// </summary>
        public static bool SpawnWithinZone(long startTeam, long endTeam, Vector3 topLeft, Vector3 bottomRight, SpawnFacing facing = SpawnFacing.Random)
        {
            return SpawnWithinZoneWithScaling(startTeam, endTeam, topLeft, bottomRight, facing);
        }
        /// <summary>
        /// Spawns at most one player per team in [startTeam, endTeam], each at its own random point
        /// inside the box. Returns true if any spawn happened.
        /// </summary>
        public static bool SpawnWithinZoneWithScaling(long startTeam, long endTeam, Vector3 topLeft, Vector3 bottomRight, SpawnFacing facing = SpawnFacing.Random, bool scaling = true)
        {
            if(Global.Session.Round == 0 || Global.Session.RoundEnded)
                return false;
            // endTeam -1 means every team up to the highest in the game. In that case team 0 also
            // gets one spawn afterwards.
            bool alsoSpawnTeamZero = endTeam == -1;
            if(endTeam == -1)
                endTeam = Teams.GetMaxTeamInGame(Global.Session.Players);
            bool spawned = false;
            for(long i = startTeam; i <= endTeam; i++)
            {
                if(!ExistsCandidateOnTeam(i))
                    continue;
                Vector3 where = Rand.Float3(topLeft, bottomRight);
                spawned |= TryGridTeamSpawn(i, where, facing, scaling);
            }
            if(alsoSpawnTeamZero && ExistsCandidateOnTeam(0))
            {
                Vector3 spawnObserver = Rand.Float3(topLeft, bottomRight);
                spawned |= TryGridTeamSpawn(0, spawnObserver, facing, scaling);
            }
            return spawned;
        }

        public static bool SpawnTeam(long team, Vector3 where, SpawnFacing facing = SpawnFacing.Random)
        {
            if(Global.Session.Round == 0 || Global.Session.RoundEnded)
                return false;

            return ExistsCandidateOnTeam(team) && TryGridTeamSpawn(team, where, facing, true);
        }
        
        /// <summary>
        /// A player needs a ship when their type spawns ships and they have no ship instance in the
        /// world objects.
        /// </summary>
        private static bool SpawnCandidate(Player player)
        {
            return
                player.PlayerType.ShouldSpawnShip() &&
                (
                    player.CurrentShipInSession == null || !Global.Objects.Contains(player.CurrentShipInSession)
                );
        }
        private static bool ExistsCandidateOnTeam(long team)
        {
            PlayerList players = Global.Session.Players;
            for(int i = 0; i < players.Count; i++)
            {
                if(players[i].Team != team)
                    continue;
                if(!SpawnCandidate(players[i]))
                    continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Spawns only the first eligible player on the team, so repeated calls place one ship per
        /// call.
        /// </summary>
        private static bool TryGridTeamSpawn(long team, Vector3 where, SpawnFacing facing, bool scaling)
        {
            GameSession session = Global.Session;
            for(int i = 0; i < session.Players.Count; i++)
            {
                if(session.Players[i].Team != team)
                    continue;
                if(!session.Players[i].PlayerType.ShouldSpawnShip())
                    continue;
                if(session.Players[i].CurrentShip == null)
                    continue;
                if(session.Players[i].Location != NetLocation.Local)
                    continue;
                if(session.Objects.Contains(session.Players[i].CurrentShipInSession))
                    continue;

                SpawnPlayerWithScaling(session.Players[i], where, facing, scaling);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Spawns a player's ship at a specific location. This scales the player's position when applied to Entity.GetComp<WorldComponent>and adds the ship to the game.
        /// </summary>
        /// <param name="player">Player to have their ship spawned.</param>
        /// <param name="where">Location to spawn player's ship- Scaled by the value of Global.Session.ScaleFactor.</param>
        /// <param name="facing">Direction the ship should face. The value "random" can be used to have the game choose a random direction.</param>
        public static Entity SpawnPlayer(Player player, Vector3 where, SpawnFacing facing = SpawnFacing.Random)
        {
            return SpawnPlayerWithScaling(player, where, facing);
        }
        /// <summary>
        /// Spawns a player's ship at a specific location. This scales the player's position when applied to Entity.GetComp<WorldComponent>and adds the ship to the game.
        /// </summary>
        /// <param name="player">Player to have their ship spawned.</param>
        /// <param name="where">Location to spawn player's ship</param>
        /// <param name="facing">Direction the ship should face. The value "random" can be used to have the game choose a random direction.</param>
        /// <param name="scaling">Whether the location specified should be scaled. When set to false, the location will not be affected by the game session's Scale Factor.</param>
        public static Entity SpawnPlayerWithScaling(Player player, Vector3 where, SpawnFacing facing = SpawnFacing.Random, bool scaling = true)
        {
            // Scaling applies before the ship is created. For example where (10,0,0) with
            // ScaleFactor 2 becomes (20,0,0).
            if(scaling)
                where *= Global.Session.ScaleFactor;
            Entity ship = player.CurrentShip.CreateInstance();
            // PreRespawn assigns CurrentShipInSession, and the spawn mods and network message
            // below read it, so this call must come first.
            PreRespawn(player, ship, where, facing);
            
            SessionModSupport.NotifySessionPlayerSpawn(player, player.CurrentShipInSession);

            TransmitNetworkGame.SendPlayerSpawn(player, player.CurrentShipInSession);

            // Respawn runs after the spawn is sent and adds the ship to the session objects.
            Respawn(player, ship);

            return ship;
        }
        /// <summary>
        /// Resets ownership, team, charge, velocity, position and orientation. Observer ships are
        /// made invisible.
        /// </summary>
        public static void PreRespawn(Player player, Entity ship, Vector3 where, SpawnFacing facing)
        {
            if(player.PlayerType == PlayerType.Observer)
                ShipGhost.MakeGhost((Ship)ship);
            player.CurrentShipInSession = ship;
            ship.Owner = player;
            ship.Team = player.Team;
            RechargeFull(ship);
            for(int i = 0; i < ship.Objects.Count; i++)
            {
                RechargeFull(ship.Objects[i]);
            }
            ship.status = EntityStatus.alive;
            ship.GetComp<WorldComponent>().Velocity = Vector3.Zero;
            ship.GetComp<WorldComponent>().Location = where;
            // Angles are multiples of pi: Left is pi, Right is 0, Top is pi/2 and Bottom is -pi/2.
            // Center adds pi to the angle of the location, so the ship faces the origin.
            float radians = MathHelper.Pi;
            switch(facing)
            {
                case SpawnFacing.Left:
                    radians *= 1.00000f;
                    break;
                case SpawnFacing.Right:
                    radians *= 0.00000f;
                    break;
                case SpawnFacing.Top:
                    radians *= 0.50000f;
                    break;
                case SpawnFacing.Bottom:
                    radians *= -0.50000f;
                    break;
                case SpawnFacing.Center:
                    // Reads the location set just above, so the facing follows the scaled
                    // position.
                    radians += (float)Math.Atan2(ship.GetComp<WorldComponent>().Location.Y, ship.GetComp<WorldComponent>().Location.X);
                    break;
                case SpawnFacing.Random:
                    radians = Rand.Angle();
                    break;
                case SpawnFacing.NoChange:
                default:
                    radians = ship.GetComp<WorldComponent>().World.Rotation.Z;
                    break;
            }
            // The angle is used as roll, which is a rotation about Z.
            ship.GetComp<WorldComponent>().Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, radians);
        }
        /// <summary>
        /// Casts to Ship, so every entity passed here, including subobjects, must be a Ship or it
        /// throws InvalidCastException.
        /// </summary>
        public static void RechargeFull(Entity e)
        {
            Ship sh = (Ship)e;
            if(sh.HP != null)
                sh.HP.Restore();
            if(sh.Power != null)
                sh.Power.Restore();
        }
        /// <summary>
        /// Non-observers get a 3-second invincibility component and shield particles, each removed
        /// by its own deleter. The ship is added to the session only once, so respawning an
        /// existing ship does not duplicate it.
        /// </summary>
        public static void Respawn(Player player, Entity ship)
        {
            if(player == null || player.PlayerType != PlayerType.Observer)
            {
                TimeSpan time = TimeSpan.FromSeconds(3);
                InterceptorComponent<float> invincibility = CompFactory.Invincibility();
                LuaGamePlay.RandomizeComponentName(invincibility);
                invincibility.Owner = ship;
                ComponentDeleter invincibilityDeleter = new ComponentDeleter(time, invincibility) { Name = "SpawnTimeout" }; // Gets deleted after X seconds.
                invincibilityDeleter.Owner = ship;
                ship.Components.Add(invincibility);
                // ^ this has to be added BEFORE the component deleter or it will get deleted the instant it added.
                ship.Components.Add(invincibilityDeleter);
                
                ParticleEffect particle = CompFactory.ParticleShield();
                if(particle != null)
                {
                    LuaGamePlay.RandomizeComponentName(particle);
                    particle.Name = "SpawnParticle";
                    (particle.Options as DPSF.ParticleSystems.BarrierOptions).StartColor = Color.Azure;
                    (particle.Options as DPSF.ParticleSystems.BarrierOptions).EndColor = Color.Azure;
                    particle.Owner = ship;
                    ComponentDeleter particleDeleter = new ComponentDeleter(time, particle) { Name = "ParticleDeleter" }; // Gets deleted after X seconds.
                    particleDeleter.Owner = ship;
                    ship.Components.Add(particle);
                    ship.Components.Add(particleDeleter);
                }
            }
            if(!Global.Session.Objects.Contains(ship))
            {
                Global.Session.Objects.Add(ship);
                // The spawn sound is attached only if the ship has no audio component yet.
                AudioComponent spawnSound = new AudioComponent(SoundTag.PlayerSpawn.ToCueName());
                if(ship.GetComp<AudioComponent>() == null)
                {
                    ship.Components.Add(spawnSound);
                    spawnSound.Initialize(ship);
                    spawnSound.OnInstance();
                }
            }
        }
    }

    // Purpose: To dynamically execute Lua code as needed
    [Newtonsoft.Json.JsonNoToString]
    public class LuaRunner : IDisposable
    {
        #region static members
        /// <summary>
        /// Shared by every runner. Each push must be matched by a PopContext, or later scripts will
        /// see the wrong "this".
        /// </summary>
        private static Stack<LuaContext> _stackLuaContext = new Stack<LuaContext>(5);
        protected string codeChunk;
        protected LuaFunction _compiledFunc = null;
        protected bool _isCompiled = false;
        private bool _disposed = false;

        public LuaRunner()
        {
        }

        public LuaRunner(string code) :
            this()
        {
            this.Code = code;
        }

        /// <summary>
        /// Copies only the code. The copy compiles its own function on demand.
        /// </summary>
        public LuaRunner(LuaRunner toCopy)
        {
            this.codeChunk = toCopy.codeChunk;
        }

        static LuaRunner()
        {
            ErrorHandler += new LuaErrorHandler(DefaultErrorHandler);
        }

        // Lua Functions
        public static void Register(Lua Lua)
        {
            Lua.RegisterFunction("Execute", typeof(LuaRunner).GetMethod("Execute"));
            Lua.RegisterFunction("Compile", typeof(LuaRunner).GetMethod("Compile", Type.EmptyTypes));
            Lua.RegisterFunction("CallFunction", typeof(LuaRunner).GetMethod("CallFunction"));
            Lua.RegisterFunction("CallFunctionLogged", typeof(LuaRunner).GetMethod("CallFunctionLogged"));
        }
        /// <summary>Runs a chunk of Lua code in the current context; script errors go to ErrorHandler.</summary>
        public static object[] Execute(string code)
        {
            return new LuaRunner(code).Run();
        }
        /// <summary>Calls a Lua function with the given arguments; its errors reach the caller.</summary>
        public static object[] CallFunction(LuaFunction function, params object[] args)
        {
            return function.Call(args);
        }
        /// <summary>Calls a Lua function like CallFunction, but a script error goes to ErrorHandler and null is returned.</summary>
        public static object[] CallFunctionLogged(LuaFunction function, params object[] args)
        {
            try
            {
                return function.Call(args);
            }
            catch (NLua.Exceptions.LuaScriptException lse)
            {
                if (lse.InnerException is GameplayException)
                    throw lse.InnerException;
                if (ErrorHandler != null)
                    ErrorHandler(function, lse);
                return null;
            }
        }
        /// <summary>
        /// Get the current Lua this on the lua execution stack.
        /// </summary>
        public static object PeekLuaThis()
        {
            if(_stackLuaContext.Count == 0)
                return null;
            return _stackLuaContext.Peek().LuaThis;
        }
        /// <summary>
        /// Get the current Lua target on the lua execution stack.
        /// </summary>
        public static object PeekLuaTarget()
        {
            if(_stackLuaContext.Count == 0)
                return null;
            return _stackLuaContext.Peek().LuaTarget;
        }
        /// <summary>
        /// Get the current Lua var1 on the lua execution stack.
        /// </summary>
        public static object PeekLuaVar1()
        {
            if(_stackLuaContext.Count == 0)
                return null;
            return _stackLuaContext.Peek().LuaVar1;
        }
        /// <summary>
        /// Get the current Lua var2 on the lua execution stack.
        /// </summary>
        public static object PeekLuaVar2()
        {
            if(_stackLuaContext.Count == 0)
                return null;
            return _stackLuaContext.Peek().LuaVar2;
        }
        /// <summary>
        /// Get the current Lua name on the lua execution stack.
        /// </summary>
        public static string PeekLuaName()
        {
            if (_stackLuaContext.Count == 0)
                return string.Empty;
            return _stackLuaContext.Peek().LuaName;
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_this">LuaContext "this", typically the caller object</param>
        /// /// <param name="_name">Context string name</param>
        public static void PushContextCaller(object _this, string _name)
        {
            LuaContext input = new LuaContext(_this, null, null, null, _name);
            _stackLuaContext.Push(input);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_target">LuaContext target, typically the "other" entity the call this interacted with, may be null</param>
        /// /// <param name="_name">Context string name</param>
        public static void PushContextTarget(object _target, string _name)
        {
            LuaContext input = new LuaContext(null, _target, null, null, _name);
            _stackLuaContext.Push(input);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_this">LuaContext "this", typically the caller object</param>
        /// <param name="_target">LuaContext target, typically the "other" entity the call this interacted with, may be null</param>
        /// /// <param name="_name">Context string name</param>
        public static void PushContext(object _this, object _target, string _name)
        {
            LuaContext input = new LuaContext(_this, _target, null, null, _name);
            _stackLuaContext.Push(input);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_this">LuaContext "this", typically the caller object</param>
        /// <param name="_target">LuaContext target, typically the "other" entity the call this interacted with, may be null</param>
        /// <param name="_var1">Optional LuaContext variable 1, may be null</param>
        /// <param name="_var2">Optional LuaContext variable 2, may be null</param>
        public static void PushContext(object _this, object _target, object _var1, object _var2, string _name)
        {
            LuaContext input = new LuaContext(_this, _target, _var1, _var2, _name);
            _stackLuaContext.Push(input);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_this">LuaContext "this", typically the caller object</param>
        public static void PushContextCaller(object _this)
        {
            PushContextCaller(_this, string.Empty);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_target">LuaContext target, typically the "other" entity the call this interacted with, may be null</param>
        public static void PushContextTarget(object _target)
        {
            PushContextTarget(_target, string.Empty);
        }
        /// <summary>
        /// Pushes the specified values to the lua execution stack, which is a collection of calling programmer supplied data or script name.
        /// </summary>
        /// <param name="_this">LuaContext "this", typically the caller object</param>
        /// <param name="_target">LuaContext target, typically the "other" entity the call this interacted with, may be null</param>
        public static void PushContext(object _this, object _target)
        {
            PushContext(_this, _target, string.Empty);
        }
        /// <summary>
        /// Pops the current Lua context on the lua execution stack.
        /// </summary>
        public static void PopContext()
        {
            _stackLuaContext.Pop();
        }
        #endregion
        #region instance members

        /// <summary>
        /// Setting Code disposes any compiled function, so a stale chunk cannot run.
        /// </summary>
        public string Code
        {
            get { return this.codeChunk; }
            set
            {
                codeChunk = value;
                _isCompiled = false;
                if(Compiled != null)
                {
                    Compiled.Dispose();
                    Compiled = null;
                }
            }
        }
        // Because NLua.LuaFunction can't be serialized - guards from dev-error.
        [System.Runtime.Serialization.IgnoreDataMember]
        public LuaFunction Compiled
        {
            get { return this._compiledFunc; }
            set
            {
                this._compiledFunc = value;
                this._isCompiled = value != null;
            }
        }
        public bool IsCompiled
        {
            get { return (this._isCompiled && this.Compiled != null); }
        }
        public bool HasCode
        {
            get { return !string.IsNullOrEmpty(this.Code); }
        }
        public bool CanGetCode
        {
            get { return this.HasCode; }
        }
        public bool CanRun
        {
            // True unless the runner is disposed and also has no code.
            get { return (!IsDisposed || CanGetCode); }
        }

        public static LuaRunner FromCode(string codeString)
        {
            return new LuaRunner(codeString);
        }
        public static implicit operator LuaRunner(string codeString)
        {
            return new LuaRunner(codeString);
        }

        public void PrepareRun()
        {
            if(!IsCompiled && !IsDisposed && Code != null)
            {
                Compile();
            }
        }
        public LuaFunction Compile(string name)
        {
            if(Code != null)
            {
                Compiled = Global.Lua.LoadString(Code, name);
                if(Compiled != null)
                    _isCompiled = true;
                return Compiled;
            }
            return null;
        }
        public LuaFunction Compile()
        {
            // The chunk name is the current context name plus the first 32 characters of the code.
            // It is used to identify the chunk in error messages.
            return Compile(PeekLuaName() + ": " + Code.MaxLengthNoNewline(32));
        }

        /// <summary>
        /// Prefers the compiled function and falls back to running the code string. Returns null
        /// when there is nothing to run.
        /// </summary>
        public object[] Run()
        {
            try
            {
                if(Compiled != null)
                {
                    return RunInternalCompiled();
                }
                else
                {
                    if(Code != null)
                        return RunInternalCode();
                }
            }
            catch(NLua.Exceptions.LuaScriptException lse)
            {
                // A GameplayException is rethrown unwrapped. Any other script error goes to
                // ErrorHandler, and then this runner is disposed.
                if(lse.InnerException is GameplayException)
                    throw lse.InnerException;
                if(ErrorHandler != null)
                {
                    ErrorHandler(this, lse);
                }
                Dispose();
            }
            return null;
        }

        private object[] RunInternalCode()
        {
            if (Code != null)
                return Global.Lua.DoString(Code, PeekLuaName() + ": " + Code.MaxLengthNoNewline(32));
            return null;
        }
        private object[] RunInternalCompiled()
        {
            if (Compiled != null)
                return Compiled.Call();
            return null;
        }

        public bool IsDisposed
        {
            get
            {
                return this._disposed;
            }
        }

        /// <summary>
        /// After this the runner keeps its code, and Run still executes it through DoString.
        /// </summary>
        public void Dispose()
        {
            if(Compiled != null)
                Compiled.Dispose();
            this.Compiled = null;
            this._disposed = true;
        }

        public override string ToString()
        {
            return this.Code;
        }
        #endregion
        #region Events
        /// <summary>Event to run when a Lua exception is caught.</summary>
        public static event LuaErrorHandler ErrorHandler;
        public static void DefaultErrorHandler(object sender, NLua.Exceptions.LuaScriptException lse)
        {
            LuaHelp.WriteLine("Exception in Lua code: " + lse.ToString());
        }
        #endregion
    }
}
