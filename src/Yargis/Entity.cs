using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlazSharp.Serialization;
using XEL;
using Yargis.AI;
using Yargis.Network;
using Yargis.Components;
using System.ComponentModel;

namespace Yargis
{
	//NOTE: when writing entity helper methods,
	//these methods will not be present in EntityAccessWrapper
	//if you have a method using another method in
	//EntityAccessWrapper, it will probably
	//just error. Just don't worry about EntityAccessWrapper.

	[KnownType(typeof(Ship))]
	public class Entity : IGameSerializable
	{
		/* ***************************************************************
		 *
		 * Runtime Data
		 * 
		 */
		
		[IgnoreDataMember]
		public NetLocation NetLocation;

		[ReadOnly(true)]
		[Browsable(false)]
		[IgnoreDataMember]
		public int CollisionClass;

		[IgnoreDataMember]
		[Browsable(false)]
		[ReadOnly(true)]
		public bool CollisionImmovable;

		private Player owner;
		private ComponentManager components;

		private float zfighterCache = 0;
		Info3D zfighter = Info3D.Zero;
		internal Int64 netTick;
		private static object zfighterLock = new object();
		private static float zfighterCurrent = 0.0f;
		/* ***************************************************************
		 * 
		 * The Entity
		 * 
		 */

		/* ***************************************************************
		 * Basic Info 
		 */
		public Entity()
		{
			Components = new ComponentManager();

			Objects = new EntityList();

			if (Global.Game != null)
			{
				TemplateVersion = Global.Settings.GameVersion;
			}

			EnableZFighter = true;
		}

		public Entity(string name) : this()
		{
			Name = name;
		}

		public Entity(string name, Player owner) : this()
		{
			Name = name;
			Owner = owner;
		}

		/// <summary>
		/// This constructor skips this(), so Components starts null until CopyFrom assigns it;
		/// deepCopy is not read and the copy shares the source's lists.
		/// </summary>
		public Entity(Entity entityToCopyFrom, bool deepCopy)
		{
			Objects = new EntityList();

			CopyFrom(entityToCopyFrom);
		}

		public Entity(string name, params IEntityComponent[] components) : this(name, CategoryEnum.Action, typeEnum.none, components) {}

		public Entity(string name, CategoryEnum cat, typeEnum _type, params IEntityComponent[] components) : this()
		{
			Name = name;
			Category = cat;
			type = _type;

			Components.AddRange(components);
			
			Components.Initialize(this);
		}

		[Description("The name of this entity. (Not technically important for instances, mostly for user customization, key for types.)")]
		public string Name { get; set; }

		[Description("Description of this entity that may be shown the players.")]
		public String Description { get; set; }

		[Description("The primary key of the entity.")]
		[ReadOnly(true)]
		[MergableProperty(false)]
		[SerializeIgnoreReadOnly]
		public Guid ID { get; set; }

		[Description("Team key of the object, or 0 for no team.")]
		public long Team { get; set; }//theme key, rel to players

		[Description("Name of the template entity this was created from.")]
		[SerializeIgnoreReadOnly]
		[Category("Template")]
		[ReadOnly(true)]
		public string TemplateName { get; set; }

		[SerializeIgnoreReadOnly]
		[Category("Template")]
		[ReadOnly(true)]
		[Description("Version of Yargis this was created under.")]
		public string TemplateVersion { get; set; }

		/* ***************************************************************
		 * 
		 * Entity Parts 
		 */
		[Browsable(false)]
		[IgnoreDataMember]
		public Entity Parent { get; set; }

		[Description("A collection of entities that are owned by/attached to this one. These entities are considered 'inside' the owning entity and are drawn as parts.")]
		[MergableProperty(false)]
		public EntityList Objects { get; set; }

		/* ***************************************************************
		 * Network Related 
		 */

		[Description("How often the entity will resynchronize from the server in network play. 'Often' is the same as how often ships synchronize.")]
		[Category("Network")]
		[DefaultValue(NetSync.Ocassionally)]
		public NetSync NetSync { get; set; }

		[Description("This entity will only resynchronize if speed is zero. NetSyncDisabled may force no network synchronization.")]
		[Category("Network")]
		[DefaultValue(false)]
		public Boolean NetSyncOnlyAtRest { get; set; }

		[Browsable(false)]
		[IgnoreDataMember]
		public Player Owner
		{ 
			get
			{ 
				return owner; 
			} 
			set
			{ 
				// Setting the owner cascades to every part in Objects, recursively through their
				// own Owner setters, so a whole assembly always changes hands together.
				owner = value;

				if (value != null)
				{
					// OwnerID is kept so RelinkOwner can restore the Player reference after
					// deserialization, since Owner itself is not serialized.
					OwnerID = value.PlayerID;
				}
				else
				{
					OwnerID = Guid.Empty;
				}

				for (int index = 0; index < Objects.Count; index++)
				{
					Objects[index].Owner = value;
				}
			}
		}

		[Browsable(false)]
		public Guid OwnerID { get; set; }//set when owner is set to ensure that its always owned by the last player

		[Browsable(false)]
		public bool HasOwner 
		{ 
			get 
			{ 
				return Owner != null; 
			} 
		}


		/* ***************************************************************
		 * Combat 
		 */

		[Description("Hangar category of the entity. May also be used for filtering.")]
		[Category("Type code")]
		public CategoryEnum Category { get; set; }

		[Description("Specific type code of the entity. May be used for filtering.")]
		[Category("Type code")]
		public typeEnum type { get; set; }

		[Description("A status indicating whether the entity is alive.")]
		[DefaultValue(default(EntityStatus))]
		public EntityStatus status { get; set; }

		/// <summary>
		/// Sequence number of the last network update sent for this entity; it counts up with
		/// every update (TransmitNetworkGame).
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public long NetSequence { get; set; }

		/// <summary>
		/// Sequence number of the last network update applied to this entity; updates with a
		/// number not above it arrived out of order and are dropped (ReceiveNetworkGame).
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public long IsolatedNetQueueCount { get; set; }

		/* ***************************************************************
		 * 
		 * Components 
		 */
		[Browsable(false)]
		public EntityStats Stats { get { return new EntityStats(this); } }

		[Description("A collection of components that define how this entity appears, how it behaves, and how it interacts.")]
		[MergableProperty(false)]
		public ComponentManager Components
		{
			get
			{
				return components;
			}

			set
			{
				// Assigning a manager always rebinds it to this entity, so a manager shared
				// through CopyFrom ends up bound to whichever entity assigned it last.
				components = value;

				components.Initialize(this);
			}
		}

		/* ***************************************************************
		 * 
		 * Graphics Components 
		 */
		/* *********************************
		 * Zfighter 
		 */ 
		[DefaultValue(true)]
		[Description("Whether to enable automatically offsetting the entity's graphics slightly.")]
		[Category("Graphics")]
		public bool EnableZFighter
		{ 
			get; 
			set;
		}

		[IgnoreDataMember]
		[Browsable(false)]
		public Info3D ZFighterAdjust
		{ 
			get 
			{
				// Each entity takes the next offset from a shared counter the first time it is
				// read, so overlapping entities get different depth offsets. With offset 0.01 and
				// max 0.05, entities get 0.01, 0.02, 0.03, 0.04, then the counter wraps to 0 and
				// starts again.
				if (EnableZFighter && Global.Settings.GraphicsZFighterEnable)
				{
					// A cached value of zero means "not yet assigned", so an entity whose turn
					// lands exactly on the wrap value of 0 asks again on its next read.
					if (zfighterCache == 0.0f)
					{
						// The counter is static and shared by all entities, so the increment and
						// wrap are done under a lock.
						lock (zfighterLock)
						{
							zfighterCurrent += Global.Settings.GraphicsZFighterOffset;

							if (zfighterCurrent >= Global.Settings.GraphicsZFighterMax)
							{
								zfighterCurrent = 0.0f;
							}

							zfighterCache = zfighterCurrent;
						}

						zfighter = Info3D.FromLocation(zfighterCache);
					}

					return zfighter; 
				}
				else
				{
					// Turning the feature off clears the cache, so turning it back on assigns a
					// fresh offset from the shared counter.
					if (zfighterCache != 0.0f)
					{
						zfighterCache = 0.0f;

						zfighter = Info3D.Zero;
					}

					return zfighter;
				}
			} 
		}

		/* ***************************************************************
		 *
		 * Init/Destroy
		 *
		 * Methods for creating/destroying entities.
		 * 
		 */

		/* ***************************************************************
		 * CopyFrom 
		 */
		protected void CopyFrom(Entity e)
		{
			Category = e.Category;
			Description = e.Description;
			type = e.type;
			Name = e.Name;
			status = e.status;
			ID = e.ID;
			Team = e.Team;
			NetSync = e.NetSync;
			NetSyncOnlyAtRest = e.NetSyncOnlyAtRest;
			netTick = e.netTick;
			TemplateName = e.TemplateName;
			TemplateVersion = e.TemplateVersion;
			EnableZFighter = e.EnableZFighter;
			Parent = e.Parent;
			Owner = e.Owner;
			Objects = e.Objects;
			Components = e.Components;
		}

		/* ***************************************************************
		 * CreateInstance 
		 */
		public Entity CreateInstance(Info3D world)
		{
			Entity newEntity = CreateInstance();

			WorldComponent w = newEntity.Components.Get<WorldComponent>();

			if (w != null)
			{
				w.World.CopyFrom(world);
			}

			return newEntity;
		}

		public Entity CreateInstance()
		{
			Entity newEntity = new Entity();

			newEntity.CopyFrom(this);

			// Every instance gets a fresh ID; CreateInstancePreserveID is the variant that keeps
			// the template's ID.
			newEntity.ID = Guid.NewGuid();

			//components
			newEntity.Objects = Objects.CreateInstances();

			for (int index = 0; index < newEntity.Objects.Count; index++)//don't cache count; we might modify later on
			{
				newEntity.Objects[index].Parent = newEntity;
			}

			//--components
			newEntity.Components = new ComponentManager(Components.Copy(true));//take the list, copy it, and then use that to create a components manager

			//normally this is the same as 'Owner = this', but when creating instances
			//from a SERIALIZED entity (no components, no objects, ex from a network packet),
			//since the component manager is new, we need to do this for that entity.
			for (int index = 0; index < newEntity.Components.Count; index++)//don't cache count; we might modify later on
			{
				newEntity.Components[index].Owner = newEntity;
			}

			//---initializing
			newEntity.Components.OnInstance();//before compinit, as the Components.Initialize does not call OnInstance

			newEntity.Components.Initialize(newEntity);//component owners for components (and containers) are not copied from entity to entity

			// Assigning newEntity.Components through CopyFrom rebound the template's manager to
			// the new entity; this rebinds it back to the template.
			Components.Initialize(this);//'this' may not be the same; this one line fixes create instance on the parent to inherit from the components chosen (ex. a ship component)

			// Only a template without a TemplateName names its instances after itself, so
			// instances of instances keep the first template's name.
			if (TemplateName == null)
			{
				newEntity.TemplateName = Name;
			}

			return newEntity;
		}

		//for undo/redo in editor (when we don't actually want a new id)
		public Entity CreateInstancePreserveID()
		{
			Entity newEntity = new Entity();

			newEntity.CopyFrom(this);

			newEntity.Objects = Objects.CreateInstancesPreserveID();

			for (int index = 0; index < newEntity.Objects.Count; index++)//don't cache count; we might modify later on
			{
				newEntity.Objects[index].Parent = newEntity;
			}

			//--components
			newEntity.Components = new ComponentManager(Components.Copy(true));//take the list, copy it, and then use that to create a components manager

			//normally this is the same as 'Owner = this', but when creating instances
			//from a SERIALIZED entity (no components, no objects, ex from a network packet),
			//since the component manager is new, we need to do this for that entity.
			for (int index = 0; index < newEntity.Components.Count; index++)//don't cache count; we might modify later on
			{
				newEntity.Components[index].Owner = newEntity;
			}

			newEntity.Components.OnInstance();

			newEntity.Components.Initialize(newEntity);//component owners for components (and containers) are not copied from entity to entity

			Components.Initialize(this);

			if (TemplateName == null)
			{
				newEntity.TemplateName = Name;
			}

			return newEntity;
		}

		/* ***************************************************************
		 *
		 * Update
		 * 
		 */
		public virtual void Update()
		{
			Components.Update();

			Objects.Update();
		}

		/* ***************************************************************
		 *
		 * Draw
		 *
		 * Draw methods that handle drawing this entity and its parts
		 * (objects).
		 *
		 * Drawing different aspects of an entity should be done in the
		 * relevant components instead, because entities may draw out
		 * multiple copies of components and you don't have any control
		 * otherwise.
		 * 
		 */
		public bool ShouldCullFromDrawing()
		{
			//if the debugging option is on, completely cull every entity, with no other work involved
			if (Global.Game.DebugFlags[DebugFlag.CullEverything] == true)
			{
				return true;
			}

			//we have to loop over each part because some parts may be culled
			//and others might not.
			//returns true if we found a culling comp that says to cull,
			//or false if anything else was encountered.
			bool SomeShouldCull = false;
			for (int index = 0; index < Components.Count; index++)
			{
				CollisionComponent coll = Components[index] as CollisionComponent;
				if (coll != null && coll.PerformCulling == true)
				{
					if (coll.ShouldCull(Global.Camera.Frustum))
					{
						SomeShouldCull = true;
					}
					else
					{
						return false;
					}
				}
			}
			return SomeShouldCull;
		}

		public virtual void Draw()
		{
			// Only alive entities draw; parts are drawn through DrawAsPart here rather than
			// through their own Draw, so they are not culled separately.
			if (status == EntityStatus.alive)
			{
				//if this doesn't have a zfighter, then we will end up doing it multiple times
				//if as such, before we do anything else, we might cull it from drawing and not bother if everything is culled
				if (Global.Settings.GraphicsPerformCulling && ShouldCullFromDrawing()) 
				{
					// if drawing culled item flag is on draw a cross over this entity...
					if (Global.Game.DebugFlags[DebugFlag.DrawCulledItemFlag] == true)
					{
						WorldComponent w = GetComp<WorldComponent>();
						if (w != null)
						{
							Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Microsoft.Xna.Framework.Color.Red, w.Location, 100.0f);
						}
					}

					// The culled branch still draws the animation and AI overlays so they stay
					// visible for off-screen entities.
					DrawCounts.CullCount++;

					if (Global.Game.DebugFlags[DebugFlag.DrawAnimation] == true)
					{
						DrawAnimationsDebug();
					}

					if (Global.Game.DebugFlags[DebugFlag.DrawAIWalk] == true)
					{
						DrawAIDebug();
					}
				}
				else
				{
					Components.Draw();

					//objects are parts
					for (int index = 0; index < Objects.Count; index++)
					{
						Objects[index].DrawAsPart();
					}

					DrawComponentsAndEntityDebug();
				}
			}
		}

		private void DrawComponentsAndEntityDebug()
		{
			if (Global.Game.DebugFlags[DebugFlag.ShowNetSmoothing] == true)
			{
				WorldComponent world = GetComp<WorldComponent>();
				if (world != null)
				{
					NetSmootherBase smoother = world.smoother;
					if (smoother != null)
					{
						Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Microsoft.Xna.Framework.Color.Cyan, smoother.lastFrame.location, 100.0f);
						Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Microsoft.Xna.Framework.Color.Green, smoother.receivedFrame.location, 100.0f);
						Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Microsoft.Xna.Framework.Color.Orange, smoother.goalFrame.location, 100.0f);
						Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Microsoft.Xna.Framework.Color.White, smoother.CurrentFrame.location, 75.0f);
					}
				}
			}

			if (Global.Game.DebugFlags[DebugFlag.DrawVelocityVectors] == true)
			{
				WorldComponent w = GetComp<WorldComponent>();
				if (w != null)
				{
					Ray r = new Ray(w.Location, w.Velocity);
					RayRenderer.Render(r, 1.0f, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Microsoft.Xna.Framework.Color.Yellow);
				}
			}

			if (Global.Game.DebugFlags[DebugFlag.VisiblePerTickVelocity] == true)
			{
				WorldComponent world = GetComp<WorldComponent>();
				if (world != null)
				{
					// Normalizing a zero velocity gives NaN components; the ray length is speed
					// times frame time, so it shows the distance travelled in one tick.
					Ray r = new Ray(world.Location, Vector3.Normalize(world.Velocity));
					RayRenderer.Render(r, world.Velocity.Length() * Xel.DeltaTime, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.White);
				}
			}

			//drawing of test points
			if (Global.Game.DebugFlags[DebugFlag.DrawSelectionPoints] == true)
			{
				for (int index = 0; index < Components.Count; index++)
				{
					IEditorSelectable comp = Components[index] as IEditorSelectable;

					if (comp != null)
					{
						Color selectColor = Color.White;

						CollisionComponent collision = comp as CollisionComponent;
						if (collision != null)
						{
							if (collision.PerformCollisions == false && collision.PerformCulling == true)
							{
								selectColor = Color.LightGreen;
							}
							else if (collision.PerformCollisions == true && collision.PerformCulling == false)
							{
								selectColor = Color.LightGoldenrodYellow;
							}
							else if (collision.PerformCollisions == true && collision.PerformCulling == true)
							{
								selectColor = Color.White;
							}
							else //(collision.PerformCollisions == false && collision.PerformCulling == false)
							{
								selectColor = Color.HotPink;
							}
						}


						List<SelectionPoint> list = comp.GetSelectionPoints();

						for (int subIndex = 0; subIndex < list.Count; subIndex++)
						{
							list[subIndex].Draw(Global.Camera, selectColor);
						}
					}
				}
			}

			if (Global.Game.DebugFlags[DebugFlag.DrawAnimation] == true)
			{
				DrawAnimationsDebug();
			}

			if (Global.Game.DebugFlags[DebugFlag.DrawAIWalk] == true)
			{
				DrawAIDebug();
			}

			if (Global.Game.DebugFlags[DebugFlag.DrawCollisionsReal] == true)
			{
				for (int index = 0; index < Components.Count; index++)
				{
					BuiltInPrimitiveCollisionComponent primitiveCollision = Components[index] as BuiltInPrimitiveCollisionComponent;
					if (primitiveCollision != null)
					{
						primitiveCollision.DrawDebug();
					}
				}
			}

			if (Global.Game.DebugFlags[DebugFlag.DrawZFighter] == true)
			{
				WorldComponent world = GetComp<WorldComponent>();
				if (world != null)
				{
					Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Color.White, world.Location, 100.0f);
					Draw3D.DrawCross3D(Global.Camera, Global.Game.GraphicsDevice, Color.Orange, world.Location + ZFighterAdjust.Location, 10.0f);
				}
			}
		}

		public void DrawAIDebug()
		{
			WorldComponent world = GetComp<WorldComponent>();

			EnhancedAIComponent enhancedAI = GetComp<EnhancedAIComponent>();

			if (enhancedAI != null && world != null)
			{
				PathNavSteering steering = enhancedAI.Steering;

				if (steering != null)
				{
					Quaternion orientation = world.Orientation;

					float boostdist = 100.0f;

					// Debug_Braked scales the cyan ray past the base length. For example, 0.5
					// gives 150 against the 100 base ray.
					if (steering.Debug_Braked > 0.0f)
					{
						Ray rb = new Ray(world.Location, Vector3.Transform(Vector3.Left, orientation));
						RayRenderer.Render(rb, 1.0f * boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.BurlyWood);
						RayRenderer.Render(rb, (1.0f + steering.Debug_Braked) * boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Cyan);
					}

					if (steering.Debug_Boosted == true)
					{
						Ray r = new Ray(world.Location, Vector3.Transform(Vector3.Right, orientation));
						RayRenderer.Render(r, 2.0f * boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Chocolate);
					}

					if (steering.Debug_MovedForward == true)
					{
						Ray r = new Ray(world.Location, Vector3.Transform(Vector3.Right, orientation));
						RayRenderer.Render(r, boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Yellow);
					}

					if (steering.Debug_MovedBackward == true)
					{
						Ray r = new Ray(world.Location, Vector3.Transform(Vector3.Left, orientation));
						RayRenderer.Render(r, boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Yellow);
					}

					if (steering.Debug_MovedLeft == true)
					{
						Ray r = new Ray(world.Location, Vector3.Transform(Vector3.Up, orientation));
						RayRenderer.Render(r, boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Yellow);
					}

					if (steering.Debug_MovedRight == true)
					{
						Ray r = new Ray(world.Location, Vector3.Transform(Vector3.Down, orientation));
						RayRenderer.Render(r, boostdist, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.Yellow);
					}
				}

				if (enhancedAI.Target is Vector3 || enhancedAI.Target is Entity || enhancedAI.Target is IEntityComponent)
				{
					Vector3 target = Vector3.Zero;

					if (enhancedAI.Target is Vector3)
					{
						target = (Vector3)enhancedAI.Target;
					}
					else if (enhancedAI.Target is Entity)
					{
						// These lookups assume the target has a WorldComponent; a target without
						// one throws here.
						target = ((Entity)enhancedAI.Target).GetComp<WorldComponent>().Location;
					}
					else if (enhancedAI.Target is IEntityComponent)
					{
						target = ((IEntityComponent)enhancedAI.Target).Owner.GetComp<WorldComponent>().Location;
					}

					float length = Vector3.Distance(world.Location, target);

					Ray r = new Ray(world.Location, Vector3.Normalize(target - world.Location));
					RayRenderer.Render(r, length, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.MediumVioletRed);
				}

				if (enhancedAI.CurrentPath != null)
				{
					float length = Vector3.Distance(world.Location, enhancedAI.CurrentPath.Area.Location);

					Ray r = new Ray(world.Location, Vector3.Normalize(enhancedAI.CurrentPath.Area.Location - world.Location));
					RayRenderer.Render(r, length, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.MediumSeaGreen);
				}

				PathNavSteering steer = enhancedAI.Steering;
				if (steer != null && steer.CurrentPath != null)
				{
					float length = Vector3.Distance(world.Location, steer.CurrentPath.Area.Location);

					Ray r = new Ray(world.Location, Vector3.Normalize(steer.CurrentPath.Area.Location - world.Location));
					RayRenderer.Render(r, length, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.MediumSlateBlue);
				}
			}

			FollowAIComponent followAI = GetComp<FollowAIComponent>();
			if (followAI != null)
			{
				// world may be null here, because this block does not sit inside the null check
				// above.
				Entity followed = Global.Session.Objects[followAI.EntityToFollowID];
				if (followed != null)
				{
					WorldComponent followedWorld = followed.GetComp<WorldComponent>();
					if (followedWorld != null)
					{
						float length = Vector3.Distance(world.Location, followedWorld.Location);

						Ray r = new Ray(world.Location, Vector3.Normalize(followedWorld.Location - world.Location));
						RayRenderer.Render(r, length, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.MediumVioletRed);
					}
				}

				if (followAI.CurrentlyFollowing != null)
				{
					WorldComponent followedWorld = followAI.CurrentlyFollowing.GetComp<WorldComponent>();
					if (followedWorld != null)
					{
						float length = Vector3.Distance(world.Location, followedWorld.Location);

						Ray r = new Ray(world.Location, Vector3.Normalize(followedWorld.Location - world.Location));
						RayRenderer.Render(r, length, Global.Game.GraphicsDevice, Global.Camera.View, Global.Camera.Projection, Color.MediumSeaGreen);
					}
				}
			}
		}

		public void DrawAnimationsDebug()
		{
			for (int i = 0; i < Components.Count; i++)
			{
				WorldAnimation animation = Components[i] as WorldAnimation;
				if (animation != null)
				{
					animation.DrawDebug();
				}
			}
		}

		public virtual void Draw(Info3D w, Matrix v, Matrix p)
		{
			Components.Draw(w, v, p);
		}

		public void DrawAsPart()
		{
			Components.DrawAsPart();

			for (int i = 0; i < Objects.Count; i++)
			{
				Objects[i].DrawAsPart();
			}
		}

		/// <summary>
		/// Parent yields a list holding a null entry when there is no parent. Children returns the
		/// live Objects list, not a copy. Any other value is treated as Self.
		/// </summary>
		public EntityList GetFromRel(RelationshipType rel)
		{
			switch (rel)
			{
				case RelationshipType.Self:
					EntityList s = new EntityList();
					s.Add(this);
					return s;

				case RelationshipType.Parent:
					EntityList e = new EntityList();
					e.Add(Parent);
					return e;

				case RelationshipType.Children:
					return Objects;
			}

			EntityList q = new EntityList();
			q.Add(this);
			return q;
		}

		/* ***************************************************************
		 * 
		 * Component Access
		 *
		 * These provide easy entity methods for accessing components
		 */
		[Browsable(false)]
		public IEntityComponent this [string name]
		{
			get
			{
				return GetComp(name);
			}
		}

		public IEntityComponent GetComp(string name)
		{
			return Components.Get(name);
		}

		public T GetComp<T>(string name) where T : IEntityComponent
		{
			return Components.Get<T>(name);
		}

		public T GetComp<T>() where T : IEntityComponent
		{
			return Components.Get<T>();
		}

		public IEntityComponent GetComp<T>(ComponentSelector sel) where T : IEntityComponent
		{
			return Components.FirstSel(sel);
		}

		/* ***************************************************************
		 * 
		 * Serialization/Deserialization/Initialization 
		 */
		public void OnSerialize()
		{
			for (int index = 0; index < Components.Count; index++)
			{
				Components[index].OnSerialize();
			}

			for (int index = 0; index < Objects.Count; index++)
			{
				Objects[index].OnSerialize();
			}
		}

		public void OnDeserialize()
		{
			// Owners are set before each OnDeserialize call, so components can reach their entity
			// during the hook.
			for (int index = Components.Count - 1; index > -1; index--)
			{
				Components[index].Owner = this;
				Components[index].OnDeserialize();
			}

			for (int index = 0; index < Objects.Count; index++)
			{
				Objects[index].Parent = this;
				// Parts inherit the owner on load, and the Owner setter cascades further down the
				// tree.
				Objects[index].Owner = Owner;
				Objects[index].OnDeserialize();
			}
		}

		public void PrepareInstanceAfterDeserialize()
		{
			//don't do the regular OnInstance on objects, again, it would be called a lot
			//besides, one object should end up causing OnInstance to be called on all
			Components.OnInstance();

			Components.Initialize(this);
		}

		public void RelinkOwner(PlayerList players)
		{
			// An empty OwnerID leaves Owner untouched; an ID with no matching player sets Owner to
			// whatever GetPlayerByID returns for a miss.
			if (OwnerID != Guid.Empty)
			{
				Owner = players.GetPlayerByID(OwnerID);
			}
		}

		/* ***************************************************************
		 * 
		 * Removal
		 * 
		 */
		public void Destroy()
		{
			// Removal is deferred through the session invoker so entities are not removed from
			// lists that may be iterating this tick.
			Global.SessionInvoker.Invoke(DestroyNow);
		}

		public void DestroyNow()
		{
			// Components are destroyed before the entity leaves the global and parent lists, then
			// its parts are destroyed in turn.
			Components.Destroy();

			if (Global.Objects != null)
			{
				Global.Objects.Remove(this);
			}

			if (Parent != null)
			{
				Parent.Objects.Remove(this);
			}

			Objects.Destroy();
		}

		public override Boolean Equals(Object obj)
		{
			// Comparing with a wrapper delegates to the wrapper's Equals so equality holds in both
			// directions; otherwise it is reference equality.
			EntityAccessWrapper other = obj as EntityAccessWrapper;

			if (other != null)
			{
				return other.Equals(this);
			}

			return base.Equals(obj);
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", Name, ID);
		}
	}//end class
}//end namespace
