using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;
using Yargis.Network;

namespace Yargis.Components
{
    /// <summary>
    /// Bullets are emitted only when power is sufficient and heat has decayed to zero; firing adds
    /// the cooldown value to heat, and Update drains heat by one per second.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, 
        FriendlyName = "Weapon Fire", Description = "Fires a bullet when activated.")]
    public class WeaponFire : EntityComponent, ICopyable<IEntityComponent>, IWeaponFire2
    {
        Entity bullet;
        ComponentReferencer<ValueComponent<float>> speedRef;
        ComponentReferencer<ValueComponent<float>> coolDownRef;
        /// <summary>
        /// Stays null until an owner is assigned; HasEnoughPower then reports false, so an
        /// ownerless weapon never fires through EmitBullet.
        /// </summary>
        ComponentReferencer<PowerCost> costRef = null;
        float heat;
        /// <summary>
        /// Chooses between SendWeaponFire and SendWeaponFire2 when a shot is transmitted.
        /// </summary>
        bool useWeaponFire1 = false;       // old version of network capability for weapon fire.
        bool fireAcrossNetwork = true;
        LuaRunner postFire;     // A block of lua code that will be executed after this weapon has finished firing its bullet.

        /// <summary>
        /// Instantiates a new WeaponFire, which defines the location where bullets will come from and the 
        /// speed/direction of fire.
        /// </summary>
        public WeaponFire()
            : base()
        {
            Name = CompNames.WEAPON_FIRE;
            // Assigned through the property so the field initializer and the constructor agree on
            // true.
            FireAcrossNetwork = true;
        }

        /// <summary>
        /// Instantiates a new WeaponFire with the bullet already provided. Useful for definition of weapons in an archive.
        /// </summary>
        /// <param name="bulletTemplate"></param>
        public WeaponFire(Entity bulletTemplate)
            : this()
        {
            this.Bullet = bulletTemplate;
        }

        /// <summary>
        /// Instantiates a new WeaponFire by copying an existing one.
        /// </summary>
        /// <param name="toCopy"></param>
        public WeaponFire(WeaponFire toCopy)
            : base(toCopy)
        {
            // Bullet template and referencers are shared with the source, not duplicated; only
            // PostFire gets its own LuaRunner.
            this.Bullet = toCopy.Bullet;
            this.CoolDownRef = toCopy.CoolDownRef;
            this.SpeedRef = toCopy.SpeedRef;
            this.CostRef = toCopy.CostRef;
            this.Heat = toCopy.Heat;
            this.UseWeaponFire1 = toCopy.UseWeaponFire1;
            if (toCopy.PostFire != null)
                this.PostFire = new LuaRunner(toCopy.PostFire);
            this.FireAcrossNetwork = toCopy.FireAcrossNetwork;
        }

        /// <summary>
        /// Defines the entity template to use as the bullet when this weapon is fired.
        /// </summary>
        /// <remarks>If the speed of a bullet's world component is set to zero, it will be set to the speed of
        /// this weapon when fired. Likewise, if the direction is set to zero, it will be set to this weapon's orientation.</remarks>
        public Entity Bullet { get { return bullet; } set { bullet = value; } }


        /// <summary>
        /// A reference to a value component to grab the speed to set when a bullet is fired. Speed of 0 will
        /// speed to whatever is inside the bullet's world component.
        /// </summary>
        public ComponentReferencer<ValueComponent<float>> SpeedRef { get { return speedRef; } set { speedRef = value; } }
        /// <summary>
        /// A reference to a value component to grab the speed of recharge for this component. Heat will rise
        /// by however much this value component has.
        /// </summary>
        public ComponentReferencer<ValueComponent<float>> CoolDownRef { get { return coolDownRef; } set { coolDownRef = value; } }
        /// <summary>
        /// A reference to a power source from which to receive power when firing.
        /// </summary>
        public ComponentReferencer<PowerCost> CostRef { get { return costRef; } set { costRef = value; } }

        /// <summary>
        /// The current heat value of this weapon.
        /// </summary>
        /// <remarks>If heat is zero, this weapon can be fired again.</remarks>
        public float Heat { get { return heat; } set { heat = value; } }

        /// <summary>
        /// Whether this weapon has cooled sufficiently to fire again.
        /// </summary>
        public bool IsCoolEnough { get { return Heat == 0; } }

        /// <summary>
        /// Whether the power cost for this weapon is met.
        /// </summary>
        public bool HasEnoughPower { get { if (CostRef == null || !CostRef.HasValue) return false; return CostRef.Value.TargetHasEnough; } }

        /// <summary>
        /// The speed of bullets created by this weapon. Zero -> take the speed in the entity template.
        /// </summary>
        public float Speed
        {
            get
            {
                // A missing or unresolved speed reference yields 0, which leaves the bullet
                // template's own speed in place.
                if (SpeedRef == null || !SpeedRef.HasValue)
                    return 0;
                return SpeedRef.Value.Value;
            }
        }

        /// <summary>
        /// The speed that this weapon recharges over time, per second.
        /// </summary>
        public float CoolDown
        {
            get
            {
                // A missing reference yields 0, so firing adds no heat and the weapon can fire
                // again on the next frame.
                if (CoolDownRef == null || !CoolDownRef.HasValue)
                    return 0;
                return CoolDownRef.Value.Value;
            }
        }

        /// <summary>
        /// Whether to use the old protocol for transmitting over the network of weapon fire. This will be removed eventually.
        /// </summary>
        [Category("Network")]
        [Description("Whether to use the old protocol for transmitting weapon fire.")]
        [DefaultValue(false)]
        public bool UseWeaponFire1 { get { return useWeaponFire1; } set { useWeaponFire1 = value; } }

        /// <summary>
        /// Whether this weapon will send its visual information - bullets - across the network. Only set this to false if there
        /// will be some other independent synchronization mechanism.
        /// </summary>
        [Category("Network")]
        [Description("Whether to send the weapon fire across the network at all.")]
        [DefaultValue(true)]
        public bool FireAcrossNetwork { get { return fireAcrossNetwork; } set { fireAcrossNetwork = value; } }

        /// <summary>
        /// A block of Lua code that will be executed immediately after this weapon has fired its bullet.
        /// </summary>
        public LuaRunner PostFire { get { return postFire; } set { postFire = value; } }


        /// <summary>
        /// References are rebuilt against the new owner, replacing any copied from another weapon,
        /// so copies resolve their own cooldown, power and speed components.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            CoolDownRef = new ComponentReferencer<ValueComponent<float>>(CompNames.COOLDOWN, Owner);
            CostRef = new ComponentReferencer<PowerCost>(CompNames.POWER_USAGE,Owner);
            SpeedRef = new ComponentReferencer<ValueComponent<float>>(CompNames.SPEED, Owner);
        }

        /// <summary>
        /// Performs heat decay. Ensure this gets called.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Heat falls by one unit per second of game time; with a cooldown of 0.5 the weapon
            // can fire again half a second after a shot.
            Heat -= Xel.DeltaTime;
            // Clamped so that IsCoolEnough, which tests for exactly zero, becomes true.
            if (Heat < 0) Heat = 0;
        }

        public void TakePower()
        {
            if (CostRef != null && CostRef.HasValue)
                CostRef.Value.TakePower();
        }

        /// <summary>
        /// Heat rises by the cooldown value, so the cooldown value equals the seconds until the
        /// next shot.
        /// </summary>
        public void GenerateHeat()
        {
            if (CoolDownRef != null && CoolDownRef.HasValue)
                Heat+=CoolDownRef.Value.Value;
        }

        /// <summary>
        /// Called in response to a trigger. Fires a weapon - emits a bullet. Preconditions are checked 
        /// within EmitBullet.
        /// </summary>
        public virtual void FireWeapon()
        {
            EmitBullet();
        }



        /// <summary>
        /// Emits a single bullet if this weapon has recharged sufficiently, and takes power from a power
        /// source if available.
        /// </summary>
        /// <returns>The created bullet, or null if no bullet was fired.</returns>
        public Entity EmitBullet()
        {
            // Both gates are required; a weapon with no resolvable power cost never fires here.
            if (HasEnoughPower && IsCoolEnough)
                return EmitBulletForced();
            return null;
        }
        /// <summary>
        /// Emits a single bullet, consuming power from a power source if available, but does not check for
        /// sufficient charge prior to firing.
        /// </summary>
        /// <returns>The created bullet.</returns>
        public Entity EmitBulletForced()
        {
            return EmitBulletForced(false);
        }

        /// <summary>
        /// networkReal is true when replaying a shot received from the network, which suppresses
        /// re-sending it.
        /// </summary>
        public virtual Entity EmitBulletForced(bool networkReal)
        {
            Entity emitFrom = Owner;
            // Bullets take their start and motion from the parent's world component when the owner
            // is attached to one.
            if (emitFrom.Parent != null)
                emitFrom = emitFrom.Parent;
            var ourWorld = emitFrom.GetComp<WorldComponent>();
            if (ourWorld != null)
            {
                var toFire = Bullet.CreateInstance();
                // The bullet belongs to whoever owns this weapon's entity and inherits that
                // owner's team.
                toFire.Owner = Owner.Owner;
                if (toFire.Owner != null)
                    toFire.Team = toFire.Owner.Team;
                var bulletWorld = toFire.GetComp<WorldComponent>();
                // Power and heat are charged only once a bullet with a world component will
                // actually be added; otherwise nothing is consumed and null is returned.
                if (bulletWorld != null)
                {
                    GameplayHelp.SetFiringSpeed(ourWorld, bulletWorld, Speed);
                    TakePower();
                    GenerateHeat();
                    Global.Objects.Add(toFire);
                    // Sent after the bullet joins the world so remote peers reproduce a shot that
                    // exists locally.
                    if (FireAcrossNetwork && !networkReal)
                    {
                        if (UseWeaponFire1)
                            TransmitNetworkGame.SendWeaponFire(emitFrom, toFire);
                        else TransmitNetworkGame.SendWeaponFire2(emitFrom, Owner, toFire);
                    }

                    // Post-fire event!
                    if (PostFire != null)
                    {
                        // Lua sees this weapon and the new bullet; the pop in finally keeps the
                        // context stack balanced even when the script throws.
                        LuaRunner.PushContext(this, toFire, this.Name + " on " + Owner.Name);
                        try
                        {
                            PostFire.Run();
                        }
                        finally
                        {
                            LuaRunner.PopContext();
                        }
                    }

                    return toFire;
                }
            }
            return null;
        }

        /// <summary>
        /// Entry point for shots received over the network; the argument is not used and emission
        /// always starts from the owner's parent or owner.
        /// </summary>
        public Entity NetWeaponFire2(Entity toFireFrom)
        {
            // Passing true keeps a received shot from being transmitted back out.
            return EmitBulletForced(true);
        }

        /// <summary>
        /// Deserialize Bullet.
        /// </summary>
        public override void OnDeserialize()
        {
            // The bullet template is not a component of the owner, so it has to be walked
            // explicitly.
            if (Bullet != null)
                Bullet.OnDeserialize();
        }

        /// <summary>
        /// Serialize bullet.
        /// </summary>
        public override void OnSerialize()
        {
            if (Bullet != null)
                Bullet.OnSerialize();
        }

        /// <summary>
        /// Copy this weapon fire.
        /// </summary>
        public override IEntityComponent Copy()
        {
            return new WeaponFire(this);
        }
    }
}
