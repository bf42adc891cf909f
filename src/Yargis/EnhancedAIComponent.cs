/*
 * Drives a locally controlled entity as a battle opponent. Each update it drops a target that has
 * timed out or become invalid, asks the session's AI central mind for a new one weighted by the
 * wander, buddy and enemy scores, and submits a time-sliced A* search toward it. Path results come
 * back through OnPathResult and feed the PathNavSteering. Weapon handling and steering run in a
 * deferred action. That action switches to a one-off AttackSteering when an enemy is within
 * AttackDistance and the grid check does not hold. Setting Target notifies target components,
 * cancels pending pathing and schedules a random timeout.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;
using Yargis.AI;

namespace Yargis
{
	namespace Components
	{
		/// <summary>
		/// Controls a ship to behave as an opponent in battle.
		/// </summary>
		[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "AI (Enhanced)", Description = "Controls a ship to behave as an opponent in battle.")]
		public class EnhancedAIComponent : EntityComponent
		{
			/// <summary>
			/// The goal of the entity.
			/// </summary>
			[System.Runtime.Serialization.IgnoreDataMember]
			public AI.Goal Goal;

			/// <summary>
			/// The action to take when fought back, on the next update.
			/// </summary>
			internal bool CounterAction;

			/// <summary>
			/// Grid used for pathfinding.
			/// </summary>
			GridMap _grid;

			/// <summary>
			/// The search used for pathfinding a path to a new destination.
			/// </summary>
			internal TimeSlicedAStarSearch EntitySearch;

			/// <summary>
			/// The path the entity is currently using to get to its destination.
			/// </summary>
			internal AI.PathFindingNode CurrentPath;

			/// <summary>
			/// A reference to a special game entity.
			/// </summary>
			protected ComponentReferencer<WorldComponent> World;

			/// <summary>
			/// Another special game entity reference.
			/// </summary>
			protected ComponentReferencer<ImmovableComponent> Immovable;

			/// <summary>
			/// Object the AI is attacking or wandering at.
			/// </summary>
			object targetObject;

			/// <summary>
			/// The game time at which the current target times out.
			/// </summary>
			protected internal TimeSpan? TimeoutTimeInGame;

			/// <summary>
			/// Ctor.
			/// </summary>
			public EnhancedAIComponent() : base(CompNames.AI)
			{
				WanderScore = 5;
				BuddyScore = 20;
				EnemyScore = 20;
				AttackDistance = 1500;
				TimeoutMin = TimeSpan.FromSeconds(40);
				TimeoutMax = TimeSpan.FromMinutes(2);
			}
			
			public EnhancedAIComponent(EnhancedAIComponent toCopy) : base(toCopy)
			{
				WanderScore = toCopy.WanderScore;
				BuddyScore = toCopy.BuddyScore;
				EnemyScore = toCopy.EnemyScore;
				AttackDistance = toCopy.AttackDistance;
				// Weapon and Steering are copied through their own Copy methods. The target, path,
				// search and Goal are not carried over.
				Weapon = toCopy.Weapon.Copy();
				Steering = (AI.PathNavSteering)toCopy.Steering.Copy();
				TimeoutMin = toCopy.TimeoutMin;
				TimeoutMax = toCopy.TimeoutMax;
			}

			/// <summary>
			/// Amount of time the AI must have no target to search for.
			/// </summary>
			internal static readonly TimeSpan SearchTimeOut = TimeSpan.FromSeconds(3);

			/// <summary>
			/// Target may be a Vector3 point, an Entity or a component. Entities and components
			/// resolve to the location of their WorldComponent, and any other object gives null.
			/// </summary>
			protected internal Vector3? TargetLocation { get
			{
				if (targetObject != null)
				{
					if (targetObject is Vector3)
						return (Vector3)targetObject;
					else if (targetObject is Entity)
						return ((Entity)targetObject).GetComp<WorldComponent>().Location;
					else if (targetObject is IEntityComponent)
						return ((IEntityComponent)targetObject).Owner.GetComp<WorldComponent>().Location;
					else
						return null;
				}
				else return null;
			} }

			/// <summary>
			/// The old AITargetComponent is untargeted before the replacement is stored. Every
			/// assignment, even of the same object, cancels pathing and rolls a new timeout. With
			/// the defaults of 40 s and 2 min, the target expires 40 to 120 s of game time ahead;
			/// null clears the timeout.
			/// </summary>
			protected internal object Target { get { return targetObject; } set
			{
				if (targetObject is AITargetComponent)
					((AITargetComponent)targetObject).Untargeted(Owner);
				
				targetObject = value;

				CancelPathing();
				
				if (targetObject is AITargetComponent)
					((AITargetComponent)targetObject).Targeted(Owner);

				if (targetObject != null)
					TimeoutTimeInGame = Global.Session.TimeInGame + XEL.Rand.TimeSpan(TimeoutMin, TimeoutMax);
				else
					TimeoutTimeInGame = null;
			} }

			[Description("Score for randomly wandering around.")]
			[Category("Target Scores"), DefaultValue(5f)]
			public float WanderScore { get; set; }

			[Description("Score for randomly following a friendly ship.")]
			[Category("Target Scores"), DefaultValue(20f)]
			public float BuddyScore { get; set; }

			[Description("Score for randomly attacking an enemy ship.")]
			[Category("Target Scores"), DefaultValue(20f)]
			public float EnemyScore { get; set; }

			[Description("Distance to switch steering modes."), DefaultValue(1500f)]
			[Category("Target Scores")]
			public float AttackDistance { get; set; }
			
			[Category("Timeout"), Description("Minimum amount of time to pursue a target before timing out.")]
			public TimeSpan TimeoutMin { get; set; }
			
			[Description("Maximum amount of time to pursue a target.")]
			[Category("Timeout")]
			public TimeSpan TimeoutMax { get; set; }

			protected override void OnOwnerChanged()
			{
				base.OnOwnerChanged();
				World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
				// Both referencers are rebuilt for the new owner, and the search, weapon and
				// steering helpers are pointed at it.
				Immovable = new ComponentReferencer<ImmovableComponent>(CompNames.SPEED, Owner);
				if (EntitySearch != null)
					EntitySearch.Owner = Owner;
				if (Weapon != null)
					Weapon.Owner = Owner;
				if (Steering != null)
					Steering.Owner = Owner;
			}

			public override IEntityComponent Copy()
			{
				return new EnhancedAIComponent(this);
			}

			[System.Runtime.Serialization.IgnoreDataMember]
			public WeaponHandling Weapon = new WeaponHandling();

			[System.Runtime.Serialization.IgnoreDataMember]
			public AI.PathNavSteering Steering = new AI.PathNavSteering();

			/// <summary>
			/// _newTarget selects the inadmissible heuristic for the first search after a target
			/// change.
			/// </summary>
			bool _newTarget = true;
			/// <summary>
			/// _getPath asks Update to submit a new search, and it is cleared once one is
			/// submitted.
			/// </summary>
			bool _getPath = true;
			/// <summary>
			/// _setPath lets partial results overwrite the steering path until the final result
			/// arrives.
			/// </summary>
			bool _setPath = true;

			void OnPathResult(object sender, TimeSlicedAlgorithmEventArgs e)
			{
				CurrentPath = e.Result as AI.PathFindingNode;

				var steering = Steering;

				// A partial result replaces the steering path only when there is none yet or a new
				// target is pending. The final result always replaces it and stops further
				// overwrites.
				if (steering.CurrentPath == null || _setPath)
					steering.CurrentPath = CurrentPath;

				if (e.IsFinal)
				{
					_getPath = true; // Path search complete.
					steering.CurrentPath = CurrentPath;
					_setPath = false;
					// A best-effort final result drops the target, so the next Update picks a new
					// one.
					if ((sender as SearchAlgorithmBase).IsBestEffort)
						Target = null;
				}
			}

			static internal Entity getNonComponentEntityOwner(IEntityComponent component)
			{
				Entity e = component.Owner;
				
				// get from components to entities
				for (; e.Parent != null; e = e.Parent) ;
				
				return e;
			}
			
			protected void CancelPathing()
			{
				if (Global.Session != null && Global.Session.AICentralMind != null && EntitySearch != null)
					Global.Session.AICentralMind.CancelWork(EntitySearch);

				// Setting the flag makes the next Update submit a fresh search.
				_getPath = true;
			}

			public override void Update()
			{
				// Only the local copy runs AI, and it also needs to be enabled and to have a
				// session with a central mind.
				if (Owner.NetLocation != NetLocation.Local)
					return;

				if (!Enabled)
					return;

				if (Global.Session == null || Global.Session.AICentralMind == null)
					return;

				if (TimeoutTimeInGame.HasValue && TimeoutTimeInGame <= Global.Session.TimeInGame)
					Target = null;

				if (Target is AITargetComponent)
				{
					var targetComponent = Target as AITargetComponent;
					if (targetComponent.Owner == null || targetComponent.Owner.status == EntityStatus.dead || targetComponent.Owner.status == EntityStatus.destroyed ||
						!Global.Session.Objects.Contains(targetComponent.Owner) || targetComponent.Owner == Owner)
						Target = null;
					else if (!targetComponent.CanEntityTarget(Owner))
						Target = null;
				}
				else if (Target is Entity)
				{
					Entity e = Target as Entity;
					if (e.status == EntityStatus.dead || e.status == EntityStatus.destroyed ||
						!Global.Session.Objects.Contains(e) || e == Owner)
						Target = null;
					else if (e.Team == Owner.Team)
					{
						var allyAI = e.GetComp<EnhancedAIComponent>();
						if (allyAI != null)
						{
							var allyTarget = allyAI.Target as Entity;
							if (allyTarget != null && allyTarget.Team == Owner.Team)
								Target = null;
						}
					}
				}
				else if (Target is Vector3)
				{
					var location = (Vector3)Target;

					// 10000 is 100 squared, so a point target counts as reached within 100 units.
					if (Vector3.DistanceSquared(World.Value.Location, location) < 10000)
						Target = null;
				}

				if (Target == null)
				{
					Target = Global.Session.AICentralMind.GetTarget(Owner, WanderScore, BuddyScore, EnemyScore);
					_setPath = true;
					_newTarget = true;
				}

				if (_getPath && World.HasValue)
				{
					// Entities with an immovable component never path.
					if (Immovable == null || !Immovable.HasValue)
					{
						if (EntitySearch == null)
							EntitySearch = new TimeSlicedAStarSearch(Global.Session.Physics.Grid) { Owner = Owner };

						// Find a new target better.
						if (Target is IEntityComponent)
							EntitySearch.PathTo(World.Value.Location, getNonComponentEntityOwner((IEntityComponent)Target));
						else if (Target is Entity)
							EntitySearch.PathTo(World.Value.Location, (Entity)Target);
						else if (Target is Vector3)
							EntitySearch.PathTo(World.Value.Location, (Vector3)Target);
						else
							_getPath = false;

						if (_getPath)
						{
							// Entity targets always use the inadmissible heuristic. Other targets
							// use it only on the first search after a change.
							EntitySearch.Heuristic = _newTarget || Target is Entity ? AStarHeuristic.InadmissibleEuclidean : AStarHeuristic.AdmissibleEuclidean;
							Global.Session.AICentralMind.SubmitWork(EntitySearch, OnPathResult);
							_getPath = false;
							var e = Target as Entity;
							// Non-ship targets clear _newTarget after their first search, so later
							// searches for point or component targets use the admissible
							// heuristic.
							if (e == null || e.type != typeEnum.ship)
								_newTarget = false;
						}
					}
				}

				// The grid is cached in a field, so the deferred action reads whatever grid is
				// current when it runs and skips all work if that grid is null.
				if (_grid != Global.Session.Physics.Grid)
					_grid = Global.Session.Physics.Grid;

				Global.Game.Deferrer.Defer(()=>
				{
					// Check if the grid was destroyed!
					if (_grid == null)
						return;

					bool backingUp = false;

					Weapon.HandleWeapons(_grid);
					bool attack = false;
					if (Target is Entity)
					{
						Entity toAttack = (Entity)Target;
						if (toAttack.Team != Owner.Team &&
							Weapon.LastTargetDistance2 < AttackDistance * AttackDistance)
							attack = true;
						
						if (TargetLocation != null)
							backingUp = GridMapControl.IsEmptyAbove(_grid, Owner, TargetLocation.Value);
					}
					if (attack && !backingUp)
					{
						var steering = new AttackSteering();
						steering.Owner = Owner;
						steering.Target = Target as Entity;
						steering.HandleSteering();
					}
					else
					{
						// Path steering controls rotation only while the weapon handler does not.
						Steering.ControllingRotation = !Weapon.ControllingRotation;

						Steering.HandleSteering();
					}
					
					CounterAction = backingUp;
				});
			} // Update

			public override void Destroy()
			{
				// Clearing Target untargets any AITargetComponent and cancels a pending search
				// before the base teardown.
				Target = null;
				base.Destroy();
			}
		} // class EnhancedAIComponent
	} // namespace Components
} // namespace Yargis
