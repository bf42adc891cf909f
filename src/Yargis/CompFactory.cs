/*
 * Builds ready-configured entity components, particle templates and one particle effect, so
 * callers get a working object without repeating constructor arguments and property settings. Each
 * method creates a new, unattached object and returns it, and the caller adds it to an entity.
 * Short overloads forward to the fullest overload of the same name with fixed defaults, so a
 * default changes in one place. ParticleShield is the only method that reads the global particle
 * registry, and it can return null; the other methods always return a new object.
 */
using System;
using System.Xml.Serialization;
using DPSF;
using DPSF.ParticleSystems;
using XEL;
using Microsoft.Xna.Framework;
using XEL.Input;

namespace Yargis
{
	/// <summary>
	/// Public interface to object generation.
	/// Adds functionality beyond that of calling component constructors.
	/// </summary>
	public static class CompFactory
	{
		#region Components
		/// <summary>
		/// Returns an EnhancedAIComponent, not the AIComponent class in this namespace, typed only
		/// as the component interface.
		/// </summary>
		public static Components.IEntityComponent AI()
		{
			return new Components.EnhancedAIComponent();
		}

		/// <summary>
		/// The effect is named POWER_GENERATION and acts on the component named POWER, which must
		/// also be a CurrentMaxComponent. The role decides how value is combined with it; for
		/// example, Addend adds value.
		/// </summary>
		public static Components.OldEffectComponent<float> PowerGenerator(float value, ArithmeticRole role, EntitySelector entSel, bool coll, bool update)
		{
			return new Components.OldEffectComponent<float>(Components.CompNames.POWER_GENERATION, value, role,
				new ComponentSelector(Components.CompNames.POWER, typeof(Components.CurrentMaxComponent)), Resx.USE_UPDATE, entSel, coll, update);
		}

		/// <summary>
		/// Uses the defaults Addend, coll false and update true.
		/// </summary>
		public static Components.OldEffectComponent<float> PowerGenerator(float value, EntitySelector entSel)
		{
			return PowerGenerator(value, ArithmeticRole.Addend, entSel, false, true);
		}

		public static Components.EffectComponent<float> PowerCostToParent(float value, bool useDeltaTime)
		{
			// The expression is assembled from string pieces. With useDeltaTime the delta-time
			// term sits between the two fragments; without it an empty string takes its place, so
			// the two fragments join directly.
			string expr = Resx.RETURN_U + (useDeltaTime ? Terms.DELTA_TIME : string.Empty) + Resx.D;
			// The cost is charged to the parent entity, not to the entity that holds this
			// component.
			return new Components.EffectComponent<float>(Components.CompNames.POWER_USAGE, value, expr, EntitySelector.Parent);
		}

		/// <summary>
		/// Creates an interceptor that sets all HP gains to 0.
		/// Should be added with lower priority than any other HP interceptors.
		/// </summary>
		public static Components.InterceptorComponent<float> Invincibility()
		{
			Components.InterceptorComponent<float> ret = new Components.InterceptorComponent<float>(Terms.INVINCIBILITY, 0, ArithmeticRole.Multiplier,
				Components.CompNames.HP, Resx.USE_UPDATE, EntitySelector.Self, false, false, false, true);
			// The interceptor is returned disabled, so it has no effect until something sets
			// Enabled; a minimum bound of 0 is switched on alongside the zero multiplier.
			ret.Enabled = false;
			ret.UseMinimumBound = true;
			ret.MinimumBound = 0;
			return ret;
		}

		public static Components.CollisionEffect<float> CollisionDamage(float value, bool multiplyByTimeDif, bool targetCollidedOnly, EntitySelector targetFilter, EntitySelector collFilter)
		{
			// All settings go through the object initializer. The shorter overloads pass null
			// filters straight through.
			return new Components.DamageComponent()
			{
				Name = Components.CompNames.DAMAGE,
				Value = value,
				TargetFilter = targetFilter,
				CollideFilter = collFilter,
				TargetCollidedOnly = targetCollidedOnly,
				MultiplyByTimeDiff = multiplyByTimeDif
			};
		}

		public static Components.CollisionEffect<float> CollisionDamage(float value, EntitySelector targetSel)
		{
			// Defaults: no time scaling, and only collided entities are targeted, with no collide
			// filter.
			return CollisionDamage(value, false, true, targetSel, null);
		}

		public static Components.CollisionEffect<float> CollisionDamage(float value)
		{
			// Both filters are null, time scaling is off, and only collided entities are hit.
			return CollisionDamage(value, false, true, null, null);
		}

		public static Components.HPComponent HP(float maxValue)
		{
			Components.HPComponent ret = new Components.HPComponent(maxValue);
			// Sets the current value to the full maximum, so HP(100) starts at 100 of 100.
			ret.Percent = 1.0f;
			return ret;
		}

		public static Components.OldEffectComponent<float> HPGenerator(float value, ArithmeticRole role, EntitySelector entSel, bool coll, bool update)
		{
			// Same construction as PowerGenerator, but named HP_GENERATION and acting on the HP
			// current/max component.
			return new Components.OldEffectComponent<float>(Components.CompNames.HP_GENERATION, value, role,
				new ComponentSelector(Components.CompNames.HP, typeof(Components.CurrentMaxComponent)), Resx.USE_UPDATE, entSel, coll, update);
		}

		public static Components.OldEffectComponent<float> HPGenerator(float value, EntitySelector entSel)
		{
			return HPGenerator(value, ArithmeticRole.Addend, entSel, false, true);
		}

		public static Components.WorldComponent World()
		{
			return new Components.WorldComponent();
		}

		public static Components.WorldComponent WorldUpdatedDirectionToVelocity()
		{
			// UpdateDirectionToVelocity is set so that the direction follows the velocity.
			return new Components.WorldComponent() { UpdateDirectionToVelocity = true };
		}

		public static Components.WorldComponent World(Vector3 loc)
		{
			return new Components.WorldComponent() { Location = loc };
		}

		/// <summary>
		/// A geometric trail that narrows from startHeight to endHeight over length points and
		/// fades from startColor to endColor; the start colour is kept, not the team colour.
		/// </summary>
		public static Components.TrailComponent Trail(float startHeight, float endHeight, int length, Color startColor, Color endColor)
		{
			// Forwards with useTeamStartColor false.
			return Trail(startHeight, endHeight, length, startColor, endColor, false);
		}

		/// <summary>
		/// With useTeamStartColor true the trail starts in its owner's team colour instead.
		/// </summary>
		public static Components.TrailComponent Trail(float startHeight, float endHeight, int length, Color startColor, Color endColor, bool useTeamStartColor)
		{
			// Both XNA colours are converted with ToRGB before they are stored in the XEL trail.
			return new Components.TrailComponent()
			{
				Trail = new XEL.Graphics.Trail() { StartColor = startColor.ToRGB(), EndColor = endColor.ToRGB(), StartHeight = startHeight, EndHeight = endHeight, Length = length },
				UseTeamStartColor = useTeamStartColor
			};
		}

	

		#endregion
		#region ParticleEffects

		public static ParticleTemplate PlasmaBoltBlaster(float _Radius, Color _StartColor, Color _EndColor)
		{
			// Defaults: length 10, rings on, fixed direction.
			return PlasmaBoltBlaster(_Radius, _StartColor, _EndColor, 10, true, false);
		}

		public static ParticleTemplate PlasmaBoltBlaster(float _Radius, Color _StartColor, Color _EndColor,
			float _Length, bool _UseRings, bool _RandomDirection)
		{
			Type systemType = typeof(PlasmaBoltPS);
			PlasmaBoltPSOptions options = new PlasmaBoltPSOptions()
			{
				Radius = _Radius,
				StartColor = _StartColor,
				EndColor = _EndColor,
				Length = _Length,
				UseRings = _UseRings,
				RandomDirection = _RandomDirection
			};
			// The template holds only the system type and its options; no particle system is
			// created here.
			return new ParticleTemplate(systemType, options);
		}

		#endregion
		#region Components #2

		#region InputDirector
		public static Components.InputDirector InputWhileDown(Components.ComponentReferencer<Components.IEntityComponent> reference)
		{
			var ret = new Components.InputDirector();

			// Fires the referenced component on every update while the input is held down, unlike
			// InputOnPress, which reacts only to the press change.
			ret.SetTrigger(InputChange.Down, reference);
			return ret;
		}

		public static Components.InputDirector InputOnPress(Components.ComponentReferencer<Components.IEntityComponent> reference)
		{
			var ret = new Components.InputDirector();
			ret.SetTrigger(InputChange.Pressed, reference);
			return ret;
		}
		#endregion

		public static Components.SphereCollisionComponent Sphere(float radius)
		{
			return new Components.SphereCollisionComponent(radius);
		}

		public static Components.SpeedComponent Speed(float maxSpeed)
		{
			return new Components.SpeedComponent(maxSpeed);
		}

		/// <summary>
		/// A shot's lifetime as a current/max value that starts full.
		/// </summary>
		public static Components.CurrentMaxComponent Lifetime(float max)
		{
			// Uses the two-argument CurrentMax, so the current value is set by the
			// CurrentMaxComponent constructor.
			return CurrentMax("Lifetime", max);
		}

		/// <summary>
		/// The turn rate a turning shot steers with: one full turn per second.
		/// </summary>
		public static Components.ValueComponent<float> Rotate()
		{
			return TurnRate(GameplayHelp.TURN_RATE);
		}

		public static Components.FrictionComponent SlowDownFriction()
		{
			return new Components.FrictionComponent() { FrictionCoeff = 0.975f, RotationSpeedFriction = 0.975f, SpeedCutoff = 1 };
		}

		public static Components.DeathComponent Death()
		{
			return new Components.DeathComponent();
		}

		public static Components.DeathComponent Death(float dieAtAge)
		{
			return new Components.DeathComponent(dieAtAge);
		}

		public static Components.ModelComponent ModelFromContent(string asset)
		{
			return new Components.ModelComponent(asset);
		}

		public static Components.ModelComponent ModelFromLoaded(string asset)
		{
			// Loads from assets already loaded, not from the content pipeline used by
			// ModelFromContent.
			return new Components.ModelComponent(asset, ContentSourceType.PreLoaded);
		}

		public static Components.CurrentMaxComponent CurrentMax(string name, float max)
		{
			return new Components.CurrentMaxComponent(name, max);
		}

		public static Components.CurrentMaxComponent CurrentMax(string name, float current, float max)
		{
			return new Components.CurrentMaxComponent(name, current, max);
		}

		public static Components.MassComponent Mass(double mass)
		{
			return new Components.MassComponent(mass);
		}

		public static Components.MassComponent Mass(double mass, bool produce, bool accept)
		{
			return new Components.MassComponent(mass, produce, accept);
		}

		public static Components.AudioComponent Sound(string effect)
		{
			return new Components.AudioComponent(effect);
		}

		public static SlotManager Slots()
		{
			var ret = new SlotManager();
			// The slots are created before the manager is returned, so callers receive a manager
			// that already has them.
			ret.CreateSlots();
			return ret;
		}

		public static Components.ComponentDeleter Deleter(float timeInMs, Components.IEntityComponent delete)
		{
			// The milliseconds become a TimeSpan; for example, 1500 becomes 1.5 seconds.
			return new Components.ComponentDeleter(TimeSpan.FromMilliseconds(timeInMs), delete);
		}

		public static Components.HUDComponent ShipHUD()
		{
			return new Components.HUDComponent()
			{
				ShowHPBar = true,
				ShowTeam = true,
				ShowSlotsBoxes = true
			};
		}
		#endregion
		#region Particle Effects

		public static ParticleEffect ParticleShield()
		{
			// Returns null when there is no particle registry, or when the BarrierPS entry is
			// missing or is not an IMultipleEmitterPS, so callers must handle null.
			if (Global.Particles == null)
				return null;
			var barrierSystem = Global.Particles[typeof(BarrierPS)] as IMultipleEmitterPS;
			if (barrierSystem != null)
			{
				var options = new BarrierOptions();
				options.Radius = 85;
				// Both end colours are silver and gold with 0.1 added to green.
				options.StartColor = ColorHelp.AddGreen(Color.Silver, .1f);
				options.EndColor = ColorHelp.AddGreen(Color.Gold, .1f);
				options.IsInvincible = true;
				var shield = barrierSystem.CreateEffect(options);
				shield.Name = Terms.SHIELD;
				return shield;
			}
			return null;
		}


		public static Components.ValueComponent<float> TurnRate(float rate)
		{
			Components.ValueComponent<float> ret = new Components.ValueComponent<float>(Components.CompNames.TURN_RATE, rate);
			// Only changes how the value is shown; the stored rate stays as passed.
			ret.ShowAs = Components.ShowAsFormat.Percent;
			return ret;
		}

		#endregion
	}
}
