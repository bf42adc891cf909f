/*
 * Runs one game from start to finish. It holds the live entities, the level's type instances, the
 * players, the physics, the AI, the camera and the chat queue. The static Switch method replaces
 * Global.Session and disposes the old session. StartSession loads the level, sets up players and
 * teams, and then calls StartRound. Each frame, Update runs physics, AI, entities, queued work,
 * the level, logic and the camera, then calls CheckForScorePass, which can call EndRound. EndRound
 * waits on a timer and then, through Invoker, calls either StartRound or EndSession. Pausing is a
 * counter, and serialization moves Players through SerializedPlayers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Yargis.Components;
using Yargis.AI;
using DPSF;
using System.Threading;
using System.Collections.Concurrent;
using System.Diagnostics;
using Yargis.GUI;
using XEL;
using NLua.Exceptions;

namespace Yargis
{
    public class GameSession : IDisposable, IGameSerializable
    {
        /// <summary>
        /// Not serialized; a new one is built from Level in every StartRound.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public Physics Physics;
      
        [System.Runtime.Serialization.IgnoreDataMember]
        public AICentralMind AICentralMind;

        public Camera Camera;

        /// <summary>
        /// The point the camera eases toward in MoveCamera. Z holds the zoom, which StartRound
        /// keeps across rounds unless the level overrides it.
        /// </summary>
        public Vector3 CurrentCameraLocation;

        public LogicManager Logic = new LogicManager();

        /// <summary>
        /// Instances of Level.Objects, created with their IDs kept; updated and drawn every frame.
        /// </summary>
        public EntityList Objects = new EntityList();

        /// <summary>
        /// Instances of Level.Types; SessionObjectTypesStore joins them with the game-wide types.
        /// </summary>
        public EntityList Types = new EntityList();

        [System.Runtime.Serialization.IgnoreDataMember]
        public PlayerList Players = new PlayerList();

        /// <summary>
        /// The copy that is actually serialized: OnSerialize fills it from Players, and
        /// OnDeserialize moves it back.
        /// </summary>
        public PlayerList SerializedPlayers = new PlayerList();

        /// <summary>
        /// Filled by AddMessage, including Lua errors from HandleScriptError; a concurrent queue
        /// lets enqueuing and reading happen on different threads.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public ConcurrentQueue<ReceivedChatMessage> Messages = new ConcurrentQueue<ReceivedChatMessage>();

        public Level Level;

        public LoadableLevel LoadedLevel;

        /// <summary>
        /// Work queued here, such as the round-end timer's continuation, runs on the game thread
        /// when Update calls Invoker.Update.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public Invoker Invoker = new Invoker();

        /// <summary>
        /// Set true in StartSession and false by EndSession's delayed action; Update and Draw
        /// return at once while it is false.
        /// </summary>
        public bool IsActive;


        /// <summary>
        /// Nesting count behind Paused; StartSession sets it back to zero.
        /// </summary>
        protected int _PauseCounter = 0;

        /// <summary>
        /// Zero before the first round and after EndSession, then 1-based; CheckForScorePass does
        /// nothing while it is zero.
        /// </summary>
        public int Round = 0;

        [System.Runtime.Serialization.IgnoreDataMember]
        public List<IOrphanableComponent> OrphanedComponents = new List<IOrphanableComponent>();

        public GameSession()
        {

        }

        static GameSession()
        {
            // Registered once per app domain, so Lua errors from any session reach whichever
            // session is current.
            LuaRunner.ErrorHandler += HandleScriptError;
        }

        /// <summary>
        /// Builds a new list on every get: the game-wide types first, then this session's Types.
        /// Duplicates are kept.
        /// </summary>
        public EntityList SessionObjectTypesStore
        {
            get
            {
                EntityList list = new EntityList();
                list.AddRange(Global.Game.ObjectTypesStore);
                list.AddRange(Types);

                return list;
            }
        }

        /// <summary>
        /// Pauses nest. Two pause requests give a counter of 2, and one unpause leaves 1, so the
        /// game stays paused. Setting false while at 0 drives the counter negative, and then two
        /// true sets are needed to pause.
        /// </summary>
        public virtual bool Paused
        {
            get
            {
                return (this._PauseCounter > 0);
            }
            set
            {
                if (value)
                {
                    this._PauseCounter++;
                }
                else
                {
                    this._PauseCounter--;
                }
            }
        }

        /// <summary>
        /// Lets EndRound run only once per round; StartRound clears it.
        /// </summary>
        bool roundEnded;
        public bool RoundEnded
        {
            get { return roundEnded; }
            private set
            {
                roundEnded = value;
            }
        }


        /// <summary>
        /// Set to zero in every StartRound and compared against Level.Rules.TimeLimit.
        /// </summary>
        TimeSpan timeInGame = TimeSpan.Zero;
        [System.Runtime.Serialization.IgnoreDataMember]
        public virtual TimeSpan TimeInGame
        {
            get { return timeInGame; }
            set { timeInGame = value; }
        }


        public event OnSessionEnd OnSessionEnd;

        public float ScaleFactor
        {
            get
            {
                if (Level != null)
                    return Level.Rules.ScaleFactor;
                else
                    return 1f;
            }
        }

        /// <summary>
        /// Every loaded level object gets this NetLocation; it is virtual so a derived session can
        /// return something else.
        /// </summary>
        protected virtual NetLocation LevelObjectLocation
        {
            get
            {
                return NetLocation.Local;
            }
        }

        /// <summary>
        /// Adds only the active player, if there is one. It does not make the session current;
        /// SwitchToNew does that.
        /// </summary>
        public static GameSession CreateNew()
        {
            var session = new GameSession();

            if (Global.ActivePlayer != null)
                session.Players.Add(Global.ActivePlayer);

            return session;
        }

        public static GameSession SwitchToNew()
        {
            return Switch(CreateNew());
        }

        /// <summary>
        /// The old session's players get Team 0, and Observers become Humans, before it is
        /// disposed. The same Player objects, such as Global.ActivePlayer, can appear in the new
        /// session.
        /// </summary>
        public static GameSession Switch( GameSession newSession)
        {
            if (Global.Session != null)
            {
                for (int i = 0; i < Global.Session.Players.Count; i++)
                {
                    var player = Global.Session.Players[i];
                    player.Team = 0;
                    if (player.PlayerType == PlayerType.Observer)
                        player.PlayerType = PlayerType.Human;
                }

                Global.Session.Dispose();
            }

            Global.Session = newSession;
            return newSession;
        }

        /// <summary>
        /// Tears down before rebuilding: objects, types and orphaned components are destroyed
        /// first, then new instances are created from the level.
        /// </summary>
        protected void LoadLevelObjects()
        {
            Objects.DestroyAll();
            Types.DestroyAll();
            Types.Clear();
            DestroyOrphanedComponents();
            
            // Reserves twice the level's object count for entities spawned during play, and never
            // shrinks. For example, 150 level objects give a capacity of at least 300.
            Objects.Capacity = Math.Max(Objects.Capacity, Level.Objects.Count * 2);
            Objects.AddRange(Level.Objects.CreateInstancesPreserveID());
            for(int i=0;i<Objects.Count;i++)
            {
                Objects[i].NetLocation = LevelObjectLocation;
            }
            Types.Capacity = Math.Max(Types.Capacity, Level.Types.Count);
            try
            {
                // The flag is up only while type instances are created; finally clears it even if
                // creation throws.
                ParticleTemplate.CreatingTypes = true;
                Types.AddRange(Level.Types.CreateInstancesPreserveID());
            }
            finally
            {
                ParticleTemplate.CreatingTypes = false;
            }
            Logic = new LogicManager();
        }

        /// <summary>
        /// Order matters: level objects and players are ready before the camera and teams are set,
        /// and Level.StartGame runs before the first StartRound.
        /// </summary>
        public virtual void StartSession()
        {
            if (Global.Particles != null)
                Global.Particles.ClearEmitters();

            // With ResetAfterRound, StartRound loads the objects instead, so loading here would
            // happen twice.
            if( ! Level.Rules.ResetAfterRound)
                LoadLevelObjects();

            for (int i = 0; i < Players.Count; i++)
            {
                Player player = Players[i];
                player.PrepareForGame();
            }

            if (Level.Rules.ScorePerRound != null)
                Level.Objectives.SetMaxScore(Level.Rules.ScorePerRound.Value);

            if (Global.Particles != null)
            {
                Global.Particles.ClearParticles();
                // A zero-length update applies the clearing without moving the simulation forward.
                Global.Particles.UpdateAllParticleSystems(0f);
            }

            Round = 0;

            Camera = new Camera();
            Camera.Near = Global.Settings.GraphicsNear;
            Camera.Far = Global.Settings.GraphicsFar;
            // Only a starting point; StartRound moves the camera to the level's start location.
            Camera.Position = Vector3.Backward * 4000f;
            CurrentCameraLocation = Level.zoomStartLocation;

            for (int i = 0; i < Players.Count; i++)
            {
                Teams.EnsurePlayerHasTeam(this, Players[i]);
            }

            Teams.EnsureReasonable(Players);

            // Drops any pauses left from before the session began.
            _PauseCounter = 0;

            IsActive = true;

            Level.StartGame();
            StartRound();

            // Play count and last-played time are kept only for levels loaded from a cached file.
            var loadedFile = LoadedLevel as CachedLoadableFile;
            if (loadedFile != null)
            {
                loadedFile.Plays++;
                loadedFile.LastPlayed = DateTime.UtcNow;               
            }

            SessionModSupport.NotifySessionStart();

            System.GC.Collect();

            Console.WriteLine("Game Session Started.");
        }

        /// <summary>
        /// CompleteMission goes only to local winners of single-player levels. IsActive is switched
        /// off later, by a named Updater action.
        /// </summary>
        public virtual void EndSession()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                Player player = Players[i];
                if (Level.SinglePlayer && player.currentTotalScores.IsGameWinner(Players) && player.Location == NetLocation.Local)
                    player.Award(Achievement.CompleteMission, null, Level._singlePlayerLevel);

                player.EndGame();
            }


            Level.EndGame();
            Round = 0;

            Global.Game.Updater.Add("EndSessionAfterDelay", new Action(() =>
            {
                // Checks Global.Session, not this session. While the current session is paused,
                // nothing happens; the action cancels itself by name once it has fired.
                if (Global.Session == null || !Global.Session.Paused)
                {
                    if (OnSessionEnd != null)
                        OnSessionEnd();

                    IsActive = false;

                    Global.Game.Updater.Cancel("EndSessionAfterDelay");
                }
            }));

            SessionModSupport.NotifySessionEnd();
        }

        public virtual void StartRound()
        {
            RoundEnded = false;
            // Incremented before the message, so the first round reads "Round 1/3" when
            // RoundsPerGame is 3. Single-player levels show no message.
            Round++;

            if (Level.Rules.ResetAfterRound)
                LoadLevelObjects();

            for (int i = 0; i < Players.Count; i++)
            {
                Players[i].StartRound(this);
            }

            var roundMessage = "Round " + (Round) + "/" + Level.Rules.RoundsPerGame;

            if (Level.SinglePlayer)
                roundMessage = null;

            if (roundMessage != null)
            {
                Global.Game.CenterText.SetText(roundMessage, TimeSpan.FromSeconds(2.5));
            }

            TimeInGame = TimeSpan.Zero;

            Level.StartRound();
            // A fresh Physics for the new round, with collision classes precomputed from the
            // Objects that may just have been reloaded.
            Physics = new Physics(Level);
            Physics.PrecomputeCollisionClasses(Objects);

            AICentralMind = new AI.AICentralMind();

            // X and Y return to the level start, and the current zoom is kept. A positive
            // zoomOverride replaces it: with a zoom of 1500 and an override of 800, Z becomes 800,
            // while an override of 0 keeps 1500.
            float currentZoom = CurrentCameraLocation.Z;
            CurrentCameraLocation = Level.zoomStartLocation;
            CurrentCameraLocation.Z = currentZoom;
            if (Level.zoomOverride != null)
            {
                if (Level.zoomOverride > 0 && Level.zoomOverride != null)
                    CurrentCameraLocation.Z = Level.zoomOverride.Value;
            }
            // The camera snaps to the new location before MoveCamera starts easing.
            Camera.Position = CurrentCameraLocation;
            MoveCamera();


            // Only the first object with a tiled sprite is changed; it gets a copied settings
            // object with additive blending, and its shared Settings is left alone.
            var background = Objects.FirstOrDefault(a => a.GetComp<TiledSpriteComponent>() != null);
            if (background != null)
            {
                var spriteComp = background.GetComp<TiledSpriteComponent>();
                var settings = spriteComp.Settings.Copy;
                settings.Blend = BlendStateEnum.Additive;
                spriteComp.SettingsCustom = settings;
            }

            SessionModSupport.NotifySessionStartRound();
        }

        /// <summary>
        /// winningTeam -1 marks a failed round, as sent by CheckForScorePass; its message stays up
        /// for 3 seconds instead of 2.
        /// </summary>
        public virtual void EndRound(long winningTeam)
        {
            if (RoundEnded)
                return;

            RoundEnded = true;
            Teams.AssignRoundWin(Players, winningTeam);

            for (int i = 0; i < Players.Count; i++)
            {
                Player player = Players[i];
                // CompleteRound goes only to local round winners, and only outside single-player
                // levels.
                if (!Level.SinglePlayer && player.currentRoundScores.IsRoundWinner(Players) && player.Location == NetLocation.Local)
                    player.Award(Achievement.CompleteRound, null, 1);

                player.EndRound();
            }

            Level.EndRound();

            var messageDuration = TimeSpan.FromSeconds(2);
            if (winningTeam == -1)
            {
                messageDuration = TimeSpan.FromSeconds(3);
            }

            Global.Game.CenterText.SetText(Scores.GetRoundWinnerMessage(Players), messageDuration);

            // One-shot timer: a period of -1 ms means it fires once after messageDuration. Its callback
            // runs on a thread-pool thread, so the work is handed to Invoker and runs on the game
            // thread during Update. The timer disposes itself from inside that queued delegate.
            Timer timer = null;
            timer = new Timer(delegate(object _)
            {
                Invoker.Invoke(delegate
                {
                    // If the session ended while the timer was waiting, no round change happens,
                    // but the timer is still disposed.
                    if (IsActive)
                    {
                        var winningPlayer = Teams.GetScoringPlayer(Players,winningTeam);

                        // A majority of rounds ends the game early. With RoundsPerGame 5, the
                        // integer 5/2 is 2, so a third win calls EndSession. Otherwise rounds
                        // continue until Round reaches RoundsPerGame.
                        if (winningPlayer != null && winningPlayer.currentTotalScores.RoundsWon > Level.Rules.RoundsPerGame / 2)
                        {
                            EndSession();
                        }
                        else
                        {
                            if (Round < Level.Rules.RoundsPerGame)
                                StartRound();
                            else
                                EndSession();
                        }
                    }
                    timer.Dispose();
                });

            }, null, messageDuration, Timeout.InfiniteTimeSpan);

            Sound.PlaySound(SoundTag.RoundEnd);

            SessionModSupport.NotifySessionEndRound();
        }

        /// <summary>
        /// Input is watched even while paused. The rest runs in a fixed order: gravity, collisions,
        /// AI, entities, queued work, level, logic, camera, score checks, orphans, particles.
        /// </summary>
        public virtual void Update()
        {
            if (!IsActive)
                return;

            // Input is read only while the game window is truly active.
            if (Global.Game.IsActive_Real)
                InputGamePlay.Watch(Players);

            if (!Paused)
            {
                // Round time advances only while unpaused, so pauses do not use up the time limit.
                TimeInGame += TimeSpan.FromSeconds(XEL.Xel.DeltaTime);

                if (Physics == null)
                {
                    // this should not be the case - it should be created somewhere, but not created here
                    Physics = new Physics(Level);
                }

                Physics.DoGravity();

                if (!Global.Game.DebugFlags[DebugFlag.NoCollisions])
                    Physics.CollideAll3();

                if (AICentralMind == null)
                {
                    //shouldn't happen
                    AICentralMind = new AI.AICentralMind();
                }

                AICentralMind.Update();


                Global.Perf.monitors["SessionEntities"].Start();
                Objects.Update();
                Global.Perf.monitors["SessionEntities"].Stop();

                // Runs after the entity update, so a queued StartRound replaces Physics and AI
                // mid-frame, before Level and Logic update.
                Invoker.Update();

                Level.Update();
                Logic.Update();

                if (!Global.NoGraphics)
                {
                    MoveCamera();

                    // The listener is placed by hand at the camera's X and Y with a fixed Z of
                    // 200. Velocity is the movement since the last frame, not a per-second rate.
                    Camera.AutoUpdateListener = false;
                    var oldListenerPos = Camera.Listener.Position;
                    var newListenerPos = new Vector3(Camera.Position.X, Camera.Position.Y, 200);
                    Camera.Listener.Position = newListenerPos;
                    Camera.Listener.Up = Camera.Up;
                    Camera.Listener.Forward = Camera.Forward;
                    Camera.Listener.Velocity = newListenerPos - oldListenerPos;
                }

                CheckForScorePass();
                UpdateOrphanedComponents();


                Global.Perf.monitors["SessionOtherStuff"].Start();
                if (Global.Particles != null && !Global.Game.DebugFlags[DebugFlag.NoParticlesInSession])
                {
                    // Particle quality tunes itself from the frame counter only when the settings
                    // give no explicit particle level.
                    if (Global.Settings.GraphicsParticles == null)
                        Global.Particles.UpdateAutoPerformance(Global.Game.FrameCounter);

                    Global.Particles.UpdateAllParticleSystems(Xel.DeltaTime);
                }
                Global.Perf.monitors["SessionOtherStuff"].Stop();
            }

            // Mods are notified every active frame, paused or not.
            SessionModSupport.NotifySessionUpdate();
        }

        /// <summary>
        /// The time limit is checked first. If the level's Lua hook and then the mods both decline
        /// to handle it, the round ends for TeamWinsOnTimeEnd if that is set, and the method
        /// returns. Otherwise team scores are checked.
        /// </summary>
        private void CheckForScorePass()
        {
            if (Round > 0)
            {
                if (Level.Rules.TimeLimit != null && TimeInGame >= Level.Rules.TimeLimit.Value)
                {
                    // Pushed before the hook runs and popped in finally, so the Lua context stays
                    // balanced even if the hook throws.
                    LuaRunner.PushContextCaller(null, "TimeLimitExpired");
                    try
                    {

                        var ans = Level.OnTimeLimitExpired.Run();
                        // Only a first return value that is the boolean true counts as handled;
                        // null, empty or non-bool results fall through to the mods.
                        if (ans == null || ans.Length == 0 || !(ans[0] is bool) || !((bool)ans[0]))
                        {
                            if (!SessionModSupport.NotifySessionTimeLimitExpired())
                            {
                                if (Level.TeamWinsOnTimeEnd != null)
                                    EndRound(Level.TeamWinsOnTimeEnd.Value);
                                return;
                            }
                        }
                    }
                    finally
                    {
                        LuaRunner.PopContext();
                    }
                }

                // Teams are scanned from 0 up to the highest team, inclusive. The first team found
                // failing ends the round as a fail (-1), and the first round winner ends it for
                // that team, so lower team numbers are checked first.
                for (long t = 0; t <= Teams.GetMaxTeamInGame(Players); t++)
                {
                    Scores scores = Teams.TotalRoundTeamScores(Players, t);
                    if (scores != null)
                    {
                        if (scores.IsFail())
                        {
                            EndRound(-1);
                            return;
                        }

                        if (scores.IsRoundWinner())
                        {
                            EndRound(t);
                            return;
                        }
                    }
                }
            }
        }

        public virtual void Draw()
        {
            if (!IsActive)
                return;

            // Camera size follows the viewport every frame, so a resized window takes effect at
            // once.
            Camera.SetSize(Global.Game.GraphicsDevice.Viewport);

            Global.Perf.monitors["EntityDrawing"].Start();
            Objects.Draw();
            Global.Perf.monitors["EntityDrawing"].Stop();

            Global.Perf.monitors["SessionParticleDrawing"].Start();
            if (Global.Particles != null && !Global.Game.DebugFlags[DebugFlag.NoParticlesInSession])
            {
                Global.Particles.SetCameraPositionForAllParticleSystems(Camera.Position);
                Global.Particles.SetViewProjectionMatricesForAllParticleSystems(Camera.View, Camera.Projection);
                Global.Particles.DrawAllParticleSystems();
                if (Global.Game.DebugFlags[DebugFlag.ParticleDebugView])
                    DrawParticleDebug();
            }
            Global.Perf.monitors["SessionParticleDrawing"].Stop();

            SessionModSupport.NotifySessionDraw();
        }

        /// <summary>
        /// Draws a green cross at each emitter. For emitters with last-location options it also
        /// draws a cross at that point: red, or blue when it matches the current position. It uses
        /// Global.Camera, not this session's Camera.
        /// </summary>
        public static void DrawParticleDebug()
        {
            if (Global.Particles == null) return;

            for (int i = 0; i < Global.Particles.ParticleSystems.Count; i++)
            {
                var partSys = Global.Particles.ParticleSystems[i];
                for (int i2 = 0; i2 < partSys.Emitters.IDs.Count; i2++)
                {
                    var emit = partSys.Emitters[partSys.Emitters.IDs[i2]];
                    Draw3D.Cross(Color.Green * .6f, Matrix.CreateScale(100) * Matrix.CreateTranslation(emit.PositionData.Position), Global.Camera.View, Global.Camera.Projection);

                    if (partSys is IMultipleEmitterPS)
                    {
                        var opts = (partSys as IMultipleEmitterPS).Options[emit.ID];
                        if (opts is IEmitterOptionsLastLocation)
                        {
                            var col = Color.Red * .6f;
                            if ((opts as IEmitterOptionsLastLocation).LastLoc == emit.PositionData.Position)
                                col = Color.Blue;
                            Draw3D.Cross(col, Matrix.CreateScale(100) * Matrix.CreateTranslation((opts as IEmitterOptionsLastLocation).LastLoc),
                                Global.Camera.View, Global.Camera.Projection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The component loses its owner but keeps updating here until it reports it has finished.
        /// </summary>
        public void MakeComponentOrphan(IOrphanableComponent comp)
        {
            comp.Owner = null;
            OrphanedComponents.Add(comp);
        }

        protected void UpdateOrphanedComponents()
        {
            // Walks backward so RemoveAt does not skip the next element.
            for (int i = OrphanedComponents.Count - 1; i >= 0; i--)
            {
                OrphanedComponents[i].Update();
                if (OrphanedComponents[i].IsOrphanFinished)
                {
                    OrphanedComponents[i].DestroyOrphan();
                    OrphanedComponents.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Destroys every orphan whether or not it has finished; called when level objects are
        /// reloaded and on Dispose.
        /// </summary>
        protected void DestroyOrphanedComponents()
        {
            for (int i = 0; i < OrphanedComponents.Count; i++)
            {
                OrphanedComponents[i].DestroyOrphan();
            }
            OrphanedComponents.Clear();
        }

        /// <summary>
        /// Destroys the entities and orphans, then clears particles and emitters, with a
        /// zero-length particle update to apply the clearing.
        /// </summary>
        public void Dispose()
        {
            Objects.DestroyAll();
            DestroyOrphanedComponents();

            if (Global.Particles != null)
            {
                Global.Particles.ClearParticles();
                Global.Particles.ClearEmitters();
                Global.Particles.UpdateAllParticleSystems(0f);
            }
        }


        protected void MoveCamera()
        {
            if (Global.NoGraphics)
                return;

            // Zoom handling runs first and can change CurrentCameraLocation before the camera is
            // placed.
            Zoom.HandleZoom(this);

            if (Global.Game.DebugFlags[DebugFlag.FirstPersonMode])
            {
                // In first-person debug mode, the camera rides the active player's ship while it
                // is alive in Objects; otherwise it falls through to the normal top-down view.
                var focusShip = (Ship)Global.ActivePlayer.CurrentShipInSession;
                if (Objects.Contains(focusShip) && focusShip.status == EntityStatus.alive)
                {
                    Camera.Target = focusShip.World.Location + focusShip.World.Matrix.Right * 10;
                    Camera.Up = Vector3.Backward;
                    if (Global.Game.DebugFlags[DebugFlag.HurlMode])
                    {
                        var now = DateTime.UtcNow;                            
                        var todMS = now.TimeOfDay.TotalMilliseconds;
                        // 360/(180/π)·1000 is 2π·1000, about 6283 ms. Dividing the remainder by
                        // 1000 gives an angle from 0 to 2π radians, so the view turns once every
                        // 6.28 seconds.
                        float angle = (float)((todMS % (360f / (180f / Math.PI) * 1000)) / 1000f);
                        Camera.Up = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(angle));
                    }
                    Camera.Position = focusShip.World.Location;                      
                    return;
                }
            }

            {
                Camera.Target = new Vector3(CurrentCameraLocation.X, CurrentCameraLocation.Y, 1);
                Camera.Up = Vector3.Up;
                if (Global.Game.DebugFlags[DebugFlag.HurlMode])
                {
                    float angle = (float)((DateTime.UtcNow.TimeOfDay.TotalMilliseconds % (360f / (180f / Math.PI) * 1000)) / 1000f);
                    Camera.Up = Vector3.Transform(Vector3.Up, Matrix.CreateRotationZ(angle));
                }
                // Eases toward the target. At 60 fps, DeltaTime is about 0.0167, so the weight is
                // 0.1 and the camera covers 10% of the remaining gap each frame; a long frame
                // clamps the weight to 1 and snaps it there.
                float weight = 6 * Xel.DeltaTime;
                weight = MathHelper.Clamp(weight, 0, 1);
                Camera.Position = Vector3.Lerp(Camera.Position, CurrentCameraLocation, weight);
            }
        }

        /// <summary>
        /// Errors are dropped when there is no current session.
        /// </summary>
        public static void HandleScriptError(object sender, LuaScriptException lse)
        {
            if (Global.Session != null)
            {
                Global.Session.AddMessage(new ReceivedChatMessage(
                    "Lua Error: " + lse.Message));
            }
        }

        public void AddMessage(ReceivedChatMessage msg)
        {
            // Mods see the message before it is queued.
            SessionModSupport.NotifySessionChatMessageReceived(msg);

            Messages.Enqueue(msg);
        }
        public void OnSerialize()
        {
            Objects.OnSerialize();
            Types.OnSerialize();
            Players.OnSerialize();
            if (Level != null)
                Level.OnSerialize();
            // A server with player sync turned off sends an empty player list; otherwise the live
            // Players list itself is serialized.
            if (Global.Network != null && Global.Network.IsServer && ! Global.Network.Server.EnablePlayerSync)
            {
                SerializedPlayers = new PlayerList();
            }
            else
            {
                SerializedPlayers = Players;
            }
        }

        public void OnDeserialize()
        {
            // Players is restored first, then the rest is processed in the reverse of
            // OnSerialize's order.
            Players = SerializedPlayers;
            if (Level != null)
                Level.OnDeserialize();
            Players.OnDeserialize();
            Types.OnDeserialize();
            Objects.OnDeserialize();
        }
    }


}
