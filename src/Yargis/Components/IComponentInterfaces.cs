using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis.Components
{
	/// <summary>
	/// Components that expose a surface normal when an intersection has been found. The value is
	/// nullable, so callers must handle null, which can mean no normal is available.
	/// </summary>
	public interface IReflectableCollision : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IGameSerializable
	{
		Microsoft.Xna.Framework.Vector3? IntersectionNormal { get; }
	}

	/// <summary>
	/// Components that react to an entity being resized.
	/// </summary>
	public interface IScalableComponent : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IGameSerializable
	{
		/// <summary>
		/// The scale factor is passed in as a multiplier rather than as an absolute size.
		/// </summary>
		void ApplyScale(float scaleFactor);
		/// <summary>
		/// Lets a caller decide the order in which several scalable components on one entity are
		/// scaled, when one component's result depends on another's.
		/// </summary>
		int GetScaleOrdering();
	}

	/// <summary>
	/// Effect contract that reads a property from target entities, combines it with this
	/// component's own value through Operation, and writes the result back.
	/// </summary>
	public interface IOldEffectComponent
          : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IValueComponent, IGameSerializable
	{
		/// <summary>
		/// Entry point when the parent entity collides, paired with the OnCollision flag.
		/// </summary>
		void ActivateCollision(Entity collidedWith);
		void Activate(Entity target);
		void ActivateWithTime(Entity target);
		/// <summary>
		/// Works on a whole list, narrowed first through GetTargets and ObjectFilter.
		/// </summary>
		void ActivateFull(EntityList objects);
		/// <summary>
		/// Overload of the single-entity ActivateWithTime. The argument type alone picks which one
		/// runs.
		/// </summary>
		void ActivateWithTime(EntityList objects);
		void Apply(Entity e);
		void ApplyWithTime(Entity e);
		/// <summary>
		/// Returns the subset of the objects that this effect should touch. It may be empty.
		/// </summary>
		List<Entity> GetTargets(EntityList objects);

		/// <summary>
		/// The values here are untyped. Operate must accept whatever runtime type TargetProperty
		/// yields.
		/// </summary>
		object GetTargetValue(Entity e);
		EntitySelector ObjectFilter { get; set; }
		bool OnCollision { get; set; }
		bool OnUpdate { get; set; }
		bool UseTimeOnActivate { get; set; }

		/// <summary>
		/// If set to true, this effect will only run on entities that have just collided, rather than all targets inside the trigger zone
		/// Designed for triggers with the Intangible component attached
		/// </summary>
		bool TargetCollided { get; set; }

		/// <summary>
		/// Applies this effect's operation to myVal and otherVal
		/// </summary>
		/// <param name="myVal">the component's value (on the parent Entity)</param>
		/// <param name="otherVal">the value from the target entity's component</param>
		/// <returns>the resulting value after applying the operation</returns>
		object Operate(object myVal, object otherVal);

		/// <summary>
		/// Applies this effect's operation to the passed value and the component's value
		/// </summary>
		/// <param name="otherVal"></param>
		/// <returns></returns>
		object Operate(object otherVal);

		/// <summary>
		/// Chooses how Operate combines the two values.
		/// </summary>
		ArithmeticRole Operation { get; set; }
		void SetTargetValue(Entity e, object setValue);
		/// <summary>
		/// Name of the property read by GetTargetValue and written by SetTargetValue. It must exist
		/// on the targets that ValueSelector picks.
		/// </summary>
		string TargetProperty { get; set; }
		ComponentSelector ValueSelector { get; set; }
	}

	/// <summary>
	/// A component that holds a single value whose type is not fixed, with optional interceptors
	/// and a Lua change script.
	/// </summary>
	public interface IValueComponent
          : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IGameSerializable
	{
		/// <summary>
		/// Kept out of data-contract serialization, so the value is not carried by that path.
		/// </summary>
		[IgnoreDataMember]
		object TypelessValue { get; set; }

		LuaRunner ChangeScript { get; set; }
		ComponentList GetInterceptors();
		/// <summary>
		/// Get and Set are separate because interceptors may change a value differently when it is
		/// read than when it is written.
		/// </summary>
		object ProcessInterceptorsGet(object incoming);
		object ProcessInterceptorsSet(object incoming);

		/// <summary>
		/// When true, the value is not offered as an entity property.
		/// </summary>
		bool IgnoreAsProperty { get; set; }
		ShowAsFormat ShowAs { get; set; }
		/// <summary>
		/// Text for display, formatted according to ShowAs.
		/// </summary>
		string GetDisplayValue();
	}

	/// <summary>
	/// Optional interface for task-spawned entities
	/// Allows a two-step process:
	///  first, server decides whether to destroy (with UMD), returns finished or not (byte)
	///  second, if finished is not true, spawn a new orphan (via a client message, with component data)
	///  if finished in the list, destroy it
	/// </summary>
	public interface IOrphanableComponent : ICopyable<IEntityComponent>, IDisposable,
		IEntityComponent, IGameSerializable
	{
		/// <summary>
		/// Read once the server has decided whether the orphan should be destroyed. A false result
		/// leads to a new orphan being spawned.
		/// </summary>
		bool IsOrphanFinished { get; }
		void DestroyOrphan();
	}

	public enum TextureScaleType
	{
		TextureSize,
		TextureAspectRatio,
		Custom,
	}

	public enum Primitive3DStyle
	{
		/// <summary>
		/// Dissolve shares value 0 with Water, so data stored under either name reads back as the
		/// same value.
		/// </summary>
		Water, // used to be Dissolve
		/// <summary>
		/// Hidden from property grids, so only one of the two equal names is offered as a choice.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		Dissolve = Water,
		Solid,
		Static,
	}

	/// <summary>
	/// Members are numbered 0 to 3 in declared order, so inserting one shifts any value stored by
	/// number.
	/// </summary>
	public enum ShowAsFormat
	{
		Number,
		Percent,
		Money,
		Kilos,
	}

	public enum Primitive3DBuiltIn
	{
		Custom,
		Cube,
		CubeFrame,
		Square,
	}

	public enum WaypointAIEndMode
	{
		None,
		ReplaceWithAI,
		Loop,
		Stop
	}

	/// <summary>
	/// Newer weapon-fire path, paired with the WEAPONFIRE2 command.
	/// </summary>
	public interface IWeaponFire2 : ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IGameSerializable
	{
		/// <summary>
		/// Fires from the given entity and returns the entity this produces.
		/// </summary>
		Entity NetWeaponFire2(Entity toFireFrom);
	}
}
