/*
 * Spawns an instance of a template entity, looked up by name, from a source entity, but only when
 * the cooldown has expired and any cost can be paid. Emit first pays the cost through a float
 * EffectComponent. It then creates the instance in the source's world, copies the source location,
 * and optionally copies orientation and adds a forward launch velocity. Next it gives the instance
 * the owner's owner and team, resets Heat to Cooldown, and broadcasts the shot unless the call
 * came from the network. Last, it runs an optional PostFire script with the new entity as context.
 * Update cools Heat by frame time. NetWeaponFire2 is the receiving side: it emits without
 * rebroadcasting and adds the result to the global objects.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;
using Yargis.Network;

namespace Yargis
{
	namespace Components
	{
		/// <summary>
		/// Launches ships directly forward from where the entity is facing.
		/// </summary>
		[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Emitter", Description = "Emits a new entity from a template.")]
		public class EmitterComponent : EntityComponent, IWeaponFire2
		{
			public EmitterComponent(Entity template, float speed, float cooldown) : this(template, null, null, speed, cooldown) { }

			/// <summary>
			/// Passing null for cost makes emitting free. A cost given with a null reqCheck makes
			/// IsCostAvailable always false.
			/// </summary>
			public EmitterComponent(Entity template, EffectComponent<float> cost, LuaRunner reqCheck, float speed, float cooldown) : this()
			{
				EmitAcrossNetwork = true;
				Template = template;
				LaunchSpeed = speed;
				Cooldown = cooldown;
				Cost = cost;
				CostRequirement = reqCheck;
			}

			public EmitterComponent()
			{
				Name = CompNames.EMITTER;
				EmitAcrossNetwork = true;
				UseObjectRight = true;
				AddObjectSpeed = true;
			}

			/// <summary>
			/// Copy ctor.
			/// </summary>
			public EmitterComponent(EmitterComponent toCopy) : base(toCopy)
			{
				EmitAcrossNetwork = toCopy.EmitAcrossNetwork;
				Cooldown = toCopy.Cooldown;
				LaunchSpeed = toCopy.LaunchSpeed;
				UseObjectRight = toCopy.UseObjectRight;
				AddObjectSpeed = toCopy.AddObjectSpeed;
				TemplateName = toCopy.TemplateName;
				if (toCopy.Cost != null)
					Cost = new EffectComponent<float>(toCopy.Cost);
				if (toCopy.CostRequirement != null)
					CostRequirement = new LuaRunner(toCopy.CostRequirement);
				UseWeaponFire1 = toCopy.UseWeaponFire1;
				if (toCopy.PostFire != null)
					PostFire = new LuaRunner(toCopy.PostFire);
			}

			bool _emitAcrossNetwork;
			[Category("Network"), DefaultValue(true)]
			public bool EmitAcrossNetwork { get { return _emitAcrossNetwork; } set { _emitAcrossNetwork = value; } }

			[Browsable(false)]
			public virtual bool ReadyToEmit { get { return IsCoolEnough && IsCostAvailable; } }

			[Browsable(false)]
			public virtual bool IsCostAvailable { get
			{
				// Only a missing Cost counts as affordable outright. A cost whose requirement
				// script is absent or cannot run, or whose targets yield no entity, reports false.
				if (Cost != null)
				{
					if (CostRequirement != null && CostRequirement.CanRun)
					{
						// SingleOrDefault requires the cost's targets to hold at most one entity,
						// and throws if there are more.
						var item = Cost.GetTargets(Global.Objects).SingleOrDefault();
						if (item != null)
						{
							LuaRunner.PushContext(this, item, Name + " from " + Owner.Name + " activated");

							try
							{
								// The requirement script runs with the single cost target as
								// context, and its return value is read as a bool. The finally
								// block pops the context even when the script throws.
								return LuaHelp.GetReturn<bool>(CostRequirement.Run());
							}
							finally { LuaRunner.PopContext(); }
						}
					}
					return false;
				}
				else return true;
			} }

			[Browsable(false)]
			public virtual bool IsCoolEnough { get { return Heat <= 0; } }

			string _templateName;
			
			public string TemplateName { get { return _templateName; } set { _templateName = value; } }

			[IgnoreDataMember, Browsable(false)]
			public Entity Template { get { if (Global.Session == null) return null; return Global.Session.SessionObjectTypesStore[TemplateName]; } set { if (value == null) TemplateName = null; else TemplateName = value.Name; } }

			float _launchSpeed;
			public float LaunchSpeed { get { return _launchSpeed; } set { _launchSpeed = value; } }

			float _cooldown;
			public float Cooldown { get { return _cooldown; } set { _cooldown = value; } }

			float _heat;
			public float Heat { get { return _heat; } set { _heat = value; } }
			
			bool _useObjectRight;
			public bool UseObjectRight { get { return _useObjectRight; } set { _useObjectRight = value; } }
			
			bool _addObjectSpeed;
			public bool AddObjectSpeed { get { return _addObjectSpeed; } set { _addObjectSpeed = value; } }

			EffectComponent<float> _cost;
			public EffectComponent<float> Cost { get { return _cost; } set { _cost = value; } }

			LuaRunner _costCheck;
			public LuaRunner CostRequirement { get { return _costCheck; } set { _costCheck = value; } }

			bool _useWeaponFire1;
			[Description("Whether to use the old protocol for transmitting weapon fire."), DefaultValue(false)]
			[Category("Network")]
			public bool UseWeaponFire1 { get { return _useWeaponFire1; } set { _useWeaponFire1 = value; } }
			
			LuaRunner _postFire;
			public LuaRunner PostFire { get { return _postFire; } set { _postFire = value; } }
			
			protected override void OnOwnerChanged()
			{
				base.OnOwnerChanged();
				
				if (Cost != null)
					Cost.Owner = Owner;
			}
			
			public override void Update()
			{
				base.Update();

				// Heat counts down by DeltaTime and is clamped at zero. IsCoolEnough becomes true
				// once a total of Cooldown has elapsed since the last Emit.
				Heat -= Xel.DeltaTime;

				if (Heat < 0) Heat = 0;
			}

			public Entity EmitFromParent()
			{
				return Emit(Owner.Parent);
			}

			public Entity EmitFromOwner()
			{
				return Emit(Owner);
			}

			public Entity Emit(Entity objectToEmitFrom)
			{
				return Emit(objectToEmitFrom, false);
			}

			public Entity Emit(Entity objectToEmitFrom, bool networkReal)
			{
				DefaultEntity res = null;

				if (ReadyToEmit)
				{
					// The cost is paid before the instance exists, so the cost effect never sees
					// the new entity.
					TakeCost();
					
					WorldComponent sourceWorld = objectToEmitFrom.GetComp<WorldComponent>();
					
					res = (DefaultEntity)Template.CreateInstance(sourceWorld.World);

					res.Owner = Owner.Owner;
					if (res.Owner != null)
						res.Object.Team = res.Owner.Team;
					
					WorldComponent createdWorld = res.World;
					
					createdWorld.Location = sourceWorld.Location;
					
					if (UseObjectRight)
					{
						createdWorld.Orientation = sourceWorld.Orientation;
						// The template's velocity is replaced by the source's right vector scaled
						// by LaunchSpeed. With LaunchSpeed 10 and right (1,0,0), the velocity is
						// (10,0,0).
						createdWorld.Velocity = sourceWorld.Matrix.Right * LaunchSpeed;
					}
					
					if (AddObjectSpeed)
						GameplayHelp.SetFiringSpeed(sourceWorld, createdWorld, LaunchSpeed);
				
					// Emit is blocked from here until Update has drained Heat back to zero. For
					// example, Cooldown 0.5 allows the next shot after 0.5 of accumulated
					// DeltaTime.
					Heat = Cooldown;

					// networkReal marks a call made on behalf of a remote shot, so it is not sent
					// back out. UseWeaponFire1 picks between the two send methods.
					if (EmitAcrossNetwork && !networkReal)
					{
						if (UseWeaponFire1)
							TransmitNetworkGame.SendWeaponFire(objectToEmitFrom, res);
						else
							TransmitNetworkGame.SendWeaponFire2(objectToEmitFrom, Owner, res);
					}

					if (PostFire != null)
					{
						LuaRunner.PushContext(this, res, Name + " from " + Owner.Name + " activated");

						try
						{
							PostFire.Run();
						}
						finally { LuaRunner.PopContext(); }
					}
				}

				return res;
			}

			/// <summary>
			/// Called by the NetworkManager on other PCs over the network when the entity is emitted.
			/// </summary>
			/// <param name="toEmitFrom">The other entity that created this EmitterComponent's Entity.</param>
			public Entity NetWeaponFire2(Entity toEmitFrom)
			{
				// Emit returns null when the emitter is still hot or cannot pay, and in that case
				// nothing is added.
				Entity res = Emit(toEmitFrom, true);
				if (res != null)
					Global.Objects.Add(res);
				return res;
			}

			public void TakeCost()
			{
				if (Cost != null)
					Cost.Activate(Global.Objects);
			}

			public override IEntityComponent Copy()
			{
				return new EmitterComponent(this);
			}
		} // class EmitterComponent
	} // namespace Components
} // namespace Yargis
