/*
 * Bridges Lua scripts to gameplay: Register binds the public static helpers by name, along with
 * the functions from LuaPlayerSpawn and LuaNet. Scripted callbacks are scheduled either on a
 * wall-clock timer that is marshalled through Global.Game.Invoker, or on session logic that
 * follows in-game time, and both kinds stop once the session round changes. Spawn helpers count
 * existing objects against a limit, place a random instance inside the level borders, discard it
 * if it collides, and broadcast it to peers. The remaining helpers read or change objective
 * scores, look up components on entities, and switch particle effects to their flare state.
 */
namespace Yargis
{
	using System;
	using System.Linq;
	using XEL;
	using XEL.GUI;
	using NLua;
	using Microsoft.Xna.Framework;
	using CoreClasses;
	using DPSF;
	using DPSF.ParticleSystems;
	using Yargis.GUI;
	
	using Yargis.Components;
	
	using Yargis.Network;
	
	
	
	/// <summary>
	/// Class that holds Game related LuaExports, so far.
	/// </summary>
	public static class LuaGamePlay
	{
		
		/// <summary>
		/// Backing field for EnableSwitchLevel. The static constructor sets it to true, so level
		/// switching stays on until something turns it off.
		/// </summary>
		private static bool enableSwitchLevel;

		static LuaGamePlay()
		{
			EnableSwitchLevel = true;
		}
		
		public static void Register(Lua Lua)
		{
			Lua.RegisterFunction("AddChatMessage", typeof(LuaGamePlay).GetMethod("AddChatMessage"));
			Lua.RegisterFunction("DrawTimedCenterText", typeof(LuaGamePlay).GetMethod("DrawTimedCenterText"));
			Lua.RegisterFunction("DrawLocalTimedCenterText", typeof(LuaGamePlay).GetMethod("DrawLocalTimedCenterText"));
			Lua.RegisterFunction("TimedCallback", typeof(LuaGamePlay).GetMethod("TimedCallback"));
					
			Lua.RegisterFunction("GameTimedCallback", typeof(LuaGamePlay).GetMethod("GameTimedCallback"));
			Lua.RegisterFunction("SwitchLevel", typeof(LuaGamePlay).GetMethod("SwitchLevel"));
			
			Lua.RegisterFunction("StartCountdown", typeof(LuaGamePlay).GetMethod("StartCountdown"));
			
			Lua.RegisterFunction("StopCountdown", typeof(LuaGamePlay).GetMethod("StopCountdown"));
			Lua.RegisterFunction("AttemptCreatePowerup", typeof(LuaGamePlay).GetMethod("AttemptCreatePowerup"));
			
			Lua.RegisterFunction("AttemptCreateFromType", typeof(LuaGamePlay).GetMethod("AttemptCreateFromType"));

			Lua.RegisterFunction("EqualsVector3", typeof(LuaGamePlay).GetMethod("EqualsVector3"));
			Lua.RegisterFunction("AddVector3", typeof(LuaGamePlay).GetMethod("AddVector3"));
			Lua.RegisterFunction("MultiplyVector3", typeof(LuaGamePlay).GetMethod("MultiplyVector3"));
			Lua.RegisterFunction("MultiplyQuaternion", typeof(LuaGamePlay).GetMethod("MultiplyQuaternion"));
			
			Lua.RegisterFunction("ChangeObjectiveDescription", typeof(LuaGamePlay).GetMethod("ChangeObjectiveDescription"));
			Lua.RegisterFunction("GiveScore", typeof(LuaGamePlay).GetMethod("GiveScore"));
			Lua.RegisterFunction("GetScore", typeof(LuaGamePlay).GetMethod("GetScore"));
			Lua.RegisterFunction("GetMaxScore", typeof(LuaGamePlay).GetMethod("GetMaxScore"));
			
			Lua.RegisterFunction("RandomSpawnWorld", typeof(LuaGamePlay).GetMethod("RandomSpawnWorld"));
			
			Lua.RegisterFunction("RandomizeComponentName", typeof(LuaGamePlay).GetMethod("RandomizeComponentName"));
			Lua.RegisterFunction("GetComponentOn", typeof(LuaGamePlay).GetMethod("GetComponentOn"));
			Lua.RegisterFunction("GetComponentByType", typeof(LuaGamePlay).GetMethod("GetComponentByType"));
			Lua.RegisterFunction("GetPowerupList", typeof(LuaGamePlay).GetMethod("GetPowerupList"));
			Lua.RegisterFunction("GetComponentByTypeAndName", typeof(LuaGamePlay).GetMethod("GetComponentByTypeAndName"));

			Lua.RegisterFunction("IsInside", typeof(LuaGamePlay).GetMethod("IsInside"));

			Lua.RegisterFunction("FlareAllEffects", typeof(LuaGamePlay).GetMethod("FlareAllEffects"));
			Lua.RegisterFunction("FlareAllTemplates", typeof(LuaGamePlay).GetMethod("FlareAllTemplates"));

			LuaPlayerSpawn.Register(Lua);
			LuaNet.Register(Lua);
		}
		
		/// <summary>
		/// Can level switching be enabled.
		/// </summary>
		public static bool EnableSwitchLevel
		{
			get { return enableSwitchLevel; }
			set { enableSwitchLevel = value; }
		}
		
		/// <summary>
		/// Copies orig's world data and wall data onto replace, adding a WorldComponent or
		/// WallManager to replace first if it has none, then initializes replace. The swap in
		/// Global.Session.Objects is deferred through the invoker. If orig is no longer in the list
		/// when that deferred call runs, replace is never added and orig is not destroyed, yet
		/// replace is still returned at once.
		/// </summary>
		public static Entity ReplaceWith(Entity orig, Entity replace)
		{
			var worldComp = orig.GetComp<WorldComponent>();
			var wallComp = orig.GetComp<WallManager>();

			WorldComponent replaceWorldComp;
			WallManager replaceWallComp;

			if (worldComp != null)
			{
				replaceWorldComp = replace.GetComp<WorldComponent>();
				if (replaceWorldComp == null)
				{
					replaceWorldComp = new WorldComponent();
					replace.Components.Add(replaceWorldComp);
				}
				replaceWorldComp.World.CopyFrom(worldComp.World);
			}

			if (wallComp != null)
			{
				replaceWallComp = replace.GetComp<WallManager>();
				if (replaceWallComp == null)
				{
					replaceWallComp = new WallManager();
					replace.Components.Add(replaceWallComp);
				}
				replaceWallComp.CopyFrom(wallComp);
			}

			// Runs after both copies, so component initialization sees the copied world and wall
			// data.
			replace.Components.Initialize(replace);
			
			//This is most likely called from within a powerup collision, which iterates on Global.Session.Objects.
			//We will postpone this removal/add to the end of a frame.
			Global.Game.Invoker.Invoke(() =>
			{
				var index = Global.Session.Objects.IndexOf(orig);
				if (index != -1)
				{
					var origEnt = Global.Session.Objects[index];
					// Writing at orig's index keeps replace in the same list slot instead of
					// appending it at the end.
					Global.Session.Objects[index] = replace;
					origEnt.DestroyNow();
				}
			});

			return replace;
		}
		
		public static void AddChatMessage(string text)
		{
			Global.Session.AddMessage(text);
		}
		
		/// <summary>
		/// Shows the text locally and also sends it to network peers. DrawLocalTimedCenterText does
		/// the same without the send. For example, timeMs 2500 shows the text for 2.5 seconds.
		/// </summary>
		public static void DrawTimedCenterText(string text, float timeMs)
		{
			var timeSpan = TimeSpan.FromMilliseconds(timeMs);
			
			Global.Game.CenterText.SetText(text, timeSpan, CenterTextLocation.Top);
			
			TransmitNetworkGame.SendDrawTimedCenterText(text, timeSpan, CenterTextLocation.Top);
		}
		
		public static void DrawLocalTimedCenterText(string text, float timeMs)
		{	
			var timeSpan = TimeSpan.FromMilliseconds(timeMs);
			
			Global.Game.CenterText.SetText(text, timeSpan, CenterTextLocation.Top);
		}
		
		/// <summary>
		/// Runs the script every time milliseconds, up to count times, on a System.Threading.Timer.
		/// Each tick is handed to Global.Game.Invoker, so the script runs there and not on the
		/// timer thread. For example, time 1000 and count 3 run the script at about 1, 2 and 3
		/// seconds, then dispose the timer. A count of 0 or less still runs once, because the first
		/// decrement reaches -1 only after the run.
		/// </summary>
		public static void TimedCallback(object caller, string script, float time, int count)
		{
			// The round is captured here so that later ticks can detect a new round and stop.
			int round = Global.Session.Round;
			LuaRunner runner = script;
			
			// Declared before the timer is built so the lambda can capture the variable and
			// dispose the timer itself.
			System.Threading.Timer t = null;
			t = new System.Threading.Timer((a) =>
			                              {
			                              	Global.Game.Invoker.Invoke(() =>
			                              	                           {
			                              	                           	if(Global.Session != null
			                              	                           	   && Global.Session.Round == round)
			                              	                           	{
			                              	                           		LuaRunner.PushContextCaller(caller);

			                              	                           		try
			                              	                           		{
			                              	                           			runner.Run();
			                              	                           		}
			                              	                           		finally
			                              	                           		{
			                              	                           			LuaRunner.PopContext();
			                              	                           		}
			                              	                           	}
			                              	                           	else //Callback should be removed.
			                              	                           	{
			                              	                           		// When the session is gone or the round has changed,
			                              	                           		// count is forced to 0 so the decrement below stops
			                              	                           		// the timer without running the script.
			                              	                           		count = 0;
			                              	                           	}
			                              	                           	count--;
			                              	                           	if(count <= 0)
			                              	                           	{
			                              	                           		if(t != null)
			                              	                           		{
			                              	                           			t.Dispose();
			                              	                           			t = null;
			                              	                           		}
			                              	                           	}
			                              	                           });
			                              }, null, TimeSpan.FromMilliseconds(time), TimeSpan.FromMilliseconds(time));
		}
		
		/// <summary>
		/// Same repeat rules as TimedCallback, but the callback is ticked by session logic and
		/// measured in Global.Session.TimeInGame. Each tick returns early until goalTimeSpan has
		/// passed since the last firing. For example, time 500 scheduled at 10 s in game first
		/// fires on the first tick at or after 10.5 s. The next interval then counts from that
		/// tick's time, not from 10.5 s.
		/// </summary>
		public static void GameTimedCallback(object caller, string script, float time, int count)
		{
			int round = Global.Session.Round;
			LuaRunner runner = script;
			
			// The GUID suffix makes the logic entry name unique, so several callbacks can coexist
			// and Cancel removes only this one.
			string name = "YargisGameTimedCallback" + Guid.NewGuid().ToString();
		
			TimeSpan gameTimeSpan = Global.Session.TimeInGame; //This shouldn't be stale, since we don't add the method and check for clear.
			TimeSpan goalTimeSpan = TimeSpan.FromMilliseconds(time);
			
			Global.Session.Logic.Add(name, () =>
			                         {
			                         	if (Global.Session.TimeInGame - gameTimeSpan < goalTimeSpan)
			                         	{
			                         		return;
			                         	}
			                         	gameTimeSpan = Global.Session.TimeInGame;
			                         	
			                         	if (Global.Session.Round == round)
			                         	{
			                         		LuaRunner.PushContextCaller(caller);

			                         		try
			                         		{
			                         			runner.Run();
			                         		}
			                         		finally
			                         		{
			                         			LuaRunner.PopContext();
			                         		}
			                         	}
			                         	else //Callback should be removed.
			                         	{
			                         		count = 0;
			                         	}

			                         	count--;
			                         	if (count <= 0)
			                         	{
			                         		// Removing the entry by name is the only thing that
			                         		// stops this callback. Until then it is checked on
			                         		// every logic tick.
			                         		Global.Session.Logic.Cancel(name);
			                         	}
			                         });
			
		}
		
		/// <summary>
		/// The countdown is relative and is turned into an absolute in-game deadline. For example,
		/// 60 s requested at 5 minutes in game sets TimeLimit to 6 minutes. A null countdown stays
		/// null through the lifted addition and clears the limit, which StopCountdown relies on.
		/// The new limit is always sent to peers.
		/// </summary>
		public static void StartCountdown(TimeSpan? countdown = null)
		{
			if (countdown != null)
				countdown += Global.Session.TimeInGame;
			
			Global.Session.Level.Rules.TimeLimit = countdown;
			
			TransmitNetworkGame.SendTimeLimit();
		}
		
		public static void StopCountdown()
		{
			StartCountdown(null);
		}

		[Obsolete]
		public static Vector3 MultiplyVector3(Vector3 v, float f)
		{
			return v * f;
		}
		[Obsolete]
		public static Vector3 AddVector3(Vector3 v1, Vector3 v2)
		{
			return v1 + v2;
		}
		[Obsolete]
		public static bool EqualsVector3(Vector3 v1, Vector3 v2)
		{
			return v1 == v2;
		}
		[Obsolete]
		public static Quaternion MultiplyQuaternion(Quaternion q1, Quaternion q2)
		{
			return q1 * q2;
		}
		
		public static void ChangeObjectiveDescription(string objectiveName, string newDescription)
		{
			// Renames the matching objective in both the round scores and the game scores of every
			// player. Players without that objective are skipped.
			for(int p = 0; p < Global.Session.Players.Count; p++)
			{
				var obj = Global.Session.Players[p].currentRoundScores.Objectives.GetObjectiveByName(objectiveName);
				if(obj != null)
				{
					obj.ObjectiveDisplayName = newDescription;
				}
				obj = Global.Session.Players[p].currentGameScores.Objectives.GetObjectiveByName(objectiveName);
				if(obj != null)
				{
					obj.ObjectiveDisplayName = newDescription;
				}
			}
		}
		
		/// <summary>
		/// Case-insensitive lookup in the current round scores only. A null player or an unknown
		/// name returns 0, the same as a real score of zero. GetMaxScore follows the same rules but
		/// returns MaxValue.
		/// </summary>
		public static int GetScore(Player player, string objName)
		{
			if(player == null)
			{
				return 0;
			}

			for(int i = 0; i < player.currentRoundScores.Objectives.Count; i++)
			{
				var obj = player.currentRoundScores.Objectives[i];
				if(obj.Name.Equals(objName, StringComparison.OrdinalIgnoreCase))
				{
					return obj.CurrentValue;
				}
			}

			return 0;
		}
		
		public static int GetMaxScore(Player player, string objName)
		{
			if(player == null)
			{
				return 0;
			}

			for(int i = 0; i < player.currentRoundScores.Objectives.Count; i++)
			{
				var obj = player.currentRoundScores.Objectives[i];
				if(obj.Name.Equals(objName, StringComparison.OrdinalIgnoreCase))
				{
					return obj.MaxValue;
				}
			}

			return 0;
		}
		
		/// <summary>
		/// Adds score to the first matching round objective and sends the delta, not the new total,
		/// to peers. A negative score subtracts. A null player or an unmatched name does nothing
		/// and sends nothing.
		/// </summary>
		public static void GiveScore(Player player, string objName, int score)
		{
			if(player == null)
			{
				return;
			}

			for(int i = 0; i < player.currentRoundScores.Objectives.Count; i++)
			{
				var obj = player.currentRoundScores.Objectives[i];
				if(obj.Name.Equals(objName, StringComparison.OrdinalIgnoreCase))
				{
					obj.CurrentValue += score;
					TransmitNetworkGame.SendScoreChange(player, objName, score);
					return;
				}
			}
		}
		
		public static string RandomizeComponentName(IEntityComponent comp)
		{
			// Appends a hyphen and a new GUID, stores the result as the component's name and
			// returns it. Calling this twice stacks two suffixes.
			return comp.Name = comp.Name + "-" + Guid.NewGuid();
		}
		
		/// <summary>
		/// A component argument is resolved to its owner, so the lookup searches the component's
		/// siblings. Null input returns null. A component with no owner, or any other type, throws
		/// ArgumentException.
		/// </summary>
		public static object GetComponentOn(object obj, string name)
		{
			if (obj == null)
				return null;
			if (obj is EntityComponent)
			{
				var e = (obj as EntityComponent).Owner;
				if(e != null)
					return e.GetComp(name);
				throw new ArgumentException("EntityComponent owner was null.", "obj");
			}
			if (obj is Entity)
				return (obj as Entity).GetComp(name);
			throw new ArgumentException("obj was not an EntityComponent or an Entity.", "obj");
		}
		
		/// <summary>
		/// Searches in two passes, first by full type name and then by short type name. A full-name
		/// match therefore wins even when another component earlier in the list matches the short
		/// name. Unlike GetComponentOn, a component with no owner returns null here instead of
		/// throwing.
		/// </summary>
		public static object GetComponentByType(object obj, string name)
		{
			Entity ent = null;
			if (obj == null)
				return null;
			if (obj is EntityComponent)
				ent = (obj as EntityComponent).Owner;
			else if (obj is Entity)
				ent = (obj as Entity);
			else
				throw new ArgumentException("obj was not an EntityComponent or an Entity.", "obj");
			
			if(ent == null)
				return null;
			
			for(int i = 0; i < ent.Components.Count; i++)
			{
				if(ent.Components[i].GetType().FullName == name)
				{
					return ent.Components[i];
				}
			}
			
			for(int i = 0; i < ent.Components.Count; i++)
			{
				if(ent.Components[i].GetType().Name == name)
				{
					return ent.Components[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Uses the same two-pass type search as GetComponentByType, but a match also needs the
		/// component's Name to equal name exactly, with a case-sensitive comparison.
		/// </summary>
		public static object GetComponentByTypeAndName(object obj, string clazz, string name)
		{
			Entity ent = null;
			if (obj == null)
				return null;
			if (obj is EntityComponent)
				ent = (obj as EntityComponent).Owner;
			else if (obj is Entity)
				ent = (obj as Entity);
			else
				throw new ArgumentException("obj was not an EntityComponent or an Entity.", "obj");
			
			if(ent == null)
				return null;
			
			for(int i = 0; i < ent.Components.Count; i++)
			{
				if(ent.Components[i].GetType().FullName == clazz && ent.Components[i].Name == name)
				{
					return ent.Components[i];
				}
			}
			
			for(int i = 0; i < ent.Components.Count; i++)
			{
				if(ent.Components[i].GetType().Name == clazz && ent.Components[i].Name == name)
				{
					return ent.Components[i];
				}
			}
			
			return null;
		}
		
		public static bool IsInside(object obj, Entity e)
		{
			Entity ent = null;
			if (obj == null)
				return false;
			if (obj is EntityComponent)
				ent = (obj as EntityComponent).Owner;
			else if (obj is Entity)
				ent = (obj as Entity);
			else
				throw new ArgumentException("obj was not an EntityComponent or an Entity.", "obj");

			if (e == null)
				return false;

			// Tests every collision component of obj's entity against every collision component of
			// e, and returns true on the first pair whose Intersects result has a value.
			for(int i = 0; i < ent.Components.Count; i++)
			{
				for(int x = 0; x < e.Components.Count; x++)
				{
					CollisionComponent col = ent.Components[i] as CollisionComponent;
					CollisionComponent col2 = e.Components[x] as CollisionComponent;
					if(col != null && col2 != null)
					{
						if(col.Intersects(col2).HasValue)
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Allowed only on the server. When switching is disabled, the session ends instead of
		/// changing level. A successful switch always ends in LevelChangedException, so this call
		/// never returns normally after changing level.
		/// </summary>
		public static void SwitchSPLevel(int i)
		{
			if(Global.Network.IsClient)
				throw new InvalidOperationException("This method can only be run on a server.");

			if(!EnableSwitchLevel)
			{
				Global.Session.EndSession();
				return;
			}

			SinglePlayer.EnterSinglePlayerLevel(i);

			throw new LevelChangedException();
		}
		
		public static void SwitchLevel(string newLevelName)
		{
			if(Global.Network.IsClient)
				throw new InvalidOperationException("This method can only be run on a server.");

			if(!EnableSwitchLevel)
			{
				Global.Session.EndSession();
				return;
			}

			// Loads and deserializes the new level, records the file as the loaded level, then
			// restarts the session on it.
			var newLevel = new LoadableFile(newLevelName);
			Global.Session.Level = Level.LoadAndDeserialize(newLevel);
			Global.Session.LoadedLevel = newLevel;
			Global.Session.StartSession();
			
			throw new LevelChangedException();
		}
		
		/// <summary>
		/// Spawns only on the host side: when not a client, or when also the server. It counts live
		/// objects flagged SPAWN_AS_ITEM, and below the limit it spawns a random powerup type
		/// without velocity. Returns null when limit is 0 or less, on a pure client, at the limit,
		/// or when the new spawn collided.
		/// </summary>
		public static Entity AttemptCreatePowerup(int limit)
		{
			Entity ent = null;
			if (limit <= 0)
				return ent;

			if(!Global.Network.IsClient || Global.Network.IsServer)
			{
				//Count current powerups
				int count = 0;
				for(int i = 0; i < Global.Session.Objects.Count; i++)
				{
					var spawnAsItem = Global.Session.Objects[i].GetComp<ValueComponent<bool>>(CompNames.SPAWN_AS_ITEM);
					if(spawnAsItem != null && spawnAsItem.Value)
					{
						count++;
					}
				}

				if(count < limit)
				{
					var list = GetPowerupList();
					int ran = XEL.Rand.Int(0, list.Count);
					var powerup = list[ran];
					ent = CreateFromType(powerup, false);
				}
			}

			return ent;
		}
		
		public static EntityList GetPowerupList()
		{
			// Builds a new list on each call with every session object type whose SPAWN_AS_ITEM
			// value is true.
			return new EntityList(Global.Session.SessionObjectTypesStore.Where(a =>
			                                                                   {
			                                                                   	var comp = a.GetComp<ValueComponent<bool>>(CompNames.SPAWN_AS_ITEM);
			                                                                   	return comp != null && comp.Value;
			                                                                   }));
		}
		
		public static Entity AttemptCreateFromType(int limit, string name)
		{
			Entity ent = null;
			if (limit <= 0)
				return ent;

			var type = Global.Session.SessionObjectTypesStore.GetByName(name);

			//Count current objects of this type
			int count = Global.Objects.Where(a => a.Name == name).ToList().Count;

			if (count < limit)
			{
				if (!Global.Network.IsClient || Global.Network.IsServer)
				{
					ent = CreateFromType(type, true);
				}
			}
			
			return ent;
		}
		
		/// <summary>
		/// With velocity, picks a random heading, a speed from 200 to 700, and a spin on all three
		/// axes within plus or minus 2π. Without velocity, the object gets no movement and a steady
		/// spin of π about the Y axis.
		/// </summary>
		public static Info3D RandomSpawnWorld(Vector3 location, bool velocity)
		{
			var worldInfo = Info3D.FromLocation(location);
			if(velocity)
			{
				//Hardcoded is bad, get it?!
				float angle = XEL.Rand.Float(MathHelper.ToRadians(360));
				int speed = XEL.Rand.Int(200, 700);
				Vector3 rotationSpeed = XEL.Rand.Float3(-(MathHelper.TwoPi), MathHelper.TwoPi);
				worldInfo += Info3D.FromVelocity(angle, speed) + Info3D.FromRotationSpeed(rotationSpeed);
			}
			else
			{
				Vector3 rotationSpeed = new Vector3(0, MathHelper.Pi, 0);
				worldInfo += Info3D.FromRotationSpeed(rotationSpeed);
			}
			return worldInfo;
		}
		
		private static Entity CreateFromType(Entity type, bool velocity)
		{	
			// Picks a random position within the level borders at z = 0, drawing Y between Bottom
			// and Top.
			Borders borders = Global.Level.Borders;
			float posX = XEL.Rand.Float(borders.Left, Global.Level.Borders.Right);
			float posY = XEL.Rand.Float(borders.Bottom, Global.Level.Borders.Top); //Y is inverted with C#!
			Vector3 pos = new Vector3(posX, posY, 0);
			var spawnInfo = RandomSpawnWorld(pos, velocity);
			
			var created = type.CreateInstance(spawnInfo);
			var comp = created.GetComp<CollisionComponent>();
			
			if(comp != null)
			{
				if(Global.Session.Physics != null)
				{
					// Registered to the physics grid before the collision check, so the check can
					// find this object's overlaps. A colliding instance is destroyed and null is
					// returned. With no physics, no check is made.
					comp.RegisterToGrid(Global.Session.Physics.Grid);
					if(Global.Session.Physics.IsColliding2(created))
					{
						created.DestroyNow();
						return null;
					}
				}
			}

			// Added to the session only after the collision check passes, then announced to peers.
			Global.Session.Objects.Add(created);
			TransmitNetworkGame.SendNewEntity(created);
			
			return created;
		}
		
		/// <summary>
		/// Sets the Flare state on each particle effect whose running system is LogoPS or
		/// LogoBurstPS. Other effects are left unchanged.
		/// </summary>
		public static void FlareAllEffects(Entity e)
		{
			for(int i = 0; i < e.Components.Count; i++)
			{
				var effect = e.Components[i] as ParticleEffect;
				if(effect != null)
				{
					if(effect.System is LogoPS)
					{
						(effect.Options as LogoOptions).State = LogoPSState.Flare;
					}
					else if(effect.System is LogoBurstPS)
					{
						(effect.Options as LogoBurstOptions).State = LogoPSState.Flare;
					}
				}
			}
		}
		
		/// <summary>
		/// Same as FlareAllEffects, but for particle templates. It matches on the template's
		/// declared SystemType instead of a running system.
		/// </summary>
		public static void FlareAllTemplates(Entity e)
		{
			for(int i = 0; i < e.Components.Count; i++)
			{
				var template = e.Components[i] as ParticleTemplate;
				if(template != null)
				{
					if(template.SystemType == typeof(LogoPS))
					{
						(template.Options as LogoOptions).State = LogoPSState.Flare;
					}
					else if(template.SystemType == typeof(LogoBurstPS))
					{
						(template.Options as LogoBurstOptions).State = LogoPSState.Flare;
					}
				}
			}
		}
	}
}
