/*
 * Spawns waiting players at random points inside the owner's rectangle collision area. Each update
 * does this while the component is enabled, the owner has that rectangle, a round has started and
 * that round has not ended. A player counts as waiting when their type should spawn a ship and
 * their session ship is missing from Global.Objects, unless the ShouldSpawnPlayer script returns
 * false. Only local players with a CurrentShip are spawned. Each spawn runs the level script, the
 * mod notification and the network message in a fixed order.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Yargis.Network;


namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
					FriendlyName = "Player Spawner",
					Description = "Spawns players into the game."
		)]
	public class PlayerSpawnComponent : EntityComponent
	{
		#region Variables
		protected ComponentReferencer<RectangleCollisionComponent> Rectangle = new ComponentReferencer<RectangleCollisionComponent>();
		#endregion

		#region Fields

		long _Team;

		bool CatchAll;

		SpawnFacing _Facing;

		LuaRunner _ShouldSpawnPlayer;
		#endregion

		#region Constructors
		public PlayerSpawnComponent()
			: base(CompNames.SPAWN)
		{	
			Facing = SpawnFacing.Random;
			Team = 1;
			CatchAllZone = false;
			ShouldSpawnPlayer = new LuaRunner();
		}

		public PlayerSpawnComponent(PlayerSpawnComponent toCopy)
			: base(toCopy)
		{
			Facing = toCopy.Facing;
			Team = toCopy.Team;
			CatchAllZone = toCopy.CatchAllZone;
			ShouldSpawnPlayer = new LuaRunner(toCopy.ShouldSpawnPlayer);
		}
		#endregion

		#region Properties

		public long Team
		{
			get
			{
				return _Team;
			}
			set
			{
				_Team = value;
			}
		}

		[DefaultValue(false)]
		public bool CatchAllZone
		{
			get
			{
				return CatchAll;
			}
			set
			{
				CatchAll = value;
			}
		}

		[DefaultValue(SpawnFacing.Random)]
		[Description("The direction player ships face when spawned.")]
		public SpawnFacing Facing
		{
			get
			{
				return _Facing;
			}
			set
			{
				_Facing = value;
			}
		}

		[Description("Return false from this script to prevent spawning a player, when that player would normally be spawned. this() is set to the PlayerSpawnComponent, target() is the player.")]
		public LuaRunner ShouldSpawnPlayer
		{
			get
			{
				return _ShouldSpawnPlayer;
			}
			set
			{
				_ShouldSpawnPlayer = value;
			}
		}
		#endregion

		#region Methods

		public override IEntityComponent Copy()
		{
			return new PlayerSpawnComponent(this);
		}

		/// <summary>
		/// Recreates the referencer if it is null and points it at the new owner, so
		/// Rectangle.HasValue reflects the current owner's components.
		/// </summary>
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged ();

			if(Rectangle == null)
			{
				Rectangle = new ComponentReferencer<RectangleCollisionComponent>();
			}
			Rectangle.Owner = Owner;
		}

		public override void Update ()
		{
			base.Update ();

			if(Enabled && Rectangle.HasValue)
			{
				if(Global.Session.Round == 0)
					return;
				if(Global.Session.RoundEnded == true)
					return;

				var center = Rectangle.Value.Center;
				var width = Rectangle.Value.Width;
				var height = Rectangle.Value.Height;
				// Corners come from the center and size on the center's Z. For example, center
				// (100, 50) with width 40 and height 20 gives (80, 40) and (120, 60).
				var p1 = new Vector3(center.X - width / 2, center.Y - height / 2, center.Z);
				var p2 = new Vector3(center.X + width / 2, center.Y + height / 2, center.Z);

				SpawnTeam(p1, p2);
			}
		}

		/// <summary>
		/// Checks only Team, or with CatchAllZone every team from Team up to the highest team in
		/// the game, then team 0. For example, Team 2 with a highest team of 4 checks 2, 3, 4 and
		/// then 0. Each team gets its own random point. SpawnActualPlayer spawns at most one player
		/// per team per call. Returns true if any spawn happened.
		/// </summary>
		bool SpawnTeam(Vector3 r1, Vector3 r2)
		{
			//Start with the current team
			long lastTeam = this.Team;

			//If this is a catchall team, apply the max team value so we catch the maximum value. If everyone's
			//at less than this value we're set, if not, the search continues until they all spawn.
			if(CatchAllZone)
				lastTeam = Yargis.Teams.GetMaxTeamInGame(Global.Session.Players);

			bool hasSpawned = false;
			//Different code to optimize CatchAllZone.
			for(long i = this.Team; i <= lastTeam; i++)
			{
				if(HasPlayerAwaitingRespawn(i))
				{
					var spawnLoc = XEL.Rand.Float3(r1, r2);
					hasSpawned |= SpawnActualPlayer(i, spawnLoc);
				}
			}

			//After going through every team we might need to spawn this plyaer (in the case everyone else is spawned).
			if(CatchAllZone && HasPlayerAwaitingRespawn(0))
			{
				var spawnLoc = XEL.Rand.Float3(r1, r2);
				hasSpawned |= SpawnActualPlayer(0, spawnLoc);
			}
			return hasSpawned;
		}

		/// <summary>
		/// Only an explicit false from the script vetoes the spawn; a null, empty or non-bool
		/// result allows it. The context is popped in finally so the Lua context stack stays
		/// balanced if the script throws. HasPlayerAwaitingRespawn and SpawnActualPlayer both call
		/// this, so the script can run more than once per update.
		/// </summary>
		bool IsPlayerAwaitingRespawn(Player p)
		{
			//A player will want to respawn if they have a ship (or at least a set respawn) and no instance of that ship in the game.
			if(p.PlayerType.ShouldSpawnShip())
				if(p.CurrentShipInSession == null || !Global.Objects.Contains(p.CurrentShipInSession))
				{
					if (ShouldSpawnPlayer != null)
					{
						LuaRunner.PushContext(this, p, LuaCtx.SpawnZone_ShouldSpawnPlayer);
						try
						{
							var results = ShouldSpawnPlayer.Run();
							if (results != null && results.Length > 0)
							{
								if (results[0] is bool && ((bool)results[0]) == false)
									return false;
							}
						}
						finally
						{
							LuaRunner.PopContext();
						}
					}
					return true;
				}

			return false;
		}
		bool HasPlayerAwaitingRespawn(long team)
		{
			var players = Global.Session.Players;

			for(int i = 0; i < players.Count; i++)
			{
				if(players[i].Team == team && IsPlayerAwaitingRespawn(players[i]))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Passes over remote players and local players without a CurrentShip, then spawns the
		/// first eligible local player and stops.
		/// </summary>
		bool SpawnActualPlayer(long team, Vector3 loc)
		{
			var session =  Global.Session;
			for(int p = 0; p < session.Players.Count; p++)
				if(session.Players[p].Team == team && IsPlayerAwaitingRespawn(session.Players[p]))
				{
					if(session.Players[p].Location == NetLocation.Local && session.Players[p].CurrentShip != null)
					 {
						SpawnPlayer(session.Players[p], loc);
						return true;
					}
				}
			return false;
		}

		/// <summary>
		/// Builds a ship instance, then runs PreRespawn with the location and facing, the level's
		/// OnPlayerSpawn script, the mod notification and the network spawn message. Respawn runs
		/// last, and the new instance is returned.
		/// </summary>
		Entity SpawnPlayer(Player p, Vector3 loc)
		{
			var e = p.CurrentShip.CreateInstance();
			LuaPlayerSpawn.PreRespawn(p, e, loc, Facing);

			if(Global.Session != null && Global.Session.Level != null && Global.Session.Level.OnPlayerSpawn != null)
			{
				LuaRunner.PushContext(p, p.CurrentShipInSession, LuaCtx.Level_OnPlayerSpawn);
				try
				{
					Global.Session.Level.OnPlayerSpawn.Run();
				}
				finally
				{
					LuaRunner.PopContext();
				}
			}

			SessionModSupport.NotifySessionPlayerSpawn(p, p.CurrentShipInSession);

			TransmitNetworkGame.SendPlayerSpawn(p, p.CurrentShipInSession);

			LuaPlayerSpawn.Respawn(p, e);

			return e;
		}
		#endregion
	}

}
